using System.IO;
using StbImageWriteSharp;
using Xunit;

// The stand-ins' state is shared: each test has its own game folder and texture names.
public class HeroTextureLoaderTests
{
    private static string NewGameRoot() => Directory.CreateTempSubdirectory().FullName;

    private static void WritePng(string folder, string name, int width, int height)
    {
        Directory.CreateDirectory(folder);
        using var stream = File.Create(Path.Combine(folder, name + ".png"));
        new ImageWriter().WritePng(new byte[width * height * 4], width, height, ColorComponents.RedGreenBlueAlpha, stream);
    }

    [Fact]
    public void StartIndexesTheFolderAndPrefabsTakeItsPngs()
    {
        var emptyRoot = NewGameRoot();
        Game.Start(emptyRoot);
        Assert.True(Directory.Exists(Path.Combine(emptyRoot, "HeroSkins")));

        var root = NewGameRoot();
        WritePng(Path.Combine(root, "HeroSkins", "Sub"), "Start_Body_D", 64, 32);
        Game.Start(root);

        var material = Game.LoadPrefab("hero_prefab", "mdl_hero", "start_body_d", "start_body_n");
        Assert.Equal((64, 32), (material.GetTexture(0).width, material.GetTexture(0).height));
        Assert.Equal(1, material.GetTexture(1).width);
        Assert.Same(material.GetTexture(0), Game.LoadPrefab("hero_prefab", "mdl_hero", "start_body_d").GetTexture(0));
        Assert.Equal(1, Game.LoadPrefab("hero_model", "mdl_hero", "start_body_d").GetTexture(0).width);
        Assert.Equal(1, Game.LoadPrefab("hero_prefab", "body_hero", "start_body_d").GetTexture(0).width);
    }
}

using System.IO;
using System.Threading;
using StbImageWriteSharp;
using UnityEngine;
using Xunit;

// Stand-ins share state, so each test has its own folder and texture names.
public class HeroTextureLoaderTests
{
    private static string NewGameRoot() => Directory.CreateTempSubdirectory().FullName;

    // Renamed once written: the watcher sees one change, and a whole PNG.
    private static void WritePng(string folder, string name, int width, int height)
    {
        Directory.CreateDirectory(folder);
        var file = Path.Combine(folder, name);
        using (var stream = File.Create(file))
            new ImageWriter().WritePng(new byte[width * height * 4], width, height, ColorComponents.RedGreenBlueAlpha, stream);
        File.Move(file, file + ".png");
    }

    private static Texture LoadOnceIndexed(string name, int width)
    {
        Texture texture = null;
        // Polls up to 5000 ms, then returns the last texture so the assert shows its size.
        SpinWait.SpinUntil(() => (texture = Game.LoadPrefab("hero_prefab", "mdl_hero", name).GetTexture(0)).width == width, 5000);
        return texture;
    }

    [Fact]
    public void StartIndexesTheFolderAndPrefabsTakeItsPngs()
    {
        var root = NewGameRoot();
        // Mixed case in a subfolder: the lookup below uses lowercase names.
        WritePng(Path.Combine(root, "HeroSkins", "Sub"), "Start_Body_D", 64, 32);
        Game.Start(root);

        var material = Game.LoadPrefab("hero_prefab", "mdl_hero", "start_body_d", "start_body_n", null);
        Assert.Equal((64, 32), (material.GetTexture(0).width, material.GetTexture(0).height));
        // A name with no PNG keeps the 1x1 texture LoadPrefab made.
        Assert.Equal(1, material.GetTexture(1).width);
        // Later loads get the same texture object, not a fresh copy.
        Assert.Same(material.GetTexture(0), Game.LoadPrefab("hero_prefab", "mdl_hero", "start_body_d").GetTexture(0));
        // Only the hero_prefab/mdl_hero pair is replaced.
        Assert.Equal(1, Game.LoadPrefab("hero_model", "mdl_hero", "start_body_d").GetTexture(0).width);
        Assert.Equal(1, Game.LoadPrefab("hero_prefab", "body_hero", "start_body_d").GetTexture(0).width);
    }

    [Fact]
    public void PngWrittenWhileRunningIsUsedByTheNextPrefab()
    {
        var root = NewGameRoot();
        Game.Start(root);
        WritePng(Path.Combine(root, "HeroSkins"), "running_arm_d", 64, 32);
        Assert.Equal(32, LoadOnceIndexed("running_arm_d", 64).height);
        File.Delete(Path.Combine(root, "HeroSkins", "running_arm_d.png"));
        // After deletion the name falls back to 1 pixel wide.
        Assert.Equal(1, LoadOnceIndexed("running_arm_d", 1).width);
    }

    [Fact]
    public void MovedFolderIsCreatedIndexedAndWatched()
    {
        var root = NewGameRoot();
        WritePng(Path.Combine(root, "HeroSkins"), "moved_arm_d", 2, 2);
        Game.Start(root).Config.Bind("Paths", "TexturesStore", "HeroSkins", "").Value = "Other";
        Assert.Equal(1, Game.LoadPrefab("hero_prefab", "mdl_hero", "moved_arm_d").GetTexture(0).width);
        WritePng(Path.Combine(root, "Other"), "moved_leg_d", 16, 8);
        Assert.Equal(8, LoadOnceIndexed("moved_leg_d", 16).height);
    }
}

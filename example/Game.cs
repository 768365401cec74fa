// Plays the game and BepInEx.
using System;
using BepInEx;
using DD2.HeroTextureLoader;
using UnityEngine;
using XUnity.ResourceRedirector;

public static class Game
{
    public static void Main(string[] args)
    {
        // The first argument is the game root; with none, this throws.
        var plugin = Start(args[0]);
        string line;
        while ((line = Console.ReadLine()) != null)
        {
            if (line.StartsWith("set "))
            {
                // Bind returns the already bound entry, so this sets the live folder setting and
                // raises its SettingChanged.
                plugin.Config.Bind("Paths", "TexturesStore", "HeroSkins", "").Value = line.Substring(4);
                continue;
            }
            var names = line.Split(' ');
            var material = LoadPrefab("hero_prefab", "mdl_hero", names);
            for (var i = 0; i < names.Length; i++)
                Console.WriteLine($"{names[i]} {material.GetTexture(i).width}x{material.GetTexture(i).height}");
        }
    }

    public static HeroTextureLoader Start(string gameRoot)
    {
        // Set first: AddComponent runs Awake at once.
        Paths.GameRootPath = gameRoot;
        return new GameObject("BepInEx_Manager").AddComponent<HeroTextureLoader>();
    }

    public static Material LoadPrefab(string prefabName, string modelName, params string[] textureNames)
    {
        var prefab = new GameObject(prefabName);
        var model = new GameObject(modelName);
        model.transform.SetParent(prefab.transform);
        var mesh = new GameObject("msh_hero");
        mesh.transform.SetParent(model.transform);
        var material = mesh.AddComponent<SkinnedMeshRenderer>().material = new Material();
        for (var i = 0; i < textureNames.Length; i++)
            material.SetTexture(i, textureNames[i] == null ? null : new Texture2D(1, 1, TextureFormat.ARGB32, false) { name = textureNames[i] });
        // Raised after every texture is set, so load hooks see them all.
        ResourceRedirection.ResourceLoaded(prefab);
        return material;
    }
}

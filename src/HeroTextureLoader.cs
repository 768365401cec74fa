/*
 * Replaces textures on loaded game prefabs with PNG files from a configured folder under the game
 * root. Awake reads the folder setting, builds a name-to-path index of the PNGs and registers an
 * asset-loaded hook. A file watcher rebuilds that index, and empties the texture cache, whenever
 * PNGs in the folder change. For each loaded prefab, the hook checks the materials of its mesh
 * renderers and swaps in any texture whose name matches an indexed file.
 */
using System.Collections.Generic;
using BepInEx;
using BepInEx.Configuration;
using UnityEngine;
using XUnity.ResourceRedirector;
using System.IO;

namespace DD2.HeroTextureLoader
{
    [BepInPlugin("sollelin.dd2.herotextureloader", "Hero texture loader", "1.0")]
    [BepInDependency("gravydevsupreme.xunity.resourceredirector", BepInDependency.DependencyFlags.HardDependency)]
    public class HeroTextureLoader : BaseUnityPlugin 
    {
        /// <summary>
        /// Case-insensitive, so a material texture named "Hero_Body" reuses the entry for
        /// "hero_body". It is cleared on every rescan so that edited files are read again.
        /// </summary>
        private readonly Dictionary<string, Texture2D> TexCache =
            new Dictionary<string, Texture2D>(System.StringComparer.InvariantCultureIgnoreCase);
        /// <summary>
        /// The key is the PNG file name without its extension, from any subfolder; when two
        /// subfolders hold the same name, the file enumerated last wins.
        /// </summary>
        private readonly Dictionary<string, string> TexPaths =
            new Dictionary<string, string>(System.StringComparer.InvariantCultureIgnoreCase);

        private ConfigEntry<string> textureStorePath;
        private FileSystemWatcher watcher;

        private void Awake()
        {
            // The value is combined with the game root, so a relative setting lands under the game
            // folder and an absolute one replaces the root entirely.
            textureStorePath = Config.Bind("Paths", "TexturesStore", "HeroSkins",
                "Path where textures are stored.");
            // Changing the setting at runtime drops the old watcher and rescans the new folder.
            textureStorePath.SettingChanged += (sender, args) => InitWatcher();
            InitWatcher();

            ResourceRedirection.RegisterAssetLoadedHook(HookBehaviour.OneCallbackPerResourceLoaded, ReplaceTextures);
        }

        private void LoadTexturePaths()
        {
            var dir = Path.Combine(Paths.GameRootPath, textureStorePath.Value);
            Logger.LogInfo($"Loading textures from {dir}");
            TexPaths.Clear();
            TexCache.Clear();
            // Creating the folder first keeps GetFiles and the FileSystemWatcher constructor from
            // failing when it does not exist yet.
            Directory.CreateDirectory(dir);
            foreach (var file in Directory.GetFiles(dir, "*.png", SearchOption.AllDirectories))
                TexPaths[Path.GetFileNameWithoutExtension(file)] = file;
            Logger.LogInfo($"Found {TexPaths.Count} textures!");
        }

        private void InitWatcher()
        {
            // The previous watcher is disposed so it stops raising events for a folder that may no
            // longer be configured.
            if (watcher != null) {
                watcher.Dispose();
                watcher = null;
            }
            // This must run before the watcher is built, because it creates the directory the
            // watcher requires.
            LoadTexturePaths();
            watcher = new FileSystemWatcher(Path.Combine(Paths.GameRootPath, textureStorePath.Value), "*.png") {
                IncludeSubdirectories = true,
                EnableRaisingEvents = true,
            };
            // Any single change triggers a full rescan rather than updating one entry.
            FileSystemEventHandler reload = (sender, args) => {
                Logger.LogInfo("Files in texture path changed, reloading!");
                LoadTexturePaths();
            };
            watcher.Changed += reload;
            watcher.Created += reload;
            watcher.Deleted += reload;
            // Renamed takes a RenamedEventHandler; RenamedEventArgs derives from
            // FileSystemEventArgs, so the Invoke method group fits that delegate.
            watcher.Renamed += reload.Invoke;
        }

        private void ReplaceTextures(AssetLoadedContext context)
        {
            foreach (var asset in context.Assets) 
            {
                if (asset is GameObject prefab) 
                {
                    // Only direct children named "mdl_…" and their direct children named "msh_…"
                    // are searched; deeper objects are ignored.
                    if (asset.name.EndsWith("prefab")) 
                    {
                        Logger.LogInfo(asset.name);
                        var transform = prefab.GetComponent<Transform>();
                        foreach (Transform child in transform) {
                            if (child.name.StartsWith("mdl_")) {
                                foreach (Transform meshChild in child) {
                                    if (meshChild.name.StartsWith("msh_")) {
                                        Logger.LogInfo($"Found child mesh {meshChild.name}");
                                        var mesh = meshChild.GetComponent<SkinnedMeshRenderer>();
                                        var ids = mesh.material.GetTexturePropertyNameIDs();
                                        foreach (var id in ids)
                                        {
                                            var tex = mesh.material.GetTexture(id);
                                            // Empty texture slots are skipped.
                                            if (tex == null)
                                                continue;
                                            string texName = tex.name;

                                            Logger.LogInfo($"Trying to load tex {texName}");
                                            // Textures with no matching PNG keep their original
                                            // image.
                                            if (!TexPaths.TryGetValue(texName, out var texPath))
                                                continue;

                                            Logger.LogInfo($"Loading {texPath}");
                                            // Cached by texture name, so each PNG is read once per index and
                                            // the same Texture2D is shared by every material that
                                            // uses that name.
                                            if (!TexCache.TryGetValue(texName, out Texture2D tex2D))
                                            {
                                                // The 1x1 size is a placeholder; LoadImage resizes
                                                // the texture to the PNG's real dimensions.
                                                TexCache[texName] = tex2D = new Texture2D(1, 1, TextureFormat.ARGB32, false);
                                                tex2D.LoadImage(File.ReadAllBytes(texPath));
                                            }
                                            // The texture is set by property ID, so only the slot
                                            // whose name matched is replaced.
                                            mesh.material.SetTexture(id, tex2D);
                                            Logger.LogInfo($"Replaced {texName}");
                                        }   
                                    }
                                }   
                            }
                        }
                        // The blank log line separates the output of one prefab from the next.
                        Logger.LogInfo(" ");
                    }
                }
            }
        }
    }
}

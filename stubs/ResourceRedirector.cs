// Stand-in for XUnity.ResourceRedirector.
using System;

namespace XUnity.ResourceRedirector
{
    public enum HookBehaviour { OneCallbackPerResourceLoaded }

    public class AssetLoadedContext
    {
        public UnityEngine.Object[] Assets { get; set; }
    }

    public static class ResourceRedirection
    {
        private static Action<AssetLoadedContext> hooks;

        public static void RegisterAssetLoadedHook(HookBehaviour behaviour, Action<AssetLoadedContext> callback) => hooks += callback;

        /// <summary>
        /// Hooks fire only when ResourceLoaded is called, not on asset loads.
        /// </summary>
        public static void ResourceLoaded(params UnityEngine.Object[] assets) => hooks?.Invoke(new AssetLoadedContext { Assets = assets });
    }
}

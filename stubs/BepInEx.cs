// Stand-in for BepInEx 5, the plug-in loader.
using System;
using System.Collections.Generic;
using BepInEx.Configuration;
using UnityEngine;

namespace BepInEx
{
    public class BepInPlugin : Attribute
    {
        public BepInPlugin(string guid, string name, string version) { }
    }

    public class BepInDependency : Attribute
    {
        public enum DependencyFlags { HardDependency }
        public BepInDependency(string guid, DependencyFlags flags) { }
    }

    public static class Paths
    {
        public static string GameRootPath { get; set; }
    }

    public class BaseUnityPlugin : MonoBehaviour
    {
        public ConfigFile Config { get; } = new ConfigFile();
        protected ManualLogSource Logger { get; } = new ManualLogSource();
    }

    public class ManualLogSource
    {
        public void LogInfo(object data) => Console.WriteLine(data);
    }
}

namespace BepInEx.Configuration
{
    public class ConfigFile
    {
        private readonly Dictionary<string, object> entries = new Dictionary<string, object>();

        public ConfigEntry<T> Bind<T>(string section, string key, T defaultValue, string description)
        {
            if (!entries.TryGetValue(section + "." + key, out var entry))
                entries[section + "." + key] = entry = new ConfigEntry<T> { value = defaultValue };
            return (ConfigEntry<T>)entry;
        }
    }

    public class ConfigEntry<T>
    {
        internal T value;
        public event EventHandler SettingChanged;

        public T Value
        {
            get => value;
            // The setter raises SettingChanged on every assignment, even of an equal value, and
            // saves nothing; in BepInEx an equal value raises no event and changes are written to
            // the config file.
            set { this.value = value; SettingChanged?.Invoke(this, EventArgs.Empty); }
        }
    }
}

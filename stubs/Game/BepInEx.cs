// Stand-in for BepInEx (BepInEx, BepInEx.Configuration, BepInEx.Logging, BepInEx.Unity.IL2CPP): plugin
// metadata, config entries kept in memory, a console log, and the IL2CPP chainloader's plugin list.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using BepInEx.Configuration;
using BepInEx.Logging;
using UnityEngine;

namespace BepInEx
{
    [AttributeUsage(AttributeTargets.Class)]
    public class BepInPlugin : Attribute
    {
        /// <summary>
        /// This stub drops the version argument, while BepInEx keeps it as the plugin's Version.
        /// </summary>
        public BepInPlugin(string GUID, string Name, string Version) { this.GUID = GUID; this.Name = Name; }
        public string GUID { get; }
        public string Name { get; }
    }

    public class PluginInfo
    {
        public BepInPlugin Metadata { get; init; }
        public object Instance { get; init; }
    }
}

namespace BepInEx.Logging
{
    public class ManualLogSource
    {
        private readonly string _name;
        public ManualLogSource(string name) => _name = name;
        /// <summary>
        /// In this stub a warning goes straight to the console, while BepInEx passes it to its log
        /// listeners.
        /// </summary>
        public void LogWarning(object data) => Console.WriteLine($"[Warning:{_name}] {data}");
    }
}

namespace BepInEx.Configuration
{
    public class ConfigDefinition
    {
        public ConfigDefinition(string section, string key) { Section = section; Key = key; }
        public string Section { get; }
        public string Key { get; }
    }

    public abstract class ConfigEntryBase
    {
        public ConfigDefinition Definition { get; init; }
        public object DefaultValue { get; init; }
        public abstract Type SettingType { get; }
        public abstract object BoxedValue { get; set; }
    }

    public class ConfigEntry<T> : ConfigEntryBase
    {
        public T Value { get; set; }
        public override Type SettingType => typeof(T);
        public override object BoxedValue { get => Value; set => Value = (T)value; }
    }

    /// Entries in the order they were bound.
    public class ConfigFile : IEnumerable<KeyValuePair<ConfigDefinition, ConfigEntryBase>>
    {
        private readonly List<ConfigEntryBase> _entries = new();

        /// <summary>
        /// Binding the same section and key twice adds a second entry here, while BepInEx returns
        /// the existing one. Nothing is read from a config file or saved to one.
        /// </summary>
        public ConfigEntry<T> Bind<T>(string section, string key, T defaultValue)
        {
            var entry = new ConfigEntry<T> { Definition = new(section, key), DefaultValue = defaultValue, Value = defaultValue };
            _entries.Add(entry);
            return entry;
        }

        public IEnumerator<KeyValuePair<ConfigDefinition, ConfigEntryBase>> GetEnumerator() => _entries.Select(entry => KeyValuePair.Create(entry.Definition, entry)).GetEnumerator();
        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
    }
}

namespace BepInEx.Unity.IL2CPP
{
    public abstract class BasePlugin
    {
        /// Log and Config come from the plugin's [BepInPlugin], as BepInEx sets them up.
        protected BasePlugin()
        {
            Log = new ManualLogSource(GetType().GetCustomAttribute<BepInPlugin>().Name);
        }

        public ManualLogSource Log { get; }
        public ConfigFile Config { get; } = new();
        public abstract void Load();

        /// The component goes on a host object that lives for the whole game.
        public T AddComponent<T>() where T : MonoBehaviour
        {
            var component = (T)Activator.CreateInstance(typeof(T), IntPtr.Zero);
            Player.Components.Add(component);
            return component;
        }
    }

    public class IL2CPPChainloader
    {
        public static IL2CPPChainloader Instance { get; } = new();
        public Dictionary<string, PluginInfo> Plugins { get; } = new();

        /// Creates each plugin class of the assembly, lists it by GUID, then calls its Load.
        public void Load(Assembly assembly)
        {
            foreach (var type in assembly.GetTypes().Where(type => type.IsSubclassOf(typeof(BasePlugin)) && !type.IsAbstract))
            {
                var plugin = (BasePlugin)Activator.CreateInstance(type);
                Plugins[type.GetCustomAttribute<BepInPlugin>().GUID] = new PluginInfo { Metadata = type.GetCustomAttribute<BepInPlugin>(), Instance = plugin };
                plugin.Load();
            }
        }
    }
}

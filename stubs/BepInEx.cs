// Stand-in for BepInEx's IL2CPP loader and Il2CppInterop: only the members that the project
// calls, with plain behaviour.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Reflection;
using BepInEx.Configuration;
using BepInEx.Logging;
using UnityEngine;

namespace BepInEx
{
    [AttributeUsage(AttributeTargets.Class)]
    public class BepInPlugin : Attribute
    {
        public string GUID { get; }
        public string Name { get; }
        public string Version { get; }
        public BepInPlugin(string guid, string name, string version) { GUID = guid; Name = name; Version = version; }
    }
}

namespace BepInEx.Logging
{
    public class ManualLogSource
    {
        readonly string _source;
        public ManualLogSource(string source) { _source = source; }
        public void LogInfo(object data) { Console.WriteLine($"[Info   :{_source}] {data}"); }
        public void LogError(object data) { Console.WriteLine($"[Error  :{_source}] {data}"); }
    }
}

namespace BepInEx.Configuration
{
    public class ConfigEntry<T>
    {
        public T Value { get; set; }
    }

    /// <summary>The plugin's .cfg file: Bind reads what the user set there, and writes the default of an absent key.</summary>
    public class ConfigFile
    {
        readonly string _path;
        public ConfigFile(string path) { _path = path; }

        public ConfigEntry<T> Bind<T>(string section, string key, T defaultValue, string description)
        {
            string found = null, current = null;
            if (File.Exists(_path))
                foreach (string line in File.ReadAllLines(_path))
                {
                    string[] pair = line.Split('=');
                    if (line.StartsWith("[")) current = line.Trim().Trim('[', ']');
                    else if (current == section && pair.Length == 2 && pair[0].Trim() == key) found = pair[1].Trim();
                }
            if (found == null)
                File.AppendAllText(_path, $"[{section}]\n## {description}\n{key} = {defaultValue}\n\n");
            return new ConfigEntry<T> { Value = found == null ? defaultValue : (T)Convert.ChangeType(found, typeof(T), CultureInfo.InvariantCulture) };
        }
    }
}

namespace BepInEx.Unity.IL2CPP
{
    public abstract class BasePlugin
    {
        public ManualLogSource Log { get; }
        /// <summary>The plugin's GUID.cfg, in the working folder.</summary>
        public ConfigFile Config { get; }
        /// <summary>The components that AddComponent created, whose OnGUI the host calls.</summary>
        public readonly List<MonoBehaviour> Components = new List<MonoBehaviour>();

        protected BasePlugin()
        {
            BepInPlugin info = GetType().GetCustomAttribute<BepInPlugin>();
            Log = new ManualLogSource(info.Name);
            Config = new ConfigFile(info.GUID + ".cfg");
        }

        public abstract void Load();

        public T AddComponent<T>() where T : MonoBehaviour
        {
            T component = (T)Activator.CreateInstance(typeof(T), IntPtr.Zero);
            Components.Add(component);
            return component;
        }
    }
}

namespace BepInEx.Unity.IL2CPP.Utils
{
    /// <summary>Imported by the project; none of its members is called.</summary>
    public static class MonoBehaviourExtensions { }
}

namespace Il2CppInterop.Runtime.Injection
{
    /// <summary>Imported by the project; none of its members is called (AddComponent injects).</summary>
    public static class ClassInjector { }
}

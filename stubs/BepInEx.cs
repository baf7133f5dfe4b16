// Plain stand-in for the BepInEx plug-in loader: the plug-in base class and attributes, the config
// folder, and a working config file (ConfigFile) kept as an ini file through ini-parser-netstandard.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using IniParser;
using IniParser.Model;
using UnityEngine;

namespace BepInEx
{
    public abstract class BaseUnityPlugin : MonoBehaviour { }

    [AttributeUsage(AttributeTargets.Class)]
    public class BepInPlugin : Attribute
    {
        public BepInPlugin(string GUID, string Name, string Version) { }
    }

    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public class BepInDependency : Attribute
    {
        public enum DependencyFlags { HardDependency = 1 }

        public BepInDependency(string DependencyGUID, DependencyFlags Flags) { }
    }

    public static class Paths
    {
        /// <summary>The folder of the plug-ins' config files; the start sets it.</summary>
        public static string ConfigPath;
    }
}

namespace BepInEx.Configuration
{
    public class ConfigEntry<T>
    {
        public T Value;
    }

    public class ConfigFile
    {
        private readonly FileIniDataParser parser = new FileIniDataParser();
        private readonly string path;
        private readonly IniData data;
        private readonly Dictionary<string, object> entries = new Dictionary<string, object>();

        /// <summary>Reads the file at configPath if there is one; saveOnInit writes it back at once.</summary>
        public ConfigFile(string configPath, bool saveOnInit)
        {
            path = configPath;
            data = File.Exists(path) ? parser.ReadFile(path) : new IniData();
            if (saveOnInit) Save();
        }

        /// <summary>
        /// The entry for section and key: a value in the file that reads as T wins over the default.
        /// Binding the same section and key again gives the same entry. The file is written back.
        /// </summary>
        public ConfigEntry<T> Bind<T>(string section, string key, T defaultValue, string description)
        {
            string id = section + "\n" + key;
            object bound;
            if (entries.TryGetValue(id, out bound)) return (ConfigEntry<T>)bound;

            ConfigEntry<T> entry = new ConfigEntry<T> { Value = defaultValue };
            data.Sections.AddSection(section);
            string text = data[section][key];
            try
            {
                if (text != null) entry.Value = (T)Convert.ChangeType(text, typeof(T), CultureInfo.InvariantCulture);
            }
            catch (FormatException)
            {
            }
            entries[id] = entry;
            data[section][key] = Convert.ToString(entry.Value, CultureInfo.InvariantCulture);
            data[section].GetKeyData(key).Comments = new List<string> { description };
            Save();
            return entry;
        }

        private void Save()
        {
            Directory.CreateDirectory(Path.GetDirectoryName(Path.GetFullPath(path)));
            parser.WriteFile(path, data);
        }
    }
}

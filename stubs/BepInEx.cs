// Stand-in for the BepInEx plugin loader: the members the plug-in calls. ConfigFile reads "Key = value" lines.
using System.Globalization;
using System.Reflection;
using BepInEx.Configuration;
using BepInEx.Logging;

namespace BepInEx
{
    public class BepInPlugin : Attribute
    {
        public readonly string GUID;

        public BepInPlugin(string guid, string name, string version) => GUID = guid;
    }

    public static class Paths
    {
        public static string ConfigPath;
    }

    public abstract class BaseUnityPlugin
    {
        protected ManualLogSource Logger = new();
        protected ConfigFile Config;

        protected BaseUnityPlugin() => Config = new ConfigFile(Path.Combine(Paths.ConfigPath, GetType().GetCustomAttribute<BepInPlugin>().GUID + ".cfg"));
    }
}

namespace BepInEx.Configuration
{
    public class ConfigEntry<T>
    {
        public T Value;
    }

    public class ConfigFile(string path)
    {
        private readonly string[] lines = File.Exists(path) ? File.ReadAllLines(path) : [];

        /// <summary>
        /// Matches the key in any section and ignores the section and the description, unlike
        /// BepInEx, which also writes missing entries with their defaults to the .cfg file.
        /// </summary>
        public ConfigEntry<T> Bind<T>(string section, string key, T defaultValue, string description) => new()
        {
            Value = lines.FirstOrDefault(line => line.Split('=')[0].Trim() == key) is string line
                ? (T)Convert.ChangeType(line.Split('=')[1].Trim(), typeof(T), CultureInfo.InvariantCulture) : defaultValue
        };
    }
}

namespace BepInEx.Logging
{
    public class ManualLogSource
    {
        public void LogInfo(object data) => Console.WriteLine("[Info] " + data);
        public void LogWarning(object data) => Console.WriteLine("[Warning] " + data);
        public void LogError(object data) => Console.WriteLine("[Error] " + data);
    }
}

// Stand-in for Unity's engine: Debug, Time, Random, PlayerPrefs, Application, SystemInfo and Resources (see Object.cs).
using System;
using System.Collections.Generic;
using System.IO;
using Newtonsoft.Json;
using UnityEngine.StandIn;

namespace UnityEngine
{
    public enum RuntimePlatform { OSXEditor = 0, WindowsPlayer = 2, WindowsEditor = 7, IPhonePlayer = 8, Android = 11 }

    public enum NetworkReachability { NotReachable, ReachableViaCarrierDataNetwork, ReachableViaLocalAreaNetwork }

    /// <summary>Log lines on standard output, one line each; warnings and errors carry a marker.</summary>
    public static class Debug
    {
        public static void Log(object message) { Write(string.Empty, message); }

        public static void LogWarning(object message) { Write("Warning: ", message); }

        public static void LogError(object message) { Write("Error: ", message); }

        public static void LogException(Exception exception)
        {
            string where = (exception.StackTrace ?? string.Empty).Split('\n')[0].Trim();
            Write("Error: ", exception.GetType().Name + ": " + exception.Message + " " + where);
        }

        static void Write(string marker, object message)
        {
            string text = message == null ? "Null" : message.ToString();
            Console.Out.WriteLine(marker + text.Replace("\r", string.Empty).Replace("\n", "\\n"));
        }
    }

    /// <summary>Times from the host clock (Host.Frame advances it).</summary>
    public static class Time
    {
        public static float time { get { return (float)Host.clock; } }

        public static float deltaTime { get { return Host.delta; } }

        /// <summary>
        /// Unlike Unity, where this value keeps advancing in real time during a frame, here it is
        /// the host clock, the same value as Time.time.
        /// </summary>
        public static float realtimeSinceStartup { get { return (float)Host.clock; } }
    }

    public static class Random
    {
        static readonly System.Random random = new System.Random();

        /// <summary>An int from min up to max, max excluded.</summary>
        public static int Range(int min, int max) { return min >= max ? min : random.Next(min, max); }
    }

    /// <summary>Small values kept by key in PlayerPrefs.json in the data folder, written on every change.</summary>
    public static class PlayerPrefs
    {
        static Dictionary<string, string> prefs;
        static string file;

        static Dictionary<string, string> Prefs
        {
            get
            {
                string path = Path.Combine(Host.PersistentDataPath, "PlayerPrefs.json");
                if (prefs != null && path == file) return prefs;
                file = path;
                prefs = null;
                try { if (File.Exists(path)) prefs = JsonConvert.DeserializeObject<Dictionary<string, string>>(File.ReadAllText(path)); }
                catch (Exception e) { Debug.LogException(e); }
                return prefs = prefs ?? new Dictionary<string, string>();
            }
        }

        internal static void Reload() { prefs = null; }

        /// <summary>
        /// Every SetInt and SetString rewrites the file at once, unlike Unity, which writes
        /// preferences to disk on PlayerPrefs.Save or when the application quits.
        /// </summary>
        static void Set(string key, string value)
        {
            Prefs[key] = value;
            File.WriteAllText(file, JsonConvert.SerializeObject(prefs));
        }

        static string Get(string key, string kind)
        {
            string v;
            return Prefs.TryGetValue(key, out v) && v.StartsWith(kind) ? v.Substring(kind.Length) : null;
        }

        public static int GetInt(string key, int defaultValue)
        {
            int n;
            return int.TryParse(Get(key, "i:"), out n) ? n : defaultValue;
        }

        public static string GetString(string key) { return Get(key, "s:") ?? string.Empty; }

        public static void SetInt(string key, int value) { Set(key, "i:" + value); }

        public static void SetString(string key, string value) { Set(key, "s:" + value); }
    }

    public static partial class Application
    {
        public static string persistentDataPath { get { return Host.PersistentDataPath; } }

        public static string dataPath { get { return AppContext.BaseDirectory.TrimEnd('/', '\\'); } }

        public static RuntimePlatform platform { get { return Host.Platform; } }

        public static NetworkReachability internetReachability { get { return Host.InternetReachability; } }

        /// <summary>
        /// A fixed string, unlike Unity, which reports the version set in the project's Player
        /// Settings.
        /// </summary>
        public static string version { get { return "1.0.0"; } }

        public static string unityVersion { get { return "2017.4.40f1"; } }

        /// <summary>Tells the host to stop (Host.QuitRequested).</summary>
        public static void Quit() { Host.RequestQuit(); }

        /// <summary>
        /// Only logs the URL, unlike Unity, which hands it to the system to open in a browser or
        /// matching app.
        /// </summary>
        public static void OpenURL(string url) { Debug.Log("OpenURL: " + url); }
    }

    public static class SystemInfo
    {
        /// <summary>An id made once per data folder and kept in a file there.</summary>
        public static string deviceUniqueIdentifier
        {
            get
            {
                string path = Path.Combine(Host.PersistentDataPath, "device_id");
                if (!File.Exists(path)) File.WriteAllText(path, Guid.NewGuid().ToString("N"));
                return File.ReadAllText(path).Trim();
            }
        }
    }

    public static class Resources
    {
        /// <summary>What Host.RegisterResource registered under the path (for a prefab, its component T if asked), else null.</summary>
        public static T Load<T>(string path) where T : Object
        {
            Object asset = Host.Resource(path);
            if (asset is GameObject go && typeof(Component).IsAssignableFrom(typeof(T))) return go.GetComponent<T>();
            return asset as T;
        }
    }
}

// Stands in for UnityEngine.Application, PlayerPrefs, SystemInfo, Screen and Debug. Paths come from
// environment variables (FARM_DATA_PATH, FARM_STREAMING_ASSETS, FARM_RESOURCES) with defaults under
// the repository, so tests can point them at temporary folders.
using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.InteropServices;
using Newtonsoft.Json;

namespace UnityEngine
{
    public enum NetworkReachability { NotReachable = 0, ReachableViaLocalAreaNetwork = 2 }
    public enum RuntimePlatform { OSXPlayer = 1, WindowsPlayer = 2, IPhonePlayer = 8, LinuxPlayer = 13 }
    public enum ThreadPriority { BelowNormal = 1, High = 4 }

    internal static class Settings
    {
        static string repo;

        // The folder holding src/Farm.csproj, looked for above the working folder and the program.
        internal static string Repo => repo ??= FindRepo(Directory.GetCurrentDirectory()) ?? FindRepo(AppContext.BaseDirectory) ?? Directory.GetCurrentDirectory();
        static string FindRepo(string dir)
        {
            for (var d = new DirectoryInfo(dir); d != null; d = d.Parent)
                if (File.Exists(Path.Combine(d.FullName, "src", "Farm.csproj"))) return d.FullName;
            return null;
        }

        internal static string Folder(string variable, params string[] fallback)
        {
            var v = Environment.GetEnvironmentVariable(variable);
            return Path.GetFullPath(string.IsNullOrEmpty(v) ? Path.Combine(Repo, Path.Combine(fallback)) : v);
        }
    }

    public static class Application
    {
        public static string persistentDataPath
        {
            get { var p = Settings.Folder("FARM_DATA_PATH", ".data"); Directory.CreateDirectory(p); return p; }
        }
        public static string streamingAssetsPath => Settings.Folder("FARM_STREAMING_ASSETS", "src", "Assets", "StreamingAssets");
        public static NetworkReachability internetReachability => EngineHost.reachability;
        /// <summary>
        /// Always true in this stub; in Unity it is false in the editor outside Play mode.
        /// </summary>
        public static bool isPlaying => true;
        public static RuntimePlatform platform =>
            RuntimeInformation.IsOSPlatform(OSPlatform.Windows) ? RuntimePlatform.WindowsPlayer
            : RuntimeInformation.IsOSPlatform(OSPlatform.OSX) ? RuntimePlatform.OSXPlayer : RuntimePlatform.LinuxPlayer;
        public static int targetFrameRate { get; set; } = -1;
        public static ThreadPriority backgroundLoadingPriority { get; set; } = ThreadPriority.BelowNormal;
        public static void Quit() => EngineHost.RequestQuit();
    }

    public static class Screen
    {
        /// <summary>
        /// Fixed at 1080 by 1920 in this stub, unlike Unity, which reports the size of the current
        /// window or device screen.
        /// </summary>
        public static int width => 1080;
        public static int height => 1920;
    }

    // Kept in PlayerPrefs.json in persistentDataPath; Save (and quitting) writes the file.
    public static class PlayerPrefs
    {
        static Dictionary<string, object> values;
        static string loadedFrom;

        static Dictionary<string, object> Values
        {
            get
            {
                var file = Path.Combine(Application.persistentDataPath, "PlayerPrefs.json");
                if (values != null && loadedFrom == file) return values;
                loadedFrom = file;
                values = File.Exists(file) ? JsonConvert.DeserializeObject<Dictionary<string, object>>(File.ReadAllText(file)) : null;
                return values ??= new Dictionary<string, object>();
            }
        }

        public static bool HasKey(string key) => Values.ContainsKey(key);
        public static int GetInt(string key, int defaultValue = 0) => Values.TryGetValue(key, out var v) && v is long n ? (int)n : defaultValue;
        public static void SetInt(string key, int value) => Values[key] = (long)value;
        public static void Save()
        {
            if (values == null) return;
            File.WriteAllText(loadedFrom, JsonConvert.SerializeObject(values, Formatting.Indented));
        }
        internal static void Unload() { values = null; loadedFrom = null; }
    }

    public static class SystemInfo
    {
        // A GUID kept in the data folder, so it is stable for that folder.
        public static string deviceUniqueIdentifier
        {
            get
            {
                // Unity derives this identifier from the device; here a new data folder gives a
                // new random GUID.
                var file = Path.Combine(Application.persistentDataPath, "device-id");
                if (!File.Exists(file)) File.WriteAllText(file, Guid.NewGuid().ToString("N"));
                return File.ReadAllText(file).Trim();
            }
        }
    }

    public static class Debug
    {
        public static void Log(object message) => Write("", message);
        /// <summary>
        /// The context object is ignored here; Unity uses it to highlight that object when the
        /// console entry is selected in the editor.
        /// </summary>
        public static void Log(object message, Object context) => Write("", message);
        public static void LogFormat(string format, params object[] args) => Write("", string.Format(format, args));
        public static void LogWarning(object message) => Write("Warning: ", message);
        public static void LogWarning(object message, Object context) => Write("Warning: ", message);
        public static void LogError(object message) => Error(message?.ToString());
        public static void LogError(object message, Object context) => Error(message?.ToString());
        public static void LogErrorFormat(string format, params object[] args) => Error(string.Format(format, args));
        public static void LogException(Exception exception) => Error(exception.ToString());

        static void Write(string level, object message) => Console.WriteLine(level + (message ?? "Null"));
        static void Error(string message)
        {
            EngineHost.Errors.Add(message);
            Write("Error: ", message);
        }
    }
}

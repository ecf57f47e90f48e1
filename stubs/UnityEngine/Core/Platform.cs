// Plain stand-in for the game engine's platform services (UnityEngine): Application, Debug, Handheld, PlayerPrefs, JsonUtility, LayerMask.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text.Json;

namespace UnityEngine
{
    public enum RuntimePlatform
    {
        IPhonePlayer = 8,
        Android = 11,
    }

    /// <summary>A player build on an Android device.</summary>
    public static class Application
    {
        /// <summary>
        /// Fixed at Android in this stub, as isEditor is fixed at false, whatever machine runs it;
        /// Unity reports the platform the player actually runs on.
        /// </summary>
        public static RuntimePlatform platform { get { return RuntimePlatform.Android; } }
        public static bool isEditor { get { return false; } }
        public static string version { get; set; } = "1.0";
        public static int targetFrameRate { get; set; } = -1;

        /// <summary>
        /// Only logs the URL in this stub; Unity hands it to the device to open.
        /// </summary>
        public static void OpenURL(string url) { Debug.Log("OpenURL " + url); }
    }

    /// <summary>Every line goes to standard error; Logged lets tests read them.</summary>
    public static class Debug
    {
        /// <summary>
        /// Always true in this stub; in Unity it is true only in the Editor and in development
        /// builds.
        /// </summary>
        public static bool isDebugBuild { get; } = true;

        public static event Action<string> Logged;

        private static void Write(string line)
        {
            Console.Error.WriteLine(line);
            Logged?.Invoke(line);
        }

        public static void Log(object message) { Write(Convert.ToString(message)); }
        public static void LogFormat(string format, params object[] args) { Write(string.Format(format, args)); }
        public static void LogError(object message) { Write("Error: " + message); }
        public static void LogErrorFormat(string format, params object[] args) { LogError(string.Format(format, args)); }
        /// <summary>One line: the exception and the frame it was thrown from.</summary>
        public static void LogException(Exception exception)
        {
            string trace = exception.StackTrace ?? "";
            int nl = trace.IndexOf('\n');
            Write("Exception: " + exception.GetType().FullName + ": " + exception.Message + " " + (nl >= 0 ? trace.Substring(0, nl) : trace).Trim());
        }
    }

    public static class Handheld
    {
        public static int VibrateCount { get; set; }

        /// <summary>
        /// Only counts the call and logs it in this stub; Unity makes the device vibrate.
        /// </summary>
        public static void Vibrate()
        {
            VibrateCount++;
            Debug.Log("Vibrate");
        }
    }

    /// <summary>Kept as a JSON file at FilePath, read on first use (and after FilePath changes), written on every change.</summary>
    public static class PlayerPrefs
    {
        private class Store
        {
            public Dictionary<string, int> ints { get; set; } = new Dictionary<string, int>();
            public Dictionary<string, float> floats { get; set; } = new Dictionary<string, float>();
            public Dictionary<string, string> strings { get; set; } = new Dictionary<string, string>();
        }

        private static string filePath = Environment.GetEnvironmentVariable("PLAYERPREFS_PATH") is string env && env != "" ? env : "playerprefs.json";
        private static Store store;

        public static string FilePath
        {
            get { return filePath; }
            set { filePath = value; store = null; }
        }

        private static Store Data
        {
            get
            {
                if (store == null)
                    store = File.Exists(filePath) ? JsonSerializer.Deserialize<Store>(File.ReadAllText(filePath)) ?? new Store() : new Store();
                return store;
            }
        }

        public static void Save()
        {
            string dir = Path.GetDirectoryName(Path.GetFullPath(filePath));
            if (!string.IsNullOrEmpty(dir)) Directory.CreateDirectory(dir);
            File.WriteAllText(filePath, JsonSerializer.Serialize(Data));
        }

        private static void Remove(string key)
        {
            Data.ints.Remove(key);
            Data.floats.Remove(key);
            Data.strings.Remove(key);
        }

        public static bool HasKey(string key) { return Data.ints.ContainsKey(key) || Data.floats.ContainsKey(key) || Data.strings.ContainsKey(key); }

        public static int GetInt(string key, int defaultValue = 0) { return Data.ints.TryGetValue(key, out int v) ? v : defaultValue; }
        public static string GetString(string key, string defaultValue = "") { return Data.strings.TryGetValue(key, out string v) ? v : defaultValue; }

        public static void SetInt(string key, int value) { Remove(key); Data.ints[key] = value; Save(); }
        public static void SetString(string key, string value) { Remove(key); Data.strings[key] = value; Save(); }

        public static void DeleteAll()
        {
            store = new Store();
            Save();
        }
    }

    /// <summary>Hands on to System.Text.Json, public fields included; enums are written as numbers, as the engine does.</summary>
    public static class JsonUtility
    {
        private static readonly JsonSerializerOptions options = new JsonSerializerOptions { IncludeFields = true };

        public static string ToJson(object obj) { return JsonSerializer.Serialize(obj, options); }
        /// <summary>
        /// Unity's JsonUtility reads and writes private [SerializeField] fields and skips
        /// properties, while System.Text.Json here skips private fields and takes public
        /// properties.
        /// </summary>
        public static T FromJson<T>(string json) { return JsonSerializer.Deserialize<T>(json, options); }
    }

    [Serializable]
    public struct LayerMask
    {
        /// <summary>Layers are the host's data (EngineHost.RegisterLayer); unknown names give -1.</summary>
        public static int NameToLayer(string layerName) { return EngineHost.NameToLayer(layerName); }
    }
}

// Stand-in for the Unity engine: application, stored preferences, input, screen, settings and platform services.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text;

namespace UnityEngine
{
    public static class Application
    {
        static string dataPath;
        public static readonly List<string> OpenedURLs = new List<string>();
        /// <summary>
        /// Fixed here. In Unity it is the player's build version.
        /// </summary>
        public static string version => "1.0";
        public static string persistentDataPath
        {
            get
            {
                if (dataPath == null)
                {
                    string env = Environment.GetEnvironmentVariable("GAME_DATA_DIR");
                    dataPath = Path.GetFullPath(string.IsNullOrEmpty(env) ? Path.Combine(AppContext.BaseDirectory, "data") : env);
                }
                Directory.CreateDirectory(dataPath);
                return dataPath;
            }
        }
        /// <summary>
        /// Only logs and records the link. Unity opens it.
        /// </summary>
        public static void OpenURL(string url) { Debug.Log("OpenURL: " + url); OpenedURLs.Add(url); }
        public static void Quit() => Host.Quit();
        internal static void Reset() { dataPath = null; OpenedURLs.Clear(); }
    }

    public static class PlayerPrefs
    {
        static Dictionary<string, object> values;
        static readonly object sync = new object();
        static string FilePath => Path.Combine(Application.persistentDataPath, "playerprefs.txt");

        static Dictionary<string, object> Values { get { if (values == null) Load(); return values; } }

        internal static void Load()
        {
            lock (sync)
            {
                values = new Dictionary<string, object>();
                if (!File.Exists(FilePath)) return;
                foreach (string line in File.ReadAllLines(FilePath))
                {
                    string[] p = line.Split('\t');
                    if (p.Length != 3) continue;
                    string key = Uri.UnescapeDataString(p[1]), v = Uri.UnescapeDataString(p[2]);
                    if (p[0] == "i") values[key] = int.Parse(v, CultureInfo.InvariantCulture);
                    else if (p[0] == "f") values[key] = float.Parse(v, CultureInfo.InvariantCulture);
                    else values[key] = v;
                }
            }
        }

        public static void Save()
        {
            lock (sync)
            {
                var sb = new StringBuilder();
                foreach (var kv in Values)
                {
                    string t = kv.Value is int ? "i" : kv.Value is float ? "f" : "s";
                    string v = kv.Value is float f ? f.ToString("R", CultureInfo.InvariantCulture) : Convert.ToString(kv.Value, CultureInfo.InvariantCulture);
                    sb.Append(t).Append('\t').Append(Uri.EscapeDataString(kv.Key)).Append('\t').Append(Uri.EscapeDataString(v)).Append('\n');
                }
                File.WriteAllText(FilePath, sb.ToString());
            }
        }

        /// <summary>
        /// Every set writes the file at once. Unity writes preferences only on Save or quit.
        /// </summary>
        static void Set(string key, object v) { lock (sync) Values[key] = v; Save(); }
        static T Get<T>(string key, T def) { lock (sync) return Values.TryGetValue(key, out object v) && v is T t ? t : def; }
        public static void SetInt(string key, int value) => Set(key, value);
        public static void SetFloat(string key, float value) => Set(key, value);
        public static void SetString(string key, string value) => Set(key, value ?? "");
        public static int GetInt(string key, int defaultValue = 0) => Get(key, defaultValue);
        public static float GetFloat(string key, float defaultValue = 0f) => Get(key, defaultValue);
        public static string GetString(string key, string defaultValue = "") => Get(key, defaultValue);
    }

    public enum TouchPhase { Began, Moved, Stationary, Ended, Canceled }

    public struct Touch
    {
        public int fingerId { get; set; }
        public Vector2 position { get; set; }
        public Vector2 deltaPosition { get; set; }
        public TouchPhase phase { get; set; }
        public Touch(int fingerId, Vector2 position, TouchPhase phase, Vector2 deltaPosition = default)
        {
            this.fingerId = fingerId; this.position = position; this.phase = phase; this.deltaPosition = deltaPosition;
        }
    }

    public enum KeyCode { Alpha0 = 48, Alpha1, Alpha2, Alpha3, Alpha4, Alpha5, Alpha6, Alpha7, Alpha8, Alpha9 }

    public static class Input
    {
        static Touch[] touchList = new Touch[0];
        static readonly bool[] down = new bool[3], up = new bool[3];
        public static int touchCount => touchList.Length;
        public static Touch[] touches => (Touch[])touchList.Clone();
        public static bool GetMouseButtonDown(int button) => button >= 0 && button < 3 && down[button];
        public static bool GetMouseButtonUp(int button) => button >= 0 && button < 3 && up[button];
        static readonly HashSet<KeyCode> keysDown = new HashSet<KeyCode>();
        public static bool GetKeyDown(KeyCode key) => keysDown.Contains(key);

        // Test and host hooks: the state stays as set until changed or Host.Reset.
        public static void SetTouches(params Touch[] list) { touchList = list ?? new Touch[0]; }
        public static void SetMouseButton(int button, bool isDown, bool isUp) { down[button] = isDown; up[button] = isUp; }
        public static void SetKeyDown(KeyCode key, bool isDown) { if (isDown) keysDown.Add(key); else keysDown.Remove(key); }
        internal static void Clear()
        {
            touchList = new Touch[0];
            keysDown.Clear();
            Array.Clear(down); Array.Clear(up);
        }
    }

    public static class Screen
    {
        public static int width { get; set; } = 1280;
        public static int height { get; set; } = 720;
        public static float dpi { get; set; } = 160;
    }

    public static class SystemInfo
    {
        public static string deviceModel { get; set; } = "PC";
    }

    public static class QualitySettings
    {
        static int level = 5;
        public static string[] names => new[] { "Fastest", "Fast", "Simple", "Good", "Beautiful", "Fantastic" };
        public static int GetQualityLevel() => level;
        public static void SetQualityLevel(int index, bool applyExpensiveChanges = true) => level = Mathf.Clamp(index, 0, names.Length - 1);
    }

    public static class RenderSettings
    {
        public static Color ambientSkyColor { get; set; }
        public static bool fog { get; set; }
        public static float fogDensity { get; set; }
        public static Color fogColor { get; set; }
        internal static void Reset() { ambientSkyColor = new Color(0.5f, 0.6f, 0.8f); fog = false; fogDensity = 0.01f; fogColor = new Color(0.5f, 0.5f, 0.5f); }
        static RenderSettings() => Reset();
    }

    public class AsyncOperation : YieldInstruction { }

    public static class Resources
    {
        /// <summary>
        /// Frees nothing here, unlike Unity.
        /// </summary>
        public static AsyncOperation UnloadUnusedAssets() => new AsyncOperation();
    }

    public static class Social
    {
        public static readonly List<(string id, double value)> Reported = new List<(string, double)>();
        public static void ReportScore(long score, string board, Action<bool> callback) => Report(board, score, callback);
        public static void ReportProgress(string achievementID, double progress, Action<bool> callback) => Report(achievementID, progress, callback);
        static void Report(string id, double value, Action<bool> callback)
        {
            Debug.Log("Social report: " + id + " = " + value.ToString(CultureInfo.InvariantCulture));
            Reported.Add((id, value));
            // No platform service is asked. Every report succeeds at once.
            callback?.Invoke(true);
        }
    }
}

namespace UnityEngine.SceneManagement
{
    // Only the namespace is used, by a using of the game's
    public static class SceneManager { }
}

// Stand-in for the Unity engine: time, logging, saved preferences, the platform, the screen and input.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;

namespace UnityEngine
{
    public static class Time
    {
        public static float deltaTime { get; internal set; }
    }

    /// <summary>Writes to standard error, so standard output stays the screen.</summary>
    public static class Debug
    {
        public static void Log(object message) { Console.Error.WriteLine(message); }
        public static void LogWarning(object message) { Console.Error.WriteLine("Warning: " + message); }
        public static void LogError(object message) { Engine.ErrorCount++; Console.Error.WriteLine("Error: " + message); }
        internal static void LogException(Exception e) { Engine.ErrorCount++; Console.Error.WriteLine("Exception: " + e); }
    }

    /// <summary>Kept in memory; loaded from and saved to a text file of key=value lines.</summary>
    public static class PlayerPrefs
    {
        static readonly Dictionary<string, string> values = new Dictionary<string, string>();
        static string path;

        public static int GetInt(string key)
        {
            return values.TryGetValue(key, out string v) && int.TryParse(v, NumberStyles.Integer, CultureInfo.InvariantCulture, out int i) ? i : 0;
        }

        public static void SetInt(string key, int value) { values[key] = value.ToString(CultureInfo.InvariantCulture); }
        public static string GetString(string key) { return values.TryGetValue(key, out string v) ? v : ""; }
        public static void SetString(string key, string value) { values[key] = value; }
        public static bool HasKey(string key) { return values.ContainsKey(key); }

        /// <summary>Reads the file at filePath, if there is one, and saves there from now on.</summary>
        public static void Load(string filePath)
        {
            path = filePath;
            values.Clear();
            if (!File.Exists(path)) return;
            foreach (string line in File.ReadAllLines(path))
            {
                int eq = line.IndexOf('=');
                if (eq > 0) values[line.Substring(0, eq)] = line.Substring(eq + 1);
            }
        }

        public static void Save()
        {
            // Until Load has given a path, Save writes nothing; Unity's PlayerPrefs save to the
            // platform's own storage.
            if (path == null) return;
            var lines = new List<string>();
            foreach (var kv in values) lines.Add(kv.Key + "=" + kv.Value);
            File.WriteAllLines(path, lines);
        }
    }

    public enum RuntimePlatform { LinuxPlayer, Android, IPhonePlayer, tvOS }

    public enum NetworkReachability { NotReachable, ReachableViaLocalAreaNetwork }

    public static class Application
    {
        /// <summary>
        /// Fixed values whatever the machine; Unity reports the platform it runs on and the current
        /// connection.
        /// </summary>
        public static RuntimePlatform platform => RuntimePlatform.LinuxPlayer;
        public static NetworkReachability internetReachability => NetworkReachability.ReachableViaLocalAreaNetwork;
    }

    public enum ScreenOrientation { Portrait }

    public static class Screen
    {
        public static int width { get; private set; } = 1080;
        public static int height { get; private set; } = 1920;
        public static ScreenOrientation orientation { get; set; }
        public static void SetResolution(int width, int height, bool fullscreen) { Screen.width = width; Screen.height = height; }
    }

    public enum KeyCode { Space }

    public enum TouchPhase { Began }

    public struct Touch
    {
        public TouchPhase phase;
    }

    /// <summary>The host sets one frame's input before the frame; touches and keys last that frame.</summary>
    public static class Input
    {
        static bool touched;
        static KeyCode? keyDown;

        public static Vector3 mousePosition { get; set; }
        public static int touchCount => touched ? 1 : 0;
        /// <summary>
        /// The index is ignored and every touch has just begun; Unity gives that touch's real phase
        /// and throws for an index out of range.
        /// </summary>
        public static Touch GetTouch(int index) { return new Touch { phase = TouchPhase.Began }; }
        public static bool GetKeyDown(KeyCode key) { return keyDown == key; }

        public static void Tap() { touched = true; }
        public static void PressKey(KeyCode key) { keyDown = key; }

        internal static void EndFrame() { touched = false; keyDown = null; }
    }
}

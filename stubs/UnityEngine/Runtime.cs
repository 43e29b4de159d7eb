// Stand-in for the Unity engine: Input, PlayerPrefs, Application, Debug and SceneManager.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public enum KeyCode { Escape, X }

    public static class Input
    {
        // Key names are lower case ("escape", "l", "x"); a key is down for the one frame after the host presses it.
        public static bool GetKeyDown(string name) { return Engine.KeyDown(name); }
        public static bool GetKeyDown(KeyCode key) { return Engine.KeyDown(key.ToString().ToLowerInvariant()); }
    }

    public static class PlayerPrefs
    {
        static readonly Dictionary<string, object> values = new Dictionary<string, object>();

        public static void SetInt(string key, int value) { values[key] = value; }
        public static int GetInt(string key) { return values.TryGetValue(key, out object v) && v is int i ? i : 0; }
        public static void SetString(string key, string value) { values[key] = value; }
        public static string GetString(string key) { return values.TryGetValue(key, out object v) && v is string s ? s : ""; }
        public static bool HasKey(string key) { return values.ContainsKey(key); }
        public static void DeleteKey(string key) { values.Remove(key); }
        internal static void DeleteAll() { values.Clear(); }
    }

    public static class Application
    {
        /// <summary>The save folder; the host sets it.</summary>
        public static string persistentDataPath { get; set; } = ".";

        public static void Quit() { Engine.QuitRequested = true; }
    }

    public static class Debug
    {
        public static void Log(object message) { Console.WriteLine(message); }
    }
}

namespace UnityEngine.SceneManagement
{
    public struct Scene
    {
        public int buildIndex;
        public string name;
    }

    public static class SceneManager
    {
        // Only requested: the load happens at the end of the frame.
        public static void LoadScene(int sceneBuildIndex) { Engine.RequestLoad(sceneBuildIndex); }

        public static Scene GetActiveScene() { return new Scene { buildIndex = Engine.ActiveScene, name = Engine.SceneName(Engine.ActiveScene) }; }
    }
}

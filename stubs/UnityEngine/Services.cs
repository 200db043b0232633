// Stand-in for the Unity engine's services: Time, Input, Application, Debug, PlayerPrefs, the scene
// manager and the event system's pointer check. Output goes to standard output.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text;
using UnityEngine.Events;

namespace UnityEngine
{
    public static class Time
    {
        public static float time { get { return (float)EngineLoop.time; } }
        public static float deltaTime { get { return EngineLoop.frameTime; } }
        public static float timeSinceLevelLoad { get { return (float)EngineLoop.levelTime; } }
    }

    public enum KeyCode { None = 0, Escape = 27, Space = 32 }

    public static class Input
    {
        public static bool GetMouseButtonDown(int button) { return button == 0 && EngineLoop.mouseDown; }
        public static bool GetKeyDown(KeyCode key) { return key != KeyCode.None && EngineLoop.keyDown == key; }
    }

    public static class Application
    {
        /// <summary>Raised once a frame, after the scripts have run and before the frame is drawn.</summary>
        public static event UnityAction onBeforeRender;

        internal static void Render() { onBeforeRender?.Invoke(); }

        internal static void ClearRenderHandlers() { onBeforeRender = null; }

        /// <summary>Ends the frame loop; PlayerPrefs are written, as the engine does on quitting.</summary>
        public static void Quit()
        {
            EngineLoop.Print("Application.Quit");
            PlayerPrefs.Save();
            EngineLoop.quit = true;
        }

        public static void OpenURL(string url) { EngineLoop.Print("OpenURL: " + url); }
    }

    public static class Debug
    {
        public static void Log(object message) { EngineLoop.Print(Convert.ToString(message, CultureInfo.InvariantCulture)); }
        public static void LogWarning(object message) { EngineLoop.Print("Warning: " + message); }
        public static void LogError(object message) { EngineLoop.Print("Error: " + message); }
    }

    /// <summary>
    /// Kept in memory and written by Save to the file that UNITY_PLAYERPREFS names (PlayerPrefs.txt in
    /// the working folder when it is unset); the next start reads it back.
    /// </summary>
    public static class PlayerPrefs
    {
        static readonly Dictionary<string, object> values = new Dictionary<string, object>();

        public static string path
        {
            get { return Environment.GetEnvironmentVariable("UNITY_PLAYERPREFS") ?? "PlayerPrefs.txt"; }
        }

        internal static void Load()
        {
            values.Clear();
            if (!File.Exists(path)) return;
            foreach (string line in File.ReadAllLines(path, Encoding.UTF8))
            {
                string[] parts = line.Split('\t');
                if (parts.Length != 3) continue;
                string key = Uri.UnescapeDataString(parts[1]), value = Uri.UnescapeDataString(parts[2]);
                values[key] = parts[0] == "i" ? (object)int.Parse(value, CultureInfo.InvariantCulture) : value;
            }
        }

        public static void Save()
        {
            var lines = new List<string>();
            foreach (var pair in values)
                lines.Add((pair.Value is int ? "i" : "s") + "\t" + Uri.EscapeDataString(pair.Key) + "\t" + Uri.EscapeDataString(Convert.ToString(pair.Value, CultureInfo.InvariantCulture)));
            File.WriteAllLines(path, lines, new UTF8Encoding(false));
        }

        public static int GetInt(string key, int defaultValue = 0) { return values.TryGetValue(key, out object v) && v is int i ? i : defaultValue; }
        public static void SetInt(string key, int value) { values[key] = value; }
        public static string GetString(string key) { return GetString(key, ""); }
        public static string GetString(string key, string defaultValue) { return values.TryGetValue(key, out object v) && v is string s ? s : defaultValue; }
        public static void SetString(string key, string value) { values[key] = value; }
    }
}

namespace UnityEngine.SceneManagement
{
    public struct Scene
    {
        public string name { get; internal set; }
    }

    public static class SceneManager
    {
        /// <summary>Loads at the end of the frame, with the builder that the host registered for that name.</summary>
        public static void LoadScene(string sceneName) { EngineLoop.pendingScene = sceneName; }

        public static Scene GetActiveScene() { return new Scene { name = EngineLoop.activeScene }; }
    }
}

namespace UnityEngine.EventSystems
{
    public class EventSystem : MonoBehaviour
    {
        public static EventSystem current { get; private set; }

        void OnEnable() { current = this; }

        /// <summary>True in a frame whose click the host made on a UI object.</summary>
        public bool IsPointerOverGameObject() { return EngineLoop.pointerOverUI; }
    }
}

namespace UnityEngine.Events
{
    public delegate void UnityAction();

    public class UnityEvent
    {
        readonly List<UnityAction> listeners = new List<UnityAction>();
        public void AddListener(UnityAction call) { listeners.Add(call); }
        public void Invoke() { foreach (UnityAction call in listeners.ToArray()) call(); }
    }
}

// The start: the host does the engine's part. It registers the three scenes, loads Splash, and runs
// frames from typed commands (see README.md) until the input ends or the game quits.
using System;
using System.Globalization;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

namespace Host
{
    public static class Player
    {
        public static void Start()
        {
            Scenes.Register();
            EngineLoop.frameTime = 1f / 60f;
            EngineLoop.Boot("Splash");
        }

        public static void Main()
        {
            Start();
            string line;
            while (!EngineLoop.quit && (line = Console.ReadLine()) != null) Command(line);
            // The engine writes PlayerPrefs when the game closes.
            if (!EngineLoop.quit) PlayerPrefs.Save();
        }

        /// <summary>Runs one typed command: wait, tap, key, click, frame or show.</summary>
        public static void Command(string line)
        {
            string[] words = line.Trim().Split(new[] { ' ' }, 2, StringSplitOptions.RemoveEmptyEntries);
            if (words.Length == 0) return;
            string argument = words.Length > 1 ? words[1].Trim() : "";
            float seconds;
            switch (words[0])
            {
                case "wait" when float.TryParse(argument, NumberStyles.Float, CultureInfo.InvariantCulture, out seconds):
                    EngineLoop.RunFor(seconds);
                    break;
                case "frame" when float.TryParse(argument, NumberStyles.Float, CultureInfo.InvariantCulture, out seconds) && seconds > 0f:
                    EngineLoop.frameTime = seconds;
                    break;
                case "tap":
                    EngineLoop.Tap();
                    EngineLoop.Frame();
                    break;
                case "key" when argument == "Space" || argument == "Escape":
                    EngineLoop.Key(argument == "Space" ? KeyCode.Space : KeyCode.Escape);
                    EngineLoop.Frame();
                    break;
                case "click":
                    Button button = FindButton(argument);
                    if (button == null)
                    {
                        EngineLoop.Print("No active button named " + argument);
                        break;
                    }
                    EngineLoop.Click(button);
                    EngineLoop.Frame();
                    break;
                case "show":
                    Show();
                    break;
                default:
                    EngineLoop.Print("Unknown command: " + line.Trim());
                    break;
            }
        }

        /// <summary>The first active button object with that name, or whose path ends with it ("SizeUpMission/CollectButton").</summary>
        public static Button FindButton(string name)
        {
            foreach (GameObject go in EngineLoop.Objects())
            {
                Button button = go.GetComponent<Button>();
                if (button != null && go.activeInHierarchy && (go.name == name || Path(go.transform).EndsWith("/" + name))) return button;
            }
            return null;
        }

        static void Show()
        {
            EngineLoop.Print("Scene: " + SceneManager.GetActiveScene().name);
            foreach (GameObject go in EngineLoop.Objects())
            {
                Text text = go.GetComponent<Text>();
                if (text != null && go.activeInHierarchy) EngineLoop.Print("  " + Path(go.transform) + ": " + text.text);
            }
        }

        public static string Path(Transform t)
        {
            return t.parent == null ? t.name : Path(t.parent) + "/" + t.name;
        }
    }
}

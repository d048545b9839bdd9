// Stand-in for the Unity engine: time, input set by the host, the log, saved preferences, the
// application and the attributes the scripts use. Not Unity's code; only what the game's scripts
// call, written from their callers.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace UnityEngine {
    public static class Time {
        internal static double now;
        public static float deltaTime { get; internal set; }
        public static float time { get { return (float)now; } }
        public static int frameCount { get; internal set; }
    }

    /// <summary>The size of the host's screen, in the units that Input.mousePosition uses.</summary>
    public static class Screen {
        public static int width { get; set; } = 1;
        public static int height { get; set; } = 1;
    }

    public enum KeyCode { None, A, D, E, I, S, W, Escape, UpArrow, DownArrow, LeftArrow, RightArrow }

    /// <summary>The host sets what is held before each frame; presses and releases follow from the
    /// frame before.</summary>
    public static class Input {
        static HashSet<KeyCode> held = new HashSet<KeyCode>(), before = new HashSet<KeyCode>();
        static bool mouse, mouseBefore;

        public static Vector3 mousePosition { get; set; }
        public static void SetKey(KeyCode key, bool down) { if (down) held.Add(key); else held.Remove(key); }
        public static void SetMouseButton(bool down) { mouse = down; }

        public static bool anyKey { get { return held.Count > 0 || mouse; } }
        public static bool GetKey(KeyCode key) { return held.Contains(key); }
        public static bool GetKeyDown(KeyCode key) { return held.Contains(key) && !before.Contains(key); }
        public static bool GetKeyUp(KeyCode key) { return !held.Contains(key) && before.Contains(key); }
        public static bool GetMouseButton(int button) { return button == 0 && mouse; }
        public static bool GetMouseButtonDown(int button) { return button == 0 && mouse && !mouseBefore; }
        public static bool GetMouseButtonUp(int button) { return button == 0 && !mouse && mouseBefore; }

        internal static void EndFrame() {
            before = new HashSet<KeyCode>(held);
            mouseBefore = mouse;
        }
    }

    /// <summary>The player's log, on standard error.</summary>
    public static class Debug {
        public static void Log(object message) { Console.Error.WriteLine(message); }
        public static void LogWarning(object message) { Console.Error.WriteLine("Warning: " + message); }
        public static void LogError(object message) { Console.Error.WriteLine("Error: " + message); }
    }

    /// <summary>Editor drawing: compiles and does nothing.</summary>
    public static class Gizmos {
        public static Color color { get; set; }
        public static void DrawLine(Vector3 from, Vector3 to) { }
        public static void DrawCube(Vector3 center, Vector3 size) { }
        public static void DrawWireCube(Vector3 center, Vector3 size) { }
    }

    /// <summary>Kept in a text file, one "key value" a line, so that progress outlives the program.</summary>
    public static class PlayerPrefs {
        static Dictionary<string, int> values;
        static string file = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData, Environment.SpecialFolderOption.Create), "dungeon", "PlayerPrefs.txt");

        public static string path { get { return file; } set { file = value; values = null; } }

        static Dictionary<string, int> Values {
            get {
                if (values == null)
                    values = File.Exists(file)
                        ? File.ReadAllLines(file).Select(l => l.Split(' ')).ToDictionary(p => p[0], p => int.Parse(p[1]))
                        : new Dictionary<string, int>();
                return values;
            }
        }

        public static int GetInt(string key, int defaultValue = 0) { return Values.TryGetValue(key, out int v) ? v : defaultValue; }
        public static void SetInt(string key, int value) { Values[key] = value; Save(); }
        public static void DeleteAll() { Values.Clear(); Save(); }

        static void Save() {
            Directory.CreateDirectory(Path.GetDirectoryName(Path.GetFullPath(file)));
            File.WriteAllLines(file, Values.Select(p => p.Key + " " + p.Value));
        }
    }

    public static class Application {
        public static bool isEditor { get { return false; } }
        /// <summary>The host ends the program when this is raised.</summary>
        public static event Action quitting;
        public static void Quit() { quitting?.Invoke(); }
    }

    [AttributeUsage(AttributeTargets.Field)] public sealed class SerializeField : Attribute { }
    [AttributeUsage(AttributeTargets.Field)] public sealed class HideInInspector : Attribute { }
    [AttributeUsage(AttributeTargets.Field)] public sealed class TooltipAttribute : Attribute { public TooltipAttribute(string tooltip) { } }
    [AttributeUsage(AttributeTargets.Class)] public sealed class ExecuteInEditMode : Attribute { }
    [AttributeUsage(AttributeTargets.Class)] public sealed class RequireComponent : Attribute { public RequireComponent(Type type) { } }
}

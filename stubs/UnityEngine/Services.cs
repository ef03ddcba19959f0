// Stand-in for Unity static services: Time, Debug, Application, Screen, PlayerPrefs, Input.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text;

namespace UnityEngine
{
    public class Time
    {
        /// <summary>
        /// Both values come from Engine's frame step and frame count rather than from the clock as
        /// in Unity, so realtimeSinceStartup is frames times that step, not real time.
        /// </summary>
        public static float deltaTime => Engine.frame_step;
        public static float realtimeSinceStartup => Engine.frames * Engine.frame_step;
    }

    public static class Debug
    {
        public static void Log(object message) { Console.Out.WriteLine(message ?? "Null"); }
        /// <summary>
        /// Writes to standard output exactly as Log does, unlike Unity, which records the message
        /// as an error.
        /// </summary>
        public static void LogError(object message) { Console.Out.WriteLine(message ?? "Null"); }
    }

    public enum RuntimePlatform { OSXEditor = 0, OSXPlayer = 1, WindowsPlayer = 2, WindowsEditor = 7, IPhonePlayer = 8, Android = 11, LinuxPlayer = 13, LinuxEditor = 16, WebGLPlayer = 17 }

    public sealed class Application
    {
        /// <summary>
        /// Always LinuxPlayer in this stub, whatever the machine, unlike Unity, which reports the
        /// platform it runs on.
        /// </summary>
        public static RuntimePlatform platform => RuntimePlatform.LinuxPlayer;
        public static int targetFrameRate { get; set; } = -1;
        // Sends OnApplicationQuit to the scripts of active objects; the host ends its loop.
        public static void Quit() { Engine.quit(); }
        public static void OpenURL(string url) { Console.Out.WriteLine("OpenURL " + url); }
        public static void LoadLevel(string name) { Engine.load_scene(name); }
    }

    public sealed class Screen
    {
        /// <summary>
        /// The size is fixed at 1280 by 720, and setting fullScreen changes nothing, unlike Unity,
        /// where these follow the real window.
        /// </summary>
        public static int width => 1280;
        public static int height => 720;
        public static float dpi => 96;
        public static bool fullScreen { get; set; } = true;
    }

    // Kept in memory; Save writes them to the file named by env PLAYERPREFS (default
    // playerprefs.txt in the current folder), one "kind<TAB>key<TAB>value" a line, escaped.
    public sealed class PlayerPrefs
    {
        static readonly Dictionary<string, object> values = new Dictionary<string, object>();
        static PlayerPrefs() { load(); }
        static string path => Environment.GetEnvironmentVariable("PLAYERPREFS") is string p && p != "" ? p : "playerprefs.txt";

        public static void SetInt(string key, int value) { values[key] = value; }
        public static void SetString(string key, string value) { values[key] = value ?? ""; }
        public static int GetInt(string key) => GetInt(key, 0);
        public static int GetInt(string key, int defaultValue) => values.TryGetValue(key, out object v) && v is int i ? i : defaultValue;
        public static string GetString(string key) => values.TryGetValue(key, out object v) && v is string s ? s : "";
        public static void Save()
        {
            var sb = new StringBuilder();
            foreach (KeyValuePair<string, object> e in values)
                sb.Append(e.Value is int ? "i\t" : "s\t").Append(escape(e.Key)).Append('\t').Append(escape(Convert.ToString(e.Value, CultureInfo.InvariantCulture))).Append('\n');
            File.WriteAllText(path, sb.ToString(), new UTF8Encoding(false));
        }

        internal static void load()
        {
            values.Clear();
            if (!File.Exists(path)) return;
            foreach (string line in File.ReadAllText(path, Encoding.UTF8).Split('\n'))
            {
                string[] f = line.Split('\t');
                if (f.Length != 3) continue;
                string key = unescape(f[1]), value = unescape(f[2]);
                if (f[0] == "i") values[key] = int.Parse(value, CultureInfo.InvariantCulture);
                else values[key] = value;
            }
        }

        static string escape(string s) => s.Replace("\\", "\\\\").Replace("\t", "\\t").Replace("\n", "\\n").Replace("\r", "\\r");
        static string unescape(string s)
        {
            var sb = new StringBuilder();
            for (int i = 0; i < s.Length; i++)
            {
                if (s[i] != '\\' || i + 1 == s.Length) { sb.Append(s[i]); continue; }
                char c = s[++i];
                sb.Append(c == 't' ? '\t' : c == 'n' ? '\n' : c == 'r' ? '\r' : c);
            }
            return sb.ToString();
        }
    }

    public enum KeyCode
    {
        None = 0, Backspace = 8, Tab = 9, Return = 13, Escape = 27, Space = 32,
        Alpha0 = 48, Alpha1 = 49, Alpha2 = 50, Alpha3 = 51, Alpha4 = 52, Alpha5 = 53, Alpha6 = 54, Alpha7 = 55, Alpha8 = 56, Alpha9 = 57,
        A = 97, B = 98, C = 99, D = 100, E = 101, F = 102, G = 103, H = 104, I = 105, J = 106, K = 107, L = 108, M = 109,
        N = 110, O = 111, P = 112, Q = 113, R = 114, S = 115, T = 116, U = 117, V = 118, W = 119, X = 120, Y = 121, Z = 122,
        UpArrow = 273, DownArrow = 274, RightArrow = 275, LeftArrow = 276,
        F1 = 282, F2 = 283, F3 = 284, F4 = 285, F5 = 286, F6 = 287, F7 = 288, F8 = 289, F9 = 290, F10 = 291, F11 = 292, F12 = 293,
        RightShift = 303, LeftShift = 304, RightControl = 305, LeftControl = 306,
        Mouse0 = 323, Mouse1 = 324, Mouse2 = 325,
    }

    public struct Touch
    {
        public Vector2 position { get; set; }
    }

    // Set by the host before each frame; a key or button is "down" in the first frame it is held.
    public class Input
    {
        static readonly HashSet<KeyCode> keys = new HashSet<KeyCode>(), keys_before = new HashSet<KeyCode>();
        static readonly HashSet<string> buttons = new HashSet<string>(), buttons_before = new HashSet<string>();
        static readonly Dictionary<string, float> axes = new Dictionary<string, float>();
        static bool mouse_held;
        static Vector3 mouse;
        static Touch[] touch_list = new Touch[0];

        public static void set_key(KeyCode key, bool held) { if (held) keys.Add(key); else keys.Remove(key); }
        public static void set_button(string name, bool held) { if (held) buttons.Add(name); else buttons.Remove(name); }
        public static void set_axis(string name, float value) { axes[name] = value; }
        public static void set_mouse(Vector3 position, bool held) { mouse = position; mouse_held = held; }
        public static void clear()
        {
            keys.Clear(); keys_before.Clear(); buttons.Clear(); buttons_before.Clear(); axes.Clear();
            mouse_held = false; mouse = Vector3.zero; touch_list = new Touch[0];
        }
        // End of frame: what is held now is no longer "down".
        internal static void settle()
        {
            keys_before.Clear(); keys_before.UnionWith(keys);
            buttons_before.Clear(); buttons_before.UnionWith(buttons);
        }

        public static float GetAxis(string axisName) => axes.TryGetValue(axisName, out float v) ? v : 0;
        public static bool GetButton(string buttonName) => buttons.Contains(buttonName);
        public static bool GetButtonDown(string buttonName) => buttons.Contains(buttonName) && !buttons_before.Contains(buttonName);
        public static bool GetKey(KeyCode key) => keys.Contains(key);
        public static bool GetKeyDown(KeyCode key) => keys.Contains(key) && !keys_before.Contains(key);
        /// <summary>
        /// Only button 0 can ever be held here, so buttons 1 and 2 always read false, unlike Unity,
        /// which reports each mouse button.
        /// </summary>
        public static bool GetMouseButton(int button) => button == 0 && mouse_held;
        public static Vector3 mousePosition => mouse;
        public static int touchCount => touch_list.Length;
        // The host sets the touches here (the name set_touches is taken by this property).
        public static Touch[] touches { get => (Touch[])touch_list.Clone(); set => touch_list = value ?? new Touch[0]; }
    }
}

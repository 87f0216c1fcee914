// Stand-in for Unity (UnityEngine): only the members that the project calls, with plain behaviour.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;

namespace UnityEngine
{
    public struct Vector2
    {
        public float x, y;
        public Vector2(float x, float y) { this.x = x; this.y = y; }
        public static Vector2 zero { get { return new Vector2(0, 0); } }
    }

    public struct Vector3Int
    {
        public int x, y, z;
        public Vector3Int(int x, int y, int z) { this.x = x; this.y = y; this.z = z; }
    }

    public struct Rect
    {
        public float x, y, width, height;
        public Rect(float x, float y, float width, float height) { this.x = x; this.y = y; this.width = width; this.height = height; }
        public bool Contains(Vector2 p) { return p.x >= x && p.x < x + width && p.y >= y && p.y < y + height; }
    }

    public static class Mathf
    {
        public static int RoundToInt(float f) { return (int)Math.Round(f); }
        public static int Max(int a, int b) { return Math.Max(a, b); }
        public static int Clamp(int v, int min, int max) { return v < min ? min : v > max ? max : v; }
        public static float Clamp(float v, float min, float max) { return v < min ? min : v > max ? max : v; }
        public static float Clamp01(float v) { return Clamp(v, 0f, 1f); }
    }

    public static class Time
    {
        /// <summary>
        /// Counts from the first use of Time in this stub, whereas Unity counts from the start of
        /// the application.
        /// </summary>
        static readonly Stopwatch Clock = Stopwatch.StartNew();
        public static float realtimeSinceStartup { get { return (float)Clock.Elapsed.TotalSeconds; } }
    }

    public enum SystemLanguage { English, French }

    public static class Application
    {
        /// <summary>The language of the machine's user interface.</summary>
        public static SystemLanguage systemLanguage
        {
            // Any UI language other than French gives English here, while Unity reports each
            // supported language by its own value.
            get { return CultureInfo.CurrentUICulture.TwoLetterISOLanguageName == "fr" ? SystemLanguage.French : SystemLanguage.English; }
        }
    }

    public static class Debug
    {
        public static void LogError(object message) { Console.WriteLine("[Error  :Unity] " + message); }
    }

    public enum KeyCode { None, Backspace, Return, KeypadEnter, Escape }

    public enum EventType { MouseDown, MouseUp, MouseDrag, KeyDown, ScrollWheel, Repaint, Layout, Used }

    public class Event
    {
        public static Event current;
        public EventType type;
        public Vector2 mousePosition, delta;
        public int button;
        public KeyCode keyCode;
        public char character;
        public void Use() { type = EventType.Used; }
    }

    public class GUIStyle
    {
        public string name;
    }

    public class GUISkin
    {
        readonly Dictionary<string, GUIStyle> _styles = new Dictionary<string, GUIStyle>();
        public GUIStyle GetStyle(string name)
        {
            // Any name yields a style, created on first request, whereas a Unity skin only finds
            // the styles it defines.
            if (!_styles.TryGetValue(name, out GUIStyle style)) _styles[name] = style = new GUIStyle { name = name };
            return style;
        }
    }

    /// <summary>
    /// Immediate-mode drawing. Nothing is rendered: each call is kept in Drawn (kind, screen rect
    /// and text), the kind being the style's name, or the method's for an unstyled box.
    /// </summary>
    public static class GUI
    {
        public static bool enabled = true;
        public static readonly GUISkin skin = new GUISkin();
        public static readonly List<(string kind, Rect rect, string text)> Drawn = new List<(string, Rect, string)>();
        static readonly Stack<Vector2> Groups = new Stack<Vector2>();
        static Vector2 _origin;

        static void Draw(string kind, Rect r, string text) { Drawn.Add((kind, new Rect(r.x + _origin.x, r.y + _origin.y, r.width, r.height), text)); }
        public static void Label(Rect position, string text, GUIStyle style) { Draw(style.name, position, text); }
        public static void Box(Rect position, string text) { Draw("box", position, text); }
        public static void Box(Rect position, string text, GUIStyle style) { Draw(style.name, position, text); }

        /// <summary>A group moves the origin of the drawing and of the event's mouse position.</summary>
        public static void BeginGroup(Rect position)
        {
            // Only the offset is applied and nothing outside the group is clipped, unlike Unity.
            Groups.Push(_origin);
            Shift(position.x, position.y);
        }

        public static void EndGroup()
        {
            Vector2 outer = Groups.Pop();
            Shift(outer.x - _origin.x, outer.y - _origin.y);
        }

        static void Shift(float dx, float dy)
        {
            _origin = new Vector2(_origin.x + dx, _origin.y + dy);
            if (Event.current != null)
                Event.current.mousePosition = new Vector2(Event.current.mousePosition.x - dx, Event.current.mousePosition.y - dy);
        }
    }

    /// <summary>Kept in a file of the working folder, written by Save.</summary>
    public static class PlayerPrefs
    {
        const string File = "PlayerPrefs.txt";
        static Dictionary<string, string> _values;

        static Dictionary<string, string> Values
        {
            get
            {
                if (_values == null)
                {
                    _values = new Dictionary<string, string>();
                    if (System.IO.File.Exists(File))
                        foreach (string line in System.IO.File.ReadAllLines(File))
                            _values[line.Substring(0, line.IndexOf('\t'))] = line.Substring(line.IndexOf('\t') + 1);
                }
                return _values;
            }
        }

        public static string GetString(string key, string defaultValue) { return Values.TryGetValue(key, out string v) ? v : defaultValue; }
        public static void SetString(string key, string value) { Values[key] = value; }
        /// <summary>
        /// Integers are kept as text beside strings, so GetInt parses any string stored under the
        /// key, whereas Unity keeps the two types apart.
        /// </summary>
        public static int GetInt(string key, int defaultValue) { return int.TryParse(GetString(key, ""), out int v) ? v : defaultValue; }
        public static void SetInt(string key, int value) { Values[key] = value.ToString(); }

        public static void Save()
        {
            var lines = new List<string>();
            foreach (var pair in Values) lines.Add(pair.Key + "\t" + pair.Value);
            System.IO.File.WriteAllLines(File, lines);
        }
    }

    public class MonoBehaviour
    {
        public MonoBehaviour(IntPtr pointer) { }
    }
}

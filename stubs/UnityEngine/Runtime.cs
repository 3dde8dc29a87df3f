// Stand-in for Unity's runtime services: yield instructions, Time, Application, Debug, Input,
// PlayerPrefs (kept in a file under persistentDataPath), Screen, ScreenCapture, Resources and the
// script attributes.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text.Json;

namespace UnityEngine
{
    /// <summary>
    /// Imitates Unity's runtime services on top of fields kept in Engine. Time reads its clock and
    /// frame values from there. Input turns the presses queued by Press into the key set of the
    /// next frame when NextFrame runs. PlayerPrefs reloads its JSON file whenever the persistent
    /// data path changes.
    /// </summary>
    public class YieldInstruction { }

    public sealed class Coroutine : YieldInstruction
    {
        internal MonoBehaviour m_Owner;
        internal System.Collections.IEnumerator m_Root;
        internal readonly Stack<System.Collections.IEnumerator> m_Stack = new Stack<System.Collections.IEnumerator>();
        internal object m_Wait;
        internal bool m_Done;
        internal string m_MethodName;
        internal double m_ResumeAt;
        internal int m_ResumeFrame;
    }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal readonly float m_Seconds;
        public WaitForSeconds(float seconds) { m_Seconds = seconds; }
    }

    public sealed class WaitForFixedUpdate : YieldInstruction { }
    public sealed class WaitForEndOfFrame : YieldInstruction { }

    public abstract class CustomYieldInstruction : System.Collections.IEnumerator
    {
        public abstract bool keepWaiting { get; }
        public object Current { get { return null; } }
        public bool MoveNext() { return keepWaiting; }
        public virtual void Reset() { }
    }

    public class WaitForSecondsRealtime : CustomYieldInstruction
    {
        readonly double m_End;
        public WaitForSecondsRealtime(float time) { m_End = Time.realtimeSinceStartup + time; }
        public override bool keepWaiting { get { return Time.realtimeSinceStartup < m_End; } }
    }

    public sealed class WaitUntil : CustomYieldInstruction
    {
        readonly Func<bool> m_Predicate;
        public WaitUntil(Func<bool> predicate) { m_Predicate = predicate; }
        public override bool keepWaiting { get { return !m_Predicate(); } }
    }

    public sealed class WaitWhile : CustomYieldInstruction
    {
        readonly Func<bool> m_Predicate;
        public WaitWhile(Func<bool> predicate) { m_Predicate = predicate; }
        public override bool keepWaiting { get { return m_Predicate(); } }
    }

    public class AsyncOperation : YieldInstruction
    {
        internal volatile bool m_Done;
        public bool isDone { get { return m_Done; } }
        public float progress { get { return m_Done ? 1f : 0f; } }
    }

    public static class Time
    {
        public static float time { get { return (float)Engine.s_Time; } }
        public static float deltaTime { get { return Engine.s_InFixed ? Engine.FixedDelta : (float)Engine.s_DeltaTime; } }
        /// <summary>
        /// The setter is ignored, unlike Unity; the fixed step always comes from Engine.FixedDelta.
        /// </summary>
        public static float fixedDeltaTime { get { return Engine.FixedDelta; } set { } }
        public static float fixedTime { get { return (float)Engine.s_FixedTime; } }
        public static float unscaledTime { get { return (float)Engine.s_UnscaledTime; } }
        public static float unscaledDeltaTime { get { return (float)Engine.s_DeltaTime; } }
        public static float timeSinceLevelLoad { get { return (float)(Engine.s_Time - Engine.s_SceneStart); } }
        public static int frameCount { get { return Engine.s_FrameCount; } }
        public static float timeScale { get { return Engine.s_TimeScale; } set { Engine.s_TimeScale = value; } }

        public static float realtimeSinceStartup
        {
            get { return (float)(Engine.RealTime ? Engine.Clock() : Engine.s_RealTime); }
        }
    }

    public enum NetworkReachability { NotReachable, ReachableViaCarrierDataNetwork, ReachableViaLocalAreaNetwork }
    public enum RuntimePlatform { Android, LinuxPlayer, WindowsPlayer, OSXPlayer }

    public static class Application
    {
        static string s_Persistent;

        /// <summary>From UNITY_PERSISTENT_DATA_PATH, else a folder of the user's.</summary>
        public static string persistentDataPath
        {
            get
            {
                string p = Environment.GetEnvironmentVariable("UNITY_PERSISTENT_DATA_PATH");
                if (string.IsNullOrEmpty(p))
                    p = s_Persistent ?? (s_Persistent = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "unity3d", "Game"));
                Directory.CreateDirectory(p);
                return p;
            }
        }

        public static string dataPath { get { return AppContext.BaseDirectory.TrimEnd('/'); } }
        /// <summary>
        /// Fixed values: the stub always reports an Android mobile device on a local network with
        /// version "5.0", whatever it runs on.
        /// </summary>
        public static NetworkReachability internetReachability { get { return NetworkReachability.ReachableViaLocalAreaNetwork; } }
        public static RuntimePlatform platform { get { return RuntimePlatform.Android; } }
        public static bool isMobilePlatform { get { return true; } }
        public static string version { get { return "5.0"; } }
        public static void OpenURL(string url) { Engine.OpenUrl(url); }

        /// <summary>
        /// Does not end the process, unlike Unity; it saves the prefs, sets Engine.QuitRequested
        /// for the host and logs the call.
        /// </summary>
        public static void Quit()
        {
            PlayerPrefs.Save();
            Engine.QuitRequested = true;
            Debug.Log("Application.Quit");
        }
    }

    public static class Debug
    {
        static readonly object s_Lock = new object();

        internal static void Write(string level, string message)
        {
            string line = level == null ? message : level + ": " + message;
            lock (s_Lock)
            {
                Engine.Log.Add(line);
                Console.WriteLine(line);
            }
        }

        static string Text(object m) { return m == null ? "Null" : m.ToString(); }

        public static void Log(object message) { Write(null, Text(message)); }
        public static void Log(object message, Object context) { Write(null, Text(message)); }
        public static void LogFormat(string format, params object[] args) { Write(null, string.Format(format, args)); }
        public static void LogWarning(object message) { Write("Warning", Text(message)); }
        public static void LogWarning(object message, Object context) { Write("Warning", Text(message)); }
        public static void LogError(object message) { Write("Error", Text(message)); }
        public static void LogError(object message, Object context) { Write("Error", Text(message)); }
        public static void LogException(Exception e) { Engine.LogException(e); }
        public static void DrawRay(Vector3 start, Vector3 dir) { }
        public static void DrawRay(Vector3 start, Vector3 dir, Color color) { }
        public static void DrawLine(Vector3 start, Vector3 end) { }
        public static void DrawLine(Vector3 start, Vector3 end, Color color) { }
    }

    public enum KeyCode
    {
        None, Backspace, Tab, Return, Escape, Space, Delete,
        UpArrow, DownArrow, RightArrow, LeftArrow,
        A, B, C, D, E, F, G, H, I, J, K, L, M, N, O, P, Q, R, S, T, U, V, W, X, Y, Z,
        Alpha0, Alpha1, Alpha2, Alpha3, Alpha4, Alpha5, Alpha6, Alpha7, Alpha8, Alpha9,
        JoystickButton0, JoystickButton1, JoystickButton2, JoystickButton3, JoystickButton4, JoystickButton5,
        JoystickButton6, JoystickButton7, JoystickButton8, JoystickButton9, Menu
    }

    /// <summary>Fed by the host (and the tests) through Press: one press, seen during the next frame.</summary>
    public static class Input
    {
        static readonly HashSet<string> s_Pending = new HashSet<string>();
        static HashSet<string> s_Down = new HashSet<string>();
        static readonly Dictionary<string, float> s_Axes = new Dictionary<string, float>();
        static readonly Dictionary<string, string> s_KeyButtons = new Dictionary<string, string>
        {
            { "escape", "Cancel" }, { "return", "Submit" }, { "space", "Jump" }
        };

        internal static void Reset() { s_Pending.Clear(); s_Down.Clear(); }

        internal static string KeyName(KeyCode k)
        {
            switch (k)
            {
                case KeyCode.UpArrow: return "up";
                case KeyCode.DownArrow: return "down";
                case KeyCode.LeftArrow: return "left";
                case KeyCode.RightArrow: return "right";
                case KeyCode.Menu: return "menu";
            }
            string s = k.ToString();
            if (s.StartsWith("Alpha")) return s.Substring(5);
            if (s.StartsWith("JoystickButton")) return "joystick button " + s.Substring(14);
            return s.ToLowerInvariant();
        }

        /// <summary>
        /// A KeyCode name (Escape, Return, UpArrow, J), a key name ("up", "joystick 1 button 0") or a virtual
        /// button (Cancel, Submit, Jump, xButton, UTurn, Petard). Keys press their default buttons too.
        /// </summary>
        public static void Press(string what)
        {
            KeyCode k;
            string key = null;
            if (Enum.TryParse(what, true, out k) && !what.All(char.IsDigit)) key = KeyName(k);
            else if (what.Length == 1 || what.Contains(" ") || what == what.ToLowerInvariant()) key = what.ToLowerInvariant();
            if (key == null) { s_Pending.Add("button:" + what); return; }
            s_Pending.Add(key);
            string b;
            if (s_KeyButtons.TryGetValue(key, out b)) s_Pending.Add("button:" + b);
            if (key.StartsWith("joystick ") && key.Contains(" button ")) s_Pending.Add("joystick button " + key.Substring(key.LastIndexOf(' ') + 1));
        }

        internal static void NextFrame()
        {
            s_Down = new HashSet<string>(s_Pending);
            s_Pending.Clear();
            // Axes jump straight to -1, 0 or 1 from this frame's arrow keys, with no smoothing as
            // in Unity's GetAxis; up wins over down and right over left.
            s_Axes["Vertical"] = s_Down.Contains("up") ? 1f : s_Down.Contains("down") ? -1f : 0f;
            s_Axes["Horizontal"] = s_Down.Contains("right") ? 1f : s_Down.Contains("left") ? -1f : 0f;
        }

        public static bool GetKeyDown(string name) { return s_Down.Contains(name.ToLowerInvariant()); }
        public static bool GetKeyDown(KeyCode key) { return s_Down.Contains(KeyName(key)); }
        /// <summary>
        /// No held state is kept, so GetKey equals GetKeyDown, and GetKeyUp and GetButtonUp always
        /// return false, unlike Unity.
        /// </summary>
        public static bool GetKey(string name) { return GetKeyDown(name); }
        public static bool GetKey(KeyCode key) { return GetKeyDown(key); }
        public static bool GetKeyUp(string name) { return false; }
        public static bool GetKeyUp(KeyCode key) { return false; }
        public static bool GetButtonDown(string buttonName) { return s_Down.Contains("button:" + buttonName); }
        public static bool GetButton(string buttonName) { return GetButtonDown(buttonName); }
        public static bool GetButtonUp(string buttonName) { return false; }

        public static float GetAxis(string axisName)
        {
            float v;
            return s_Axes.TryGetValue(axisName, out v) ? v : 0f;
        }

        public static bool anyKeyDown { get { return s_Down.Count > 0; } }
        /// <summary>
        /// Always 0, because touches are never simulated.
        /// </summary>
        public static int touchCount { get { return 0; } }
    }

    /// <summary>Real persistence: a JSON file under Application.persistentDataPath.</summary>
    public static class PlayerPrefs
    {
        static Dictionary<string, object> s_Values = new Dictionary<string, object>();
        static string s_Path;
        static bool s_Dirty;

        static string FilePath { get { return Path.Combine(Application.persistentDataPath, "PlayerPrefs.json"); } }

        internal static void Reload()
        {
            s_Values = new Dictionary<string, object>();
            s_Path = FilePath;
            s_Dirty = false;
            if (!File.Exists(s_Path)) return;
            using (JsonDocument doc = JsonDocument.Parse(File.ReadAllText(s_Path)))
                foreach (JsonProperty p in doc.RootElement.EnumerateObject())
                {
                    JsonElement t = p.Value.GetProperty("t"), v = p.Value.GetProperty("v");
                    switch (t.GetString())
                    {
                        case "int": s_Values[p.Name] = v.GetInt32(); break;
                        case "float": s_Values[p.Name] = v.GetSingle(); break;
                        default: s_Values[p.Name] = v.GetString(); break;
                    }
                }
        }

        static void EnsureLoaded() { if (s_Path != FilePath) Reload(); }

        static void Set(string key, object value)
        {
            EnsureLoaded();
            s_Values[key] = value;
            s_Dirty = true;
            // Each Set, DeleteKey and DeleteAll writes the file at once, unlike Unity, which
            // writes only on Save or on quit.
            Save();
        }

        public static void Save()
        {
            if (!s_Dirty || s_Path == null) return;
            Dictionary<string, object> o = new Dictionary<string, object>();
            foreach (KeyValuePair<string, object> kv in s_Values)
                o[kv.Key] = new Dictionary<string, object> { { "t", kv.Value is int ? "int" : kv.Value is float ? "float" : "string" }, { "v", kv.Value } };
            File.WriteAllText(s_Path, JsonSerializer.Serialize(o));
            s_Dirty = false;
        }

        static T Get<T>(string key, T defaultValue)
        {
            EnsureLoaded();
            object v;
            return s_Values.TryGetValue(key, out v) && v is T ? (T)v : defaultValue;
        }

        public static void SetInt(string key, int value) { Set(key, value); }
        public static void SetFloat(string key, float value) { Set(key, value); }
        public static void SetString(string key, string value) { Set(key, value ?? ""); }
        public static int GetInt(string key) { return Get(key, 0); }
        public static int GetInt(string key, int defaultValue) { return Get(key, defaultValue); }
        public static float GetFloat(string key) { return Get(key, 0f); }
        public static float GetFloat(string key, float defaultValue) { return Get(key, defaultValue); }
        public static string GetString(string key) { return Get(key, ""); }
        public static string GetString(string key, string defaultValue) { return Get(key, defaultValue); }
        public static bool HasKey(string key) { EnsureLoaded(); return s_Values.ContainsKey(key); }
        public static void DeleteKey(string key) { EnsureLoaded(); if (s_Values.Remove(key)) { s_Dirty = true; Save(); } }
        public static void DeleteAll() { EnsureLoaded(); s_Values.Clear(); s_Dirty = true; Save(); }
    }

    public sealed class SleepTimeout
    {
        public const int NeverSleep = -1;
        public const int SystemSetting = -2;
    }

    public static class Screen
    {
        /// <summary>
        /// Fixed at 1920 by 1080, whatever display the host has.
        /// </summary>
        public static int width { get { return 1920; } }
        public static int height { get { return 1080; } }
        public static int sleepTimeout { get; set; }
    }

    public static class ScreenCapture
    {
        static readonly byte[] s_BlankPng = Convert.FromBase64String(
            "iVBORw0KGgoAAAANSUhEUgAAAAEAAAABCAYAAAAfFcSJAAAADUlEQVR42mP8z8DwHwAFBQIAX8jx0gAAAABJRU5ErkJggg==");

        /// <summary>Writes a blank PNG (nothing is rendered here).</summary>
        public static void CaptureScreenshot(string filename)
        {
            string p = Path.IsPathRooted(filename) ? filename : Path.Combine(Application.persistentDataPath, filename);
            File.WriteAllBytes(p, s_BlankPng);
        }
    }

    /// <summary>What the host registered under a path, else a blank asset.</summary>
    public static class Resources
    {
        static readonly Dictionary<string, Object> s_Assets = new Dictionary<string, Object>();

        internal static void Reset() { s_Assets.Clear(); }

        /// <summary>Stand-in only: the host's way to put an asset (a prefab, a sprite) under Resources.</summary>
        public static void Register(string path, Object asset) { s_Assets[path] = asset; }

        public static Object Load(string path)
        {
            Object o;
            return s_Assets.TryGetValue(path, out o) ? o : null;
        }

        public static T Load<T>(string path) where T : Object
        {
            Object o;
            if (s_Assets.TryGetValue(path, out o)) return o as T;
            // Unlike Unity, which returns null for a missing path, an unregistered GameObject path
            // gives a prefab from Engine.Prefab, and any other type with a public parameterless
            // constructor gives a blank asset named after the path.
            if (typeof(T) == typeof(GameObject)) return Engine.Prefab(path, g => { }) as T;
            if (typeof(T).IsAbstract || typeof(T).GetConstructor(Type.EmptyTypes) == null) return null;
            T blank = (T)Activator.CreateInstance(typeof(T));
            blank.name = path;
            return blank;
        }
    }

    public sealed class AddComponentMenu : Attribute
    {
        public AddComponentMenu(string menuName) { }
    }

    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public sealed class RequireComponent : Attribute
    {
        internal readonly Type m_Type0, m_Type1;
        public RequireComponent(Type requiredComponent) { m_Type0 = requiredComponent; }
        public RequireComponent(Type requiredComponent, Type requiredComponent2) { m_Type0 = requiredComponent; m_Type1 = requiredComponent2; }
    }

    [AttributeUsage(AttributeTargets.Field)]
    public sealed class HideInInspector : Attribute { }

    [AttributeUsage(AttributeTargets.Field)]
    public sealed class SerializeField : Attribute { }

    public abstract class PropertyAttribute : Attribute { }

    [AttributeUsage(AttributeTargets.Field)]
    public sealed class RangeAttribute : PropertyAttribute
    {
        public readonly float min, max;
        public RangeAttribute(float min, float max) { this.min = min; this.max = max; }
    }

    [AttributeUsage(AttributeTargets.Field)]
    public sealed class HeaderAttribute : PropertyAttribute
    {
        public HeaderAttribute(string header) { }
    }

    [AttributeUsage(AttributeTargets.Field)]
    public sealed class TooltipAttribute : PropertyAttribute
    {
        public TooltipAttribute(string tooltip) { }
    }
}

// The player's actions, one a line: what the scene's buttons, fields, keys and the sensor deliver to
// the game (see README). Used by the host's Program and by the tests.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.UI;
using com.tordalor.running.xiaomimiband;

namespace Host
{
    /// <summary>
    /// Turns one text line into an action on the running scene (a reflected call or assignment, a
    /// key, sensor values, a Flic press, a belt move, a wait, a dump) and then prints what changed
    /// on screen. Between commands it keeps one piece of shared state, the s_Screen snapshot.
    /// </summary>
    public static class Commands
    {
        /// <summary>
        /// Printed after an unknown command and after a value that can't be parsed, so it lists
        /// every command word that Run accepts.
        /// </summary>
        public const string Usage =
            "call <object> <Component>.<method> [args] | set <object> <Component>.<field> <value> | key <KeyCode or button> | " +
            "sensor <speed m/s> [heart rate] [cadence] | flic click|double|hold | belt [jump|squat|turn] | wait <seconds> | show <object>";

        /// <summary>Runs one command line.</summary>
        public static void Execute(string line)
        {
            line = line.Trim();
            if (line.Length == 0 || line.StartsWith("#")) return;
            // Splits on any whitespace into at most two words, so "set Settings
            // SettingsScript.ftpTxt 250" gives the command "set" and the rest "Settings
            // SettingsScript.ftpTxt 250" kept whole for the handler.
            string[] words = line.Split((char[])null, 2, StringSplitOptions.RemoveEmptyEntries);
            string rest = words.Length > 1 ? words[1].Trim() : "";
            // Only parse and conversion failures are caught here, turned into a "?" line; any
            // other exception goes on to the caller.
            try { Run(words[0], rest); }
            catch (Exception e) when (e is FormatException || e is OverflowException || e is InvalidCastException || e is ArgumentException)
            {
                Console.WriteLine("? a value can't be read (" + e.Message + "). " + Usage);
            }
        }

        static void Run(string command, string rest)
        {
            switch (command)
            {
                case "call": Call(rest); break;
                case "set": Set(rest); break;
                case "key":
                    Input.Press(rest);
                    // One Engine.Step follows the press, so the key is handled before the changes
                    // are printed.
                    Engine.Step();
                    break;
                case "sensor": SensorCommand(rest); break;
                case "flic":
                    if (rest != "click" && rest != "double" && rest != "hold") Console.WriteLine("? flic click|double|hold");
                    else if (!com.tordalor.bike.flicbuttonservice.FlicManageur.Press(rest)) Console.WriteLine("? no Flic button connected");
                    break;
                case "belt": Belt(rest); break;
                // Parsed with the invariant culture, so "wait 0.5" works and "wait 0,5" throws a
                // FormatException that Execute reports.
                case "wait": Engine.RunFor(float.Parse(rest, CultureInfo.InvariantCulture)); break;
                // "show" prints its own report and returns, so it skips PrintChanges and leaves
                // the snapshot as it was.
                case "show": Show(rest); return;
                default: Console.WriteLine("? unknown command. " + Usage); return;
            }
            // Texts and input fields are compared only after call, set, key, flic and belt; wait
            // and sensor report just panels and sprites.
            PrintChanges(command != "wait" && command != "sensor");
        }

        /// <summary>
        /// Last screen snapshot, from component to its shown value; null before the first command
        /// and after an engine reset.
        /// </summary>
        static Dictionary<Component, string> s_Screen;

        /// <summary>
        /// Registers a reset hook with Engine that drops the snapshot, so the next PrintChanges
        /// treats every component as new.
        /// </summary>
        static Commands() { Engine.AddResetHook(() => s_Screen = null); }

        /// <summary>
        /// What changed on screen since the last command: the panels shown or hidden and the sprites (all of them
        /// after a start), and after a handler, a setting or a key, the texts and fields.
        /// </summary>
        static void PrintChanges(bool texts)
        {
            Dictionary<Component, string> now = Screen();
            foreach (KeyValuePair<Component, string> kv in now)
            {
                string was;
                // Skipped texts are still stored in the new snapshot, so a text that changed
                // during a wait is never reported later.
                if ((kv.Key is Text || kv.Key is InputField) && (!texts || s_Screen == null)) continue;
                // A known component prints when its value differs; a new one, or any one when
                // there is no snapshot, prints only when its value is non-empty and not "hidden".
                // For example, a new panel whose Visible is false stays silent, while an Image
                // showing "redLed" prints "UserLed: redLed".
                if (s_Screen != null && s_Screen.TryGetValue(kv.Key, out was) ? was != kv.Value : kv.Value.Length > 0 && kv.Value != "hidden")
                    Console.WriteLine("  " + kv.Key.gameObject.name + ": " + kv.Value);
            }
            // Replaced whole, so every comparison is against the state right after the previous
            // command.
            s_Screen = now;
        }

        static Dictionary<Component, string> Screen()
        {
            Dictionary<Component, string> d = new Dictionary<Component, string>();
            foreach (GameObject g in Engine.AllObjects())
            {
                foreach (Text t in g.GetComponents<Text>()) d[t] = t.text;
                foreach (InputField f in g.GetComponents<InputField>()) d[f] = f.text;
                // An Image without a sprite maps to "", which PrintChanges never prints as new.
                foreach (Image i in g.GetComponents<Image>()) d[i] = i.sprite != null ? i.sprite.name : "";
                // A panel's state is its Animator's "Visible" bool, the flag the menu flips to
                // show or hide it.
                foreach (Animator a in g.GetComponents<Animator>()) d[a] = a.GetBool("Visible") ? "shown" : "hidden";
            }
            return d;
        }

        /// <summary>A scene object by name: the active one first, else an inactive one (a button's listener holds it directly).</summary>
        public static GameObject Find(string name)
        {
            GameObject[] all = Engine.AllObjects();
            // When several objects share a name, an active one wins; an inactive one is returned
            // only if none is active.
            return all.FirstOrDefault(g => g.name == name && g.activeInHierarchy) ?? all.FirstOrDefault(g => g.name == name);
        }

        static bool Target(string spec, out Component component, out string member, out string[] args)
        {
            component = null;
            member = null;
            args = new string[0];
            // At most three parts: object name, Component.member, and everything after it kept as
            // one string in args[0].
            string[] parts = spec.Split((char[])null, 3, StringSplitOptions.RemoveEmptyEntries);
            if (parts.Length < 2 || !parts[1].Contains("."))
            {
                Console.WriteLine("? expected <object> <Component>.<member>");
                return false;
            }
            GameObject go = Find(parts[0]);
            if (go == null) { Console.WriteLine("? no object named " + parts[0]); return false; }
            // Splits at the last dot, so in "A.B.method" the type is "A.B" and the member is
            // "method".
            int dot = parts[1].LastIndexOf('.');
            string type = parts[1].Substring(0, dot);
            member = parts[1].Substring(dot + 1);
            component = go.GetComponent(type);
            if (component == null) { Console.WriteLine("? no " + type + " on " + parts[0]); return false; }
            // args always has zero or one element; Call splits it further, Set uses it whole,
            // spaces included.
            if (parts.Length > 2) args = new[] { parts[2] };
            return true;
        }

        static void Call(string spec)
        {
            Component c;
            string method;
            string[] args;
            if (!Target(spec, out c, out method, out args)) return;
            string[] values = args.Length > 0 ? args[0].Split((char[])null, StringSplitOptions.RemoveEmptyEntries) : new string[0];
            // Takes public and non-public instance methods with that name and keeps the overload
            // whose parameter count is nearest to the number of values; on a tie the first in
            // GetMethods order wins. With two values, overloads taking 1 and 3 parameters tie at
            // distance 1.
            MethodInfo m = c.GetType().GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)
                .Where(x => x.Name == method).OrderBy(x => Math.Abs(x.GetParameters().Length - values.Length)).FirstOrDefault();
            if (m == null) { Console.WriteLine("? no method " + method + " on " + c.GetType().Name); return; }
            ParameterInfo[] ps = m.GetParameters();
            object[] a = new object[ps.Length];
            for (int i = 0; i < ps.Length; i++)
                a[i] = i < values.Length ? Convert(values[i], ps[i].ParameterType) : ps[i].HasDefaultValue ? ps[i].DefaultValue : null;
            try
            {
                object r = m.Invoke(c, a);
                // A method that returns IEnumerator only builds the iterator, so it is started as
                // a coroutine on the component to make its body run.
                if (r is System.Collections.IEnumerator && c is MonoBehaviour) ((MonoBehaviour)c).StartCoroutine((System.Collections.IEnumerator)r);
            }
            catch (TargetInvocationException e) { Debug.LogException(e.InnerException ?? e); }
        }

        static void Set(string spec)
        {
            Component c;
            string name;
            string[] args;
            if (!Target(spec, out c, out name, out args)) return;
            string value = args.Length > 0 ? args[0] : "";
            Type t = c.GetType();
            // A field of that name is looked up first; a property is tried only when no field
            // exists.
            FieldInfo f = t.GetField(name, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
            PropertyInfo p = f == null ? t.GetProperty(name, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic) : null;
            if (f == null && p == null) { Console.WriteLine("? no field " + name + " on " + t.Name); return; }
            Type ft = f != null ? f.FieldType : p.PropertyType;
            object current = f != null ? f.GetValue(c) : p.GetValue(c);
            try
            {
                // A field that holds a UI element is changed in place (its text, isOn, value or
                // option) rather than replaced. So "set Settings SettingsScript.HROn 1" turns the
                // toggle on, and a missing value sets "" or false.
                if (current is InputField) ((InputField)current).text = value;
                else if (current is Toggle) ((Toggle)current).isOn = (bool)Convert(value, typeof(bool));
                else if (current is Slider) ((Slider)current).value = (float)Convert(value, typeof(float));
                else if (current is Scrollbar) ((Scrollbar)current).value = (float)Convert(value, typeof(float));
                else if (current is Dropdown) PickDropdown((Dropdown)current, value);
                else if (current is Text) ((Text)current).text = value;
                else if (f != null) f.SetValue(c, Convert(value, ft));
                else p.SetValue(c, Convert(value, ft));
            }
            catch (TargetInvocationException e) { Debug.LogException(e.InnerException ?? e); }
        }

        static void PickDropdown(Dropdown d, string value)
        {
            int i;
            int byText = d.options.FindIndex(o => o.text == value);
            // An option's text wins over an index. With the sensor list, "Garmin Watch" and "3"
            // both pick index 3, and a value matching neither leaves the selection unchanged.
            d.value = byText >= 0 ? byText : int.TryParse(value, out i) ? i : d.value;
        }

        static object Convert(string v, Type t)
        {
            if (t == typeof(string)) return v;
            // Never throws: only "1", "true" and "on" (any case) give true, and every other string
            // gives false.
            if (t == typeof(bool)) return v == "1" || v.Equals("true", StringComparison.OrdinalIgnoreCase) || v.Equals("on", StringComparison.OrdinalIgnoreCase);
            // Enum names match in any case; Enum.Parse also accepts a numeric string.
            if (t.IsEnum) return Enum.Parse(t, v, true);
            return System.Convert.ChangeType(v, t, CultureInfo.InvariantCulture);
        }

        /// <summary>The paired Bluetooth device is a MoonRun belt (found from now on); "jump", "squat" or "turn" counts one.</summary>
        static void Belt(string move)
        {
            // Set on every belt command, including a bare "belt" or an unknown move.
            SmartBandManager.moonRunTrouve = 1;
            if (move == "jump") SmartBandManager.jumps++;
            else if (move == "squat") SmartBandManager.squats++;
            else if (move == "turn") SmartBandManager.rturn++;
            else if (move != "") Console.WriteLine("? belt [jump|squat|turn]");
        }

        static void SensorCommand(string rest)
        {
            string[] v = rest.Split((char[])null, StringSplitOptions.RemoveEmptyEntries);
            if (v.Length == 0) { Console.WriteLine("? sensor <speed m/s> [heart rate] [cadence]"); return; }
            // Speed uses the invariant culture. A heart rate or cadence left out keeps
            // Android.Sensor's current value, so "sensor 3.5" changes only the speed.
            Android.Sensor.Set(float.Parse(v[0], CultureInfo.InvariantCulture),
                v.Length > 1 ? int.Parse(v[1]) : Android.Sensor.HeartRate,
                v.Length > 2 ? int.Parse(v[2]) : Android.Sensor.Cadence);
        }

        /// <summary>An object's position, the texts, fields and sprites under it (inactive ones marked), its panels shown, and what OnGUI drew in the last frame.</summary>
        static void Show(string name)
        {
            if (name == "gui")
            {
                // Locked while reading; Skip keeps only the last 20 entries, or all of them when
                // there are fewer.
                lock (GUI.Drawn) foreach (string s in GUI.Drawn.Skip(Math.Max(0, GUI.Drawn.Count - 20))) Console.WriteLine("  gui: " + s);
                return;
            }
            GameObject go = Find(name);
            if (go == null) { Console.WriteLine("? no object named " + name); return; }
            Console.WriteLine(go.name + (go.activeInHierarchy ? "" : " (inactive)") + " at " + go.transform.position);
            // The true argument includes inactive children, which is how inactive texts get their
            // marker.
            foreach (Text t in go.GetComponentsInChildren<Text>(true))
                if (!string.IsNullOrEmpty(t.text)) Console.WriteLine("  " + Path(t.transform, go.transform) + (t.gameObject.activeInHierarchy ? "" : " (inactive)") + ": " + t.text);
            foreach (InputField f in go.GetComponentsInChildren<InputField>(true))
                Console.WriteLine("  " + Path(f.transform, go.transform) + " [field]: " + f.text);
            foreach (Image i in go.GetComponentsInChildren<Image>(true))
                if (i.sprite != null) Console.WriteLine("  " + Path(i.transform, go.transform) + " [image]: " + i.sprite.name);
            foreach (SpriteRenderer r in go.GetComponentsInChildren<SpriteRenderer>(true))
                if (r.sprite != null) Console.WriteLine("  " + Path(r.transform, go.transform) + " [sprite]: " + r.sprite.name);
            foreach (Leguar.DotMatrix.DotMatrix m in go.GetComponentsInChildren<Leguar.DotMatrix.DotMatrix>(true))
                Console.WriteLine("  " + Path(m.transform, go.transform) + " [display]: " + m.CurrentText);
            string shown = string.Join(", ", go.GetComponentsInChildren<Animator>(true).Where(a => a.GetBool("Visible")).Select(a => a.gameObject.name));
            if (shown.Length > 0) Console.WriteLine("  panels shown: " + shown);
        }

        static string Path(Transform t, Transform root)
        {
            string p = t.gameObject.name;
            // Walks up until it passes the root, so the path starts with the root's own name, as
            // in "Settings/SensorPage/strideIDTxt"; for the root itself it is just its name.
            for (Transform x = t.parent; x != null && x != root.parent; x = x.parent) p = x.gameObject.name + "/" + p;
            return p;
        }
    }
}

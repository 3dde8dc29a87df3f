// Stand-in only (no such type in Unity): the engine's registry of scene objects and its player
// loop. The host and the tests drive the game through it: Reset, RegisterScene, LoadScene,
// Step/RunFor, PressKey. Messages (Awake, Start, Update, ...) are found by name, private or public,
// as Unity does; an exception in a script is logged and the loop goes on.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Threading;

namespace UnityEngine
{
    /// <summary>
    /// Keeps the scene in static lists that all its parts share: objects, behaviours, a Start
    /// queue, running coroutines, Invoke timers and delayed destroys, all emptied by Reset. A
    /// component added to an active scene object is woken at once (Awake, then OnEnable and a
    /// queued Start). While a scene builder runs, components are gathered instead, their unset
    /// inspector fields are filled, and only then are they woken. Messages are looked up by
    /// reflection through the base types and cached by type, name and argument count. Instantiate
    /// builds its copy outside the scene, points references inside it at their copies, and
    /// registers and wakes it once complete. Step advances the clock in real or fixed time, runs
    /// catch-up fixed steps of FixedDelta, then the frame's phases, and loads any requested scene
    /// last.
    /// </summary>
    public static class Engine
    {
        static readonly List<GameObject> s_Objects = new List<GameObject>();
        static readonly List<Behaviour> s_Behaviours = new List<Behaviour>();
        static readonly List<Behaviour> s_StartQueue = new List<Behaviour>();
        static readonly List<Coroutine> s_Coroutines = new List<Coroutine>();
        static readonly List<InvokeEntry> s_Invokes = new List<InvokeEntry>();
        static readonly List<KeyValuePair<Object, double>> s_DestroyQueue = new List<KeyValuePair<Object, double>>();
        static readonly Dictionary<string, Action> s_Scenes = new Dictionary<string, Action>();
        static readonly List<Action> s_ResetHooks = new List<Action>();
        static readonly Dictionary<Tuple<Type, string, int>, MethodInfo> s_Methods = new Dictionary<Tuple<Type, string, int>, MethodInfo>();
        static List<Component> s_Loaded;
        static string s_PendingScene;
        static int s_InFlight;
        static readonly Stopwatch s_Clock = Stopwatch.StartNew();
        static double s_LastFrameReal;

        class InvokeEntry { public MonoBehaviour Owner; public string Method; public double Due; public float Repeat; }

        /// <summary>Runs in real time (the default, as a game does) or steps FrameTime per frame without waiting.</summary>
        public static bool RealTime = true;
        public static float FrameTime = 1f / 60f;

        /// <summary>Exceptions thrown by scripts since the last Reset (each is also logged).</summary>
        public static readonly List<Exception> Exceptions = new List<Exception>();
        /// <summary>Every line that Debug.Log* wrote since the last Reset.</summary>
        public static readonly List<string> Log = new List<string>();
        /// <summary>Every URL that Application.OpenURL opened since the last Reset.</summary>
        public static readonly List<string> OpenedUrls = new List<string>();
        public static event Action<string> UrlOpened;
        public static bool QuitRequested { get; internal set; }
        public static bool BuildingAsset { get; private set; }
        public static string ActiveScene { get; private set; } = "";
        public static bool Loading { get { return s_Loaded != null; } }

        internal static double s_Time, s_DeltaTime, s_FixedTime, s_RealTime, s_UnscaledTime;
        internal static bool s_InFixed;
        internal static int s_FrameCount;
        internal static float s_TimeScale = 1f;
        /// <summary>
        /// The fixed step is a constant here, whereas in Unity it is the setting
        /// Time.fixedDeltaTime, 0.02 s by default, which scripts can change.
        /// </summary>
        internal const float FixedDelta = 0.02f;

        /// <summary>Stand-ins that keep state register a way back to a fresh start here.</summary>
        public static void AddResetHook(Action hook) { lock (s_ResetHooks) if (!s_ResetHooks.Contains(hook)) s_ResetHooks.Add(hook); }

        /// <summary>A fresh engine: no objects, no scenes, time 0, PlayerPrefs read again from persistentDataPath.</summary>
        public static void Reset()
        {
            s_Objects.Clear(); s_Behaviours.Clear(); s_StartQueue.Clear(); s_Coroutines.Clear();
            s_Invokes.Clear(); s_DestroyQueue.Clear(); s_Scenes.Clear(); s_Loaded = null; s_PendingScene = null;
            Exceptions.Clear(); Log.Clear(); OpenedUrls.Clear();
            QuitRequested = false; ActiveScene = ""; BuildingAsset = false;
            s_Time = s_DeltaTime = s_FixedTime = s_UnscaledTime = 0; s_FrameCount = 0; s_TimeScale = 1f; s_RealTime = 0;
            s_Clock.Restart(); s_LastFrameReal = 0;
            Input.Reset();
            Resources.Reset();
            PlayerPrefs.Reload();
            foreach (Action hook in s_ResetHooks.ToArray()) hook();
        }

        internal static void OpenUrl(string url)
        {
            OpenedUrls.Add(url);
            Console.WriteLine("OpenURL " + url);
            Action<string> h = UrlOpened;
            if (h != null) h(url);
        }

        // ---------------------------------------------------------------- registry

        internal static void Register(GameObject go) { if (!go.m_IsAsset) s_Objects.Add(go); }

        // Read-only searches go through it as it stands; a caller that runs scripts over the result copies it first.
        internal static IEnumerable<GameObject> SceneObjects() { return s_Objects.Where(g => !g.m_Destroyed); }

        /// <summary>Everything in the scene, inactive objects included (the host's `show` and the tests look through it).</summary>
        public static GameObject[] AllObjects() { return SceneObjects().ToArray(); }

        /// <summary>Builds a prefab: the objects made inside `build` are assets, outside the scene, never awake.</summary>
        public static GameObject Prefab(string name, Action<GameObject> build)
        {
            bool was = BuildingAsset;
            BuildingAsset = true;
            try
            {
                GameObject go = new GameObject(name);
                build(go);
                foreach (Component c in go.GetComponentsInChildren<Component>(true)) FillInspector(c);
                return go;
            }
            finally { BuildingAsset = was; }
        }

        internal static void MakeAsset(GameObject go)
        {
            foreach (Transform t in go.GetComponentsInChildren<Transform>(true))
            {
                t.gameObject.m_IsAsset = true;
                s_Objects.Remove(t.gameObject);
            }
        }

        internal static Type Concrete(Type t)
        {
            if (!t.IsAbstract) return t;
            if (t == typeof(Collider)) return typeof(BoxCollider);
            if (t == typeof(Renderer)) return typeof(MeshRenderer);
            if (t == typeof(UI.Graphic) || t == typeof(UI.MaskableGraphic)) return typeof(UI.Image);
            if (t == typeof(UI.Selectable)) return typeof(UI.Button);
            return typeof(MonoBehaviour);
        }

        internal static void ComponentAdded(Component c)
        {
            Behaviour b = c as Behaviour;
            if (b != null) s_Behaviours.Add(b);
            if (c.gameObject.m_IsAsset) return;
            if (s_Loaded != null) { s_Loaded.Add(c); return; }
            if (b != null && c.gameObject.activeInHierarchy) Wake(b);
        }

        static void Wake(Behaviour b)
        {
            if (b.m_Destroyed) return;
            if (!b.m_Awoken)
            {
                b.m_Awoken = true;
                Message(b, "Awake");
            }
            if (b.m_Enabled && !b.m_Destroyed && b.gameObject.activeInHierarchy)
            {
                Message(b, "OnEnable");
                QueueStart(b);
            }
        }

        static void QueueStart(Behaviour b)
        {
            if (b.m_Started || b.m_StartQueued) return;
            b.m_StartQueued = true;
            s_StartQueue.Add(b);
        }

        internal static void ActiveChanged(GameObject go, bool active)
        {
            if (s_Loaded != null || go.m_IsAsset) return;
            foreach (Component c in Subtree(go))
            {
                Behaviour b = c as Behaviour;
                if (b == null) continue;
                if (active) Wake(b);
                else if (b.m_Awoken && b.m_Enabled)
                {
                    Message(b, "OnDisable");
                    StopCoroutines(b as MonoBehaviour, x => true);
                }
            }
        }

        // The components under go whose active state follows go's (children switched off themselves keep theirs).
        static List<Component> Subtree(GameObject go)
        {
            List<Component> list = new List<Component>(go.m_Components);
            foreach (Transform child in go.transform.m_Children.ToArray())
                if (child.gameObject.m_ActiveSelf) list.AddRange(Subtree(child.gameObject));
            return list;
        }

        internal static void EnabledChanged(Behaviour b, bool value)
        {
            if (value) { Message(b, "OnEnable"); QueueStart(b); }
            else Message(b, "OnDisable");
        }

        // ---------------------------------------------------------------- messages

        static MethodInfo FindMethod(Type type, string name, int argc)
        {
            Tuple<Type, string, int> key = Tuple.Create(type, name, argc);
            MethodInfo m;
            lock (s_Methods)
                if (s_Methods.TryGetValue(key, out m)) return m;
            m = null;
            for (Type t = type; t != null && t != typeof(Object) && m == null; t = t.BaseType)
            {
                foreach (MethodInfo mi in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (mi.Name != name || mi.IsGenericMethodDefinition) continue;
                    int n = mi.GetParameters().Length;
                    if (n == argc || (n == 0 && argc <= 1) || (n > argc && mi.GetParameters().Skip(argc).All(p => p.IsOptional))) { m = mi; break; }
                }
            }
            lock (s_Methods) s_Methods[key] = m;
            return m;
        }

        internal static bool HasMethod(Component c, string name, int argc) { return FindMethod(c.GetType(), name, argc) != null; }

        static object Message(Behaviour b, string name) { return Call(b, name, new object[0]); }

        /// <summary>Calls a script's method by name, as SendMessage, Invoke and the scene's persistent listeners do.</summary>
        public static object Call(Component c, string name, object[] args) { return Call(c, name, args, false); }

        internal static object Call(Component c, string name, object[] args, bool mustExist)
        {
            MethodInfo m = FindMethod(c.GetType(), name, args.Length);
            if (m == null)
            {
                if (mustExist) throw new MissingMethodException(c.GetType().Name, name);
                return null;
            }
            ParameterInfo[] ps = m.GetParameters();
            object[] a = new object[ps.Length];
            for (int i = 0; i < ps.Length; i++)
                a[i] = i < args.Length ? args[i] : (ps[i].HasDefaultValue ? ps[i].DefaultValue : null);
            try
            {
                return m.Invoke(c, a);
            }
            catch (TargetInvocationException e)
            {
                LogException(e.InnerException ?? e);
                return null;
            }
        }

        internal static void LogException(Exception e)
        {
            Exceptions.Add(e);
            Debug.Write("Exception", e.GetType().Name + ": " + e.Message + "\n" + e.StackTrace);
        }

        // ---------------------------------------------------------------- coroutines and Invoke

        internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine)
        {
            Coroutine c = new Coroutine { m_Owner = owner, m_Root = routine };
            if (routine == null) { c.m_Done = true; return c; }
            if (!owner.gameObject.activeInHierarchy && !owner.gameObject.m_IsAsset && s_Loaded == null)
            {
                Debug.LogError("Coroutine couldn't be started because the the game object '" + owner.name + "' is inactive!");
                c.m_Done = true;
                return c;
            }
            c.m_Stack.Push(routine);
            s_Coroutines.Add(c);
            Advance(c);
            return c;
        }

        internal static void StopCoroutines(MonoBehaviour owner, Func<Coroutine, bool> which)
        {
            if (owner == null) return;
            foreach (Coroutine c in s_Coroutines.ToArray())
                if (c.m_Owner == (object)owner && which(c)) { c.m_Done = true; s_Coroutines.Remove(c); }
        }

        static void Advance(Coroutine c)
        {
            while (!c.m_Done)
            {
                IEnumerator top = c.m_Stack.Peek();
                bool moved;
                try { moved = top.MoveNext(); }
                catch (Exception e) { LogException(e); Finish(c); return; }
                if (!moved)
                {
                    c.m_Stack.Pop();
                    if (c.m_Stack.Count == 0) { Finish(c); return; }
                    continue;
                }
                object y = top.Current;
                c.m_Wait = y;
                c.m_ResumeFrame = s_FrameCount + 1;
                if (y is IEnumerator) { c.m_Stack.Push((IEnumerator)y); c.m_Wait = null; continue; }
                if (y is WaitForSeconds) c.m_ResumeAt = s_Time + ((WaitForSeconds)y).m_Seconds;
                return;
            }
        }

        static void Finish(Coroutine c)
        {
            c.m_Done = true;
            s_Coroutines.Remove(c);
        }

        static bool Ready(Coroutine c, string phase)
        {
            object w = c.m_Wait;
            if (w is WaitForFixedUpdate) return phase == "fixed";
            if (w is WaitForEndOfFrame) return phase == "end";
            if (phase != "update") return false;
            if (w is WaitForSeconds) return s_Time >= c.m_ResumeAt - 1e-6;
            if (w is Coroutine) return ((Coroutine)w).m_Done;
            if (w is CustomYieldInstruction) return !((CustomYieldInstruction)w).keepWaiting;
            if (w is AsyncOperation) return ((AsyncOperation)w).isDone;
            return s_FrameCount >= c.m_ResumeFrame;
        }

        static void ResumeCoroutines(string phase)
        {
            foreach (Coroutine c in s_Coroutines.ToArray())
            {
                if (c.m_Done) continue;
                MonoBehaviour o = c.m_Owner;
                if (o.m_Destroyed || !o.gameObject.activeInHierarchy) { Finish(c); continue; }
                if (Ready(c, phase)) Advance(c);
            }
        }

        internal static void AddInvoke(MonoBehaviour owner, string method, float time, float repeat)
        {
            s_Invokes.Add(new InvokeEntry { Owner = owner, Method = method, Due = s_Time + time, Repeat = repeat });
        }

        internal static void CancelInvoke(MonoBehaviour owner, string method)
        {
            s_Invokes.RemoveAll(i => i.Owner == (object)owner && (method == null || i.Method == method));
        }

        internal static bool IsInvoking(MonoBehaviour owner, string method)
        {
            return s_Invokes.Any(i => i.Owner == (object)owner && i.Method == method);
        }

        static void RunInvokes()
        {
            foreach (InvokeEntry e in s_Invokes.OrderBy(i => i.Due).ToArray())
            {
                if (!s_Invokes.Contains(e)) continue;
                if (e.Owner.m_Destroyed) { s_Invokes.Remove(e); continue; }
                if (s_Time < e.Due - 1e-6) continue;
                if (e.Repeat > 0) e.Due += e.Repeat; else s_Invokes.Remove(e);
                Call(e.Owner, e.Method, new object[0]);
            }
        }

        // ---------------------------------------------------------------- destruction

        internal static void ScheduleDestroy(Object obj, float t)
        {
            if (obj is GameObject || obj is Component)
                s_DestroyQueue.Add(new KeyValuePair<Object, double>(obj, s_Time + t));
            else
                obj.m_Destroyed = true;
        }

        internal static void DestroyNow(Object obj)
        {
            if (obj.m_Destroyed) return;
            GameObject go = obj as GameObject;
            if (go != null)
            {
                foreach (Transform child in go.transform.m_Children.ToArray()) DestroyNow(child.gameObject);
                bool active = go.activeInHierarchy;
                foreach (Component c in go.m_Components.ToArray()) DestroyComponent(c, active);
                if (go.transform.m_Parent != null) go.transform.m_Parent.m_Children.Remove(go.transform);
                go.m_Destroyed = true;
                s_Objects.Remove(go);
                return;
            }
            Component comp = obj as Component;
            if (comp != null)
            {
                if (comp is Transform) { Debug.LogError("Can't destroy Transform component of '" + comp.name + "'."); return; }
                DestroyComponent(comp, comp.gameObject.activeInHierarchy);
                comp.gameObject.m_Components.Remove(comp);
                return;
            }
            obj.m_Destroyed = true;
        }

        static void DestroyComponent(Component c, bool active)
        {
            Behaviour b = c as Behaviour;
            if (b != null)
            {
                if (b.m_Awoken && active && b.m_Enabled) Message(b, "OnDisable");
                if (b.m_Awoken) Message(b, "OnDestroy");
                StopCoroutines(b as MonoBehaviour, x => true);
                s_Invokes.RemoveAll(i => i.Owner == (object)b);
                s_Behaviours.Remove(b);
            }
            c.m_Destroyed = true;
        }

        static void RunDestroys()
        {
            foreach (KeyValuePair<Object, double> d in s_DestroyQueue.ToArray())
            {
                if (s_Time < d.Value - 1e-6) continue;
                s_DestroyQueue.Remove(d);
                DestroyNow(d.Key);
            }
        }

        // ---------------------------------------------------------------- scenes

        /// <summary>The host registers what each scene file holds: a builder run by LoadScene.</summary>
        public static void RegisterScene(string name, Action builder) { s_Scenes[name] = builder; }

        public static bool HasScene(string name) { return s_Scenes.ContainsKey(name); }

        internal static void RequestScene(string name)
        {
            if (!s_Scenes.ContainsKey(name))
            {
                Debug.LogError("Scene '" + name + "' couldn't be loaded because it has not been added to the build settings or the AssetBundle has not been loaded.");
                return;
            }
            s_PendingScene = name;
        }

        /// <summary>Loads a scene now: what DontDestroyOnLoad does not keep goes, the builder makes the rest, then Awake and OnEnable.</summary>
        public static void LoadScene(string name)
        {
            Action builder;
            if (!s_Scenes.TryGetValue(name, out builder)) throw new ArgumentException("No scene named " + name);
            s_PendingScene = null;
            foreach (GameObject go in s_Objects.Where(g => g.transform.m_Parent == null && !g.m_DontDestroy).ToArray()) DestroyNow(go);
            s_DestroyQueue.RemoveAll(d => d.Key.m_Destroyed);
            ActiveScene = name;
            s_SceneStart = s_Time;
            // A load takes Unity longer than a physics step, so a loaded scene's first frame runs FixedUpdate.
            s_FixedTime = Math.Min(s_FixedTime, s_Time - FixedDelta);
            s_Loaded = new List<Component>();
            try { builder(); }
            finally
            {
                List<Component> loaded = s_Loaded;
                s_Loaded = null;
                foreach (Component c in loaded.ToArray()) FillInspector(c);
                foreach (Component c in loaded)
                {
                    Behaviour b = c as Behaviour;
                    if (b != null && !c.gameObject.m_IsAsset && c.gameObject.activeInHierarchy) Wake(b);
                }
            }
        }

        internal static double s_SceneStart;

        internal static double Clock() { return s_Clock.Elapsed.TotalSeconds; }

        // ---------------------------------------------------------------- inspector values

        static bool Serialized(FieldInfo f)
        {
            if (f.IsStatic || f.IsInitOnly || f.IsLiteral || f.IsNotSerialized) return false;
            return f.IsPublic || f.IsDefined(typeof(SerializeField), true);
        }

        static IEnumerable<FieldInfo> ScriptFields(Type type)
        {
            for (Type t = type; t != null && t != typeof(MonoBehaviour) && t != typeof(Behaviour) && t != typeof(Component); t = t.BaseType)
                foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    if (Serialized(f)) yield return f;
        }

        /// <summary>
        /// What a scene file gives a script that its builder left unset: empty arrays, lists and strings, the
        /// [Serializable] settings objects, and a blank object (named after the field) for a reference to an engine
        /// type, as an unset reference in a scene would otherwise break the code. References to the project's own
        /// scripts stay as the builder set them.
        /// </summary>
        public static void FillInspector(Component c)
        {
            if (!(c is MonoBehaviour) || c.m_Destroyed) return;
            foreach (FieldInfo f in ScriptFields(c.GetType()))
            {
                if (f.GetValue(c) != null) continue;
                object v = Blank(f.FieldType, f.Name, c.gameObject.m_IsAsset, 0);
                if (v != null) f.SetValue(c, v);
            }
        }

        static readonly Assembly s_Stubs = typeof(Engine).Assembly;

        static object Blank(Type t, string name, bool asset, int depth)
        {
            if (t == typeof(string)) return "";
            if (t.IsArray) return Array.CreateInstance(t.GetElementType(), 0);
            if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>)) return Activator.CreateInstance(t);
            // Unity leaves an unset reference to an engine object null, but here a fresh object
            // named after the field takes its place.
            if (typeof(Object).IsAssignableFrom(t))
            {
                if (t.Assembly != s_Stubs || (t.Namespace ?? "").StartsWith("UnityEngine") == false) return null;
                bool was = BuildingAsset;
                BuildingAsset = asset;
                try
                {
                    if (t == typeof(GameObject)) return new GameObject(name);
                    if (t == typeof(Transform) || t == typeof(RectTransform)) return new GameObject(name).transform;
                    if (typeof(Component).IsAssignableFrom(t))
                    {
                        GameObject go = new GameObject(name);
                        Component comp = go.GetComponent(t) ?? go.AddComponent(Concrete(t));
                        return comp;
                    }
                    if (t.IsAbstract || t.GetConstructor(Type.EmptyTypes) == null) return null;
                    Object o = (Object)Activator.CreateInstance(t);
                    o.name = name;
                    return o;
                }
                finally { BuildingAsset = was; }
            }
            // Nested [Serializable] objects are made only three levels down (depth 0 to 2), and
            // below the first level only their public fields are filled. Unity's serializer goes
            // ten levels deep and fills [SerializeField] private fields too.
            if (depth < 3 && t.IsClass && !t.IsAbstract && t.IsSerializable && t.GetConstructor(Type.EmptyTypes) != null && t.Assembly != s_Stubs)
            {
                object o = Activator.CreateInstance(t);
                foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public))
                    if (Serialized(f) && f.GetValue(o) == null && !typeof(Object).IsAssignableFrom(f.FieldType))
                        f.SetValue(o, Blank(f.FieldType, f.Name, asset, depth + 1));
                return o;
            }
            return null;
        }

        // ---------------------------------------------------------------- Instantiate

        static readonly HashSet<string> s_Bookkeeping = new HashSet<string> { "m_GameObject", "m_Destroyed", "m_Awoken", "m_Started", "m_StartQueued", "m_Id" };

        internal static Object Clone(Object original, Vector3? position, Quaternion? rotation, Transform parent)
        {
            if (ReferenceEquals(original, null) || original.m_Destroyed)
                throw new ArgumentException("The Object you want to instantiate is null.");
            GameObject srcGo = original as GameObject ?? (original is Component ? ((Component)original).gameObject : null);
            if (srcGo == null)
            {
                Object copy = (Object)typeof(object).GetMethod("MemberwiseClone", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(original, null);
                SetId(copy);
                return copy;
            }
            Dictionary<Object, Object> map = new Dictionary<Object, Object>(ReferenceEqualityComparer.Instance);
            bool wasAsset = BuildingAsset;
            BuildingAsset = true; // built outside the scene, woken once complete
            GameObject root;
            List<KeyValuePair<Component, Component>> made = new List<KeyValuePair<Component, Component>>();
            try
            {
                root = CloneTree(srcGo, map, made);
                root.name = srcGo.name + "(Clone)";
            }
            finally { BuildingAsset = wasAsset; }
            foreach (KeyValuePair<Component, Component> p in made) CopyFields(p.Key, p.Value, map);
            Transform rt = root.transform;
            if (parent != null)
            {
                rt.SetParent(parent, false);
                if (position.HasValue) { rt.position = position.Value; rt.rotation = rotation.Value; }
            }
            else if (position.HasValue)
            {
                rt.m_LocalPosition = position.Value;
                rt.m_LocalRotation = rotation.Value;
            }
            else
            {
                rt.m_LocalPosition = srcGo.transform.position;
                rt.m_LocalRotation = srcGo.transform.rotation;
            }
            bool asAsset = parent != null && parent.gameObject.m_IsAsset || BuildingAsset;
            if (!asAsset)
            {
                foreach (Transform t in root.GetComponentsInChildren<Transform>(true))
                {
                    t.gameObject.m_IsAsset = false;
                    s_Objects.Add(t.gameObject);
                }
                foreach (KeyValuePair<Component, Component> p in made)
                {
                    Component c = p.Value;
                    if (s_Loaded != null) s_Loaded.Add(c);
                    else if (c is Behaviour && c.gameObject.activeInHierarchy) Wake((Behaviour)c);
                }
            }
            return original is GameObject ? (Object)root : map[original];
        }

        static void SetId(Object o)
        {
            FieldInfo f = typeof(Object).GetField("m_Id", BindingFlags.Instance | BindingFlags.NonPublic);
            f.SetValue(o, new Object().GetInstanceID());
        }

        static GameObject CloneTree(GameObject src, Dictionary<Object, Object> map, List<KeyValuePair<Component, Component>> made)
        {
            GameObject go = new GameObject(src.name);
            go.tag = src.tag;
            go.layer = src.layer;
            go.m_ActiveSelf = src.m_ActiveSelf;
            map[src] = go;
            Transform st = src.transform, t = go.transform;
            map[st] = t;
            t.m_LocalPosition = st.m_LocalPosition;
            t.m_LocalRotation = st.m_LocalRotation;
            t.m_LocalScale = st.m_LocalScale;
            foreach (Component c in src.m_Components)
            {
                if (c is Transform || c.m_Destroyed) continue;
                Component n = (Component)Activator.CreateInstance(c.GetType(), true);
                n.m_GameObject = go;
                go.m_Components.Add(n);
                Behaviour nb = n as Behaviour;
                if (nb != null) { nb.m_Enabled = ((Behaviour)c).m_Enabled; s_Behaviours.Add(nb); }
                map[c] = n;
                made.Add(new KeyValuePair<Component, Component>(c, n));
            }
            foreach (Transform child in st.m_Children)
            {
                GameObject cg = CloneTree(child.gameObject, map, made);
                cg.transform.m_Parent = t;
                t.m_Children.Add(cg.transform);
            }
            return go;
        }

        static void CopyFields(Object src, Component dst, Dictionary<Object, Object> map)
        {
            for (Type t = src.GetType(); t != null && t != typeof(Object); t = t.BaseType)
            {
                bool engine = t.Assembly == s_Stubs;
                foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (f.IsStatic || f.IsLiteral || s_Bookkeeping.Contains(f.Name)) continue;
                    if (!engine && !Serialized(f)) continue;
                    if (f.IsInitOnly && !engine) continue;
                    // A public field of a script that is not readonly is copied whatever its type.
                    // A Dictionary reaches the clone as a copy of the source's entries, and an
                    // object whose type lacks [Serializable] reaches it as the same shared
                    // instance. Unity serializes neither, so in Unity the clone keeps what the
                    // field's initializer made.
                    f.SetValue(dst, Remap(f.GetValue(src), map, 0));
                }
            }
        }

        static object Remap(object v, Dictionary<Object, Object> map, int depth)
        {
            if (v == null) return null;
            Object o = v as Object;
            if (!ReferenceEquals(o, null))
            {
                Object m;
                return map.TryGetValue(o, out m) ? m : o;
            }
            Type t = v.GetType();
            if (t.IsArray)
            {
                Array a = (Array)v;
                Array copy = Array.CreateInstance(t.GetElementType(), a.Length);
                for (int i = 0; i < a.Length; i++) copy.SetValue(Remap(a.GetValue(i), map, depth + 1), i);
                return copy;
            }
            if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>))
            {
                IList l = (IList)Activator.CreateInstance(t);
                foreach (object e in (IList)v) l.Add(Remap(e, map, depth + 1));
                return l;
            }
            if (v is IDictionary && t.IsGenericType) // a component's own table (an Animator's parameters): the clone's own copy
            {
                IDictionary d = (IDictionary)Activator.CreateInstance(t);
                foreach (DictionaryEntry e in (IDictionary)v) d[e.Key] = Remap(e.Value, map, depth + 1);
                return d;
            }
            if (t.IsClass && t.IsSerializable && t != typeof(string) && t.Assembly != typeof(object).Assembly && depth < 4 && !(v is Delegate))
            {
                object copy = RuntimeHelpers.GetUninitializedObject(t);
                foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic))
                    f.SetValue(copy, Remap(f.GetValue(v), map, depth + 1));
                return copy;
            }
            return v;
        }

        // ---------------------------------------------------------------- the player loop

        /// <summary>Web requests in flight; frames wait for them (see Step).</summary>
        internal static void RequestStarted() { Interlocked.Increment(ref s_InFlight); }
        internal static void RequestEnded() { Interlocked.Decrement(ref s_InFlight); }
        public static int RequestsInFlight { get { return Volatile.Read(ref s_InFlight); } }

        static void RunStarts()
        {
            while (s_StartQueue.Count > 0)
            {
                Behaviour[] queue = s_StartQueue.ToArray();
                s_StartQueue.Clear();
                foreach (Behaviour b in queue)
                {
                    b.m_StartQueued = false;
                    if (b.m_Destroyed || b.m_Started || !b.isActiveAndEnabled) continue;
                    b.m_Started = true;
                    object r = Message(b, "Start");
                    if (r is IEnumerator && b is MonoBehaviour) StartCoroutine((MonoBehaviour)b, (IEnumerator)r);
                }
            }
        }

        static void Broadcast(string message)
        {
            foreach (Behaviour b in s_Behaviours.ToArray())
                if (b.m_Started && !b.m_Destroyed && b.isActiveAndEnabled && !b.gameObject.m_IsAsset)
                    Message(b, message);
        }

        /// <summary>One frame: Starts, FixedUpdate steps (physics, then the objects destroyed in them go), Update, coroutines, Invoke, LateUpdate, OnGUI, end of frame.</summary>
        public static void Step()
        {
            if (RealTime)
            {
                double now = s_Clock.Elapsed.TotalSeconds;
                double wait = s_LastFrameReal + FrameTime - now;
                if (wait > 0) { Thread.Sleep(TimeSpan.FromSeconds(wait)); now = s_Clock.Elapsed.TotalSeconds; }
                // A frame's delta is capped at 0.1 s of real time, whereas Unity's cap is
                // Time.maximumDeltaTime, 1/3 s by default. For example, a 0.5 s stall at time
                // scale 1 gives a deltaTime of 0.1, so that frame runs about five fixed steps of
                // 0.02.
                s_DeltaTime = Math.Min(now - s_LastFrameReal, 0.1);
                s_LastFrameReal = now;
                s_RealTime = now;
            }
            else
            {
                WaitForRequests(30);
                s_DeltaTime = FrameTime;
                s_RealTime += FrameTime;
            }
            s_UnscaledTime += s_DeltaTime;
            s_DeltaTime *= s_TimeScale;
            s_FrameCount++;
            Input.NextFrame();
            RunStarts();
            double target = s_Time + s_DeltaTime;
            while (s_FixedTime + FixedDelta <= target + 1e-9 && s_TimeScale > 0)
            {
                s_FixedTime += FixedDelta;
                s_InFixed = true;
                double frameTime = s_Time;
                s_Time = s_FixedTime;
                try
                {
                    RunStarts();
                    Broadcast("FixedUpdate");
                    Physics.Step(FixedDelta);
                    ResumeCoroutines("fixed");
                    RunDestroys(); // as Unity's delayed calls do in each fixed step, before the next one
                }
                finally { s_InFixed = false; s_Time = frameTime; }
            }
            s_Time = target;
            RunStarts();
            Broadcast("Update");
            ResumeCoroutines("update");
            RunInvokes();
            RunStarts();
            Broadcast("LateUpdate");
            // OnGUI is sent once a frame here, like any other message, whereas Unity may call it
            // several times a frame, once for each GUI event, such as Layout and Repaint.
            Broadcast("OnGUI");
            ResumeCoroutines("end");
            RunDestroys();
            if (s_PendingScene != null) LoadScene(s_PendingScene);
        }

        static void WaitForRequests(double seconds)
        {
            Stopwatch w = Stopwatch.StartNew();
            while (RequestsInFlight > 0 && w.Elapsed.TotalSeconds < seconds) Thread.Sleep(2);
        }

        /// <summary>Runs the loop for that much game time (then on while web requests are in flight), or until Quit.</summary>
        public static void RunFor(float seconds)
        {
            double end = s_Time + seconds;
            while (s_Time < end - 1e-6 && !QuitRequested) Step();
            Stopwatch w = Stopwatch.StartNew();
            while (RequestsInFlight > 0 && !QuitRequested && w.Elapsed.TotalSeconds < 30) Step();
        }

        /// <summary>Runs frames until the condition holds or the game time runs out; true if it held.</summary>
        public static bool RunUntil(Func<bool> condition, float maxSeconds)
        {
            double end = s_Time + maxSeconds;
            while (!condition())
            {
                if (s_Time >= end || QuitRequested) return false;
                Step();
            }
            return true;
        }
    }
}

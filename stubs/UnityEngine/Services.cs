// Stand-in for UnityEngine.SceneManagement (scenes built by the host's registered builders),
// JsonUtility (the public fields of [Serializable] classes), AndroidJavaClass/AndroidJavaObject (the
// Java class name picks a stand-in class of the same full name in stubs/Android) and Social with
// UnityEngine.SocialPlatforms (the active platform, Google Play's once activated).
using System;
using System.Collections;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Text;

namespace UnityEngine.SceneManagement
{
    public struct Scene
    {
        internal string m_Name;
        public string name { get { return m_Name; } }
        public bool isLoaded { get { return m_Name != null; } }
        public bool IsValid() { return !string.IsNullOrEmpty(m_Name); }
    }

    public static class SceneManager
    {
        public static Scene GetActiveScene() { return new Scene { m_Name = Engine.ActiveScene }; }

        /// <summary>As in Unity, the load happens at the end of the current frame.</summary>
        public static void LoadScene(string sceneName) { Engine.RequestScene(sceneName); }
    }
}

namespace UnityEngine
{
    public static class JsonUtility
    {
        public static string ToJson(object obj) { return ToJson(obj, false); }

        /// <summary>
        /// prettyPrint is ignored and the output is always compact, whereas Unity indents the JSON
        /// when the flag is true.
        /// </summary>
        public static string ToJson(object obj, bool prettyPrint)
        {
            if (obj == null) return "";
            StringBuilder sb = new StringBuilder();
            WriteObject(sb, obj, 0);
            return sb.ToString();
        }

        static void WriteObject(StringBuilder sb, object obj, int depth)
        {
            sb.Append('{');
            bool first = true;
            for (Type t = obj.GetType(); t != null && t != typeof(object); t = t.BaseType)
                foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (f.IsNotSerialized || f.IsInitOnly || !(f.IsPublic || f.IsDefined(typeof(SerializeField), true))) continue;
                    if (!Serializable(f.FieldType)) continue;
                    if (!first) sb.Append(',');
                    first = false;
                    WriteString(sb, f.Name);
                    sb.Append(':');
                    WriteValue(sb, f.GetValue(obj), f.FieldType, depth + 1);
                }
            sb.Append('}');
        }

        static bool Serializable(Type t)
        {
            if (t.IsPrimitive || t == typeof(string) || t.IsEnum) return true;
            if (t.IsArray) return Serializable(t.GetElementType());
            if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(System.Collections.Generic.List<>)) return Serializable(t.GetGenericArguments()[0]);
            if (t == typeof(Vector3) || t == typeof(Vector2) || t == typeof(Color) || t == typeof(Quaternion)) return true;
            return t.IsSerializable && !typeof(Delegate).IsAssignableFrom(t) && t != typeof(decimal);
        }

        static void WriteValue(StringBuilder sb, object v, Type t, int depth)
        {
            if (t == typeof(string)) { WriteString(sb, (string)v ?? ""); return; }
            if (t == typeof(bool)) { sb.Append((bool)v ? "true" : "false"); return; }
            if (t == typeof(float)) { sb.Append(((float)v).ToString("R", CultureInfo.InvariantCulture)); return; }
            if (t == typeof(double)) { sb.Append(((double)v).ToString("R", CultureInfo.InvariantCulture)); return; }
            if (t.IsEnum) { sb.Append(Convert.ToInt64(v).ToString(CultureInfo.InvariantCulture)); return; }
            if (t.IsPrimitive) { sb.Append(Convert.ToString(v, CultureInfo.InvariantCulture)); return; }
            if (t.IsArray || t.IsGenericType)
            {
                Type et = t.IsArray ? t.GetElementType() : t.GetGenericArguments()[0];
                sb.Append('[');
                bool first = true;
                if (v != null)
                    foreach (object e in (IEnumerable)v)
                    {
                        if (!first) sb.Append(',');
                        first = false;
                        WriteValue(sb, e, et, depth);
                    }
                sb.Append(']');
                return;
            }
            if (depth > 10) { sb.Append("{}"); return; }
            WriteObject(sb, v ?? Activator.CreateInstance(t), depth);
        }

        static void WriteString(StringBuilder sb, string s)
        {
            sb.Append('"');
            foreach (char c in s)
            {
                switch (c)
                {
                    case '"': sb.Append("\\\""); break;
                    case '\\': sb.Append("\\\\"); break;
                    case '\n': sb.Append("\\n"); break;
                    case '\r': sb.Append("\\r"); break;
                    case '\t': sb.Append("\\t"); break;
                    default:
                        if (c < 0x20) sb.Append("\\u").Append(((int)c).ToString("x4"));
                        else sb.Append(c);
                        break;
                }
            }
            sb.Append('"');
        }
    }

    public delegate void AndroidJavaRunnable();

    public class AndroidJavaException : Exception
    {
        public AndroidJavaException(string message) : base(message) { }
    }

    /// <summary>
    /// A Java object reached through JNI. Here the class name picks the stand-in class of the same full
    /// name in stubs/Android; its members are reached by name. An unknown class or member throws
    /// AndroidJavaException, as on a device.
    /// </summary>
    public class AndroidJavaObject : IDisposable
    {
        internal readonly Type m_Class;
        internal readonly object m_Object;

        internal AndroidJavaObject(Type type, object target) { m_Class = type; m_Object = target; }

        public AndroidJavaObject(string className, params object[] args)
        {
            m_Class = Resolve(className);
            object[] a = Unwrap(args);
            // The constructor is picked by argument count alone, taking the first one of that
            // length, while Unity matches the JNI signature built from the argument types.
            ConstructorInfo ctor = m_Class.GetConstructors().FirstOrDefault(c => c.GetParameters().Length == a.Length);
            if (ctor == null) throw new AndroidJavaException("java.lang.NoSuchMethodError: <init> of " + className);
            m_Object = ctor.Invoke(Convert(a, ctor.GetParameters()));
        }

        protected AndroidJavaObject(string className, bool classOnly) { m_Class = Resolve(className); }

        static Type Resolve(string className)
        {
            string name = className.Replace('/', '.').Replace('$', '+');
            Type t = typeof(AndroidJavaObject).Assembly.GetType(name);
            if (t == null) throw new AndroidJavaException("java.lang.ClassNotFoundException: " + className);
            return t;
        }

        static object[] Unwrap(object[] args)
        {
            if (args == null) return new object[0];
            return args.Select(a => a is AndroidJavaObject ? ((AndroidJavaObject)a).m_Object : a).ToArray();
        }

        static object[] Convert(object[] a, ParameterInfo[] ps)
        {
            object[] r = new object[ps.Length];
            for (int i = 0; i < ps.Length; i++) r[i] = Coerce(a[i], ps[i].ParameterType);
            return r;
        }

        static object Coerce(object v, Type t)
        {
            if (v == null || t.IsInstanceOfType(v)) return v;
            if (t == typeof(string)) return v.ToString();
            try { return System.Convert.ChangeType(v, t, CultureInfo.InvariantCulture); }
            catch (Exception) { return v; }
        }

        object Invoke(bool isStatic, string methodName, object[] args)
        {
            object[] a = Unwrap(args);
            BindingFlags f = BindingFlags.Public | (isStatic ? BindingFlags.Static : BindingFlags.Instance);
            // As with constructors, the first public method with the right name and argument count
            // wins, so overloads of equal length are not told apart by type as they are in Unity.
            MethodInfo m = m_Class.GetMethods(f).FirstOrDefault(x => x.Name == methodName && x.GetParameters().Length == a.Length);
            if (m == null) throw new AndroidJavaException("java.lang.NoSuchMethodError: no " + (isStatic ? "static " : "") + "method \"" + methodName + "\" in " + m_Class.FullName);
            if (!isStatic && m_Object == null) throw new AndroidJavaException("java.lang.NullPointerException");
            try { return m.Invoke(isStatic ? null : m_Object, Convert(a, m.GetParameters())); }
            catch (TargetInvocationException e) { throw new AndroidJavaException((e.InnerException ?? e).GetType().Name + ": " + (e.InnerException ?? e).Message); }
        }

        object Field(bool isStatic, string fieldName)
        {
            BindingFlags f = BindingFlags.Public | (isStatic ? BindingFlags.Static : BindingFlags.Instance);
            FieldInfo fi = m_Class.GetField(fieldName, f);
            if (fi != null) return fi.GetValue(isStatic ? null : m_Object);
            PropertyInfo pi = m_Class.GetProperty(fieldName, f);
            if (pi != null) return pi.GetValue(isStatic ? null : m_Object);
            throw new AndroidJavaException("java.lang.NoSuchFieldError: no " + (isStatic ? "static " : "") + "field \"" + fieldName + "\" in " + m_Class.FullName);
        }

        void SetField(bool isStatic, string fieldName, object value)
        {
            BindingFlags f = BindingFlags.Public | (isStatic ? BindingFlags.Static : BindingFlags.Instance);
            FieldInfo fi = m_Class.GetField(fieldName, f);
            if (fi == null) throw new AndroidJavaException("java.lang.NoSuchFieldError: no field \"" + fieldName + "\" in " + m_Class.FullName);
            fi.SetValue(isStatic ? null : m_Object, Coerce(value is AndroidJavaObject ? ((AndroidJavaObject)value).m_Object : value, fi.FieldType));
        }

        static T Result<T>(object r)
        {
            if (r == null) return default(T);
            if (typeof(T) == typeof(AndroidJavaObject)) return (T)(object)new AndroidJavaObject(r.GetType(), r);
            if (r is T) return (T)r;
            return (T)System.Convert.ChangeType(r, typeof(T), CultureInfo.InvariantCulture);
        }

        public void Call(string methodName, params object[] args) { Invoke(false, methodName, args); }
        public T Call<T>(string methodName, params object[] args) { return Result<T>(Invoke(false, methodName, args)); }
        public void CallStatic(string methodName, params object[] args) { Invoke(true, methodName, args); }
        public T CallStatic<T>(string methodName, params object[] args) { return Result<T>(Invoke(true, methodName, args)); }
        public T Get<T>(string fieldName) { return Result<T>(Field(false, fieldName)); }
        public T GetStatic<T>(string fieldName) { return Result<T>(Field(true, fieldName)); }
        public void Set<T>(string fieldName, T value) { SetField(false, fieldName, value); }
        public void SetStatic<T>(string fieldName, T value) { SetField(true, fieldName, value); }
        /// <summary>
        /// This always returns IntPtr.Zero here, where Unity returns the object's JNI reference.
        /// </summary>
        public IntPtr GetRawObject() { return IntPtr.Zero; }
        /// <summary>
        /// Nothing is released here, while Unity frees the object's JNI global reference.
        /// </summary>
        public void Dispose() { }
    }

    public class AndroidJavaClass : AndroidJavaObject
    {
        public AndroidJavaClass(string className) : base(className, true) { }
    }
}

namespace UnityEngine.SocialPlatforms
{
    public interface IUserProfile
    {
        string userName { get; }
        string id { get; }
    }

    public interface ILocalUser : IUserProfile
    {
        void Authenticate(Action<bool> callback);
        bool authenticated { get; }
    }

    public interface IScore
    {
        long value { get; }
        string userID { get; }
        string leaderboardID { get; }
        int rank { get; }
    }

    public interface ISocialPlatform
    {
        ILocalUser localUser { get; }
        void ReportProgress(string achievementID, double progress, Action<bool> callback);
        void ReportScore(long score, string board, Action<bool> callback);
        void ShowAchievementsUI();
        void ShowLeaderboardUI();
    }

    /// <summary>The platform before any other is activated: no service, sign-in fails.</summary>
    internal sealed class LocalPlatform : ISocialPlatform, ILocalUser
    {
        public ILocalUser localUser { get { return this; } }
        public string userName { get { return ""; } }
        public string id { get { return "0"; } }
        public bool authenticated { get { return false; } }
        public void Authenticate(Action<bool> callback) { if (callback != null) callback(false); }
        public void ReportProgress(string achievementID, double progress, Action<bool> callback) { if (callback != null) callback(false); }
        public void ReportScore(long score, string board, Action<bool> callback) { if (callback != null) callback(false); }
        public void ShowAchievementsUI() { }
        public void ShowLeaderboardUI() { }
    }
}

namespace UnityEngine
{
    using UnityEngine.SocialPlatforms;

    public static class Social
    {
        static ISocialPlatform s_Active;

        static Social() { Engine.AddResetHook(() => s_Active = null); }

        public static ISocialPlatform Active { get { return s_Active ?? (s_Active = new LocalPlatform()); } set { s_Active = value; } }
        public static ILocalUser localUser { get { return Active.localUser; } }
        public static void ReportProgress(string achievementID, double progress, Action<bool> callback) { Active.ReportProgress(achievementID, progress, callback); }
        public static void ReportScore(long score, string board, Action<bool> callback) { Active.ReportScore(score, board, callback); }
        public static void ShowAchievementsUI() { Active.ShowAchievementsUI(); }
        public static void ShowLeaderboardUI() { Active.ShowLeaderboardUI(); }
    }
}

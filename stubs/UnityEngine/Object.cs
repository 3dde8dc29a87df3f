// Stand-in for UnityEngine.Object: the base of every engine object. A destroyed object compares
// equal to null and is false in `if (obj)`, as in Unity. Instantiate clones a GameObject with its
// children and components (see Engine.Clone).
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    /// <summary>
    /// Imitates UnityEngine.Object: destroyed objects equal null, and destroying, cloning and
    /// searching go through Engine.
    /// </summary>
    public class Object
    {
        static int s_NextId;
        readonly int m_Id = System.Threading.Interlocked.Increment(ref s_NextId);
        internal bool m_Destroyed;

        public string name { get; set; }

        public int GetInstanceID() { return m_Id; }

        /// <summary>
        /// Uses the short type name, unlike Unity's full name such as UnityEngine.GameObject.
        /// </summary>
        public override string ToString() { return name + " (" + GetType().Name + ")"; }

        static bool IsNull(Object o) { return ReferenceEquals(o, null) || o.m_Destroyed; }

        public static implicit operator bool(Object exists) { return !IsNull(exists); }

        public static bool operator ==(Object x, Object y)
        {
            bool xn = IsNull(x), yn = IsNull(y);
            if (xn || yn) return xn && yn;
            return ReferenceEquals(x, y);
        }

        public static bool operator !=(Object x, Object y) { return !(x == y); }

        public override bool Equals(object other)
        {
            if (other == null) return IsNull(this);
            Object o = other as Object;
            return !ReferenceEquals(o, null) && this == o;
        }

        public override int GetHashCode() { return m_Id; }

        public static void Destroy(Object obj) { Destroy(obj, 0f); }

        public static void Destroy(Object obj, float t)
        {
            if (IsNull(obj)) return;
            Engine.ScheduleDestroy(obj, t);
        }

        public static void DestroyImmediate(Object obj)
        {
            if (IsNull(obj)) return;
            Engine.DestroyNow(obj);
        }

        /// <summary>
        /// Marks the root of any object, whereas Unity acts only on root GameObjects.
        /// </summary>
        public static void DontDestroyOnLoad(Object target)
        {
            GameObject go = target as GameObject;
            if (go == null && target is Component) go = ((Component)target).gameObject;
            if (go != null) go.transform.root.gameObject.m_DontDestroy = true;
        }

        public static T Instantiate<T>(T original) where T : Object
        {
            return (T)Engine.Clone(original, null, null, null);
        }

        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object
        {
            return (T)Engine.Clone(original, position, rotation, null);
        }

        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation, Transform parent) where T : Object
        {
            return (T)Engine.Clone(original, position, rotation, parent);
        }

        public static T Instantiate<T>(T original, Transform parent) where T : Object
        {
            return (T)Engine.Clone(original, null, null, parent);
        }

        /// <summary>
        /// Searches components only, so a GameObject type gives an empty array, unlike Unity.
        /// </summary>
        public static T[] FindObjectsOfType<T>() where T : Object
        {
            return Engine.SceneObjects().SelectMany(g => g.m_Components).Where(c => g_ActiveTyped<T>(c)).Cast<T>().ToArray();
        }

        public static T FindObjectOfType<T>() where T : Object
        {
            return FindObjectsOfType<T>().FirstOrDefault();
        }

        static bool g_ActiveTyped<T>(Component c)
        {
            return c is T && !c.m_Destroyed && c.gameObject.activeInHierarchy;
        }
    }

    /// <summary>An asset made of data only (SA's settings singletons derive from it).</summary>
    public class ScriptableObject : Object
    {
        public static T CreateInstance<T>() where T : ScriptableObject, new() { return new T(); }
    }
}

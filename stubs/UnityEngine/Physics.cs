// Stand-in for Unity's physics, without a solver: a non-kinematic Rigidbody moves by its velocity
// each FixedUpdate (forces and gravity change the velocity), CharacterController.Move moves the
// transform over a flat ground at y = 0, colliders whose bounds start, go on or stop overlapping raise
// OnTrigger*/OnCollision* on both objects (a CharacterController, a kinematic body, collides only with
// a non-kinematic Rigidbody), and Raycast hits collider bounds and the ground.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    /// <summary>
    /// Imitates Unity's physics with axis-aligned bounds and no solver. Bodies move by their
    /// velocity, controllers stop only at a ground plane at y = 0, overlaps raise contact messages
    /// without pushing objects apart, and raycasts test bounds and that plane.
    /// </summary>
    public enum ForceMode { Force, Acceleration, Impulse, VelocityChange }

    [Flags]
    public enum CollisionFlags { None = 0, Sides = 1, Above = 2, Below = 4 }

    public enum RigidbodyConstraints { None = 0, FreezeRotation = 112, FreezeAll = 126 }

    public struct Bounds
    {
        public Vector3 center, extents;
        public Bounds(Vector3 center, Vector3 size) { this.center = center; extents = size * 0.5f; }
        public Vector3 size { get { return extents * 2f; } }
        public Vector3 min { get { return center - extents; } }
        public Vector3 max { get { return center + extents; } }

        public bool Intersects(Bounds b)
        {
            return min.x <= b.max.x && max.x >= b.min.x && min.y <= b.max.y && max.y >= b.min.y && min.z <= b.max.z && max.z >= b.min.z;
        }

        public bool Contains(Vector3 p)
        {
            return p.x >= min.x && p.x <= max.x && p.y >= min.y && p.y <= max.y && p.z >= min.z && p.z <= max.z;
        }
    }

    public struct Ray
    {
        readonly Vector3 m_Origin, m_Direction;
        public Ray(Vector3 origin, Vector3 direction) { m_Origin = origin; m_Direction = direction.normalized; }
        public Vector3 origin { get { return m_Origin; } }
        public Vector3 direction { get { return m_Direction; } }
        public Vector3 GetPoint(float d) { return m_Origin + m_Direction * d; }
    }

    public struct RaycastHit
    {
        internal Collider m_Collider;
        public Vector3 point { get; set; }
        public Vector3 normal { get; set; }
        public float distance { get; set; }
        public Collider collider { get { return m_Collider; } }
        public Transform transform { get { return m_Collider == null ? null : m_Collider.transform; } }
        public Rigidbody rigidbody { get { return m_Collider == null ? null : m_Collider.attachedRigidbody; } }
    }

    public class Rigidbody : Component
    {
        Vector3 m_Accel;
        public Vector3 velocity { get; set; }
        public Vector3 angularVelocity { get; set; }
        public float mass { get; set; } = 1f;
        public float drag { get; set; }
        public float angularDrag { get; set; } = 0.05f;
        public bool useGravity { get; set; } = true;
        public bool isKinematic { get; set; }
        public bool freezeRotation { get; set; }
        public RigidbodyConstraints constraints { get; set; }

        public Vector3 position { get { return transform.position; } set { transform.position = value; } }
        public Quaternion rotation { get { return transform.rotation; } set { transform.rotation = value; } }

        public void AddForce(Vector3 force) { AddForce(force, ForceMode.Force); }
        public void AddForce(float x, float y, float z) { AddForce(new Vector3(x, y, z), ForceMode.Force); }

        public void AddForce(Vector3 force, ForceMode mode)
        {
            if (isKinematic) return;
            switch (mode)
            {
                case ForceMode.Force: m_Accel += force / mass; break;
                case ForceMode.Acceleration: m_Accel += force; break;
                case ForceMode.Impulse: velocity += force / mass; break;
                default: velocity += force; break;
            }
        }

        public void AddRelativeForce(Vector3 force) { AddRelativeForce(force, ForceMode.Force); }
        public void AddRelativeForce(Vector3 force, ForceMode mode) { AddForce(transform.TransformDirection(force), mode); }
        /// <summary>
        /// Empty in this stub, so torque never turns a body, unlike Unity, which adds angular
        /// velocity.
        /// </summary>
        public void AddTorque(Vector3 torque) { }
        /// <summary>
        /// Sets the position at once, unlike Unity, which moves the body during the next physics
        /// step.
        /// </summary>
        public void MovePosition(Vector3 p) { transform.position = p; }
        public void MoveRotation(Quaternion rot) { transform.rotation = rot; }
        public void Sleep() { velocity = Vector3.zero; }
        public void WakeUp() { }

        /// <summary>
        /// Only velocity and position change here; rotation, angularVelocity, constraints and
        /// freezeRotation are never applied, unlike Unity.
        /// </summary>
        internal void Integrate(float dt)
        {
            if (isKinematic) { m_Accel = Vector3.zero; return; }
            Vector3 v = velocity + m_Accel * dt;
            if (useGravity) v += Physics.gravity * dt;
            if (drag > 0f) v *= Mathf.Clamp01(1f - drag * dt);
            m_Accel = Vector3.zero;
            Vector3 p = transform.position;
            bool above = p.y >= -0.001f;
            p += v * dt;
            if (above && p.y < 0f)
            {
                p.y = 0f;
                if (v.y < 0f) v.y = 0f;
            }
            velocity = v;
            transform.position = p;
        }
    }

    public class Collider : Component
    {
        internal bool m_Enabled = true;
        public bool enabled { get { return m_Enabled; } set { m_Enabled = value; } }
        public bool isTrigger { get; set; }
        public Rigidbody attachedRigidbody { get { return GetComponentInParent<Rigidbody>(); } }

        internal virtual Vector3 LocalCenter { get { return Vector3.zero; } }
        internal virtual Vector3 LocalExtents { get { return new Vector3(0.5f, 0.5f, 0.5f); } }

        public Bounds bounds
        {
            get
            {
                Transform t = transform;
                Vector3 s = t.lossyScale;
                Vector3 e = Vector3.Scale(LocalExtents, new Vector3(Math.Abs(s.x), Math.Abs(s.y), Math.Abs(s.z)));
                Quaternion q = t.rotation;
                Vector3 ax = q * new Vector3(e.x, 0, 0), ay = q * new Vector3(0, e.y, 0), az = q * new Vector3(0, 0, e.z);
                Vector3 ext = new Vector3(
                    Math.Abs(ax.x) + Math.Abs(ay.x) + Math.Abs(az.x),
                    Math.Abs(ax.y) + Math.Abs(ay.y) + Math.Abs(az.y),
                    Math.Abs(ax.z) + Math.Abs(ay.z) + Math.Abs(az.z));
                return new Bounds { center = t.TransformPoint(LocalCenter), extents = ext };
            }
        }

        public Vector3 ClosestPoint(Vector3 p) { Bounds b = bounds; return Vector3.Max(b.min, Vector3.Min(b.max, p)); }
    }

    public class BoxCollider : Collider
    {
        public Vector3 center { get; set; }
        public Vector3 size { get; set; } = Vector3.one;
        internal override Vector3 LocalCenter { get { return center; } }
        internal override Vector3 LocalExtents { get { return size * 0.5f; } }
    }

    public class SphereCollider : Collider
    {
        public Vector3 center { get; set; }
        public float radius { get; set; } = 0.5f;
        internal override Vector3 LocalCenter { get { return center; } }
        internal override Vector3 LocalExtents { get { return new Vector3(radius, radius, radius); } }
    }

    public class CapsuleCollider : Collider
    {
        public Vector3 center { get; set; }
        public float radius { get; set; } = 0.5f;
        public float height { get; set; } = 2f;
        public int direction { get; set; } = 1;
        internal override Vector3 LocalCenter { get { return center; } }

        internal override Vector3 LocalExtents
        {
            get
            {
                float h = Math.Max(height * 0.5f, radius);
                return direction == 0 ? new Vector3(h, radius, radius) : direction == 2 ? new Vector3(radius, radius, h) : new Vector3(radius, h, radius);
            }
        }
    }

    /// <summary>
    /// No mesh is read in this stub: the bounds are the base 1×1×1 box scaled by the transform,
    /// whereas Unity uses the mesh's shape.
    /// </summary>
    public class MeshCollider : Collider
    {
        public bool convex { get; set; }
    }

    public class CharacterController : Collider
    {
        public Vector3 center { get; set; }
        public float radius { get; set; } = 0.5f;
        public float height { get; set; } = 2f;
        public float slopeLimit { get; set; } = 45f;
        public float stepOffset { get; set; } = 0.3f;
        public float skinWidth { get; set; } = 0.08f;
        public bool detectCollisions { get; set; } = true;
        public bool isGrounded { get; private set; }
        public Vector3 velocity { get; private set; }
        public CollisionFlags collisionFlags { get; private set; }

        internal override Vector3 LocalCenter { get { return center; } }
        internal override Vector3 LocalExtents { get { return new Vector3(radius, Math.Max(height * 0.5f, radius), radius); } }

        /// <summary>
        /// Other colliders never block the move here, unlike Unity, which slides the controller
        /// along them; only the plane at y = 0 stops it, and slopeLimit, stepOffset and skinWidth
        /// are not used.
        /// </summary>
        public CollisionFlags Move(Vector3 motion)
        {
            Transform t = transform;
            Vector3 before = t.position;
            Vector3 p = before + motion;
            t.position = p;
            float bottom = bounds.min.y;
            CollisionFlags flags = CollisionFlags.None;
            if (bottom <= 0.001f && motion.y <= 0f)
            {
                p.y -= bottom;
                t.position = p;
                flags |= CollisionFlags.Below;
            }
            isGrounded = (flags & CollisionFlags.Below) != 0;
            float dt = Time.deltaTime;
            velocity = dt > 0f ? (t.position - before) / dt : Vector3.zero;
            collisionFlags = flags;
            Physics.ControllerHits(this, motion);
            return flags;
        }

        public bool SimpleMove(Vector3 speed)
        {
            // The y part of speed is kept here, unlike Unity, which ignores it.
            Move((speed + Physics.gravity) * Time.deltaTime);
            return isGrounded;
        }
    }

    public class ContactPoint
    {
        public Vector3 point { get; internal set; }
        public Vector3 normal { get; internal set; }
    }

    public class Collision
    {
        internal Collider m_Collider;
        public Collider collider { get { return m_Collider; } }
        public GameObject gameObject { get { return m_Collider.gameObject; } }
        public Transform transform { get { return m_Collider.transform; } }
        public Rigidbody rigidbody { get { return m_Collider.attachedRigidbody; } }
        public Vector3 relativeVelocity { get; internal set; }
        public ContactPoint[] contacts { get; internal set; }
    }

    public class ControllerColliderHit
    {
        internal Collider m_Collider;
        internal CharacterController m_Controller;
        public Collider collider { get { return m_Collider; } }
        public CharacterController controller { get { return m_Controller; } }
        public GameObject gameObject { get { return m_Collider.gameObject; } }
        public Transform transform { get { return m_Collider.transform; } }
        public Rigidbody rigidbody { get { return m_Collider.attachedRigidbody; } }
        public Vector3 point { get; internal set; }
        public Vector3 normal { get; internal set; }
        public Vector3 moveDirection { get; internal set; }
        public float moveLength { get; internal set; }
    }

    public static class Physics
    {
        public static Vector3 gravity = new Vector3(0f, -9.81f, 0f);
        static HashSet<long> s_Pairs = new HashSet<long>();
        static readonly Dictionary<long, KeyValuePair<Collider, Collider>> s_PairColliders = new Dictionary<long, KeyValuePair<Collider, Collider>>();
        static GameObject s_Ground;

        static Physics() { Engine.AddResetHook(() => { s_Pairs.Clear(); s_PairColliders.Clear(); s_Ground = null; }); }

        static IEnumerable<T> Live<T>() where T : Component
        {
            return Engine.SceneObjects().Where(g => g.activeInHierarchy).SelectMany(g => g.m_Components).OfType<T>().Where(c => !c.m_Destroyed);
        }

        static bool Moves(Collider c) { return c is CharacterController || c.attachedRigidbody != null; }

        internal static void Step(float dt)
        {
            foreach (Rigidbody rb in Live<Rigidbody>().ToArray()) rb.Integrate(dt);
            Collider[] cols = Live<Collider>().Where(c => c.m_Enabled).ToArray();
            Bounds[] b = cols.Select(c => c.bounds).ToArray();
            HashSet<long> now = new HashSet<long>();
            for (int i = 0; i < cols.Length; i++)
                for (int j = i + 1; j < cols.Length; j++)
                {
                    Collider x = cols[i], y = cols[j];
                    if (!Moves(x) && !Moves(y)) continue;
                    if (x.gameObject == y.gameObject) continue;
                    Rigidbody rx = x.attachedRigidbody, ry = y.attachedRigidbody;
                    if (rx != null && rx == ry) continue;
                    if (!b[i].Intersects(b[j])) continue;
                    long key = Key(x, y);
                    now.Add(key);
                    s_PairColliders[key] = new KeyValuePair<Collider, Collider>(x, y);
                    Contact(x, y, s_Pairs.Contains(key) ? "Stay" : "Enter");
                }
            foreach (long key in s_Pairs.Where(k => !now.Contains(k)).ToArray())
            {
                KeyValuePair<Collider, Collider> p = s_PairColliders[key];
                s_PairColliders.Remove(key);
                if (p.Key && p.Value && p.Key.gameObject && p.Value.gameObject) Contact(p.Key, p.Value, "Exit");
            }
            s_Pairs = now;
        }

        static bool Dynamic(Collider c) { Rigidbody r = c.attachedRigidbody; return r != null && !r.isKinematic; }

        static long Key(Collider x, Collider y)
        {
            long a = x.GetInstanceID(), c = y.GetInstanceID();
            return a < c ? (a << 32) | c : (c << 32) | a;
        }

        static void Contact(Collider x, Collider y, string phase)
        {
            bool trigger = x.isTrigger || y.isTrigger;
            // Only pairs with a CharacterController are filtered out, so a kinematic body touching
            // a static or kinematic collider still gets OnCollision messages here, which Unity
            // does not send.
            if (!trigger && (x is CharacterController || y is CharacterController) && !Dynamic(x) && !Dynamic(y)) return;
            Send(x, y, trigger, phase);
            if (x && y) Send(y, x, trigger, phase);
        }

        static void Send(Collider to, Collider other, bool trigger, string phase)
        {
            if (!to || !other) return;
            object arg;
            if (trigger) arg = other;
            else
            {
                Rigidbody ra = to.attachedRigidbody, rb = other.attachedRigidbody;
                Vector3 rv = (ra != null ? ra.velocity : Vector3.zero) - (rb != null ? rb.velocity : Vector3.zero);
                arg = new Collision { m_Collider = other, relativeVelocity = rv, contacts = new[] { new ContactPoint { point = other.ClosestPoint(to.bounds.center), normal = (to.bounds.center - other.bounds.center).normalized } } };
            }
            string message = (trigger ? "OnTrigger" : "OnCollision") + phase;
            List<GameObject> targets = new List<GameObject> { to.gameObject };
            Rigidbody body = to.attachedRigidbody;
            if (body != null && body.gameObject != to.gameObject) targets.Add(body.gameObject);
            foreach (GameObject g in targets)
                foreach (Component c in g.m_Components.ToArray())
                    if (c is MonoBehaviour && !c.m_Destroyed && Engine.HasMethod(c, message, 1)) Engine.Call(c, message, new[] { arg });
        }

        internal static void ControllerHits(CharacterController cc, Vector3 motion)
        {
            if (cc.gameObject.m_IsAsset || !cc.detectCollisions) return;
            Bounds mine = cc.bounds;
            foreach (Collider c in Live<Collider>().Where(k => k.m_Enabled && !k.isTrigger && k != cc && k.gameObject != cc.gameObject).ToArray())
            {
                if (!c.bounds.Intersects(mine)) continue;
                ControllerColliderHit hit = new ControllerColliderHit
                {
                    m_Collider = c, m_Controller = cc, point = c.ClosestPoint(mine.center),
                    normal = (mine.center - c.bounds.center).normalized, moveDirection = motion.normalized, moveLength = motion.magnitude
                };
                foreach (Component m in cc.gameObject.m_Components.ToArray())
                    if (m is MonoBehaviour && !m.m_Destroyed && Engine.HasMethod(m, "OnControllerColliderHit", 1)) Engine.Call(m, "OnControllerColliderHit", new object[] { hit });
                if (!cc) return;
            }
        }

        static Collider Ground()
        {
            if (!s_Ground)
            {
                s_Ground = Engine.Prefab("Ground", g => { });
                BoxCollider bc = s_Ground.AddComponent<BoxCollider>();
                bc.size = new Vector3(100000f, 0f, 100000f);
            }
            return s_Ground.GetComponent<BoxCollider>();
        }

        /// <summary>
        /// A missing layer mask means -1 here, so the Ignore Raycast layer is hit too, unlike
        /// Unity, whose default mask leaves that layer out.
        /// </summary>
        public static bool Raycast(Vector3 origin, Vector3 direction) { RaycastHit h; return Raycast(origin, direction, out h, float.PositiveInfinity, -1); }
        public static bool Raycast(Vector3 origin, Vector3 direction, float maxDistance) { RaycastHit h; return Raycast(origin, direction, out h, maxDistance, -1); }
        public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo) { return Raycast(origin, direction, out hitInfo, float.PositiveInfinity, -1); }
        public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float maxDistance) { return Raycast(origin, direction, out hitInfo, maxDistance, -1); }
        public static bool Raycast(Ray ray, out RaycastHit hitInfo) { return Raycast(ray.origin, ray.direction, out hitInfo, float.PositiveInfinity, -1); }
        public static bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance) { return Raycast(ray.origin, ray.direction, out hitInfo, maxDistance, -1); }
        public static bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance, int layerMask) { return Raycast(ray.origin, ray.direction, out hitInfo, maxDistance, layerMask); }

        public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float maxDistance, int layerMask)
        {
            hitInfo = new RaycastHit();
            Vector3 d = direction.normalized;
            if (d.sqrMagnitude < 1e-12f) return false;
            float best = maxDistance;
            bool found = false;
            foreach (Collider c in Live<Collider>().Where(k => k.m_Enabled).ToArray())
            {
                if (((1 << c.gameObject.layer) & layerMask) == 0) continue;
                Bounds b = c.bounds;
                if (b.Contains(origin)) continue;
                float t;
                Vector3 n;
                if (Slab(origin, d, b, out t, out n) && t <= best)
                {
                    best = t;
                    found = true;
                    hitInfo = new RaycastHit { m_Collider = c, point = origin + d * t, normal = n, distance = t };
                }
            }
            if ((layerMask & 1) != 0 && Math.Abs(d.y) > 1e-6f && origin.y * d.y < 0f)
            {
                float t = -origin.y / d.y;
                if (t <= best)
                {
                    found = true;
                    hitInfo = new RaycastHit { m_Collider = Ground(), point = origin + d * t, normal = d.y < 0 ? Vector3.up : Vector3.down, distance = t };
                }
            }
            return found;
        }

        static bool Slab(Vector3 o, Vector3 d, Bounds b, out float tHit, out Vector3 normal)
        {
            float tmin = 0f, tmax = float.PositiveInfinity;
            normal = Vector3.zero;
            Vector3 mn = b.min, mx = b.max;
            for (int a = 0; a < 3; a++)
            {
                if (Math.Abs(d[a]) < 1e-9f)
                {
                    if (o[a] < mn[a] || o[a] > mx[a]) { tHit = 0; return false; }
                    continue;
                }
                float t1 = (mn[a] - o[a]) / d[a], t2 = (mx[a] - o[a]) / d[a];
                float sign = -1f;
                if (t1 > t2) { float tmp = t1; t1 = t2; t2 = tmp; sign = 1f; }
                if (t1 > tmin)
                {
                    tmin = t1;
                    normal = Vector3.zero;
                    normal[a] = sign;
                }
                tmax = Math.Min(tmax, t2);
                if (tmin > tmax) { tHit = 0; return false; }
            }
            tHit = tmin;
            return true;
        }

        /// <summary>
        /// Both are empty in this stub, so the pairs they name still collide, unlike Unity.
        /// </summary>
        public static void IgnoreLayerCollision(int layer1, int layer2) { }
        public static void IgnoreCollision(Collider a, Collider b) { }
    }
}

// Stand-in for UnityEngine's physics (Rigidbody, colliders, Physics): world-aligned boxes, no bounce or spin from contacts.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    /// <summary>
    /// Simulate first steps every rigidbody. It then boxes each enabled collider once and resolves
    /// the collider pairs in instance-id order, pushing bodies apart as it goes. The sets of
    /// touching pairs and trigger pairs are kept from one call to the next, so only enter events
    /// and trigger exits are raised.
    /// </summary>
    public enum ForceMode { Force = 0, Acceleration = 5, Impulse = 1, VelocityChange = 2 }

    [Flags]
    public enum RigidbodyConstraints
    {
        None = 0, FreezePositionX = 2, FreezePositionY = 4, FreezePositionZ = 8, FreezeRotationX = 16, FreezeRotationY = 32,
        FreezeRotationZ = 64, FreezePosition = 14, FreezeRotation = 112, FreezeAll = 126
    }

    public enum QueryTriggerInteraction { UseGlobal, Ignore, Collide }

    public enum PhysicMaterialCombine { Average = 0, Minimum = 2 }

    public class PhysicMaterial : Object
    {
        public PhysicMaterial() { }
        public PhysicMaterial(string name) { this.name = name; }
        public float dynamicFriction { get; set; } = 0.6f;
        public float staticFriction { get; set; } = 0.6f;
        public float bounciness { get; set; }
        public PhysicMaterialCombine frictionCombine { get; set; }
    }

    public class Rigidbody : Component
    {
        [SerializeField] float m_Mass = 1f;
        [SerializeField] float m_Drag;
        [SerializeField] bool m_UseGravity = true;
        [SerializeField] bool m_IsKinematic;
        [SerializeField] RigidbodyConstraints m_Constraints;
        Vector3 m_Accel, m_DeltaV, m_AngAccel, m_AngDeltaV;
        Vector3? m_MoveTo;
        internal Vector3 m_StepVelocity;

        public Vector3 velocity { get; set; }
        public Vector3 angularVelocity { get; set; }
        public Vector3 position { get { return transform.position; } set { transform.position = value; } }
        public Quaternion rotation { get { return transform.rotation; } set { transform.rotation = value; } }
        public float mass { get { return m_Mass; } set { m_Mass = value; } }
        public float drag { get { return m_Drag; } set { m_Drag = value; } }
        public bool useGravity { get { return m_UseGravity; } set { m_UseGravity = value; } }
        public bool isKinematic { get { return m_IsKinematic; } set { m_IsKinematic = value; } }
        public RigidbodyConstraints constraints { get { return m_Constraints; } set { m_Constraints = value; } }

        public void AddForce(Vector3 force, ForceMode mode = ForceMode.Force) { Add(ref m_Accel, ref m_DeltaV, force, mode); }

        public void AddTorque(Vector3 torque, ForceMode mode = ForceMode.Force) { Add(ref m_AngAccel, ref m_AngDeltaV, torque, mode); }

        // Pushes from the explosion point lowered by upwardsModifier, weaker linearly with distance; nothing beyond the radius.
        public void AddExplosionForce(float explosionForce, Vector3 explosionPosition, float explosionRadius, float upwardsModifier = 0f, ForceMode mode = ForceMode.Force)
        {
            Vector3 pos = position;
            float distance = (pos - explosionPosition).magnitude;
            if (explosionRadius > 0f && distance > explosionRadius) return;
            float falloff = explosionRadius > 0f ? 1f - distance / explosionRadius : 1f;
            Vector3 direction = (pos - (explosionPosition - new Vector3(0f, upwardsModifier, 0f))).normalized;
            AddForce(direction * (explosionForce * falloff), mode);
        }

        public void MovePosition(Vector3 position) { m_MoveTo = position; }

        // Torque uses the mass as its inertia.
        void Add(ref Vector3 accel, ref Vector3 deltaV, Vector3 f, ForceMode mode)
        {
            if (!gameObject.activeInHierarchy) return;
            if (mode == ForceMode.Force || mode == ForceMode.Impulse) f = f * (1f / m_Mass);
            if (mode == ForceMode.Force || mode == ForceMode.Acceleration) accel += f;
            else deltaV += f;
        }

        internal bool Frozen(RigidbodyConstraints first, int axis) { return ((int)m_Constraints & ((int)first << axis)) != 0; }

        Vector3 Free(Vector3 v, RigidbodyConstraints first)
        {
            return new Vector3(Frozen(first, 0) ? 0f : v.x, Frozen(first, 1) ? 0f : v.y, Frozen(first, 2) ? 0f : v.z);
        }

        internal void Step(float dt)
        {
            if (m_MoveTo.HasValue)
            {
                transform.position = m_MoveTo.Value;
                m_MoveTo = null;
            }
            if (!m_IsKinematic)
            {
                Vector3 v = velocity + m_Accel * dt + m_DeltaV;
                if (m_UseGravity) v += Physics.gravity * dt;
                velocity = v = Free(v * MathF.Max(0f, 1f - m_Drag * dt), RigidbodyConstraints.FreezePositionX);
                transform.position += v * dt;
                // This stub has no angular drag, so a spin never decays on its own, unlike Unity,
                // whose rigidbodies start with an angularDrag of 0.05.
                Vector3 w = angularVelocity = Free(angularVelocity + m_AngAccel * dt + m_AngDeltaV, RigidbodyConstraints.FreezeRotationX);
                float speed = w.magnitude;
                if (speed > 0f)
                {
                    float half = speed * dt * 0.5f, s = MathF.Sin(half) / speed;
                    transform.rotation = new Quaternion(w.x * s, w.y * s, w.z * s, MathF.Cos(half)) * transform.rotation;
                }
            }
            m_Accel = m_DeltaV = m_AngAccel = m_AngDeltaV = Vector3.zero;
            m_StepVelocity = velocity;
        }
    }

    public class Collider : Component
    {
        [SerializeField] bool m_Enabled = true;
        [SerializeField] bool m_IsTrigger;
        [SerializeField] PhysicMaterial m_Material;

        public bool enabled { get { return m_Enabled; } set { m_Enabled = value; } }
        public bool isTrigger { get { return m_IsTrigger; } set { m_IsTrigger = value; } }
        public PhysicMaterial material { get { return m_Material; } set { m_Material = value; } }
        public Rigidbody attachedRigidbody { get { return GetComponentInParent<Rigidbody>(); } }

        public Bounds bounds
        {
            get
            {
                Box(out Vector3 center, out Vector3 extents);
                return new Bounds(center, extents * 2f);
            }
        }

        // World center and half size of the collider's world-aligned box.
        internal virtual void Box(out Vector3 center, out Vector3 extents)
        {
            center = transform.position;
            extents = Vector3.zero;
        }

        internal void TransformBox(Vector3 localCenter, Vector3 localSize, out Vector3 center, out Vector3 extents)
        {
            Transform t = transform;
            Vector3 s = t.lossyScale;
            Quaternion q = t.rotation;
            center = t.TransformPoint(localCenter);
            extents = Abs(q * new Vector3(s.x * localSize.x * 0.5f, 0f, 0f)) + Abs(q * new Vector3(0f, s.y * localSize.y * 0.5f, 0f))
                + Abs(q * new Vector3(0f, 0f, s.z * localSize.z * 0.5f));
        }

        static Vector3 Abs(Vector3 v) { return new Vector3(MathF.Abs(v.x), MathF.Abs(v.y), MathF.Abs(v.z)); }
    }

    public class BoxCollider : Collider
    {
        [SerializeField] Vector3 m_Center;
        [SerializeField] Vector3 m_Size = new Vector3(1f, 1f, 1f);

        public Vector3 center { get { return m_Center; } set { m_Center = value; } }
        public Vector3 size { get { return m_Size; } set { m_Size = value; } }

        internal override void Box(out Vector3 center, out Vector3 extents) { TransformBox(m_Center, m_Size, out center, out extents); }
    }

    public class SphereCollider : Collider
    {
        [SerializeField] Vector3 m_Center;
        [SerializeField] float m_Radius = 0.5f;

        public Vector3 center { get { return m_Center; } set { m_Center = value; } }
        public float radius { get { return m_Radius; } set { m_Radius = value; } }

        internal override void Box(out Vector3 center, out Vector3 extents)
        {
            Vector3 s = transform.lossyScale;
            float r = m_Radius * MathF.Max(MathF.Abs(s.x), MathF.Max(MathF.Abs(s.y), MathF.Abs(s.z)));
            center = transform.TransformPoint(m_Center);
            extents = new Vector3(r, r, r);
        }
    }

    // Collides as the box of its mesh's bounds.
    public class MeshCollider : Collider
    {
        [SerializeField] Mesh m_SharedMesh;
        [SerializeField] bool m_Convex;

        public Mesh sharedMesh { get { return m_SharedMesh; } set { m_SharedMesh = value; } }
        public bool convex { get { return m_Convex; } set { m_Convex = value; } }

        internal override void Box(out Vector3 center, out Vector3 extents)
        {
            // With no mesh, this stub still collides as a unit box at the transform, unlike Unity,
            // where a MeshCollider without a mesh has no shape and hits nothing.
            if (m_SharedMesh == null)
            {
                TransformBox(Vector3.zero, new Vector3(1f, 1f, 1f), out center, out extents);
                return;
            }
            Bounds b = m_SharedMesh.bounds;
            TransformBox(b.center, b.size, out center, out extents);
        }
    }

    public struct ContactPoint
    {
        internal ContactPoint(Vector3 point, Vector3 normal, Collider thisCollider, Collider otherCollider)
        {
            this.point = point;
            this.normal = normal;
            this.thisCollider = thisCollider;
            this.otherCollider = otherCollider;
        }

        public Vector3 point { get; }
        public Vector3 normal { get; }
        public Collider thisCollider { get; }
        public Collider otherCollider { get; }
    }

    public class Collision
    {
        internal Collision(Collider other, Vector3 relativeVelocity, ContactPoint contact)
        {
            collider = other;
            rigidbody = other.attachedRigidbody;
            this.relativeVelocity = relativeVelocity;
            contacts = new[] { contact };
        }

        public Vector3 relativeVelocity { get; }
        public Collider collider { get; }
        public Rigidbody rigidbody { get; }
        public GameObject gameObject { get { return collider.gameObject; } }
        public Transform transform { get { return collider.transform; } }
        public ContactPoint[] contacts { get; }
        public int contactCount { get { return contacts.Length; } }
        public ContactPoint GetContact(int index) { return contacts[index]; }
    }

    public struct RaycastHit
    {
        internal Collider m_Collider;

        public Vector3 point { get; set; }
        public Vector3 normal { get; set; }
        public float distance { get; set; }
        public Collider collider { get { return m_Collider; } }
        public Rigidbody rigidbody { get { return m_Collider != null ? m_Collider.attachedRigidbody : null; } }

        // As in Unity: the hit rigidbody's transform, else the collider's.
        public Transform transform
        {
            get
            {
                Rigidbody body = rigidbody;
                return body != null ? body.transform : m_Collider != null ? m_Collider.transform : null;
            }
        }
    }

    public static class Physics
    {
        const float ContactOffset = 0.01f;
        // The overlap a pushed body keeps and leaves by a velocity in the next step, as the engine moves a body out of an overlap.
        const float LeftOverlap = 0.001f;
        static readonly int[] s_Ignored = new int[32];
        static HashSet<long> s_Contacts = new HashSet<long>();
        static Dictionary<long, Collider[]> s_Triggers = new Dictionary<long, Collider[]>();
        static Rigidbody[] s_Bodies;
        static Vector3[] s_Min, s_Max;

        public static Vector3 gravity { get; set; } = new Vector3(0f, -9.81f, 0f);

        public static void IgnoreLayerCollision(int layer1, int layer2, bool ignore = true)
        {
            if (ignore)
            {
                s_Ignored[layer1] |= 1 << layer2;
                s_Ignored[layer2] |= 1 << layer1;
            }
            else
            {
                s_Ignored[layer1] &= ~(1 << layer2);
                s_Ignored[layer2] &= ~(1 << layer1);
            }
        }

        public static bool GetIgnoreLayerCollision(int layer1, int layer2) { return (s_Ignored[layer1] & (1 << layer2)) != 0; }

        /// <summary>
        /// One fixed step: moves the bodies, pushes them out of colliders but for LeftOverlap and gives them the velocity
        /// that leaves it in a step, then sends trigger exits, trigger enters and collision enters, in the order of the
        /// colliders' instance ids.
        /// </summary>
        public static void Simulate(float step)
        {
            foreach (Rigidbody body in Object.FindObjectsOfType<Rigidbody>()) body.Step(step);

            List<Collider> colliders = new List<Collider>();
            foreach (Collider c in Object.FindObjectsOfType<Collider>())
            {
                if (c.enabled) colliders.Add(c);
            }
            colliders.Sort((a, b) => a.GetInstanceID().CompareTo(b.GetInstanceID()));
            int n = colliders.Count;
            Rigidbody[] rbs = s_Bodies = new Rigidbody[n];
            Vector3[] min = s_Min = new Vector3[n], max = s_Max = new Vector3[n];
            for (int i = 0; i < n; i++)
            {
                rbs[i] = colliders[i].attachedRigidbody;
                colliders[i].Box(out Vector3 center, out Vector3 extents);
                min[i] = center - extents;
                max[i] = center + extents;
            }

            // Only OnCollisionEnter is queued, on the first step a pair touches. This stub never
            // sends OnCollisionStay, OnCollisionExit or OnTriggerStay, which Unity raises.
            var hits = new List<(GameObject, GameObject, string, object)>();
            HashSet<long> contacts = new HashSet<long>();
            for (int i = 0; i < n; i++)
            {
                for (int j = i + 1; j < n; j++)
                {
                    Collider a = colliders[i], b = colliders[j];
                    Rigidbody ra = rbs[i], rb = rbs[j];
                    bool dynamicA = ra != null && !ra.isKinematic, dynamicB = rb != null && !rb.isKinematic;
                    if (a.isTrigger || b.isTrigger || !(dynamicA || dynamicB) || (object)ra == rb || Ignored(a, b)) continue;
                    int k = Overlap(i, j, out float depth);
                    if (depth <= -ContactOffset) continue;

                    long key = Key(a, b);
                    contacts.Add(key);
                    float sign = Get(min[i], k) + Get(max[i], k) >= Get(min[j], k) + Get(max[j], k) ? 1f : -1f;
                    Vector3 normal = Axis(k, sign);
                    if (depth > 0f)
                    {
                        bool moveA = dynamicA && !ra.Frozen(RigidbodyConstraints.FreezePositionX, k), moveB = dynamicB && !rb.Frozen(RigidbodyConstraints.FreezePositionX, k);
                        float push = moveA && moveB ? depth * 0.5f : depth, rest = MathF.Min(push, LeftOverlap);
                        if (moveA) Push(ra, normal * (push - rest));
                        if (moveB) Push(rb, normal * (rest - push));
                        float friction = Friction(a.material, b.material);
                        if (dynamicA) ra.velocity = Contact(ra.velocity, normal, moveA ? rest / step : 0f, friction);
                        if (dynamicB) rb.velocity = Contact(rb.velocity, -normal, moveB ? rest / step : 0f, friction);
                    }
                    if (s_Contacts.Contains(key)) continue;

                    float[] p = new float[3];
                    for (int m = 0; m < 3; m++)
                    {
                        p[m] = m == k ? (sign > 0f ? Get(max[j], m) : Get(min[j], m))
                            : (MathF.Max(Get(min[i], m), Get(min[j], m)) + MathF.Min(Get(max[i], m), Get(max[j], m))) * 0.5f;
                    }
                    Vector3 point = new Vector3(p[0], p[1], p[2]);
                    Vector3 va = ra != null ? ra.m_StepVelocity : Vector3.zero, vb = rb != null ? rb.m_StepVelocity : Vector3.zero;
                    Queue(hits, a, "OnCollisionEnter", new Collision(b, va - vb, new ContactPoint(point, normal, a, b)));
                    Queue(hits, b, "OnCollisionEnter", new Collision(a, vb - va, new ContactPoint(point, -normal, b, a)));
                }
            }

            var messages = new List<(GameObject, GameObject, string, object)>();
            var enters = new List<(GameObject, GameObject, string, object)>();
            var triggers = new Dictionary<long, Collider[]>();
            for (int i = 0; i < n; i++)
            {
                for (int j = i + 1; j < n; j++)
                {
                    Collider a = colliders[i], b = colliders[j];
                    if (!(a.isTrigger || b.isTrigger) || (object)rbs[i] == rbs[j] || Ignored(a, b)) continue;
                    Overlap(i, j, out float depth);
                    if (depth <= 0f) continue;
                    long key = Key(a, b);
                    triggers[key] = new[] { a, b };
                    if (s_Triggers.ContainsKey(key)) continue;
                    Queue(enters, a, "OnTriggerEnter", b);
                    Queue(enters, b, "OnTriggerEnter", a);
                }
            }
            foreach (KeyValuePair<long, Collider[]> pair in s_Triggers)
            {
                Collider a = pair.Value[0], b = pair.Value[1];
                if (triggers.ContainsKey(pair.Key) || !Alive(a) || !Alive(b)) continue;
                Queue(messages, a, "OnTriggerExit", b);
                Queue(messages, b, "OnTriggerExit", a);
            }
            messages.AddRange(enters);
            messages.AddRange(hits);
            s_Contacts = contacts;
            s_Triggers = triggers;
            s_Bodies = null;
            s_Min = s_Max = null;

            foreach ((GameObject go, GameObject bodyGo, string message, object arg) in messages)
            {
                Send(go, message, arg);
                Send(bodyGo, message, arg);
            }
        }

        public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float maxDistance = float.PositiveInfinity,
            int layerMask = -5, QueryTriggerInteraction queryTriggerInteraction = QueryTriggerInteraction.UseGlobal)
        {
            hitInfo = default(RaycastHit);
            float length = direction.magnitude;
            if (length == 0f) return false;
            Vector3 d = direction * (1f / length);
            bool found = false;
            foreach (Collider c in Object.FindObjectsOfType<Collider>())
            {
                // In this stub, UseGlobal skips triggers just as Ignore does, unlike Unity, where
                // UseGlobal follows Physics.queriesHitTriggers, which is true by default.
                if (!c.enabled || (c.isTrigger && queryTriggerInteraction != QueryTriggerInteraction.Collide)
                    || (layerMask & (1 << c.gameObject.layer)) == 0) continue;
                c.Box(out Vector3 center, out Vector3 extents);
                float enter = float.NegativeInfinity, exit = float.PositiveInfinity;
                int axis = 0;
                bool inside = true;
                for (int k = 0; k < 3; k++)
                {
                    float o = Get(origin, k), dk = Get(d, k), lo = Get(center, k) - Get(extents, k), hi = Get(center, k) + Get(extents, k);
                    if (o < lo || o > hi) inside = false;
                    if (dk == 0f)
                    {
                        if (o < lo || o > hi) exit = float.NegativeInfinity;
                        continue;
                    }
                    float t1 = (lo - o) / dk, t2 = (hi - o) / dk;
                    if (t1 > t2)
                    {
                        float t = t1;
                        t1 = t2;
                        t2 = t;
                    }
                    if (t1 > enter)
                    {
                        enter = t1;
                        axis = k;
                    }
                    exit = MathF.Min(exit, t2);
                }
                if (inside || enter > exit || enter < 0f || enter > maxDistance || (found && enter >= hitInfo.distance)) continue;
                found = true;
                hitInfo = new RaycastHit { m_Collider = c, point = origin + d * enter, normal = Axis(axis, Get(d, axis) > 0f ? -1f : 1f), distance = enter };
            }
            return found;
        }

        public static bool Raycast(Vector3 origin, Vector3 direction, float maxDistance = float.PositiveInfinity, int layerMask = -5,
            QueryTriggerInteraction queryTriggerInteraction = QueryTriggerInteraction.UseGlobal)
        {
            return Raycast(origin, direction, out RaycastHit _, maxDistance, layerMask, queryTriggerInteraction);
        }

        // The axis with the shortest way out between two boxes of this step, and that length (negative when apart).
        static int Overlap(int i, int j, out float depth)
        {
            int axis = 0;
            depth = float.PositiveInfinity;
            for (int k = 0; k < 3; k++)
            {
                float d = MathF.Min(Get(s_Max[i], k) - Get(s_Min[j], k), Get(s_Max[j], k) - Get(s_Min[i], k));
                if (d < depth)
                {
                    depth = d;
                    axis = k;
                }
            }
            return axis;
        }

        // Raises the velocity along the normal to at least the speed that leaves the overlap, and takes friction times that
        // change from the velocity along the surface, never past zero.
        static Vector3 Contact(Vector3 v, Vector3 normal, float leave, float friction)
        {
            float dot = Vector3.Dot(v, normal), change = MathF.Max(0f, leave - dot);
            Vector3 along = v - normal * dot;
            float speed = along.magnitude;
            return v + normal * change - (speed > 0f ? along * (MathF.Min(speed, change * friction) / speed) : Vector3.zero);
        }

        // The mean of the two dynamic frictions (0.6 without a material), or the smaller when either material asks for it.
        static float Friction(PhysicMaterial a, PhysicMaterial b)
        {
            // staticFriction is never read, and only Average and Minimum combining exist, unlike
            // Unity, which also uses static friction for bodies at rest and offers Maximum and
            // Multiply.
            float fa = a != null ? a.dynamicFriction : 0.6f, fb = b != null ? b.dynamicFriction : 0.6f;
            bool minimum = (a != null && a.frictionCombine == PhysicMaterialCombine.Minimum) || (b != null && b.frictionCombine == PhysicMaterialCombine.Minimum);
            return minimum ? MathF.Min(fa, fb) : (fa + fb) * 0.5f;
        }

        static void Push(Rigidbody body, Vector3 delta)
        {
            body.transform.position += delta;
            for (int i = 0; i < s_Bodies.Length; i++)
            {
                if ((object)s_Bodies[i] != body) continue;
                s_Min[i] += delta;
                s_Max[i] += delta;
            }
        }

        static void Queue(List<(GameObject, GameObject, string, object)> list, Collider self, string message, object arg)
        {
            GameObject go = self.gameObject;
            Rigidbody body = self.attachedRigidbody;
            list.Add((go, body != null && body.gameObject != go ? body.gameObject : null, message, arg));
        }

        static void Send(GameObject go, string message, object arg)
        {
            if (go == null || !go.activeInHierarchy) return;
            try
            {
                go.SendMessage(message, arg, SendMessageOptions.DontRequireReceiver);
            }
            catch (Exception e)
            {
                Debug.LogException(e);
            }
        }

        static bool Alive(Collider c) { return c != null && c.enabled && c.gameObject.activeInHierarchy; }

        static bool Ignored(Collider a, Collider b) { return GetIgnoreLayerCollision(a.gameObject.layer, b.gameObject.layer); }

        static long Key(Collider a, Collider b) { return ((long)a.GetInstanceID() << 32) | (uint)b.GetInstanceID(); }

        static float Get(Vector3 v, int axis) { return axis == 0 ? v.x : axis == 1 ? v.y : v.z; }

        static Vector3 Axis(int axis, float length) { return new Vector3(axis == 0 ? length : 0f, axis == 1 ? length : 0f, axis == 2 ? length : 0f); }
    }
}

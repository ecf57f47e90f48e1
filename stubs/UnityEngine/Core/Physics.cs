// Plain stand-in for the game engine's physics (UnityEngine): colliders, rigidbodies, trigger overlaps, raycasts; no collision response.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    /// <summary>
    /// Only Impulse and VelocityChange exist in this stub. Unity's ForceMode also has Force and
    /// Acceleration, and its AddForce defaults to Force when no mode is given.
    /// </summary>
    public enum ForceMode { Impulse = 1, VelocityChange = 2 }
    public enum RigidbodyInterpolation { Interpolate = 1 }
    public enum CollisionDetectionMode { ContinuousDynamic = 2 }

    public struct Ray
    {
        private Vector3 m_Origin;
        private Vector3 m_Direction;

        public Ray(Vector3 origin, Vector3 direction)
        {
            m_Origin = origin;
            m_Direction = direction.normalized;
        }

        public Vector3 origin { get { return m_Origin; } }
        public Vector3 direction { get { return m_Direction; } }
    }

    public struct RaycastHit
    {
        /// <summary>
        /// Only the hit point is filled in this stub. Unity's RaycastHit also reports the collider,
        /// distance and normal.
        /// </summary>
        public Vector3 point { get; internal set; }
    }

    public class Collider : Component
    {
        [SerializeField] private bool m_Enabled = true;
        [SerializeField] private bool m_IsTrigger;

        public bool enabled { get { return m_Enabled; } set { m_Enabled = value; } }
        public bool isTrigger { get { return m_IsTrigger; } set { m_IsTrigger = value; } }

        /// <summary>The Rigidbody on this object or the nearest parent.</summary>
        public Rigidbody attachedRigidbody { get { return GetComponentInParent<Rigidbody>(true); } }

        internal override bool EnabledSelf { get { return m_Enabled; } }

        /// <summary>World axis-aligned bounds.</summary>
        internal virtual void Bounds(out Vector3 min, out Vector3 max) { min = max = transform.position; }

        internal virtual bool Sphere(out Vector3 center, out float radius) { center = Vector3.zero; radius = 0f; return false; }

    }

    public class BoxCollider : Collider
    {
        [SerializeField] private Vector3 m_Center;
        [SerializeField] private Vector3 m_Size = Vector3.one;

        public Vector3 center { get { return m_Center; } set { m_Center = value; } }
        public Vector3 size { get { return m_Size; } set { m_Size = value; } }

        /// <summary>The box of the 8 transformed corners.</summary>
        internal override void Bounds(out Vector3 min, out Vector3 max)
        {
            Transform t = transform;
            min = new Vector3(float.MaxValue, float.MaxValue, float.MaxValue);
            max = -min;
            for (int i = 0; i < 8; i++)
            {
                var corner = new Vector3((i & 1) == 0 ? -0.5f : 0.5f, (i & 2) == 0 ? -0.5f : 0.5f, (i & 4) == 0 ? -0.5f : 0.5f);
                Vector3 w = t.TransformPoint(m_Center + Vector3.Scale(corner, m_Size));
                min = Vector3.Min(min, w);
                max = Vector3.Max(max, w);
            }
        }
    }

    public class SphereCollider : Collider
    {
        [SerializeField] private float m_Radius = 0.5f;

        public float radius { get { return m_Radius; } set { m_Radius = value; } }

        internal override bool Sphere(out Vector3 c, out float r)
        {
            Vector3 s = transform.lossyScale;
            c = transform.position;
            r = m_Radius * Math.Max(Math.Abs(s.x), Math.Max(Math.Abs(s.y), Math.Abs(s.z)));
            return true;
        }

        internal override void Bounds(out Vector3 min, out Vector3 max)
        {
            Sphere(out Vector3 c, out float r);
            min = c - Vector3.one * r;
            max = c + Vector3.one * r;
        }
    }

    /// <summary>Moves by its velocity each fixed step (gravity first when useGravity) unless kinematic.</summary>
    public class Rigidbody : Component
    {
        [SerializeField] private float m_Mass = 1f;
        [SerializeField] private bool m_UseGravity = true;
        [SerializeField] private bool m_IsKinematic;
        [SerializeField] private bool m_DetectCollisions = true;
        [SerializeField] private RigidbodyInterpolation m_Interpolation;
        [SerializeField] private CollisionDetectionMode m_CollisionDetectionMode;
        private Vector3 m_Velocity;

        public bool useGravity { get { return m_UseGravity; } set { m_UseGravity = value; } }
        public bool isKinematic { get { return m_IsKinematic; } set { m_IsKinematic = value; } }
        public bool detectCollisions { get { return m_DetectCollisions; } set { m_DetectCollisions = value; } }
        public RigidbodyInterpolation interpolation { get { return m_Interpolation; } set { m_Interpolation = value; } }
        public CollisionDetectionMode collisionDetectionMode { get { return m_CollisionDetectionMode; } set { m_CollisionDetectionMode = value; } }
        public Vector3 velocity { get { return m_Velocity; } set { m_Velocity = value; } }
        public Vector3 position { get { return transform.position; } set { transform.position = value; } }

        public void AddForce(Vector3 force, ForceMode mode)
        {
            if (m_IsKinematic) return;
            switch (mode)
            {
                case ForceMode.Impulse: m_Velocity += force / m_Mass; break;
                case ForceMode.VelocityChange: m_Velocity += force; break;
            }
        }

        /// <summary>Pushes away from the explosion; a radius of 0 gives the full force at any distance.</summary>
        public void AddExplosionForce(float explosionForce, Vector3 explosionPosition, float explosionRadius, float upwardsModifier, ForceMode mode)
        {
            Vector3 from = explosionPosition - Vector3.up * upwardsModifier;
            Vector3 d = position - from;
            float dist = d.magnitude;
            float f = explosionForce;
            if (explosionRadius > 0f)
            {
                if (dist > explosionRadius) return;
                f *= 1f - dist / explosionRadius;
            }
            AddForce((dist > 1e-5f ? d / dist : Vector3.up) * f, mode);
        }

        internal void Step(float dt)
        {
            if (m_IsKinematic) return;
            if (m_UseGravity) m_Velocity += Physics.gravity * dt;
            transform.position += m_Velocity * dt;
        }
    }

    /// <summary>
    /// Triggers only: after each fixed step, every pair of enabled colliders on active objects, one of them a
    /// trigger, that starts to overlap gets OnTriggerEnter on the scripts of both sides.
    /// </summary>
    public static class Physics
    {
        public static Vector3 gravity { get; set; } = new Vector3(0f, -9.81f, 0f);
        public static bool autoSyncTransforms { get; set; } = true;
        private const int DefaultRaycastLayers = -5;
        private const int AllLayers = -1;

        private static readonly HashSet<(Collider, Collider)> contacts = new HashSet<(Collider, Collider)>();

        internal static void Reset()
        {
            contacts.Clear();
            gravity = new Vector3(0f, -9.81f, 0f);
            autoSyncTransforms = true;
        }

        /// <summary>A collider's world shape for one check.</summary>
        private struct Shape
        {
            public Collider collider;
            public GameObject owner;
            public Rigidbody body;
            public bool trigger;
            public bool sphere;
            public Vector3 center;
            public float radius;
            public Vector3 min, max;
        }

        private static List<Shape> ActiveShapes()
        {
            var list = new List<Shape>();
            foreach (Collider c in EngineHost.Live<Collider>())
            {
                if (!c.enabled) continue;
                var s = new Shape { collider = c, owner = c.gameObject, body = c.attachedRigidbody, trigger = c.isTrigger };
                if (s.body != null && !s.body.detectCollisions) continue;
                s.sphere = c.Sphere(out s.center, out s.radius);
                c.Bounds(out s.min, out s.max);
                list.Add(s);
            }
            return list;
        }

        internal static void Step(float dt)
        {
            foreach (Rigidbody body in EngineHost.Live<Rigidbody>()) body.Step(dt);

            // sweep along x: only shapes whose x ranges meet are compared
            Shape[] all = ActiveShapes().ToArray();
            Array.Sort(all, (p, q) => p.min.x.CompareTo(q.min.x));
            var now = new HashSet<(Collider, Collider)>();
            var entered = new List<(Collider, Collider)>();
            for (int i = 0; i < all.Length; i++)
                for (int j = i + 1; j < all.Length && all[j].min.x <= all[i].max.x; j++)
                {
                    ref Shape a = ref all[i];
                    ref Shape b = ref all[j];
                    // A pair counts here even when neither side has a Rigidbody. In Unity, a
                    // trigger message needs a Rigidbody on at least one of the two colliders.
                    if (!a.trigger && !b.trigger || a.owner == b.owner) continue;
                    if ((object)a.body != null && (object)a.body == b.body) continue;
                    if (!Overlap(ref a, ref b)) continue;
                    var key = a.collider.GetInstanceID() < b.collider.GetInstanceID() ? (a.collider, b.collider) : (b.collider, a.collider);
                    now.Add(key);
                    if (!contacts.Contains(key)) entered.Add(key);
                }
            contacts.Clear();
            contacts.UnionWith(now);
            // This stub sends only OnTriggerEnter, and only on the step a pair starts to overlap.
            // Unity also sends OnTriggerStay while the pair keeps overlapping and OnTriggerExit
            // when it separates.
            foreach (var (a, b) in entered)
            {
                SendTrigger(a, b);
                SendTrigger(b, a);
            }
        }

        private static void SendTrigger(Collider self, Collider other)
        {
            if (!self || !other || !self.gameObject.activeInHierarchy) return;
            self.gameObject.SendMessage("OnTriggerEnter", other);
            Rigidbody body = self.attachedRigidbody;
            if (body != null && body.gameObject != self.gameObject && body.gameObject.activeInHierarchy)
                body.gameObject.SendMessage("OnTriggerEnter", other);
        }

        private static bool Overlap(ref Shape a, ref Shape b)
        {
            if (a.sphere && b.sphere) return (a.center - b.center).sqrMagnitude <= (a.radius + b.radius) * (a.radius + b.radius);
            // A box enters these checks only as the axis-aligned bounds of its eight transformed
            // corners. A rotated box therefore overlaps more space here than in Unity, which tests
            // the oriented box.
            if (a.sphere) return SphereBox(a.center, a.radius, b.min, b.max);
            if (b.sphere) return SphereBox(b.center, b.radius, a.min, a.max);
            return a.min.x <= b.max.x && a.max.x >= b.min.x && a.min.y <= b.max.y && a.max.y >= b.min.y && a.min.z <= b.max.z && a.max.z >= b.min.z;
        }

        private static bool SphereBox(Vector3 c, float r, Vector3 min, Vector3 max)
        {
            Vector3 p = Vector3.Min(Vector3.Max(c, min), max);
            return (p - c).sqrMagnitude <= r * r;
        }

        //---------------------------------------------------------------------------------------------
        public static bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance = float.PositiveInfinity, int layerMask = DefaultRaycastLayers)
        {
            return Raycast(ray.origin, ray.direction, out hitInfo, maxDistance, layerMask);
        }

        /// <summary>Nearest hit on an enabled collider of an active object whose layer is in the mask.</summary>
        private static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float maxDistance, int layerMask)
        {
            hitInfo = default(RaycastHit);
            Vector3 dir = direction.normalized;
            float best = maxDistance;
            bool found = false;
            foreach (Shape s in ActiveShapes())
            {
                Collider c = s.collider;
                if ((layerMask & (1 << c.gameObject.layer)) == 0) continue;
                // A ray that starts inside a sphere or a box reports a hit at distance 0 here,
                // because the distance is clamped at 0. Unity's Raycast does not detect colliders
                // that contain the ray's origin.
                if (!Intersect(s, origin, dir, out float d) || d > best) continue;
                best = d;
                found = true;
                hitInfo = new RaycastHit { point = origin + dir * d };
            }
            return found;
        }

        private static bool Intersect(Shape s, Vector3 o, Vector3 dir, out float dist)
        {
            dist = 0f;
            if (s.sphere)
            {
                Vector3 center = s.center;
                float r = s.radius;
                Vector3 oc = o - center;
                float b = Vector3.Dot(oc, dir), q = oc.sqrMagnitude - r * r;
                if (q > 0f && b > 0f) return false;
                float disc = b * b - q;
                if (disc < 0f) return false;
                dist = Math.Max(0f, -b - (float)Math.Sqrt(disc));
                return true;
            }
            Vector3 min = s.min, max = s.max;
            float tmin = 0f, tmax = float.PositiveInfinity;
            for (int i = 0; i < 3; i++)
            {
                if (Math.Abs(dir[i]) < 1e-8f)
                {
                    if (o[i] < min[i] || o[i] > max[i]) return false;
                    continue;
                }
                float t1 = (min[i] - o[i]) / dir[i], t2 = (max[i] - o[i]) / dir[i];
                if (t1 > t2) { float tmp = t1; t1 = t2; t2 = tmp; }
                if (t1 > tmin) tmin = t1;
                tmax = Math.Min(tmax, t2);
                if (tmin > tmax) return false;
            }
            dist = tmin;
            return true;
        }

        public static Collider[] OverlapSphere(Vector3 position, float radius, int layerMask = AllLayers)
        {
            var list = new List<Collider>();
            foreach (Shape s in ActiveShapes())
            {
                if ((layerMask & (1 << s.collider.gameObject.layer)) == 0) continue;
                // Boxes are tested here through their axis-aligned bounds, as in Overlap. Unity's
                // OverlapSphere tests the oriented box.
                bool hit = s.sphere
                    ? (s.center - position).sqrMagnitude <= (s.radius + radius) * (s.radius + radius)
                    : SphereBox(position, radius, s.min, s.max);
                if (hit) list.Add(s.collider);
            }
            return list.ToArray();
        }
    }
}

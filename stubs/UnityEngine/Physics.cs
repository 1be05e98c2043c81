// Stand-in for the Unity engine's physics, plainly: collider shapes in world space, overlap and ray tests, trigger and collision messages; no dynamics.
using System.Collections.Generic;

namespace UnityEngine
{
    public class Collider : Component
    {
        bool enabledFlag = true;

        public bool enabled
        {
            get => enabledFlag;
            set => enabledFlag = value;
        }

        public bool isTrigger { get; set; }
        public Rigidbody attachedRigidbody => GetComponentInParent<Rigidbody>();
        public virtual Bounds bounds => new Bounds(transform.position, Vector3.zero);
        internal bool Live => enabledFlag && !destroyed && go.activeInHierarchy && go.InScene;

        internal virtual float DistanceTo(Vector3 p) => Vector3.Distance(bounds.ClosestPoint(p), p);

        internal virtual bool Overlaps(Collider o)
        {
            return o is SphereCollider || o is CapsuleCollider ? o.Overlaps(this) : bounds.Intersects(o.bounds);
        }

        internal static Vector3 MaxAbs(Vector3 s) => Vector3.one * Mathf.Max(Mathf.Abs(s.x), Mathf.Max(Mathf.Abs(s.y), Mathf.Abs(s.z)));
    }

    public class SphereCollider : Collider
    {
        public Vector3 center { get; set; }
        public float radius { get; set; } = 0.5f;

        internal void World(out Vector3 c, out float r)
        {
            c = transform.TransformPoint(center);
            r = radius * MaxAbs(transform.lossyScale).x;
        }

        public override Bounds bounds
        {
            get
            {
                World(out Vector3 c, out float r);
                return new Bounds(c, Vector3.one * (2f * r));
            }
        }

        internal override float DistanceTo(Vector3 p)
        {
            World(out Vector3 c, out float r);
            return Mathf.Max(0f, Vector3.Distance(c, p) - r);
        }

        internal override bool Overlaps(Collider o)
        {
            World(out Vector3 c, out float r);
            return o.DistanceTo(c) <= r;
        }
    }

    public class BoxCollider : Collider
    {
        public Vector3 center { get; set; }
        public Vector3 size { get; set; } = Vector3.one;

        /// <summary>
        /// The result is the world axis-aligned box that encloses the rotated box. The overlap,
        /// distance and ray tests in this stub use this box for BoxCollider, so a rotated box
        /// collider reaches further here than in Unity, which tests the oriented box itself.
        /// </summary>
        public override Bounds bounds
        {
            get
            {
                Vector3 h = Vector3.Scale(size * 0.5f, transform.lossyScale);
                Quaternion q = transform.rotation;
                Vector3 ax = q * new Vector3(h.x, 0, 0), ay = q * new Vector3(0, h.y, 0), az = q * new Vector3(0, 0, h.z);
                Vector3 e = new Vector3(Mathf.Abs(ax.x) + Mathf.Abs(ay.x) + Mathf.Abs(az.x), Mathf.Abs(ax.y) + Mathf.Abs(ay.y) + Mathf.Abs(az.y), Mathf.Abs(ax.z) + Mathf.Abs(ay.z) + Mathf.Abs(az.z));
                return new Bounds(transform.TransformPoint(center), e * 2f);
            }
        }
    }

    public class CapsuleCollider : Collider
    {
        public Vector3 center { get; set; }
        public float radius { get; set; } = 0.5f;
        public float height { get; set; } = 2f;
        public int direction { get; set; } = 1;

        internal void World(out Vector3 a, out Vector3 b, out float r)
        {
            Vector3 s = transform.lossyScale;
            Vector3 axis = direction == 0 ? Vector3.right : direction == 1 ? Vector3.up : Vector3.forward;
            float along = Mathf.Abs(s[direction]);
            r = radius * Mathf.Max(Mathf.Abs(s[(direction + 1) % 3]), Mathf.Abs(s[(direction + 2) % 3]));
            float half = Mathf.Max(0f, height * 0.5f * along - r);
            Vector3 c = transform.TransformPoint(center);
            Vector3 d = transform.rotation * axis * half;
            a = c - d;
            b = c + d;
        }

        public override Bounds bounds
        {
            get
            {
                World(out Vector3 a, out Vector3 b, out float r);
                Vector3 min = Vector3.Min(a, b) - Vector3.one * r, max = Vector3.Max(a, b) + Vector3.one * r;
                return new Bounds((min + max) * 0.5f, max - min);
            }
        }

        internal override float DistanceTo(Vector3 p)
        {
            World(out Vector3 a, out Vector3 b, out float r);
            return Mathf.Max(0f, Physics.SegmentDistance(a, b, p) - r);
        }

        internal override bool Overlaps(Collider o)
        {
            World(out Vector3 a, out Vector3 b, out float r);
            if (o is CapsuleCollider k)
            {
                k.World(out Vector3 c, out Vector3 d, out float r2);
                // Capsule pairs are tested at nine evenly spaced points along this capsule's
                // segment, from i/8 = 0 to 1, not exactly as in Unity. An overlap that falls
                // between sample points can be missed.
                for (int i = 0; i <= 8; i++)
                {
                    if (Physics.SegmentDistance(c, d, Vector3.Lerp(a, b, i / 8f)) <= r + r2)
                    {
                        return true;
                    }
                }
                return false;
            }
            if (o is SphereCollider)
            {
                return o.Overlaps(this);
            }
            for (int i = 0; i <= 8; i++)
            {
                if (o.DistanceTo(Vector3.Lerp(a, b, i / 8f)) <= r)
                {
                    return true;
                }
            }
            return false;
        }
    }

    public enum RigidbodyConstraints
    {
        FreezePositionX = 2,
        FreezePositionZ = 8
    }

    public class Rigidbody : Component
    {
        public Vector3 velocity { get; set; }
        public bool useGravity { get; set; } = true;
        public RigidbodyConstraints constraints { get; set; }

        /// <summary>
        /// The force is added straight to velocity, with no mass or time step. Unity's default
        /// ForceMode.Force changes velocity by force × deltaTime / mass.
        /// </summary>
        public void AddForce(Vector3 force) => velocity += force;

        /// <summary>
        /// This body is empty, so torque has no effect; Unity changes the body's angular velocity.
        /// </summary>
        public void AddTorque(Vector3 torque)
        {
        }
    }

    public class Collision
    {
        public Collider collider { get; internal set; }
        public Transform transform => collider.transform;
    }

    public static class Physics
    {
        public const int DefaultRaycastLayers = -5;
        public const int AllLayers = -1;
        static readonly Dictionary<(Collider, Collider), bool> contacts = new Dictionary<(Collider, Collider), bool>();

        internal static float SegmentDistance(Vector3 a, Vector3 b, Vector3 p)
        {
            Vector3 ab = b - a;
            float t = ab.sqrMagnitude < 1e-12f ? 0f : Mathf.Clamp01(Vector3.Dot(p - a, ab) / ab.sqrMagnitude);
            return Vector3.Distance(a + ab * t, p);
        }

        static List<Collider> Live(int mask)
        {
            return Host.SceneComponents<Collider>(false).FindAll(c => c.Live && (mask & (1 << c.gameObject.layer)) != 0);
        }

        public static Collider[] OverlapSphere(Vector3 position, float radius, int layerMask)
        {
            return Live(layerMask).FindAll(c => c.DistanceTo(position) <= radius).ToArray();
        }

        public static bool Raycast(Vector3 origin, Vector3 direction, float maxDistance = float.PositiveInfinity, int layerMask = DefaultRaycastLayers)
        {
            Vector3 d = direction.normalized;
            return d.sqrMagnitude > 0f && Live(layerMask).Exists(c => March(c, origin, d, maxDistance) >= 0f);
        }

        static float March(Collider c, Vector3 o, Vector3 d, float max)
        {
            Bounds b = c.bounds;
            float t0 = 0f, t1 = max;
            for (int i = 0; i < 3; i++)
            {
                if (Mathf.Abs(d[i]) < 1e-9f)
                {
                    if (o[i] < b.min[i] || o[i] > b.max[i])
                    {
                        return -1f;
                    }
                    continue;
                }
                float a = (b.min[i] - o[i]) / d[i], e = (b.max[i] - o[i]) / d[i];
                t0 = Mathf.Max(t0, Mathf.Min(a, e));
                t1 = Mathf.Min(t1, Mathf.Max(a, e));
            }
            if (t0 > t1)
            {
                return -1f;
            }
            if (c is BoxCollider)
            {
                // A ray whose origin lies inside the box hits it here at distance 0. Unity's
                // Raycast does not report colliders that contain the ray's origin.
                return t0;
            }
            float t = t0;
            for (int i = 0; i < 64 && t <= t1; i++)
            {
                float dist = c.DistanceTo(o + d * t);
                if (dist < 1e-3f)
                {
                    return t;
                }
                t += dist;
            }
            return -1f;
        }

        internal static void Step()
        {
            // Every live collider pair on every layer is tested, so the layer collision matrix
            // that Unity applies is not consulted.
            List<Collider> live = Live(AllLayers);
            var now = new HashSet<(Collider, Collider)>();
            for (int i = 0; i < live.Count; i++)
            {
                for (int j = i + 1; j < live.Count; j++)
                {
                    Collider a = live[i], b = live[j];
                    if (a.gameObject == b.gameObject || (a.attachedRigidbody == null && b.attachedRigidbody == null))
                    {
                        continue;
                    }
                    if (a.Overlaps(b) || b.Overlaps(a))
                    {
                        now.Add((a, b));
                    }
                }
            }
            foreach (var pair in new List<(Collider, Collider)>(contacts.Keys))
            {
                if (!now.Contains(pair))
                {
                    contacts.Remove(pair);
                    Send(pair.Item1, pair.Item2, "Exit");
                }
            }
            foreach (var pair in now)
            {
                Send(pair.Item1, pair.Item2, contacts.ContainsKey(pair) ? "Stay" : "Enter");
                contacts[pair] = true;
            }
        }

        static void Send(Collider a, Collider b, string phase)
        {
            bool trigger = a.isTrigger || b.isTrigger;
            SendTo(a, b, phase, trigger);
            SendTo(b, a, phase, trigger);
        }

        static void SendTo(Collider self, Collider other, string phase, bool trigger)
        {
            if (self.destroyed || self.gameObject == null)
            {
                return;
            }
            string message = (trigger ? "OnTrigger" : "OnCollision") + phase;
            object arg = trigger ? other : (object)new Collision { collider = other };
            var targets = new List<GameObject> { self.gameObject };
            Rigidbody rb = self.attachedRigidbody;
            if (rb != null && rb.gameObject != self.gameObject)
            {
                targets.Add(rb.gameObject);
            }
            foreach (GameObject go in targets)
            {
                foreach (Component c in go.components.ToArray())
                {
                    if (c is MonoBehaviour mb && !mb.destroyed)
                    {
                        Host.Message(mb, message, arg);
                    }
                }
            }
        }

        internal static void Reset()
        {
            contacts.Clear();
        }
    }
}

// Stand-in for Unity's physics: box colliders as axis-aligned boxes, rigidbodies that move by their
// velocity, line and ray casts, and contact messages. Only the members the game's scripts use.
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    /// <summary>
    /// Simulate moves bodies, then pairs every two enabled boxes on different active objects. It
    /// diffs this frame's overlap set against the last one to send enter and exit messages. Rays
    /// clip against each box's axis-aligned bounds.
    /// </summary>
    public enum ForceMode { Force, Impulse, VelocityChange, Acceleration }

    public class Collider : Component
    {
        public bool enabled = true;
        public bool isTrigger;
    }

    public class BoxCollider : Collider
    {
        public Vector3 center;
        public Vector3 size = new Vector3(1, 1, 1);

        internal void Bounds(out Vector3 min, out Vector3 max)
        {
            Vector3 s = transform.localScale, c = transform.position + transform.rotation * center;
            var half = new Vector3(Mathf.Abs(size.x * s.x), Mathf.Abs(size.y * s.y), Mathf.Abs(size.z * s.z)) / 2;
            min = c - half;
            max = c + half;
        }
    }

    public class Rigidbody : Component
    {
        /// <summary>
        /// No gravity is applied and angularVelocity is never integrated, unlike Unity's default
        /// Rigidbody.
        /// </summary>
        public Vector3 velocity;
        public Vector3 angularVelocity;
        public bool isKinematic;
        public float mass = 1f;

        public void AddForce(Vector3 force, ForceMode mode)
        {
            // Force and Acceleration both act at once as force over mass with no time step, unlike
            // Unity, where they scale by the fixed time step and Acceleration ignores mass.
            velocity += mode == ForceMode.VelocityChange ? force : force / mass;
        }

        public void AddTorque(Vector3 torque, ForceMode mode)
        {
            angularVelocity += mode == ForceMode.VelocityChange ? torque : torque / mass;
        }
    }

    public class Collision
    {
        public GameObject gameObject;
    }

    public struct RaycastHit
    {
        public Vector3 point;
    }

    public static class Physics
    {
        static HashSet<(BoxCollider, BoxCollider)> contacts = new HashSet<(BoxCollider, BoxCollider)>();

        static IEnumerable<BoxCollider> Colliders()
        {
            return EngineLoop.SceneObjects().Where(g => g.activeInHierarchy)
                .SelectMany(g => g.GetComponents<BoxCollider>()).Where(c => c.enabled);
        }

        /// <summary>Entry distance along the ray into the box, or -1 when it misses within maxDistance.</summary>
        static float Enter(Vector3 origin, Vector3 dir, float maxDistance, BoxCollider box)
        {
            box.Bounds(out Vector3 min, out Vector3 max);
            float tMin = 0, tMax = maxDistance;
            float[] o = { origin.x, origin.y, origin.z }, d = { dir.x, dir.y, dir.z };
            float[] lo = { min.x, min.y, min.z }, hi = { max.x, max.y, max.z };
            for (int i = 0; i < 3; i++)
            {
                if (Mathf.Abs(d[i]) < 1e-8f)
                {
                    if (o[i] < lo[i] || o[i] > hi[i]) return -1;
                    continue;
                }
                float t1 = (lo[i] - o[i]) / d[i], t2 = (hi[i] - o[i]) / d[i];
                if (t1 > t2) (t1, t2) = (t2, t1);
                tMin = System.Math.Max(tMin, t1);
                tMax = System.Math.Min(tMax, t2);
                if (tMin > tMax) return -1;
            }
            // A ray starting inside a box hits it at distance 0, where Unity's raycasts ignore
            // colliders that contain the origin.
            return tMin < maxDistance ? tMin : -1;
        }

        public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float maxDistance, int layerMask)
        {
            hitInfo = new RaycastHit();
            Vector3 dir = direction.normalized;
            float best = float.MaxValue;
            foreach (var c in Colliders().Where(c => (layerMask & (1 << c.gameObject.layer)) != 0))
            {
                float t = Enter(origin, dir, maxDistance, c);
                if (t >= 0 && t < best)
                {
                    best = t;
                    hitInfo = new RaycastHit { point = origin + dir * t };
                }
            }
            return best < float.MaxValue;
        }

        /// <summary>True when a collider on the mask's layers lies between start and end.</summary>
        public static bool Linecast(Vector3 start, Vector3 end, int layerMask)
        {
            Vector3 d = end - start;
            return Raycast(start, d, out _, d.magnitude, layerMask);
        }

        /// <summary>
        /// Moves the non-kinematic bodies, then sends contact messages to colliders that start or stop
        /// overlapping. A body that hits a solid collider bounces off (see Bounce).
        /// </summary>
        internal static void Simulate(float dt)
        {
            foreach (var rb in EngineLoop.SceneObjects().Where(g => g.activeInHierarchy)
                         .Select(g => g.GetComponent<Rigidbody>()).Where(r => r != null && !r.isKinematic).ToArray())
                rb.transform.position += rb.velocity * dt;

            var all = Colliders().ToArray();
            var now = new HashSet<(BoxCollider, BoxCollider)>();
            for (int i = 0; i < all.Length; i++)
                for (int j = i + 1; j < all.Length; j++)
                    if (all[i].gameObject != all[j].gameObject && Overlap(all[i], all[j], out _))
                        now.Add((all[i], all[j]));
            var old = contacts;
            contacts = now;
            foreach (var (a, b) in now.Where(p => !old.Contains(p)))
            {
                // Trigger messages need no Rigidbody here, and no OnCollisionExit is ever sent,
                // unlike Unity.
                if (a.isTrigger || b.isTrigger)
                {
                    Send(a, "OnTriggerEnter", b);
                    Send(b, "OnTriggerEnter", a);
                    continue;
                }
                Bounce(a, b);
                Bounce(b, a);
                Send(a, "OnCollisionEnter", new Collision { gameObject = b.gameObject });
                Send(b, "OnCollisionEnter", new Collision { gameObject = a.gameObject });
            }
            foreach (var (a, b) in old.Where(p => !now.Contains(p) && p.Item1 && p.Item2 && (p.Item1.isTrigger || p.Item2.isTrigger)))
            {
                Send(a, "OnTriggerExit", b);
                Send(b, "OnTriggerExit", a);
            }
        }

        static bool Overlap(BoxCollider a, BoxCollider b, out Vector3 depth)
        {
            a.Bounds(out Vector3 amin, out Vector3 amax);
            b.Bounds(out Vector3 bmin, out Vector3 bmax);
            depth = new Vector3(System.Math.Min(amax.x, bmax.x) - System.Math.Max(amin.x, bmin.x),
                System.Math.Min(amax.y, bmax.y) - System.Math.Max(amin.y, bmin.y),
                System.Math.Min(amax.z, bmax.z) - System.Math.Max(amin.z, bmin.z));
            return depth.x > 0 && depth.y > 0 && depth.z > 0;
        }

        /// <summary>Reflects the velocity on the axis the body crossed into the wall most recently.</summary>
        static void Bounce(BoxCollider body, BoxCollider wall)
        {
            var rb = body.GetComponent<Rigidbody>();
            if (rb == null || rb.isKinematic || wall.GetComponent<Rigidbody>() != null || !Overlap(body, wall, out Vector3 d)) return;
            Vector3 v = rb.velocity;
            float tx = d.x / Mathf.Abs(v.x), ty = d.y / Mathf.Abs(v.y), tz = d.z / Mathf.Abs(v.z);
            if (tx <= ty && tx <= tz) rb.velocity.x = -v.x;
            else if (ty <= tz) rb.velocity.y = -v.y;
            else rb.velocity.z = -v.z;
        }

        static void Send(Collider to, string message, object arg)
        {
            if (!to.gameObject) return;
            foreach (var m in to.GetComponents<MonoBehaviour>()) EngineLoop.Call(m, message, arg);
        }
    }
}

// Stand-in for the Unity engine: box physics aligned with the axes (rotation is ignored), with
// Rigidbody, CharacterController, Raycast and the trigger and collision messages.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    /// <summary>
    /// Simulates Unity physics with boxes sized by lossy scale: Step moves Rigidbodies, pushes them
    /// out of solid colliders, then compares touching pairs with the last step to send Enter, Stay
    /// and Exit messages.
    /// </summary>
    [Flags] public enum CollisionFlags { None = 0, Sides = 1, Above = 2, Below = 4 }
    public enum ForceMode { Force, Impulse }

    public class Collider : Behaviour
    {
        public bool isTrigger;
        internal bool live => enabled && gameObject.activeInHierarchy;
        internal Vector3 center => transform.position;
        internal Vector3 size => transform.lossyScale;

        // How far the two boxes overlap on each axis (negative: the gap between them).
        internal Vector3 Overlap(Collider other)
        {
            Vector3 a = center, b = other.center, s = (size + other.size) / 2;
            return new Vector3(s.x - Math.Abs(a.x - b.x), s.y - Math.Abs(a.y - b.y), s.z - Math.Abs(a.z - b.z));
        }

        // Moves this object out of every solid collider along the axis of least overlap; returns those axes with their sign.
        internal List<(int axis, float sign)> PushOut()
        {
            var pushes = new List<(int, float)>();
            // The deepest overlap first, so that a seam between two floors does not count as a side.
            foreach (var other in Physics.Colliders().Where(c => !c.isTrigger && c.gameObject != gameObject)
                .OrderByDescending(c => { var o = Overlap(c); return Math.Max(0, o.x) * Math.Max(0, o.y) * Math.Max(0, o.z); }).ToList())
            {
                var o = Overlap(other);
                if (o.x <= 0 || o.y <= 0 || o.z <= 0) continue;
                int axis = o.x <= o.y && o.x <= o.z ? 0 : o.y <= o.z ? 1 : 2;
                float sign = center[axis] >= other.center[axis] ? 1 : -1;
                var p = transform.position; p[axis] += sign * o[axis]; transform.position = p;
                pushes.Add((axis, sign));
            }
            return pushes;
        }
    }

    public class BoxCollider : Collider { }

    public class CharacterController : Collider
    {
        public CollisionFlags collisionFlags;

        public CollisionFlags Move(Vector3 motion)
        {
            transform.position += motion;
            collisionFlags = CollisionFlags.None;
            foreach (var (axis, sign) in PushOut())
                collisionFlags |= axis != 1 ? CollisionFlags.Sides : sign > 0 ? CollisionFlags.Below : CollisionFlags.Above;
            return collisionFlags;
        }
    }

    public class Rigidbody : Component
    {
        public Vector3 velocity;
        public float mass = 1;
        public bool useGravity = true;
        public bool isKinematic;

        /// <summary>
        /// Velocity changes at once, unlike Unity, which applies added force at the next physics
        /// step; Acceleration and VelocityChange modes are also absent.
        /// </summary>
        public void AddForce(Vector3 force, ForceMode mode = ForceMode.Force) =>
            velocity += force / mass * (mode == ForceMode.Impulse ? 1 : Time.deltaTime);
    }

    public class Collision
    {
        /// <summary>
        /// Only the other object is given, while Unity's Collision also reports contacts, collider
        /// and relative velocity.
        /// </summary>
        public GameObject gameObject;
    }

    public static class Physics
    {
        public static Vector3 gravity = new Vector3(0, -9.81f, 0);
        internal static List<(Collider, Collider)> touching = new List<(Collider, Collider)>();

        internal static IEnumerable<Collider> Colliders() =>
            Host.scene.SelectMany(g => g.components).OfType<Collider>().Where(c => c.live);

        static bool IsBody(Collider c) => c.GetComponent<Rigidbody>() != null || c is CharacterController;

        internal static void Step()
        {
            foreach (var body in Host.scene.Where(g => g.activeInHierarchy).Select(g => g.GetComponent<Rigidbody>()).Where(b => b != null && !b.isKinematic).ToList())
            {
                if (body.useGravity) body.velocity += gravity * Time.deltaTime;
                body.transform.position += body.velocity * Time.deltaTime;
                var own = body.GetComponent<Collider>();
                if (own == null || !own.live || own.isTrigger) continue;
                foreach (var (axis, _) in own.PushOut()) { var v = body.velocity; v[axis] = 0; body.velocity = v; }
            }

            var all = Colliders().ToList();
            var isBody = all.Select(IsBody).ToArray();
            var now = new List<(Collider, Collider)>();
            for (int i = 0; i < all.Count; i++)
                for (int j = i + 1; j < all.Count; j++)
                {
                    if (!isBody[i] && !isBody[j] || all[i].gameObject == all[j].gameObject) continue;
                    var o = all[i].Overlap(all[j]);
                    if (Math.Min(o.x, Math.Min(o.y, o.z)) >= -1e-3f) now.Add((all[i], all[j]));
                }
            foreach (var pair in touching.Where(p => !now.Contains(p) && p.Item1.live && p.Item2.live).ToList())
                Message(pair, "Exit");
            foreach (var pair in now)
                Message(pair, touching.Contains(pair) ? "Stay" : "Enter");
            touching = now;
        }

        static void Message((Collider a, Collider b) pair, string phase)
        {
            bool trigger = pair.a.isTrigger || pair.b.isTrigger;
            // Solid pairs get no Stay message here, unlike Unity, which sends OnCollisionStay each
            // step they touch.
            if (!trigger && phase == "Stay") return;
            foreach (var (self, other) in new[] { (pair.a, pair.b), (pair.b, pair.a) })
                foreach (var script in self.gameObject.components.OfType<MonoBehaviour>().ToList())
                    Host.Send(script, (trigger ? "OnTrigger" : "OnCollision") + phase, trigger ? other : new Collision { gameObject = other.gameObject });
        }

        public static bool Raycast(Vector3 origin, Vector3 direction, float maxDistance)
        {
            foreach (var c in Colliders())
            {
                // Distance counts in multiples of direction, which is not normalized here, unlike
                // Unity.
                float near = 0, far = maxDistance;
                Vector3 lo = c.center - c.size / 2, hi = c.center + c.size / 2;
                if (Enumerable.Range(0, 3).All(i => origin[i] >= lo[i] && origin[i] <= hi[i])) continue;
                for (int i = 0; i < 3 && near <= far; i++)
                {
                    if (direction[i] == 0) { if (origin[i] < lo[i] || origin[i] > hi[i]) far = -1; continue; }
                    float t1 = (lo[i] - origin[i]) / direction[i], t2 = (hi[i] - origin[i]) / direction[i];
                    near = Math.Max(near, Math.Min(t1, t2)); far = Math.Min(far, Math.Max(t1, t2));
                }
                if (near <= far) return true;
            }
            return false;
        }
    }
}

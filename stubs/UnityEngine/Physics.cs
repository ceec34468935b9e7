// Stand-in for Unity: box colliders, the character controller, rays and trigger messages.
// There is no Rigidbody: as in Unity, a trigger pair needs a moving body, here the character
// controller, so triggers fire between a trigger collider and a CharacterController.
using System;
using System.Collections.Generic;
using System.Linq;
using N = System.Numerics;

namespace UnityEngine
{
    public class Collider : Component
    {
        public bool enabled = true;
        public bool isTrigger;

        internal bool Live => enabled && Engine.Live(this);

        /// <summary>The world-space box that holds the collider.</summary>
        internal virtual (N.Vector3 min, N.Vector3 max) Bounds() => (transform.position, transform.position);
    }

    public class BoxCollider : Collider
    {
        public Vector3 center;
        public Vector3 size = Vector3.one;

        internal override (N.Vector3 min, N.Vector3 max) Bounds()
        {
            var matrix = transform.LocalToWorld();
            N.Vector3 min = new N.Vector3(float.MaxValue), max = new N.Vector3(float.MinValue);
            for (int corner = 0; corner < 8; corner++)
            {
                var local = new N.Vector3(corner & 1, (corner >> 1) & 1, (corner >> 2) & 1) - new N.Vector3(0.5f);
                var world = N.Vector3.Transform((N.Vector3)center + local * size, matrix);
                min = N.Vector3.Min(min, world);
                max = N.Vector3.Max(max, world);
            }
            return (min, max);
        }

        /// <summary>Distance along the ray to the box; none when the ray starts inside it.</summary>
        internal float? Hit(Vector3 origin, Vector3 direction, float maxDistance)
        {
            N.Vector3 start = transform.InverseTransformPoint(origin);
            N.Vector3 step = (N.Vector3)transform.InverseTransformPoint(origin + direction) - start;
            N.Vector3 low = (N.Vector3)center - (N.Vector3)size / 2, high = (N.Vector3)center + (N.Vector3)size / 2;
            float near = 0, far = maxDistance;
            for (int axis = 0; axis < 3; axis++)
            {
                float s = start[axis], d = step[axis];
                if (MathF.Abs(d) < 1e-9f)
                {
                    if (s < low[axis] || s > high[axis]) return null;
                    continue;
                }
                float t1 = (low[axis] - s) / d, t2 = (high[axis] - s) / d;
                near = MathF.Max(near, MathF.Min(t1, t2));
                far = MathF.Min(far, MathF.Max(t1, t2));
                if (near > far) return null;
            }
            return near > 0 ? near : null;
        }
    }

    /// <summary>An upright capsule, taken as its bounding box.</summary>
    public class CharacterController : Collider
    {
        public Vector3 center;
        public float radius = 0.5f;
        public float height = 2f;

        internal override (N.Vector3 min, N.Vector3 max) Bounds()
        {
            N.Vector3 middle = transform.TransformPoint(center), half = new N.Vector3(radius, height / 2, radius);
            return (middle - half, middle + half);
        }

        /// <summary>Moves axis by axis, stopping at the face of any solid collider it would pass into.</summary>
        public void Move(Vector3 motion)
        {
            // Unlike Unity's, this Move returns no CollisionFlags, sends no
            // OnControllerColliderHit and has no skin width, step offset or slope limit; each axis
            // of the motion is only cut short at the face of a solid box it would pass into.
            if (!Live) return;
            var solids = Physics.Colliders().Where(c => !c.isTrigger && !c.transform.IsChildOfOrSelf(transform)).ToList();
            for (int axis = 0; axis < 3; axis++)
            {
                float delta = ((N.Vector3)motion)[axis];
                if (delta == 0) continue;
                var before = Bounds();
                var moved = (before.min + Along(axis, delta), before.max + Along(axis, delta));
                foreach (var solid in solids)
                {
                    var box = solid.Bounds();
                    if (Physics.Overlap(before, box) || !Physics.Overlap(moved, box)) continue;
                    delta = delta > 0 ? MathF.Min(delta, box.min[axis] - before.max[axis]) : MathF.Max(delta, box.max[axis] - before.min[axis]);
                    moved = (before.min + Along(axis, delta), before.max + Along(axis, delta));
                }
                transform.position = transform.position + (Vector3)Along(axis, delta);
            }
        }

        static N.Vector3 Along(int axis, float amount)
        {
            var v = N.Vector3.Zero;
            v[axis] = amount;
            return v;
        }
    }

    /// <summary>
    /// Only collider and distance are filled in this stub; Unity's hit also carries the point, the
    /// normal and more.
    /// </summary>
    public struct RaycastHit
    {
        public Collider collider;
        public float distance;
        public Transform transform => collider.transform;
    }

    public static class Physics
    {
        static HashSet<(Collider trigger, Collider body)> touching = new HashSet<(Collider, Collider)>();

        internal static IEnumerable<Collider> Colliders() =>
            Engine.SceneObjects().SelectMany(o => o.components).OfType<Collider>().Where(c => c.enabled);

        internal static bool Overlap((N.Vector3 min, N.Vector3 max) a, (N.Vector3 min, N.Vector3 max) b)
        {
            const float touch = 1e-4f;
            for (int axis = 0; axis < 3; axis++)
                if (a.min[axis] >= b.max[axis] - touch || a.max[axis] <= b.min[axis] + touch) return false;
            return true;
        }

        internal static bool IsChildOfOrSelf(this Transform t, Transform ancestor)
        {
            for (; t != null; t = t.parent) if (t == ancestor) return true;
            return false;
        }

        /// <summary>Every box collider on the ray, trigger or not, nearest first.</summary>
        public static RaycastHit[] RaycastAll(Vector3 origin, Vector3 direction, float maxDistance)
        {
            direction = direction.normalized;
            var hits = new List<RaycastHit>();
            // Only box colliders are cast against here, so a CharacterController is never hit,
            // unlike Unity; and the hits come back sorted by distance, where Unity gives them in
            // no set order.
            foreach (var box in Colliders().OfType<BoxCollider>())
                if (box.Hit(origin, direction, maxDistance) is float distance)
                    hits.Add(new RaycastHit { collider = box, distance = distance });
            return hits.OrderBy(h => h.distance).ToArray();
        }

        internal static void Reset() { touching.Clear(); }

        /// <summary>Sends OnTriggerEnter, OnTriggerStay and OnTriggerExit to both sides of each pair.</summary>
        internal static void Step()
        {
            var colliders = Colliders().ToList();
            var now = new HashSet<(Collider, Collider)>();
            foreach (var body in colliders.OfType<CharacterController>())
            {
                var bounds = body.Bounds();
                foreach (var trigger in colliders.Where(c => c.isTrigger && c != body))
                    if (Overlap(trigger.Bounds(), bounds)) now.Add((trigger, body));
            }
            foreach (var pair in touching.Where(p => !now.Contains(p) && p.trigger.Live && p.body.Live).ToList())
                Message(pair, "OnTriggerExit");
            foreach (var pair in now) Message(pair, touching.Contains(pair) ? "OnTriggerStay" : "OnTriggerEnter");
            touching = now;
        }

        static void Message((Collider trigger, Collider body) pair, string message)
        {
            if (pair.trigger.Live) Engine.SendMessage(pair.trigger.gameObject, message, pair.body);
            if (pair.body.Live) Engine.SendMessage(pair.body.gameObject, message, pair.trigger);
        }
    }
}

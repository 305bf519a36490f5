// Plain stand-in for the Unity engine's physics, not the engine: box colliders oriented by their
// transforms, ray casts against them, and a simple rigidbody step that Host.Step runs.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    /// <summary>
    /// Casts rays against oriented boxes with a slab test. Each Step moves the non-kinematic bodies
    /// under fixed gravity, sends enter messages for pairs that start to overlap, and then pushes
    /// the bodies out of solid colliders. The set of touching pairs is kept between steps, so the
    /// same pair that is still overlapping gets no second enter message.
    /// </summary>
    public enum ForceMode { Impulse, VelocityChange }

    public class Collider : Component
    {
        public bool enabled = true;
        public bool isTrigger;
        internal Vector3 boxCenter, boxSize = Vector3.one;

        /// <summary>The world axis-aligned box around the collider; empty while disabled.</summary>
        public Bounds bounds
        {
            get
            {
                if (!enabled)
                {
                    return new Bounds();
                }
                Box(out Vector3 c, out Vector3[] axes, out Vector3 half);
                var extents = new Vector3();
                for (int i = 0; i < 3; i++)
                {
                    extents += new Vector3(MathF.Abs(axes[i].x), MathF.Abs(axes[i].y), MathF.Abs(axes[i].z)) * half[i];
                }
                return new Bounds(c, extents * 2);
            }
        }

        /// <summary>host: this collider's Rigidbody, or its nearest parent's.</summary>
        public Rigidbody attachedRigidbody
        {
            get
            {
                for (Transform t = transform; t != null; t = t.parent)
                {
                    var rb = t.GetComponent<Rigidbody>();
                    if (rb != null) return rb;
                }
                return null;
            }
        }

        void Box(out Vector3 center, out Vector3[] axes, out Vector3 half)
        {
            Quaternion r = transform.rotation;
            center = transform.TransformPoint(boxCenter);
            axes = new[] { r * Vector3.right, r * Vector3.up, r * Vector3.forward };
            Vector3 s = transform.lossyScale;
            half = new Vector3(MathF.Abs(s.x) * boxSize.x, MathF.Abs(s.y) * boxSize.y, MathF.Abs(s.z) * boxSize.z) / 2;
        }

        /// <summary>Slab test against the oriented box; a ray starting inside it does not hit.</summary>
        internal bool Raycast(Ray ray, float maxDistance, out RaycastHit hit)
        {
            hit = new RaycastHit();
            Box(out Vector3 c, out Vector3[] axes, out Vector3 half);
            float near = float.NegativeInfinity, far = float.PositiveInfinity;
            Vector3 normal = Vector3.zero;
            bool inside = true;
            for (int i = 0; i < 3; i++)
            {
                float e = Vector3.Dot(axes[i], c - ray.origin), f = Vector3.Dot(axes[i], ray.direction);
                inside &= MathF.Abs(e) <= half[i];
                if (MathF.Abs(f) < 1e-7f)
                {
                    if (MathF.Abs(e) > half[i]) return false;
                    continue;
                }
                float t1 = (e - half[i]) / f, t2 = (e + half[i]) / f;
                if (t1 > t2) (t1, t2) = (t2, t1);
                if (t1 > near)
                {
                    near = t1;
                    normal = axes[i] * -MathF.Sign(f);
                }
                far = MathF.Min(far, t2);
                if (near > far) return false;
            }
            if (inside || near < 0 || near > maxDistance) return false;
            hit = new RaycastHit { point = ray.GetPoint(near), normal = normal, distance = near, collider = this };
            return true;
        }
    }

    public class BoxCollider : Collider
    {
        public Vector3 size { get => boxSize; set => boxSize = value; }
        /// <summary>host</summary>
        public Vector3 center { get => boxCenter; set => boxCenter = value; }
    }

    public class Rigidbody : Component
    {
        public Vector3 velocity;
        public bool isKinematic;

        /// <summary>Mass 1: an impulse and a velocity change both change the velocity at once.</summary>
        public void AddForce(Vector3 force, ForceMode mode)
        {
            if (!isKinematic) velocity += force;
        }
    }

    public class Collision
    {
        /// <summary>
        /// Holds only the other object's transform. Unity's Collision also has gameObject, contacts
        /// and relativeVelocity.
        /// </summary>
        public Transform transform { get; }
        internal Collision(Transform transform) { this.transform = transform; }
    }

    public struct RaycastHit
    {
        public Vector3 point;
        public Vector3 normal;
        public float distance;
        public Collider collider;
        public Rigidbody rigidbody => collider == null ? null : collider.attachedRigidbody;
        /// <summary>The rigidbody's transform when there is one, else the collider's.</summary>
        public Transform transform => rigidbody != null ? rigidbody.transform : collider == null ? null : collider.transform;
    }

    public struct LayerMask
    {
        static readonly List<string> names = new List<string> { "Default" };
        int mask;

        public static implicit operator int(LayerMask m) => m.mask;
        public static implicit operator LayerMask(int m) => new LayerMask { mask = m };

        /// <summary>host: "Default" is layer 0; other names take layers from 8 up, in order of first use.</summary>
        public static int NameToLayer(string name)
        {
            // Unity's NameToLayer returns -1 for a name with no layer defined, but this stub adds
            // any unknown name, so every name gets a layer. For example, the first new name
            // "Ground" lands at index 1 and gets layer 8.
            if (!names.Contains(name)) names.Add(name);
            int i = names.IndexOf(name);
            return i == 0 ? 0 : i + 7;
        }

        public static int GetMask(string name) => 1 << NameToLayer(name);
    }

    public static class Physics
    {
        static readonly Vector3 gravity = new Vector3(0, -9.81f, 0);
        static HashSet<(Collider, Collider)> touching = new HashSet<(Collider, Collider)>();

        public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float maxDistance, int layerMask = -1)
        {
            hitInfo = Hits(new Ray(origin, direction), maxDistance, layerMask).OrderBy(h => h.distance).FirstOrDefault();
            return hitInfo.collider != null;
        }

        public static bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance) => Raycast(ray.origin, ray.direction, out hitInfo, maxDistance);

        public static RaycastHit[] RaycastAll(Ray ray, float maxDistance) => Hits(ray, maxDistance, -1).ToArray();

        static IEnumerable<Collider> Colliders() => Host.Components<Collider>().Where(c => c.enabled);

        static IEnumerable<RaycastHit> Hits(Ray ray, float maxDistance, int layerMask)
        {
            foreach (var c in Colliders().Where(c => (layerMask & (1 << c.gameObject.layer)) != 0))
            {
                if (c.Raycast(ray, maxDistance, out RaycastHit hit)) yield return hit;
            }
        }

        internal static void Reset() => touching.Clear();

        static bool Overlap(Bounds a, Bounds b) =>
            a.min.x < b.max.x && a.max.x > b.min.x && a.min.y < b.max.y && a.max.y > b.min.y && a.min.z < b.max.z && a.max.z > b.min.z;

        /// <summary>
        /// Moves the bodies, sends the enter messages of the pairs that begin to overlap, then pushes
        /// each body out of the solid colliders it overlaps along the axis of least overlap.
        /// </summary>
        internal static void Step(float dt)
        {
            var bodies = Host.Components<Rigidbody>().Where(b => !b.isKinematic).ToList();
            foreach (var body in bodies)
            {
                body.velocity += gravity * dt;
                body.transform.position += body.velocity * dt;
            }

            var colliders = Colliders().ToList();
            var now = new HashSet<(Collider, Collider)>();
            for (int i = 0; i < colliders.Count; i++)
            {
                for (int j = i + 1; j < colliders.Count; j++)
                {
                    Collider a = colliders[i], b = colliders[j];
                    Rigidbody ra = a.attachedRigidbody, rb = b.attachedRigidbody;
                    // Overlap is tested on the world axis-aligned bounds, not on the rotated
                    // boxes, so two rotated colliders can count as touching where Unity's shapes
                    // would not meet.
                    if ((ra == null && rb == null) || ra == rb || !Overlap(a.bounds, b.bounds)) continue;
                    now.Add((a, b));
                    if (touching.Contains((a, b))) continue;
                    bool trigger = a.isTrigger || b.isTrigger;
                    // Only enter messages are sent. Unlike Unity, no stay or exit messages follow
                    // while a pair keeps overlapping or after it separates.
                    Send(a, trigger ? "OnTriggerEnter" : "OnCollisionEnter", trigger ? b : new Collision(Hit(b)));
                    Send(b, trigger ? "OnTriggerEnter" : "OnCollisionEnter", trigger ? a : new Collision(Hit(a)));
                }
            }
            touching = now;

            foreach (var body in bodies)
            {
                var own = body.GetComponent<Collider>();
                if (own == null || !own.enabled || own.isTrigger) continue;
                foreach (var other in colliders.Where(c => !c.isTrigger && !IsUnder(c.transform, body.transform)))
                {
                    Bounds a = own.bounds, b = other.bounds;
                    if (!Overlap(a, b)) continue;
                    int axis = 0;
                    Vector3 depth = Vector3.Min(a.max, b.max) - Vector3.Max(a.min, b.min);
                    for (int k = 1; k < 3; k++) if (depth[k] < depth[axis]) axis = k;
                    Vector3 push = Vector3.zero, v = body.velocity;
                    push[axis] = a.center[axis] < b.center[axis] ? -depth[axis] : depth[axis];
                    body.transform.position += push;
                    v[axis] = 0;
                    body.velocity = v;
                }
            }
        }

        static Transform Hit(Collider c) => new RaycastHit { collider = c }.transform;

        static bool IsUnder(Transform t, Transform root)
        {
            for (; t != null; t = t.parent) if (t == root) return true;
            return false;
        }

        /// <summary>To the behaviours of the collider's object and of its rigidbody's object.</summary>
        static void Send(Collider c, string message, object arg)
        {
            var owners = new[] { c.gameObject, c.attachedRigidbody?.gameObject }.Where(g => g != null).Distinct();
            foreach (var b in owners.SelectMany(g => g.components).OfType<MonoBehaviour>().ToList())
            {
                Host.Send(b, message, arg);
            }
        }
    }
}

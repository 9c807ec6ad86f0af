// Stand-in for the Unity engine (UnityEngine): plain axis-aligned 2D physics, layers, and the 3D box
// colliders and raycasts that ActionHost uses. No rotation of colliders, no friction, no joints.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public struct LayerMask
    {
        static readonly string[] names = new string[32];
        public int value;
        public static implicit operator int(LayerMask mask) { return mask.value; }
        public static implicit operator LayerMask(int value) { return new LayerMask { value = value }; }

        internal static void Reset()
        {
            Array.Clear(names, 0, 32);
            names[0] = "Default"; names[1] = "TransparentFX"; names[2] = "Ignore Raycast"; names[4] = "Water"; names[5] = "UI";
        }
        /// <summary>Host call: names a user layer, as a project's layer settings do.</summary>
        public static void SetLayerName(int layer, string name) { names[layer] = name; }
        public static int NameToLayer(string layerName) { return Array.IndexOf(names, layerName); }
    }

    public struct Bounds
    {
        public Vector3 center;
        public Vector3 extents;
        public Bounds(Vector3 center, Vector3 size) { this.center = center; extents = size * 0.5f; }
        public Vector3 size { get { return extents * 2f; } }
        public Vector3 min { get { return center - extents; } }
        public Vector3 max { get { return center + extents; } }
        public bool Contains(Vector3 point)
        {
            return point.x >= min.x && point.x <= max.x && point.y >= min.y && point.y <= max.y && point.z >= min.z && point.z <= max.z;
        }

        /// <summary>Slab test: distance along a normalized ray to the box, or -1 when missed.</summary>
        internal float Intersect(Vector3 origin, Vector3 direction, out Vector3 normal, int axes)
        {
            float near = float.NegativeInfinity, far = float.PositiveInfinity;
            normal = -direction;
            for (int axis = 0; axis < axes; axis++)
            {
                float o = origin[axis], d = direction[axis], lo = min[axis], hi = max[axis];
                if (Math.Abs(d) < 1e-9f) { if (o < lo || o > hi) return -1; continue; }
                float t1 = (lo - o) / d, t2 = (hi - o) / d;
                if (t1 > t2) { var swap = t1; t1 = t2; t2 = swap; }
                if (t1 > near)
                {
                    near = t1;
                    normal = Vector3.zero;
                    if (axis == 0) normal.x = d > 0 ? -1 : 1; else if (axis == 1) normal.y = d > 0 ? -1 : 1; else normal.z = d > 0 ? -1 : 1;
                }
                far = Math.Min(far, t2);
                if (near > far || far < 0) return -1;
            }
            if (near < 0) { normal = -direction; return 0; }
            return near;
        }
    }

    public enum ForceMode2D { Force, Impulse }

    public class Rigidbody2D : Component
    {
        [SerializeField] float bodyMass = 1f;
        [SerializeField] float bodyGravityScale = 1f;
        [SerializeField] bool kinematic;
        internal Vector2 force;
        internal float torque;

        public Vector2 velocity { get; set; }
        public float angularVelocity { get; set; }
        public float mass { get { return bodyMass; } set { bodyMass = value; } }
        public float gravityScale { get { return bodyGravityScale; } set { bodyGravityScale = value; } }
        public bool isKinematic { get { return kinematic; } set { kinematic = value; } }

        public void AddForce(Vector2 f, ForceMode2D mode = ForceMode2D.Force)
        {
            if (mode == ForceMode2D.Impulse) velocity += f / mass; else force += f;
        }
        public void AddTorque(float t) { torque += t; }
    }

    public class Collider2D : Behaviour
    {
        [SerializeField] bool trigger;
        [SerializeField] Vector2 colliderOffset;
        public bool isTrigger { get { return trigger; } set { trigger = value; } }
        public Vector2 offset { get { return colliderOffset; } set { colliderOffset = value; } }
        public Rigidbody2D attachedRigidbody { get { return GetComponentInParent<Rigidbody2D>(); } }
        public virtual Bounds bounds { get { return new Bounds(transform.TransformPoint(offset), Vector3.zero); } }
        internal bool Live { get { return !destroyed && enabled && gameObject.inScene && gameObject.activeInHierarchy; } }
    }

    public class BoxCollider2D : Collider2D
    {
        [SerializeField] Vector2 boxSize = Vector2.one;
        public Vector2 size { get { return boxSize; } set { boxSize = value; } }
        public override Bounds bounds
        {
            get
            {
                Vector3 scale = transform.lossyScale;
                // The size ignores the transform's rotation, so a rotated box keeps its unrotated
                // bounds, whereas Unity's bounds enclose the rotated shape.
                return new Bounds(transform.TransformPoint(offset), new Vector3(Math.Abs(size.x * scale.x), Math.Abs(size.y * scale.y), 0f));
            }
        }
    }

    public class Collision2D
    {
        public Collider2D collider { get; internal set; }
        public Transform transform { get { return collider.transform; } }
    }

    public struct RaycastHit2D
    {
        public Collider2D collider { get; internal set; }
        public Vector2 normal { get; internal set; }
        public float distance { get; internal set; }
        public static implicit operator bool(RaycastHit2D hit) { return hit.collider; }
    }

    public static class Physics2D
    {
        public static Vector2 gravity = new Vector2(0f, -9.81f);
        const float Contact = 0.005f;
        static readonly HashSet<(Collider2D, Collider2D)> triggerPairs = new HashSet<(Collider2D, Collider2D)>();
        static readonly HashSet<(Collider2D, Collider2D)> contactPairs = new HashSet<(Collider2D, Collider2D)>();

        internal static void Reset() { triggerPairs.Clear(); contactPairs.Clear(); gravity = new Vector2(0f, -9.81f); }

        static List<Collider2D> Colliders()
        {
            return Object.FindObjectsOfType<Collider2D>().Where(c => c.Live).ToList();
        }

        static bool Overlap(Bounds a, Bounds b, float margin = 0f)
        {
            return a.min.x < b.max.x + margin && a.max.x > b.min.x - margin && a.min.y < b.max.y + margin && a.max.y > b.min.y - margin;
        }

        public static RaycastHit2D Raycast(Vector2 origin, Vector2 direction, float distance, int layerMask)
        {
            var best = new RaycastHit2D();
            Vector2 dir = direction.normalized;
            float bestDistance = float.PositiveInfinity;
            foreach (var c in Colliders())
            {
                if ((layerMask & (1 << c.gameObject.layer)) == 0) continue;
                float d = c.bounds.Intersect(origin, dir, out var normal, 2);
                if (d < 0 || d > distance || d >= bestDistance) continue;
                bestDistance = d;
                best = new RaycastHit2D { collider = c, distance = d, normal = normal };
            }
            return best;
        }

        public static Collider2D OverlapCircle(Vector2 point, float radius, int layerMask = -1)
        {
            foreach (var c in Colliders())
            {
                if ((layerMask & (1 << c.gameObject.layer)) == 0) continue;
                Bounds b = c.bounds;
                float dx = point.x - Mathf.Clamp(point.x, b.min.x, b.max.x), dy = point.y - Mathf.Clamp(point.y, b.min.y, b.max.y);
                if (dx * dx + dy * dy <= radius * radius) return c;
            }
            return null;
        }

        /// <summary>The physics step: integrate bodies, stop dynamic ones at solid colliders, then send collision and trigger messages.</summary>
        internal static void Simulate(float dt)
        {
            var colliders = Colliders();
            var bodies = Object.FindObjectsOfType<Rigidbody2D>();
            foreach (var body in bodies)
            {
                if (!body || !body.gameObject.activeInHierarchy) continue;
                if (!body.isKinematic) body.velocity += (gravity * body.gravityScale + body.force / body.mass) * dt;
                // Angular acceleration here is torque over mass and still applies to kinematic
                // bodies; Unity divides by the body's inertia and lets no torque turn a kinematic
                // body.
                body.angularVelocity += body.torque / body.mass * dt * Mathf.Rad2Deg;
                body.force = Vector2.zero; body.torque = 0;
                if (body.angularVelocity != 0) body.transform.Rotate(0, 0, body.angularVelocity * dt);
                var own = colliders.Where(c => !c.isTrigger && c.attachedRigidbody == body).ToList();
                // Only colliders with no body or on kinematic bodies block movement here, so two
                // dynamic bodies pass through each other, while Unity pushes them apart.
                var solids = colliders.Where(c => !c.isTrigger && c.attachedRigidbody != body && (c.attachedRigidbody == null || c.attachedRigidbody.isKinematic)).ToList();
                for (int axis = 0; axis < 2; axis++)
                {
                    Vector3 step = axis == 0 ? new Vector3(body.velocity.x * dt, 0) : new Vector3(0, body.velocity.y * dt);
                    body.transform.position += step;
                    if (body.isKinematic) continue;
                    foreach (var mine in own)
                        foreach (var other in solids)
                        {
                            Bounds a = mine.bounds, b = other.bounds;
                            if (!Overlap(a, b)) continue;
                            Vector3 push = Vector3.zero;
                            Vector2 v = body.velocity;
                            if (axis == 0) { push.x = step.x > 0 || (step.x == 0 && a.center.x < b.center.x) ? b.min.x - a.max.x : b.max.x - a.min.x; v.x = 0; }
                            else { push.y = step.y > 0 || (step.y == 0 && a.center.y < b.center.y) ? b.min.y - a.max.y : b.max.y - a.min.y; v.y = 0; }
                            body.transform.position += push;
                            body.velocity = v;
                        }
                }
            }

            var touching = new HashSet<(Collider2D, Collider2D)>();
            var triggering = new HashSet<(Collider2D, Collider2D)>();
            for (int i = 0; i < colliders.Count; i++)
                for (int j = i + 1; j < colliders.Count; j++)
                {
                    Collider2D a = colliders[i], b = colliders[j];
                    Rigidbody2D ra = a.attachedRigidbody, rb = b.attachedRigidbody;
                    if ((ra == null && rb == null) || ra == rb) continue;
                    if (a.isTrigger || b.isTrigger) { if (Overlap(a.bounds, b.bounds)) triggering.Add((a, b)); }
                    else if (((ra && !ra.isKinematic) || (rb && !rb.isKinematic)) && Overlap(a.bounds, b.bounds, Contact)) touching.Add((a, b));
                }

            // No stay message is sent for collisions, unlike Unity, which calls OnCollisionStay2D
            // on each step while two bodies touch.
            Dispatch(contactPairs, touching, "OnCollisionEnter2D", null, "OnCollisionExit2D", true);
            Dispatch(triggerPairs, triggering, "OnTriggerEnter2D", "OnTriggerStay2D", "OnTriggerExit2D", false);
        }

        static void Dispatch(HashSet<(Collider2D, Collider2D)> previous, HashSet<(Collider2D, Collider2D)> now, string enter, string stay, string exit, bool collision)
        {
            foreach (var pair in previous.ToList())
            {
                if (now.Contains(pair)) continue;
                previous.Remove(pair);
                if (pair.Item1.Live && pair.Item2.Live) Send(pair, exit, collision);
            }
            foreach (var pair in now)
            {
                if (!pair.Item1.Live || !pair.Item2.Live) continue;
                if (previous.Add(pair)) Send(pair, enter, collision);
                else if (stay != null) Send(pair, stay, collision);
            }
        }

        static void Send((Collider2D a, Collider2D b) pair, string message, bool collision)
        {
            Deliver(pair.a, pair.b, message, collision);
            Deliver(pair.b, pair.a, message, collision);
        }

        static void Deliver(Collider2D self, Collider2D other, string message, bool collision)
        {
            if (!self.Live || !other.Live) return;
            object argument = other;
            if (collision)
            {
                argument = new Collision2D { collider = other };
            }
            // Messages go only to behaviours on the collider's own GameObject; Unity also sends
            // them to the GameObject that holds the attached Rigidbody2D.
            foreach (var behaviour in self.gameObject.components.OfType<MonoBehaviour>().ToList())
                if (!behaviour.destroyed && self.Live && other.Live) Messages.Call(behaviour, message, argument, true);
        }
    }

    public struct RaycastHit
    {
        public Collider collider { get; internal set; }
        public Transform transform { get { return collider ? collider.transform : null; } }
    }

    public class Collider : Component
    {
        [SerializeField] bool colliderEnabled = true;
        public bool enabled { get { return colliderEnabled; } set { colliderEnabled = value; } }
        public virtual Bounds bounds { get { return new Bounds(transform.position, Vector3.zero); } }
    }

    public class BoxCollider : Collider
    {
        [SerializeField] Vector3 boxCenter;
        [SerializeField] Vector3 boxSize = Vector3.one;
        public Vector3 center { get { return boxCenter; } set { boxCenter = value; } }
        public Vector3 size { get { return boxSize; } set { boxSize = value; } }
        public override Bounds bounds
        {
            get
            {
                Vector3 s = Vector3.Scale(transform.lossyScale, size);
                return new Bounds(transform.TransformPoint(center), new Vector3(Math.Abs(s.x), Math.Abs(s.y), Math.Abs(s.z)));
            }
        }
    }

    public static class Physics
    {
        public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float maxDistance = float.PositiveInfinity, int layerMask = -1)
        {
            hitInfo = new RaycastHit();
            Vector3 dir = direction.normalized;
            float best = float.PositiveInfinity;
            foreach (var c in Object.FindObjectsOfType<Collider>())
            {
                if (!c.enabled || !c.gameObject.activeInHierarchy || (layerMask & (1 << c.gameObject.layer)) == 0 || c.bounds.Contains(origin)) continue;
                float d = c.bounds.Intersect(origin, dir, out _, 3);
                if (d < 0 || d > maxDistance || d >= best) continue;
                best = d;
                // Only the collider is recorded, unlike Unity's RaycastHit, which also carries the
                // hit point, normal and distance.
                hitInfo = new RaycastHit { collider = c };
            }
            return hitInfo.collider != null;
        }
    }
}

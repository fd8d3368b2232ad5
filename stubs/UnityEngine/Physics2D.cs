// Stand-in for Unity's engine (UnityEngine): 2D physics without a solver: bodies keep their velocity, queries read the colliders' shapes.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Rigidbody2D : Component
    {
        public Vector2 velocity;
        public float angularVelocity; // degrees per second
        public float mass = 1f;
        public bool isKinematic;
        public bool simulated = true;

        static readonly List<Rigidbody2D> bodies = new List<Rigidbody2D>();

        static Rigidbody2D()
        {
            Host.fixedStep += Step;
        }

        public Rigidbody2D()
        {
            bodies.Add(this);
        }

        public Vector2 position
        {
            get { return transform.position; }
            set { transform.position = value; }
        }

        // The transform's z angle in degrees.
        public float rotation
        {
            get { return transform.rotation.eulerAngles.z; }
            set { transform.rotation = Quaternion.Euler(0f, 0f, value); }
        }

        // No shapes are weighed: the inertia is that of the mass one unit from the centre.
        float inertia { get { return mass; } }

        public void AddForce(Vector2 force)
        {
            velocity += force / mass * Time.fixedDeltaTime;
        }

        public void AddForceAtPosition(Vector2 force, Vector2 position)
        {
            AddForce(force);
            Vector2 arm = position - this.position;
            AddTorque(arm.x * force.y - arm.y * force.x);
        }

        public void AddTorque(float torque)
        {
            angularVelocity += torque / inertia * Time.fixedDeltaTime * Mathf.Rad2Deg;
        }

        public void MovePosition(Vector2 position)
        {
            // Moves the transform at once, while Unity applies MovePosition during the next
            // physics update.
            this.position = position;
        }

        public void MoveRotation(float angle)
        {
            // Sets the rotation at once, while Unity applies MoveRotation during the next physics
            // update.
            rotation = angle;
        }

        static int Depth(Transform t)
        {
            int depth = 0;
            for (; t.parent != null; t = t.parent) depth++;
            return depth;
        }

        // Moves every free body in the scene by its velocity; parents first, so a child's own move is not undone by its parent's.
        static void Step(float dt)
        {
            bodies.RemoveAll(b => b == null);
            var moving = bodies.FindAll(b => b.simulated && !b.isKinematic && b.gameObject.activeInHierarchy);
            var targets = new Dictionary<Rigidbody2D, (Vector3, Quaternion)>();
            foreach (var b in moving)
            {
                Vector3 p = b.transform.position;
                Quaternion r = b.angularVelocity == 0f ? b.transform.rotation : Quaternion.Euler(0f, 0f, b.rotation + b.angularVelocity * dt);
                targets[b] = (new Vector3(p.x + b.velocity.x * dt, p.y + b.velocity.y * dt, p.z), r);
            }
            moving.Sort((a, b) => Depth(a.transform).CompareTo(Depth(b.transform)));
            foreach (var b in moving)
            {
                b.transform.position = targets[b].Item1;
                b.transform.rotation = targets[b].Item2;
            }
        }
    }

    public struct ContactPoint2D
    {
        public Vector2 point;
        public Vector2 normal;

        public ContactPoint2D(Vector2 point, Vector2 normal)
        {
            this.point = point;
            this.normal = normal;
        }
    }

    // Made by the host's part, which delivers contacts itself: the collider met, and where.
    public class Collision2D
    {
        public Collider2D collider;
        public ContactPoint2D[] contacts;

        public Collision2D(Collider2D collider, params ContactPoint2D[] contacts)
        {
            this.collider = collider;
            this.contacts = contacts;
        }

        public GameObject gameObject { get { return collider.gameObject; } }
        public Transform transform { get { return collider.transform; } }
    }

    public struct RaycastHit2D
    {
        public Collider2D collider;
        public Vector2 point;
        public Vector2 normal;
        public float distance;

        public Transform transform { get { return collider != null ? collider.transform : null; } }

        public static implicit operator bool(RaycastHit2D hit) { return hit.collider != null; }
    }

    // Shapes stand where their transforms are: world position plus offset, scaled by the lossy scale; rotation is ignored (boxes stay axis-aligned).
    public abstract class Collider2D : Behaviour
    {
        public Vector2 offset;

        internal static readonly List<Collider2D> all = new List<Collider2D>();

        protected Collider2D()
        {
            all.Add(this);
        }

        internal Vector2 scale
        {
            get
            {
                Vector3 s = transform.lossyScale;
                return new Vector2(Mathf.Abs(s.x), Mathf.Abs(s.y));
            }
        }

        internal Vector2 center
        {
            get
            {
                Vector2 s = scale;
                return (Vector2)transform.position + new Vector2(offset.x * s.x, offset.y * s.y);
            }
        }

        internal abstract Vector2 ClosestPoint(Vector2 p);

        // Outward normal at a point on the shape's edge.
        internal abstract Vector2 Outward(Vector2 p);

        // Distance along the unit direction at which a circle of radius r, starting at origin, first touches the shape; negative if never.
        internal abstract float Sweep(Vector2 origin, Vector2 dir, float r);

        internal bool Overlaps(Vector2 p, float r)
        {
            return (ClosestPoint(p) - p).sqrMagnitude <= r * r;
        }

        internal static float RayCircle(Vector2 o, Vector2 d, Vector2 c, float radius)
        {
            Vector2 m = o - c;
            float b = Vector2.Dot(m, d), k = Vector2.Dot(m, m) - radius * radius;
            if (k > 0f && b > 0f) return -1f;
            float disc = b * b - k;
            if (disc < 0f) return -1f;
            return Mathf.Max(0f, -b - Mathf.Sqrt(disc));
        }

        internal static float RayBox(Vector2 o, Vector2 d, Vector2 c, Vector2 half)
        {
            float tmin = float.NegativeInfinity, tmax = float.PositiveInfinity;
            for (int i = 0; i < 2; i++)
            {
                float oi = i == 0 ? o.x : o.y, di = i == 0 ? d.x : d.y;
                float lo = (i == 0 ? c.x - half.x : c.y - half.y), hi = (i == 0 ? c.x + half.x : c.y + half.y);
                if (Mathf.Abs(di) < 1e-9f)
                {
                    if (oi < lo || oi > hi) return -1f;
                    continue;
                }
                float t1 = (lo - oi) / di, t2 = (hi - oi) / di;
                tmin = Mathf.Max(tmin, Mathf.Min(t1, t2));
                tmax = Mathf.Min(tmax, Mathf.Max(t1, t2));
            }
            if (tmin > tmax || tmax < 0f) return -1f;
            return Mathf.Max(0f, tmin);
        }
    }

    public class BoxCollider2D : Collider2D
    {
        public Vector2 size = Vector2.one;

        Vector2 half
        {
            get { Vector2 s = scale; return new Vector2(size.x * s.x / 2f, size.y * s.y / 2f); }
        }

        internal override Vector2 ClosestPoint(Vector2 p)
        {
            Vector2 c = center, h = half;
            return new Vector2(Mathf.Clamp(p.x, c.x - h.x, c.x + h.x), Mathf.Clamp(p.y, c.y - h.y, c.y + h.y));
        }

        internal override Vector2 Outward(Vector2 p)
        {
            Vector2 c = center, h = half;
            float dx = (p.x - c.x) / Mathf.Max(h.x, 1e-9f), dy = (p.y - c.y) / Mathf.Max(h.y, 1e-9f);
            return Mathf.Abs(dx) >= Mathf.Abs(dy) ? new Vector2(Mathf.Sign(dx), 0f) : new Vector2(0f, Mathf.Sign(dy));
        }

        // The box grown by r: two widened boxes and a circle at each corner.
        internal override float Sweep(Vector2 origin, Vector2 dir, float r)
        {
            Vector2 c = center, h = half;
            float best = -1f;
            Action<float> keep = t => { if (t >= 0f && (best < 0f || t < best)) best = t; };
            keep(RayBox(origin, dir, c, new Vector2(h.x + r, h.y)));
            keep(RayBox(origin, dir, c, new Vector2(h.x, h.y + r)));
            if (r > 0f)
                for (int sx = -1; sx <= 1; sx += 2)
                    for (int sy = -1; sy <= 1; sy += 2)
                        keep(RayCircle(origin, dir, c + new Vector2(sx * h.x, sy * h.y), r));
            return best;
        }
    }

    public class CircleCollider2D : Collider2D
    {
        public float radius = 0.5f;

        float worldRadius
        {
            get { Vector2 s = scale; return radius * Mathf.Max(s.x, s.y); }
        }

        internal override Vector2 ClosestPoint(Vector2 p)
        {
            Vector2 c = center, d = p - c;
            float R = worldRadius;
            return d.sqrMagnitude <= R * R ? p : c + d.normalized * R;
        }

        internal override Vector2 Outward(Vector2 p)
        {
            return (p - center).normalized;
        }

        internal override float Sweep(Vector2 origin, Vector2 dir, float r)
        {
            return RayCircle(origin, dir, center, worldRadius + r);
        }
    }

    public static class Physics2D
    {
        static readonly HashSet<(Collider2D, Collider2D)> ignored = new HashSet<(Collider2D, Collider2D)>();

        static Physics2D()
        {
            Host.reset += () => ignored.Clear();
        }

        // Enabled colliders on objects active in the scene, in the layer mask.
        static List<Collider2D> Live(int layerMask)
        {
            Collider2D.all.RemoveAll(c => c == null);
            return Collider2D.all.FindAll(c => c.enabled && c.gameObject.activeInHierarchy && (layerMask & (1 << c.gameObject.layer)) != 0);
        }

        static List<RaycastHit2D> Cast(Vector2 origin, float radius, Vector2 direction, float distance, int layerMask)
        {
            Vector2 dir = direction.normalized;
            var hits = new List<RaycastHit2D>();
            foreach (var c in Live(layerMask))
            {
                bool inside = c.Overlaps(origin, radius);
                float t = inside ? 0f : c.Sweep(origin, dir, radius);
                if (t < 0f || t > distance) continue;
                Vector2 at = origin + dir * t;
                Vector2 point = inside && radius == 0f ? origin : c.ClosestPoint(at);
                Vector2 normal = inside ? -dir : (at - point).sqrMagnitude > 1e-12f ? (at - point).normalized : c.Outward(point);
                hits.Add(new RaycastHit2D { collider = c, point = point, normal = normal, distance = t });
            }
            hits.Sort((a, b) => a.distance.CompareTo(b.distance));
            return hits;
        }

        // The nearest collider the ray meets; a ray starting inside a shape hits it at the origin.
        public static RaycastHit2D Raycast(Vector2 origin, Vector2 direction, float distance = float.PositiveInfinity, int layerMask = -1)
        {
            // The default mask of -1 includes every layer, among them Ignore Raycast (layer 2).
            // Unity's default is Physics2D.DefaultRaycastLayers, which leaves that layer out.
            var hits = Cast(origin, 0f, direction, distance, layerMask);
            return hits.Count > 0 ? hits[0] : new RaycastHit2D();
        }

        public static RaycastHit2D[] CircleCastAll(Vector2 origin, float radius, Vector2 direction, float distance = float.PositiveInfinity)
        {
            // Always searches every layer, Ignore Raycast included, while Unity's default mask
            // leaves that layer out.
            return Cast(origin, radius, direction, distance, -1).ToArray();
        }

        public static Collider2D[] OverlapCircleAll(Vector2 point, float radius)
        {
            // Tests every layer, Ignore Raycast included, while Unity's default mask leaves that
            // layer out.
            return Live(-1).FindAll(c => c.Overlaps(point, radius)).ToArray();
        }

        // Remembered only: there are no contacts to suppress.
        public static void IgnoreCollision(Collider2D a, Collider2D b)
        {
            ignored.Add((a, b));
            ignored.Add((b, a));
        }
    }
}

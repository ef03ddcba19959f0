// Stand-in for Unity physics: colliders, CharacterController, casts and overlaps.
// Plain geometry, no engine: every collider is a sphere, a capsule (segment + radius) or an oriented
// box in world space; queries see the enabled colliders of objects active in the hierarchy.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public struct Ray
    {
        /// <summary>
        /// These are internal fields in this stub, so code outside the assembly cannot read a ray's
        /// origin or direction; in Unity both are public properties.
        /// </summary>
        internal Vector3 origin;
        internal Vector3 direction;

        public Ray(Vector3 origin, Vector3 direction)
        {
            this.origin = origin;
            float m = direction.magnitude;
            this.direction = m > 0 ? direction / m : direction;
        }
        public Vector3 GetPoint(float distance) => origin + direction * distance;
    }

    public struct RaycastHit
    {
        internal Vector3 _point;
        internal Collider _collider;
        /// <summary>
        /// Distance and normal are internal fields in this stub, so callers cannot read them;
        /// Unity's RaycastHit exposes both as public properties.
        /// </summary>
        internal float distance;
        internal Vector3 normal;

        public Vector3 point { get => _point; set => _point = value; }
        public Collider collider => _collider;
    }

    // A collider's form in world space: a core (a point, a segment c..a, or a box with unit axes and
    // half extents h) grown by r.
    internal struct world_shape
    {
        internal const int point = 0, segment = 1, box = 2;
        internal int kind;
        internal Vector3 c, a;
        internal Vector3 ax, ay, az, h;
        internal float r;

        internal Vector3 closest(Vector3 p)
        {
            switch (kind)
            {
                case segment:
                    {
                        Vector3 d = a - c;
                        float dd = Vector3.Dot(d, d);
                        float t = dd > 0 ? Mathf.Clamp(Vector3.Dot(p - c, d) / dd, 0f, 1f) : 0f;
                        return c + d * t;
                    }
                case box:
                    {
                        Vector3 d = p - c;
                        return c + ax * Mathf.Clamp(Vector3.Dot(d, ax), -h.x, h.x)
                                 + ay * Mathf.Clamp(Vector3.Dot(d, ay), -h.y, h.y)
                                 + az * Mathf.Clamp(Vector3.Dot(d, az), -h.z, h.z);
                    }
                default:
                    return c;
            }
        }

        // Where to push p out when it lies inside the core, and how far: the nearest face of a box,
        // else up.
        internal Vector3 inner_normal(Vector3 p, out float depth)
        {
            depth = 0;
            if (kind != box) return new Vector3(0, 1, 0);
            Vector3 d = p - c;
            float lx = Vector3.Dot(d, ax), ly = Vector3.Dot(d, ay), lz = Vector3.Dot(d, az);
            float px = h.x - Mathf.Abs(lx), py = h.y - Mathf.Abs(ly), pz = h.z - Mathf.Abs(lz);
            depth = Math.Min(px, Math.Min(py, pz));
            if (py <= px && py <= pz) return ay * (ly < 0 ? -1f : 1f);
            if (px <= pz) return ax * (lx < 0 ? -1f : 1f);
            return az * (lz < 0 ? -1f : 1f);
        }

        internal void extents(out Vector3 min, out Vector3 max)
        {
            Vector3 e;
            if (kind == box)
            {
                e = new Vector3(Mathf.Abs(ax.x) * h.x + Mathf.Abs(ay.x) * h.y + Mathf.Abs(az.x) * h.z,
                                Mathf.Abs(ax.y) * h.x + Mathf.Abs(ay.y) * h.y + Mathf.Abs(az.y) * h.z,
                                Mathf.Abs(ax.z) * h.x + Mathf.Abs(ay.z) * h.y + Mathf.Abs(az.z) * h.z);
                min = c - e;
                max = c + e;
                return;
            }
            Vector3 b = kind == segment ? a : c;
            e = new Vector3(r, r, r);
            min = new Vector3(Math.Min(c.x, b.x), Math.Min(c.y, b.y), Math.Min(c.z, b.z)) - e;
            max = new Vector3(Math.Max(c.x, b.x), Math.Max(c.y, b.y), Math.Max(c.z, b.z)) + e;
        }
    }

    public class Physics
    {
        // Every collider ever made (components are made through their constructor); destroyed
        // ones are dropped as they are met.
        internal static List<Collider> colliders = new List<Collider>();
        static List<KeyValuePair<Collider, Collider>> ignored = new List<KeyValuePair<Collider, Collider>>();
        // The trigger colliders each CharacterController overlapped at the last step.
        static Dictionary<CharacterController, List<Collider>> touching = new Dictionary<CharacterController, List<Collider>>();

        // Called by the player loop once a frame, after FixedUpdate: trigger enter/stay/exit.
        internal static void step()
        {
            // Only CharacterControllers raise trigger messages in this stub; in Unity, trigger
            // enter, stay and exit are also reported for colliders that have a Rigidbody.
            List<Collider> triggers = new List<Collider>();
            List<CharacterController> controllers = new List<CharacterController>();
            colliders.RemoveAll(c => c == null);
            foreach (Collider c in colliders)
            {
                if (c is CharacterController cc) controllers.Add(cc);
                else if (c.isTrigger && live(c)) triggers.Add(c);
            }
            foreach (CharacterController cc in touching.Keys)
            {
                if (!controllers.Contains(cc)) controllers.Add(cc);
            }

            foreach (CharacterController cc in controllers)
            {
                List<Collider> now = new List<Collider>();
                world_shape me;
                if (live(cc) && cc.get_shape(out me))
                {
                    Vector3 min, max;
                    me.extents(out min, out max);
                    foreach (Collider t in triggers)
                    {
                        world_shape s;
                        if (!t.get_shape(out s) || !near(s, min, max, 0.01f)) continue;
                        if (t.transform_under(cc.transform) || ignores(cc, t)) continue;
                        if (separation(me, s) < 0.001f) now.Add(t);
                    }
                }
                List<Collider> before;
                if (!touching.TryGetValue(cc, out before)) before = new List<Collider>();
                foreach (Collider t in before)
                {
                    if (now.Contains(t)) continue;
                    send(cc, "OnTriggerExit", t);
                    send(t, "OnTriggerExit", cc);
                }
                foreach (Collider t in now)
                {
                    string message = before.Contains(t) ? "OnTriggerStay" : "OnTriggerEnter";
                    send(cc, message, t);
                    send(t, message, cc);
                }
                if (now.Count > 0) touching[cc] = now;
                else touching.Remove(cc);
            }
        }

        static void send(Collider to, string message, Collider other)
        {
            if (to != null && to.gameObject.activeInHierarchy) to.gameObject.SendMessage(message, other);
        }

        /// <summary>
        /// Results here are sorted by distance, nearest first, while Unity leaves the order of
        /// RaycastAll and SphereCastAll results undefined, so code may see a different order under
        /// Unity.
        /// </summary>
        public static RaycastHit[] RaycastAll(Ray ray, float maxDistance) => cast_all(ray, 0f, maxDistance);

        public static RaycastHit[] SphereCastAll(Ray ray, float radius, float maxDistance) => cast_all(ray, radius, maxDistance);

        public static Collider[] OverlapSphere(Vector3 position, float radius)
        {
            List<Collider> found = new List<Collider>();
            foreach (Collider c in live_colliders())
            {
                world_shape s;
                if (!c.get_shape(out s)) continue;
                if ((position - s.closest(position)).magnitude - s.r <= radius) found.Add(c);
            }
            return found.ToArray();
        }

        public static void IgnoreCollision(Collider collider1, Collider collider2, bool ignore)
        {
            ignored.RemoveAll(p => p.Key == null || p.Value == null || same(p, collider1, collider2));
            if (ignore) ignored.Add(new KeyValuePair<Collider, Collider>(collider1, collider2));
        }

        internal static bool ignores(Collider x, Collider y)
        {
            foreach (KeyValuePair<Collider, Collider> p in ignored)
            {
                if (same(p, x, y)) return true;
            }
            return false;
        }

        static bool same(KeyValuePair<Collider, Collider> p, Collider x, Collider y)
        {
            return (ReferenceEquals(p.Key, x) && ReferenceEquals(p.Value, y)) || (ReferenceEquals(p.Key, y) && ReferenceEquals(p.Value, x));
        }

        internal static bool live(Collider c)
        {
            return c != null && c.enabled && c.gameObject != null && c.gameObject.activeInHierarchy;
        }

        internal static List<Collider> live_colliders()
        {
            colliders.RemoveAll(c => c == null);
            List<Collider> list = new List<Collider>();
            foreach (Collider c in colliders)
            {
                if (live(c)) list.Add(c);
            }
            return list;
        }

        static RaycastHit[] cast_all(Ray ray, float radius, float maxDistance)
        {
            List<RaycastHit> hits = new List<RaycastHit>();
            foreach (Collider c in live_colliders())
            {
                RaycastHit hit;
                if (c.cast(ray, radius, maxDistance, out hit)) hits.Add(hit);
            }
            hits.Sort((x, y) => x.distance.CompareTo(y.distance));
            return hits.ToArray();
        }

        // Sweeps a sphere of the given radius (0: a ray) from the ray's origin along its direction
        // against s, by conservative advancement. A ray that starts inside s does not hit it; a
        // sphere that starts overlapping s hits it at distance 0, as Unity reports.
        internal static bool sweep(world_shape s, Ray ray, float radius, float maxDistance, out float distance, out Vector3 point, out Vector3 normal)
        {
            distance = 0;
            point = normal = new Vector3(0, 0, 0);
            if (maxDistance < 0) maxDistance = 0;
            Vector3 min, max;
            s.extents(out min, out max);
            if (!ray_box(ray, min - new Vector3(radius, radius, radius), max + new Vector3(radius, radius, radius), maxDistance)) return false;

            float t = 0;
            for (int i = 0; i < 256; i++)
            {
                Vector3 p = ray.GetPoint(t);
                Vector3 q = s.closest(p);
                float d = (p - q).magnitude;
                float gap = d - s.r - radius;
                if (gap <= 1e-4f)
                {
                    if (i == 0 && radius <= 0) return false;
                    float depth;
                    Vector3 n = d > 1e-6f ? (p - q) / d : s.inner_normal(p, out depth);
                    distance = t;
                    point = q + n * Math.Min(s.r, d);
                    normal = i == 0 ? -ray.direction : n;
                    return true;
                }
                t += gap;
                if (t > maxDistance) return false;
            }
            return false;
        }

        static bool ray_box(Ray ray, Vector3 min, Vector3 max, float length)
        {
            float lo = 0, hi = length;
            float[] o = { ray.origin.x, ray.origin.y, ray.origin.z };
            float[] d = { ray.direction.x, ray.direction.y, ray.direction.z };
            float[] a = { min.x, min.y, min.z };
            float[] b = { max.x, max.y, max.z };
            for (int i = 0; i < 3; i++)
            {
                if (Math.Abs(d[i]) < 1e-9f)
                {
                    if (o[i] < a[i] || o[i] > b[i]) return false;
                    continue;
                }
                float t1 = (a[i] - o[i]) / d[i], t2 = (b[i] - o[i]) / d[i];
                lo = Math.Max(lo, Math.Min(t1, t2));
                hi = Math.Min(hi, Math.Max(t1, t2));
                if (lo > hi + 1e-5f) return false;
            }
            return true;
        }

        // The closest points p (on me's core) and q (on s's core); me is a point or a segment.
        internal static void closest_pair(world_shape me, world_shape s, out Vector3 p, out Vector3 q)
        {
            Vector3 a = me.c;
            Vector3 d = me.kind == world_shape.segment ? me.a - me.c : new Vector3(0, 0, 0);
            if (Vector3.Dot(d, d) < 1e-12f)
            {
                p = a;
                q = s.closest(a);
                return;
            }
            // The distance from a point of the segment to a convex core is convex along the
            // segment: a golden section search finds its least.
            const float g = 0.618034f;
            float lo = 0, hi = 1;
            float x1 = hi - g * (hi - lo), x2 = lo + g * (hi - lo);
            float f1 = gap2(a + d * x1, s), f2 = gap2(a + d * x2, s);
            for (int i = 0; i < 40; i++)
            {
                if (f1 <= f2)
                {
                    hi = x2; x2 = x1; f2 = f1;
                    x1 = hi - g * (hi - lo); f1 = gap2(a + d * x1, s);
                }
                else
                {
                    lo = x1; x1 = x2; f1 = f2;
                    x2 = lo + g * (hi - lo); f2 = gap2(a + d * x2, s);
                }
            }
            p = a + d * ((lo + hi) * 0.5f);
            q = s.closest(p);
        }

        static float gap2(Vector3 p, world_shape s)
        {
            Vector3 d = p - s.closest(p);
            return Vector3.Dot(d, d);
        }

        internal static float separation(world_shape me, world_shape s)
        {
            Vector3 p, q;
            closest_pair(me, s, out p, out q);
            return (p - q).magnitude - me.r - s.r;
        }

        internal static bool near(world_shape s, Vector3 min, Vector3 max, float margin)
        {
            Vector3 smin, smax;
            s.extents(out smin, out smax);
            return smin.x <= max.x + margin && smax.x >= min.x - margin
                && smin.y <= max.y + margin && smax.y >= min.y - margin
                && smin.z <= max.z + margin && smax.z >= min.z - margin;
        }

        // A unit vector along v, or along the fallback when v is nothing (a scale of 0).
        internal static Vector3 unit(Vector3 v, Vector3 fallback)
        {
            float m = v.magnitude;
            return m > 1e-9f ? v / m : fallback;
        }
    }
    // ---------------- physics components ----------------
    public class Collider : Component
    {
        PhysicMaterial _material;

        public Collider()
        {
            Physics.colliders.Add(this);
        }

        public bool enabled { get; set; } = true;
        public bool isTrigger { get; set; }
        /// <summary>
        /// This stub gives the shape's box even when the collider is disabled or its object is
        /// inactive; Unity returns an empty box in those cases.
        /// </summary>
        public Bounds bounds
        {
            get
            {
                Bounds b = new Bounds();
                world_shape s;
                if (get_shape(out s))
                {
                    Vector3 min, max;
                    s.extents(out min, out max);
                    b.center = (min + max) * 0.5f;
                    b.size = max - min;
                }
                else
                {
                    b.center = transform.position;
                }
                return b;
            }
        }
        // Never null: a collider with none set has a default one, as in Unity.
        public PhysicMaterial material
        {
            get
            {
                if (_material == null) _material = new PhysicMaterial() { name = "Default" };
                return _material;
            }
            set { _material = value; }
        }
        public bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance)
        {
            hitInfo = new RaycastHit();
            return enabled && cast(ray, 0f, maxDistance, out hitInfo);
        }

        // This collider's form in world space, false for a collider with none.
        internal virtual bool get_shape(out world_shape s)
        {
            s = new world_shape();
            return false;
        }

        internal bool cast(Ray ray, float radius, float maxDistance, out RaycastHit hit)
        {
            hit = new RaycastHit();
            world_shape s;
            float distance;
            Vector3 point, normal;
            if (!get_shape(out s) || !Physics.sweep(s, ray, radius, maxDistance, out distance, out point, out normal)) return false;
            hit._collider = this;
            hit._point = point;
            hit.distance = distance;
            hit.normal = normal;
            return true;
        }

        // True when this collider sits on t's object or below it.
        internal bool transform_under(Transform t)
        {
            for (Transform x = transform; x != null; x = x.parent)
            {
                if (x == t) return true;
            }
            return false;
        }

        // The world axes of the object (rotation and scale), from its matrix.
        internal void axes(out Vector3 x, out Vector3 y, out Vector3 z)
        {
            Matrix4x4 m = transform.localToWorldMatrix;
            x = m.MultiplyVector(new Vector3(1, 0, 0));
            y = m.MultiplyVector(new Vector3(0, 1, 0));
            z = m.MultiplyVector(new Vector3(0, 0, 1));
        }
    }
    public class BoxCollider : Collider
    {
        public Vector3 center { get; set; }
        public Vector3 size { get; set; } = new Vector3(1, 1, 1);

        internal override bool get_shape(out world_shape s)
        {
            Vector3 x, y, z;
            axes(out x, out y, out z);
            s = new world_shape();
            s.kind = world_shape.box;
            s.c = transform.TransformPoint(center);
            s.ax = Physics.unit(x, new Vector3(1, 0, 0));
            s.ay = Physics.unit(y, new Vector3(0, 1, 0));
            s.az = Physics.unit(z, new Vector3(0, 0, 1));
            Vector3 sz = size;
            s.h = new Vector3(Mathf.Abs(sz.x) * x.magnitude, Mathf.Abs(sz.y) * y.magnitude, Mathf.Abs(sz.z) * z.magnitude) * 0.5f;
            return true;
        }
    }
    public class SphereCollider : Collider
    {
        public Vector3 center { get; set; }
        public float radius { get; set; } = 0.5f;

        internal override bool get_shape(out world_shape s)
        {
            Vector3 x, y, z;
            axes(out x, out y, out z);
            s = new world_shape();
            s.kind = world_shape.point;
            s.c = transform.TransformPoint(center);
            s.r = Mathf.Abs(radius) * Math.Max(x.magnitude, Math.Max(y.magnitude, z.magnitude));
            return true;
        }
    }
    // Upright along the object's y axis (Unity's default direction).
    public class CapsuleCollider : Collider
    {
        public Vector3 center { get; set; }
        public float radius { get; set; } = 0.5f;
        public float height { get; set; } = 2f;

        internal override bool get_shape(out world_shape s)
        {
            Vector3 x, y, z;
            axes(out x, out y, out z);
            s = new world_shape();
            s.kind = world_shape.segment;
            s.r = Mathf.Abs(radius) * Math.Max(x.magnitude, z.magnitude);
            float half = Math.Max(0f, Mathf.Abs(height) * y.magnitude * 0.5f - s.r);
            Vector3 up = Physics.unit(y, new Vector3(0, 1, 0)) * half;
            Vector3 c = transform.TransformPoint(center);
            s.c = c - up;
            s.a = c + up;
            return true;
        }
    }

    [Flags]
    public enum CollisionFlags { None = 0, Sides = 1, CollidedSides = 1, Above = 2, CollidedAbove = 2, Below = 4, CollidedBelow = 4 }

    // A capsule that stays upright, its foot at center.y - height/2 above the object's position.
    public class CharacterController : Collider
    {
        CollisionFlags flags;

        public Vector3 center { get; set; }
        public float radius { get; set; } = 0.5f;
        public float height { get; set; } = 2f;

        // Moves by motion, stopping at solid colliders (not its own object's or its children's, nor
        // those IgnoreCollision pairs with it) and sliding along them.
        public CollisionFlags Move(Vector3 motion)
        {
            // This stub has no slopeLimit, stepOffset, skinWidth or minMoveDistance, so the
            // capsule never steps up onto ledges and has no limit on slope, unlike Unity's
            // CharacterController.
            flags = CollisionFlags.None;
            world_shape me;
            if (!Physics.live(this) || !get_shape(out me)) return flags;
            Vector3 start = transform.position;

            // The solid colliders near the whole move.
            Vector3 min0, max0, min1, max1;
            me.extents(out min0, out max0);
            world_shape end = me;
            end.c += motion;
            end.a += motion;
            end.extents(out min1, out max1);
            Vector3 min = new Vector3(Math.Min(min0.x, min1.x), Math.Min(min0.y, min1.y), Math.Min(min0.z, min1.z));
            Vector3 max = new Vector3(Math.Max(max0.x, max1.x), Math.Max(max0.y, max1.y), Math.Max(max0.z, max1.z));
            List<Collider> near = new List<Collider>();
            List<world_shape> shapes = new List<world_shape>();
            foreach (Collider c in Physics.live_colliders())
            {
                world_shape s;
                if (c == this || c.isTrigger || !c.get_shape(out s) || !Physics.near(s, min, max, me.r + 0.01f)) continue;
                if (c.transform_under(transform) || Physics.ignores(this, c)) continue;
                near.Add(c);
                shapes.Add(s);
            }

            // Steps of at most half the radius, each pushed back out of what it entered.
            List<Collider> hits = new List<Collider>();
            List<Vector3> normals = new List<Vector3>();
            int steps = Math.Min(1000, Math.Max(1, (int)Math.Ceiling(motion.magnitude / Math.Max(0.01f, me.r * 0.5f))));
            Vector3 step = motion / steps;
            Vector3 offset = new Vector3(0, 0, 0);
            for (int i = 0; i < steps; i++)
            {
                offset += step;
                for (int k = 0; k < 4; k++)
                {
                    bool pushed = false;
                    for (int j = 0; j < near.Count; j++)
                    {
                        world_shape at = me;
                        at.c += offset;
                        at.a += offset;
                        Vector3 p, q;
                        Physics.closest_pair(at, shapes[j], out p, out q);
                        float d = (p - q).magnitude;
                        float gap = d - me.r - shapes[j].r;
                        if (gap >= 0) continue;
                        float depth = 0;
                        Vector3 n = d > 1e-6f ? (p - q) / d : shapes[j].inner_normal(p, out depth);
                        if (d <= 1e-6f) gap = -(depth + me.r + shapes[j].r);
                        offset += n * -gap;
                        hit(near[j], n, hits, normals);
                        pushed = true;
                    }
                    if (!pushed) break;
                }
            }

            // What it ends touching: the ground below, and what it was moving against.
            for (int j = 0; j < near.Count; j++)
            {
                world_shape at = me;
                at.c += offset;
                at.a += offset;
                Vector3 p, q;
                Physics.closest_pair(at, shapes[j], out p, out q);
                float d = (p - q).magnitude;
                if (d - me.r - shapes[j].r >= 0.002f || d <= 1e-6f) continue;
                Vector3 n = (p - q) / d;
                if (n.y > 0.7f || Vector3.Dot(motion, n) < -1e-6f) hit(near[j], n, hits, normals);
            }

            transform.position = start + offset;
            for (int j = 0; j < hits.Count; j++)
            {
                if (!Physics.live(this)) break;
                if (hits[j] == null) continue;
                ControllerColliderHit h = new ControllerColliderHit();
                h.collider = hits[j];
                h.controller = this;
                h.normal = normals[j];
                h.move_direction = Physics.unit(motion, new Vector3(0, 0, 0));
                gameObject.SendMessage("OnControllerColliderHit", h);
            }
            return flags;
        }

        void hit(Collider c, Vector3 n, List<Collider> hits, List<Vector3> normals)
        {
            if (n.y > 0.7f) flags |= CollisionFlags.Below;
            else if (n.y < -0.7f) flags |= CollisionFlags.Above;
            else flags |= CollisionFlags.Sides;
            if (!hits.Contains(c))
            {
                hits.Add(c);
                normals.Add(n);
            }
        }

        public bool isGrounded => (flags & CollisionFlags.Below) != 0;
        public CollisionFlags collisionFlags => flags;

        internal override bool get_shape(out world_shape s)
        {
            Vector3 scale = transform.lossyScale;
            s = new world_shape();
            s.kind = world_shape.segment;
            s.r = Mathf.Abs(radius) * Math.Max(Mathf.Abs(scale.x), Mathf.Abs(scale.z));
            float half = Math.Max(0f, Mathf.Abs(height * scale.y) * 0.5f - s.r);
            Vector3 c = transform.TransformPoint(center);
            s.c = c - new Vector3(0, half, 0);
            s.a = c + new Vector3(0, half, 0);
            return true;
        }
    }
    /// <summary>
    /// This stub's Rigidbody is empty: it has no mass, velocity or forces, and nothing moves or
    /// reports collisions for it, unlike Unity's Rigidbody.
    /// </summary>
    public class Rigidbody : Component
    {
    }

    /// <summary>
    /// This stub's PhysicMaterial has no friction or bounciness settings, unlike Unity's, and
    /// nothing here reads any.
    /// </summary>
    public sealed class PhysicMaterial : Object
    {
    }

    /// <summary>
    /// This stub's Collision is empty: it has no contacts or relative velocity, unlike Unity's, and
    /// nothing here sends OnCollisionEnter, Stay or Exit.
    /// </summary>
    public class Collision
    {
    }

    public class ControllerColliderHit
    {
        /// <summary>
        /// These are internal fields in this stub, so handlers of OnControllerColliderHit can reach
        /// only gameObject; Unity also exposes collider, controller, normal, moveDirection, point
        /// and moveLength publicly.
        /// </summary>
        internal Collider collider;
        internal CharacterController controller;
        internal Vector3 normal;
        internal Vector3 move_direction;

        public GameObject gameObject => collider.gameObject;
    }

}

// Stand-in for UnityEngine (not the engine): rays, colliders, rigidbodies, collisions; raycasts and sweeps test Sphere and Box colliders, no contact solver.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public struct Ray
    {
        public Vector3 origin, direction;
        public Ray(Vector3 origin, Vector3 direction) { this.origin = origin; this.direction = direction.normalized; }
    }

    public struct RaycastHit
    {
        public Vector3 point { get; set; }
        public Vector3 normal { get; set; }
        public float distance { get; set; }
        public Collider collider { get; set; }
        /// <summary>
        /// Unity returns the attached Rigidbody's transform when there is one and the collider's
        /// only otherwise; here it is always the collider's.
        /// </summary>
        public Transform transform => collider ? collider.transform : null;
        public Rigidbody rigidbody => collider ? collider.attachedRigidbody : null;
    }

    public struct ContactPoint
    {
        public ContactPoint(Vector3 point, Vector3 normal) { this.point = point; this.normal = normal; }
        public Vector3 point { get; }
        public Vector3 normal { get; }
    }

    public class Collision
    {
        public Collision(Collider other, params ContactPoint[] contacts) { collider = other; this.contacts = contacts; }
        public Collider collider { get; }
        public ContactPoint[] contacts { get; }
        /// <summary>
        /// Unity gives the Rigidbody's GameObject and Transform when the other collider has one;
        /// these two always use the collider's own.
        /// </summary>
        public GameObject gameObject => collider.gameObject;
        public Transform transform => collider.transform;
        public Rigidbody rigidbody => collider.attachedRigidbody;
    }

    public enum ForceMode { Force = 0, Impulse = 1, VelocityChange = 2, Acceleration = 5 }

    public struct LayerMask
    {
        static readonly string[] builtIn = { "Default", "TransparentFX", "Ignore Raycast", null, "Water", "UI" };
        /// <summary>
        /// Only the built-in layers 0, 1, 2, 4 and 5 are known; a name defined in the project's
        /// layer settings gives -1 here, whereas Unity returns its index.
        /// </summary>
        public static int NameToLayer(string name) => name == null ? -1 : Array.IndexOf(builtIn, name);
    }

    public class Collider : Component
    {
        public bool enabled { get; set; } = true;
        public bool isTrigger { get; set; }
        public Rigidbody attachedRigidbody => GetComponentInParent<Rigidbody>();
    }

    public class BoxCollider : Collider
    {
        public Vector3 center { get; set; }
        public Vector3 size { get; set; } = Vector3.one;
    }

    public class SphereCollider : Collider
    {
        public Vector3 center { get; set; }
        public float radius { get; set; } = 0.5f;
    }

    public class CapsuleCollider : Collider { }

    public class MeshCollider : Collider
    {
        public bool convex { get; set; }
    }

    public class CharacterController : Collider
    {
        /// <summary>
        /// Unity's SimpleMove also applies gravity, collides with the world and returns whether the
        /// controller is grounded; this one only moves flat by speed times deltaTime and always
        /// returns true.
        /// </summary>
        public bool SimpleMove(Vector3 speed)
        {
            transform.position += new Vector3(speed.x, 0, speed.z) * Time.deltaTime;
            return true;
        }
    }

    public class Rigidbody : Component
    {
        Vector3 v, w;
        bool sleeping;
        public Vector3 velocity { get => v; set { v = value; sleeping = false; } }
        public Vector3 angularVelocity { get => w; set { w = value; sleeping = false; } }
        public bool isKinematic { get; set; }
        public bool useGravity { get; set; } = true;
        public float mass { get; set; } = 1f;
        public void AddForce(Vector3 force) => AddForce(force, ForceMode.Force);
        /// <summary>
        /// Velocity changes at once here; Unity queues the force and applies it during the next
        /// physics step, so velocity read right after the call is still the old one.
        /// </summary>
        public void AddForce(Vector3 force, ForceMode mode)
        {
            if (isKinematic) return;
            if (mode == ForceMode.Force || mode == ForceMode.Impulse) force /= mass;
            if (mode == ForceMode.Force || mode == ForceMode.Acceleration) force *= Time.fixedDeltaTime;
            velocity += force;
        }
        public void Sleep() { v = w = Vector3.zero; sleeping = true; }
        public bool IsSleeping() => sleeping;

        // Sweeps this body's own enabled Sphere and Box colliders along direction against every other
        // enabled collider, triggers included (Unity's default); bodies already overlapping at the start are not reported.
        public bool SweepTest(Vector3 direction, out RaycastHit hitInfo, float maxDistance = float.PositiveInfinity)
        {
            hitInfo = default;
            bool found = false;
            Vector3 d = direction.normalized;
            var all = Object.FindObjectsOfType<Collider>();
            foreach (var own in all)
            {
                if (!own.enabled || own.isTrigger || own.attachedRigidbody != this || !Physics.ShapeOf(own, out var a)) continue;
                foreach (var c in all)
                    if (c.enabled && c.attachedRigidbody != this && Physics.ShapeOf(c, out var b)
                        && Physics.Cast(a, d, b, found ? hitInfo.distance : maxDistance, out var h))
                    { h.collider = c; hitInfo = h; found = true; }
            }
            return found;
        }
    }

    public static class Physics
    {
        public static bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance) => Raycast(ray.origin, ray.direction, out hitInfo, maxDistance);

        // Nearest hit among enabled Sphere and Box colliders, triggers included, the "Ignore Raycast" layer
        // left out (Unity's defaults); colliders that contain the origin are not hit.
        public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float maxDistance)
        {
            hitInfo = default;
            bool found = false;
            var ray = new Shape { c = origin };
            foreach (var c in Object.FindObjectsOfType<Collider>())
                if (c.enabled && c.gameObject.layer != 2 && ShapeOf(c, out var b) && Cast(ray, direction.normalized, b, found ? hitInfo.distance : maxDistance, out var h))
                { h.collider = c; hitInfo = h; found = true; }
            return found;
        }

        // Host step: moves every awake non-kinematic body by its velocity (no gravity, no contacts).
        public static void Simulate(float step)
        {
            foreach (var rb in Object.FindObjectsOfType<Rigidbody>())
            {
                if (rb.isKinematic || rb.IsSleeping()) continue;
                rb.transform.position += rb.velocity * step;
                Vector3 w = rb.angularVelocity;
                if (w != Vector3.zero) rb.transform.rotation = Quaternion.AngleAxis(w.magnitude * step * Mathf.Rad2Deg, w) * rb.transform.rotation;
            }
        }

        // A sphere (radius r, 0 for a ray) or an oriented box (half extents h) in world space.
        internal struct Shape { public Vector3 c, h; public Quaternion q; public float r; public bool box; }

        internal static bool ShapeOf(Collider col, out Shape s)
        {
            Transform t = col.transform;
            Vector3 ls = t.lossyScale;
            s = default;
            if (col is SphereCollider sc)
                s = new Shape { c = t.TransformPoint(sc.center), r = sc.radius * Mathf.Max(Mathf.Abs(ls.x), Mathf.Max(Mathf.Abs(ls.y), Mathf.Abs(ls.z))) };
            else if (col is BoxCollider bc)
            {
                Vector3 h = Vector3.Scale(bc.size, ls) * 0.5f;
                s = new Shape { c = t.TransformPoint(bc.center), q = t.rotation, h = new Vector3(Mathf.Abs(h.x), Mathf.Abs(h.y), Mathf.Abs(h.z)), box = true };
            }
            else return false;
            return true;
        }

        static Vector3 Axis(Shape s, int i) => s.q * (i == 0 ? Vector3.right : i == 1 ? Vector3.up : Vector3.forward);
        static float Get(Vector3 v, int i) => i == 0 ? v.x : i == 1 ? v.y : v.z;

        static Vector3 Local(Shape b, Vector3 p) => Quaternion.Inverse(b.q) * (p - b.c);
        static Vector3 Clamp(Shape b, Vector3 l) => new Vector3(Mathf.Clamp(l.x, -b.h.x, b.h.x), Mathf.Clamp(l.y, -b.h.y, b.h.y), Mathf.Clamp(l.z, -b.h.z, b.h.z));
        static Vector3 Closest(Shape b, Vector3 p) => b.c + b.q * Clamp(b, Local(b, p));
        // Measured in the box's frame, so points inside are exactly 0 away.
        static float BoxDist(Shape b, Vector3 p) { Vector3 l = Local(b, p); return (l - Clamp(b, l)).magnitude; }

        static float Extent(Shape s, Vector3 n) => s.box ? s.h.x * Mathf.Abs(Vector3.Dot(Axis(s, 0), n)) + s.h.y * Mathf.Abs(Vector3.Dot(Axis(s, 1), n)) + s.h.z * Mathf.Abs(Vector3.Dot(Axis(s, 2), n)) : s.r;

        // Separating axes of two boxes; the largest gap is <= 0 exactly when they overlap.
        static IEnumerable<Vector3> Axes(Shape a, Shape b)
        {
            for (int i = 0; i < 3; i++) { yield return Axis(a, i); yield return Axis(b, i); }
            for (int i = 0; i < 3; i++)
                for (int j = 0; j < 3; j++)
                {
                    Vector3 n = Vector3.Cross(Axis(a, i), Axis(b, j));
                    if (n.sqrMagnitude > 1e-8f) yield return n.normalized;
                }
        }

        // Separation of a (moved by off) from b: distance for sphere pairs, largest axis gap for boxes;
        // convex in the offset, <= 0 when touching.
        static float Gap(Shape a, Vector3 off, Shape b, out Vector3 axis)
        {
            axis = default;
            a.c += off;
            if (!a.box && !b.box) return Vector3.Distance(a.c, b.c) - a.r - b.r;
            if (!a.box) return BoxDist(b, a.c) - a.r;
            if (!b.box) return BoxDist(a, b.c) - b.r;
            float best = float.NegativeInfinity;
            foreach (var n in Axes(a, b))
            {
                float dot = Vector3.Dot(a.c - b.c, n), g = Mathf.Abs(dot) - Extent(a, n) - Extent(b, n);
                if (g > best) { best = g; axis = dot < 0 ? -n : n; }
            }
            return best;
        }

        // First contact (gap within Skin) of a moving along unit d with b within max; no hit when they touch at the start.
        const float Skin = 1e-4f;
        internal static bool Cast(Shape a, Vector3 d, Shape b, float max, out RaycastHit hit)
        {
            hit = default;
            Vector3 ax;
            if (Gap(a, Vector3.zero, b, out ax) <= Skin) return false;
            float ra = a.r + a.h.magnitude, rb = b.r + b.h.magnitude, lo = 0, hi = Mathf.Min(max, Vector3.Distance(a.c, b.c) + ra + rb), t = hi;
            Vector3 w = b.c - a.c;
            if ((w - d * Mathf.Clamp(Vector3.Dot(w, d), 0, hi)).magnitude > ra + rb) return false;
            if (Gap(a, d * hi, b, out ax) > Skin)
            {
                // f is convex: search its minimum until a touching offset shows up.
                float l = 0, r = hi;
                t = -1;
                for (int i = 0; i < 100 && t < 0 && r - l > 1e-5f; i++)
                {
                    float m1 = l + (r - l) / 3, m2 = r - (r - l) / 3, f1 = Gap(a, d * m1, b, out ax), f2 = Gap(a, d * m2, b, out ax);
                    if (f1 <= Skin) t = m1; else if (f2 <= Skin) t = m2; else if (f1 < f2) r = m2; else l = m1;
                }
                if (t < 0) return false;
            }
            hi = t;
            for (int i = 0; i < 60; i++) { float m = (lo + hi) / 2; if (Gap(a, d * m, b, out ax) > Skin) lo = m; else hi = m; }
            Gap(a, d * lo, b, out ax);
            Vector3 ac = a.c + d * lo, n, p;
            if (!b.box)
            {
                n = ((a.box ? Closest(new Shape { c = ac, q = a.q, h = a.h, box = true }, b.c) : ac) - b.c).normalized;
                p = b.c + n * b.r;
            }
            else if (!a.box)
            {
                p = Closest(b, ac);
                n = ac - p;
                if (n.magnitude < 2 * Skin)
                {
                    Vector3 l = Local(b, p);
                    int k = 0;
                    for (int i = 1; i < 3; i++) if (Get(b.h, i) - Mathf.Abs(Get(l, i)) < Get(b.h, k) - Mathf.Abs(Get(l, k))) k = i;
                    n = Axis(b, k) * Mathf.Sign(Get(l, k));
                }
                n = n.normalized;
            }
            else
            {
                n = ax;
                Vector3 s = ac;
                for (int i = 0; i < 3; i++) s -= Axis(a, i) * (Get(a.h, i) * Mathf.Sign(Vector3.Dot(Axis(a, i), n)));
                p = Closest(b, s);
            }
            hit = new RaycastHit { point = p, normal = n, distance = lo };
            return true;
        }
    }
}

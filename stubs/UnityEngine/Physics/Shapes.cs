// Stand-in helper for Unity's physics queries: the simple world-space shapes that colliders stand for
// (capsule, which covers spheres, and oriented box) and the ray, sphere-sweep and overlap tests on them.
using System;

namespace UnityEngine
{
    internal abstract class Shape
    {
        /// <summary>First distance t along the unit direction d at which a sphere of radius r, centred on the ray
        /// from o, touches the shape; false when it never does or already touches it at the start (Unity's
        /// queries skip colliders they start inside). point is the contact on the shape, normal its outward
        /// normal there.</summary>
        public abstract bool Sweep(Vector3 o, Vector3 d, float r, out float t, out Vector3 point, out Vector3 normal);
        /// <summary>The point of the shape nearest to p; p itself when it is inside.</summary>
        public abstract Vector3 ClosestPoint(Vector3 p);
        public abstract bool Overlaps(Shape other);
        /// <summary>The shape as a capsule that it holds: the segment a-b and a radius (a box's along its longest
        /// axis, as thick as its thinnest side), the spheres that a moving body sweeps.</summary>
        public abstract (Vector3 a, Vector3 b, float r) Core();
        /// <summary>A sphere around the shape: shapes whose spheres are apart cannot overlap.</summary>
        public abstract (Vector3 center, float radius) Bound();

        public float Distance(Vector3 p) => (p - ClosestPoint(p)).magnitude;
    }

    /// <summary>All points within radius of the segment a-b; a sphere when a == b.</summary>
    internal sealed class CapsuleShape : Shape
    {
        readonly Vector3 a, b;
        readonly float radius;

        public CapsuleShape(Vector3 a, Vector3 b, float radius) { this.a = a; this.b = b; this.radius = radius; }


        public static Vector3 ClosestOnSegment(Vector3 a, Vector3 b, Vector3 p)
        {
            Vector3 ab = b - a;
            float len2 = ab.sqrMagnitude;
            if (len2 < 1e-12f) return a;
            return a + ab * Mathf.Clamp01(Vector3.Dot(p - a, ab) / len2);
        }

        public override Vector3 ClosestPoint(Vector3 p)
        {
            Vector3 q = ClosestOnSegment(a, b, p);
            Vector3 off = p - q;
            return off.sqrMagnitude <= radius * radius ? p : q + off / off.magnitude * radius;
        }

        public override bool Sweep(Vector3 o, Vector3 d, float r, out float t, out Vector3 point, out Vector3 normal)
        {
            point = normal = Vector3.zero;
            if (!RayCapsule(o, d, a, b, radius + r, out t)) return false;
            Vector3 c = o + d * t;
            Vector3 q = ClosestOnSegment(a, b, c);
            normal = (c - q).normalized;
            point = q + normal * radius;
            return true;
        }

        /// <summary>Ray from o (unit direction d) against the capsule a-b of radius R; false when o is inside.</summary>
        public static bool RayCapsule(Vector3 o, Vector3 d, Vector3 a, Vector3 b, float R, out float t)
        {
            t = float.PositiveInfinity;
            if ((o - ClosestOnSegment(a, b, o)).sqrMagnitude <= R * R) return false;
            if (RaySphere(o, d, a, R, out float ta)) t = Math.Min(t, ta);
            if (RaySphere(o, d, b, R, out float tb)) t = Math.Min(t, tb);
            Vector3 ab = b - a;
            float len = ab.magnitude;
            if (len > 1e-6f)
            {
                Vector3 axis = ab / len;
                Vector3 dp = d - axis * Vector3.Dot(d, axis);
                Vector3 op = (o - a) - axis * Vector3.Dot(o - a, axis);
                float A = Vector3.Dot(dp, dp), B = 2f * Vector3.Dot(dp, op), C = Vector3.Dot(op, op) - R * R;
                float disc = B * B - 4f * A * C;
                if (A > 1e-12f && disc >= 0f)
                {
                    float tc = (-B - Mathf.Sqrt(disc)) / (2f * A);
                    float s = Vector3.Dot(o + d * tc - a, axis);
                    if (tc >= 0f && s >= 0f && s <= len) t = Math.Min(t, tc);
                }
            }
            return !float.IsPositiveInfinity(t);
        }

        static bool RaySphere(Vector3 o, Vector3 d, Vector3 c, float R, out float t)
        {
            Vector3 m = o - c;
            float b = Vector3.Dot(m, d), cc = Vector3.Dot(m, m) - R * R;
            float disc = b * b - cc;
            t = -b - Mathf.Sqrt(Math.Max(disc, 0f));
            return disc >= 0f && t >= 0f;
        }

        public override (Vector3 a, Vector3 b, float r) Core() => (a, b, radius);
        public override (Vector3 center, float radius) Bound() => ((a + b) * 0.5f, (b - a).magnitude * 0.5f + radius);

        public override bool Overlaps(Shape other)
        {
            // The distance from a point of the segment to a convex shape is convex along the segment: ternary search.
            float lo = 0f, hi = 1f;
            for (int i = 0; i < 40; i++)
            {
                float m1 = lo + (hi - lo) / 3f, m2 = hi - (hi - lo) / 3f;
                if (other.Distance(Vector3.Lerp(a, b, m1)) < other.Distance(Vector3.Lerp(a, b, m2))) hi = m2; else lo = m1;
            }
            return other.Distance(Vector3.Lerp(a, b, (lo + hi) * 0.5f)) <= radius;
        }
    }

    /// <summary>A box at center, turned by rotation, reaching half along each of its own axes.</summary>
    internal sealed class BoxShape : Shape
    {
        readonly Vector3 center, half;
        readonly Quaternion rotation;

        public BoxShape(Vector3 center, Quaternion rotation, Vector3 half)
        {
            this.center = center;
            this.rotation = rotation;
            this.half = new Vector3(Math.Abs(half.x), Math.Abs(half.y), Math.Abs(half.z));
        }

        Vector3 Axis(int i) => rotation * (i == 0 ? Vector3.right : i == 1 ? Vector3.up : Vector3.forward);
        Vector3 ToLocal(Vector3 p) => Quaternion.Inverse(rotation) * (p - center);
        Vector3 ToWorld(Vector3 p) => center + rotation * p;


        static Vector3 Clamp(Vector3 p, Vector3 h)
            => new Vector3(Mathf.Clamp(p.x, -h.x, h.x), Mathf.Clamp(p.y, -h.y, h.y), Mathf.Clamp(p.z, -h.z, h.z));

        public override Vector3 ClosestPoint(Vector3 p) => ToWorld(Clamp(ToLocal(p), half));

        public override bool Sweep(Vector3 o, Vector3 d, float r, out float t, out Vector3 point, out Vector3 normal)
        {
            point = normal = Vector3.zero;
            t = 0f;
            Vector3 ol = ToLocal(o), dl = Quaternion.Inverse(rotation) * d;
            if ((ol - Clamp(ol, half)).sqrMagnitude <= r * r) return false;
            bool hit = RayBox(ol, dl, half, out t, out Vector3 n);
            if (r > 0f)
            {
                // The box grown by a sphere: three boxes each grown along one axis, and capsules along the 12 edges.
                hit = false;
                t = float.PositiveInfinity;
                for (int i = 0; i < 3; i++)
                {
                    Vector3 grown = half;
                    grown[i] += r;
                    if (RayBox(ol, dl, grown, out float ti, out Vector3 ni) && ti < t) { t = ti; n = ni; hit = true; }
                    int j = (i + 1) % 3, k = (i + 2) % 3;
                    for (int sj = -1; sj <= 1; sj += 2)
                        for (int sk = -1; sk <= 1; sk += 2)
                        {
                            Vector3 e0 = Vector3.zero;
                            e0[j] = sj * half[j];
                            e0[k] = sk * half[k];
                            Vector3 e1 = e0;
                            e0[i] = -half[i];
                            e1[i] = half[i];
                            if (CapsuleShape.RayCapsule(ol, dl, e0, e1, r, out float te) && te < t) { t = te; hit = true; }
                        }
                }
            }
            if (!hit) return false;
            Vector3 c = ol + dl * t;
            Vector3 cp = Clamp(c, half);
            if (r > 0f && (c - cp).sqrMagnitude > 1e-12f) n = (c - cp).normalized;
            point = ToWorld(cp);
            normal = rotation * n;
            return true;
        }

        /// <summary>Slab test of a ray against the box of half size h at the origin; false when o is inside.</summary>
        static bool RayBox(Vector3 o, Vector3 d, Vector3 h, out float t, out Vector3 normal)
        {
            float tmin = float.NegativeInfinity, tmax = float.PositiveInfinity;
            normal = Vector3.zero;
            t = 0f;
            for (int i = 0; i < 3; i++)
            {
                if (Math.Abs(d[i]) < 1e-9f)
                {
                    if (o[i] < -h[i] || o[i] > h[i]) return false;
                    continue;
                }
                float t1 = (-h[i] - o[i]) / d[i], t2 = (h[i] - o[i]) / d[i];
                float sign = -1f;
                if (t1 > t2) { (t1, t2) = (t2, t1); sign = 1f; }
                if (t1 > tmin) { tmin = t1; normal = Vector3.zero; normal[i] = sign; }
                tmax = Math.Min(tmax, t2);
                if (tmin > tmax) return false;
            }
            if (tmin < 0f) return false;
            t = tmin;
            return true;
        }

        public override (Vector3 a, Vector3 b, float r) Core()
        {
            int longest = half.x >= half.y && half.x >= half.z ? 0 : half.y >= half.z ? 1 : 2;
            float r = Math.Min(half.x, Math.Min(half.y, half.z));
            Vector3 end = Axis(longest) * (half[longest] - r);
            return (center - end, center + end, r);
        }

        public override (Vector3 center, float radius) Bound() => (center, half.magnitude);

        public override bool Overlaps(Shape shape)
        {
            if (!(shape is BoxShape other)) return shape.Overlaps(this);
            // Separating axis test over the 3 + 3 face axes and their 9 cross products.
            Vector3 between = other.center - center;
            var axes = new System.Collections.Generic.List<Vector3>();
            for (int i = 0; i < 3; i++) { axes.Add(Axis(i)); axes.Add(other.Axis(i)); }
            for (int i = 0; i < 3; i++)
                for (int j = 0; j < 3; j++) axes.Add(Vector3.Cross(Axis(i), other.Axis(j)));
            foreach (Vector3 l in axes)
            {
                if (l.sqrMagnitude < 1e-10f) continue;
                if (Math.Abs(Vector3.Dot(between, l)) > Reach(l) + other.Reach(l)) return false;
            }
            return true;
        }

        float Reach(Vector3 l)
        {
            float sum = 0f;
            for (int i = 0; i < 3; i++) sum += Math.Abs(Vector3.Dot(Axis(i) * half[i], l));
            return sum;
        }
    }
}

// Stand-in for the Unity engine's 2D colliders (Collider2D, BoxCollider2D, CircleCollider2D): real
// shapes in world space (offset, position, rotation and lossy scale), each a convex core (point or
// quad) grown by a radius, which the queries and contacts test.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public abstract class Collider2D : Behaviour
    {
        [NonSerialized] internal Shape2D m_Shape;
        [NonSerialized] internal Rigidbody2D m_Body;

        /// <summary>
        /// The collider joins the global list as soon as it is constructed, and disabled or
        /// inactive ones stay in it; queries and the fixed step skip them through InWorld and
        /// isActiveAndEnabled. The engine instead takes a collider out of its physics world while
        /// it is disabled.
        /// </summary>
        internal Collider2D() { Physics2D.s_Colliders.Add(this); }

        public bool isTrigger { get; set; }
        public Vector2 offset { get; set; }

        /// <summary>Adds the core's points in local space; returns the radius in world units.</summary>
        internal abstract float LocalCore(List<Vector2> points, Vector3 lossyScale);

        /// <summary>The Rigidbody2D this collider moves with: on its own object or the nearest parent.</summary>
        internal Rigidbody2D Body
        {
            get
            {
                for (var t = transform; t != null; t = t.parent)
                    if (t.gameObject.GetComponentDirect(typeof(Rigidbody2D)) is Rigidbody2D rb) return rb;
                return null;
            }
        }

        /// <summary>Takes part in queries and contacts: alive, active, enabled, and its body simulated.</summary>
        internal bool InWorld
        {
            get
            {
                if (!isActiveAndEnabled) return false;
                var rb = Body;
                return rb == null || rb.simulated;
            }
        }

        static readonly List<Vector2> s_Points = new List<Vector2>();

        /// <summary>Recomputes the world shape from the transform.</summary>
        internal Shape2D UpdateShape()
        {
            // Each call rebuilds the shape from the transform as it is now, so a query sees a move
            // at once. The engine, when its automatic transform sync is off, keeps using each
            // collider's pose from the last simulation step or sync.
            s_Points.Clear();
            var t = transform;
            float r = LocalCore(s_Points, t.lossyScale);
            var world = new Vector2[s_Points.Count];
            for (int i = 0; i < world.Length; i++) world[i] = t.TransformPoint(s_Points[i]);
            m_Shape = new Shape2D(world, r);
            return m_Shape;
        }
    }

    public class BoxCollider2D : Collider2D
    {
        public Vector2 size { get; set; } = Vector2.one;

        internal override float LocalCore(List<Vector2> points, Vector3 lossyScale)
        {
            // The core is the four corners with radius 0, so the box's corners are sharp; the
            // engine's BoxCollider2D can round them with an edge radius, which this stub does not
            // have.
            Vector2 h = size * 0.5f, o = offset;
            points.Add(o + new Vector2(-h.x, -h.y)); points.Add(o + new Vector2(h.x, -h.y));
            points.Add(o + new Vector2(h.x, h.y)); points.Add(o + new Vector2(-h.x, h.y));
            return 0f;
        }
    }

    public class CircleCollider2D : Collider2D
    {
        public float radius { get; set; } = 0.5f;

        internal override float LocalCore(List<Vector2> points, Vector3 lossyScale)
        {
            points.Add(offset);
            return radius * Math.Max(Math.Abs(lossyScale.x), Math.Abs(lossyScale.y));
        }
    }

    /// <summary>A convex core (1 point, or a polygon's corners in order) grown by a radius.</summary>
    internal readonly struct Shape2D
    {
        public readonly Vector2[] v;
        public readonly float r;
        public readonly Vector2 min, max;

        public Shape2D(Vector2[] v, float r)
        {
            this.v = v; this.r = r;
            Vector2 lo = v[0], hi = v[0];
            foreach (var p in v) { lo = Vector2.Min(lo, p); hi = Vector2.Max(hi, p); }
            min = lo - new Vector2(r, r); max = hi + new Vector2(r, r);
        }

        public Vector2 Center { get { Vector2 c = Vector2.zero; foreach (var p in v) c += p; return c / v.Length; } }
        int Edges => v.Length;
        Vector2 A(int i) => v[i];
        Vector2 B(int i) => v[(i + 1) % v.Length];

        public bool BoundsOverlap(Shape2D o, float tol) =>
            min.x <= o.max.x + tol && o.min.x <= max.x + tol && min.y <= o.max.y + tol && o.min.y <= max.y + tol;

        public bool CoreContains(Vector2 p)
        {
            if (v.Length < 3) return false;
            float sign = 0f;
            for (int i = 0; i < v.Length; i++)
            {
                float c = Cross(B(i) - A(i), p - A(i));
                if (c == 0f) continue;
                if (sign == 0f) sign = c;
                else if (Math.Sign(c) != Math.Sign(sign)) return false;
            }
            return true;
        }

        /// <summary>Distance from p to the core and the closest core point.</summary>
        public float CoreDistance(Vector2 p, out Vector2 closest)
        {
            closest = p;
            if (CoreContains(p)) return 0f;
            float best = float.MaxValue;
            for (int i = 0; i < Edges; i++)
            {
                Vector2 q = ClosestOnSegment(p, A(i), B(i));
                float d = (q - p).sqrMagnitude;
                if (d < best) { best = d; closest = q; }
            }
            return (float)Math.Sqrt(best);
        }

        public bool Contains(Vector2 p) => CoreDistance(p, out _) <= r;

        /// <summary>Distance between the two cores with the closest points (0 when they meet).</summary>
        public float CoreDistance(Shape2D o, out Vector2 pa, out Vector2 pb)
        {
            pa = v[0]; pb = o.v[0];
            foreach (var p in o.v) if (CoreContains(p)) { pa = pb = p; return 0f; }
            foreach (var p in v) if (o.CoreContains(p)) { pa = pb = p; return 0f; }
            float best = float.MaxValue;
            for (int i = 0; i < Edges; i++)
                for (int j = 0; j < o.Edges; j++)
                {
                    float d = SegmentDistance(A(i), B(i), o.A(j), o.B(j), out var a, out var b);
                    if (d < best) { best = d; pa = a; pb = b; }
                }
            return best;
        }

        /// <summary>Gap between the two shapes (negative when they overlap).</summary>
        public float Gap(Shape2D o) => CoreDistance(o, out _, out _) - r - o.r;

        /// <summary>The direction from this shape to o along which they separate fastest, and how deep they overlap.</summary>
        public void Penetration(Shape2D o, out Vector2 normal, out float depth)
        {
            float d = CoreDistance(o, out var pa, out var pb);
            if (d > 1e-6f)
            {
                normal = (pb - pa) / d;
                depth = r + o.r - d;
                return;
            }
            normal = Vector2.up; depth = float.MaxValue;
            Vector2 toOther = o.Center - Center;
            var axes = new List<Vector2>();
            AddAxes(axes); o.AddAxes(axes);
            if (toOther.sqrMagnitude > 1e-12f) axes.Add(toOther.normalized);
            if (axes.Count == 0) axes.Add(Vector2.up);
            foreach (var axis in axes)
            {
                Project(axis, out float minA, out float maxA);
                o.Project(axis, out float minB, out float maxB);
                float forward = maxA - minB, backward = maxB - minA;
                float overlap = Math.Min(forward, backward);
                if (overlap < depth) { depth = overlap; normal = forward <= backward ? axis : -axis; }
            }
        }

        void AddAxes(List<Vector2> axes)
        {
            for (int i = 0; i < Edges; i++)
            {
                Vector2 e = B(i) - A(i);
                if (e.sqrMagnitude < 1e-12f) continue;
                axes.Add(new Vector2(-e.y, e.x).normalized);
            }
        }

        void Project(Vector2 axis, out float lo, out float hi)
        {
            lo = float.MaxValue; hi = float.MinValue;
            foreach (var p in v) { float d = Vector2.Dot(p, axis); lo = Math.Min(lo, d); hi = Math.Max(hi, d); }
            lo -= r; hi += r;
        }

        /// <summary>The first distance along the ray (dir normalized) at which it meets the shape, or -1.</summary>
        public float Raycast(Vector2 origin, Vector2 dir)
        {
            if (Contains(origin)) return 0f;
            float best = float.MaxValue;
            foreach (var p in v) best = Math.Min(best, RayCircle(origin, dir, p, r));
            for (int i = 0; i < Edges; i++)
            {
                Vector2 e = B(i) - A(i);
                if (e.sqrMagnitude < 1e-12f) continue;
                Vector2 n = new Vector2(-e.y, e.x).normalized * r;
                best = Math.Min(best, RaySegment(origin, dir, A(i) + n, B(i) + n));
                best = Math.Min(best, RaySegment(origin, dir, A(i) - n, B(i) - n));
            }
            return best < float.MaxValue ? best : -1f;
        }

        static float Cross(Vector2 a, Vector2 b) => a.x * b.y - a.y * b.x;

        static Vector2 ClosestOnSegment(Vector2 p, Vector2 a, Vector2 b)
        {
            Vector2 ab = b - a;
            float len = ab.sqrMagnitude;
            if (len < 1e-12f) return a;
            float t = Mathf.Clamp01(Vector2.Dot(p - a, ab) / len);
            return a + ab * t;
        }

        static float SegmentDistance(Vector2 a, Vector2 b, Vector2 c, Vector2 d, out Vector2 pa, out Vector2 pb)
        {
            Vector2 ab = b - a, cd = d - c;
            float den = Cross(ab, cd);
            if (Math.Abs(den) > 1e-12f)
            {
                float t = Cross(c - a, cd) / den, u = Cross(c - a, ab) / den;
                if (t >= 0f && t <= 1f && u >= 0f && u <= 1f) { pa = pb = a + ab * t; return 0f; }
            }
            float best = float.MaxValue; Vector2 p1 = a, p2 = c;
            void Try(Vector2 p, Vector2 q, bool pOnFirst)
            {
                float dd = (p - q).sqrMagnitude;
                if (dd < best) { best = dd; p1 = pOnFirst ? p : q; p2 = pOnFirst ? q : p; }
            }
            Try(a, ClosestOnSegment(a, c, d), true);
            Try(b, ClosestOnSegment(b, c, d), true);
            Try(c, ClosestOnSegment(c, a, b), false);
            Try(d, ClosestOnSegment(d, a, b), false);
            pa = p1; pb = p2;
            return (float)Math.Sqrt(best);
        }

        static float RayCircle(Vector2 o, Vector2 dir, Vector2 c, float r)
        {
            if (r <= 0f) return float.MaxValue;
            Vector2 m = o - c;
            float b = Vector2.Dot(m, dir), cc = m.sqrMagnitude - r * r;
            float disc = b * b - cc;
            if (disc < 0f) return float.MaxValue;
            float t = -b - (float)Math.Sqrt(disc);
            return t >= 0f ? t : float.MaxValue;
        }

        static float RaySegment(Vector2 o, Vector2 dir, Vector2 a, Vector2 b)
        {
            Vector2 e = b - a;
            float den = Cross(dir, e);
            if (Math.Abs(den) < 1e-12f) return float.MaxValue;
            float t = Cross(a - o, e) / den, u = Cross(a - o, dir) / den;
            return t >= 0f && u >= 0f && u <= 1f ? t : float.MaxValue;
        }
    }
}

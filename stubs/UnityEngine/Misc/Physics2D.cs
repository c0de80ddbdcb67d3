// Stand-in for Unity's 2D physics: Physics2D (Raycast, GetRayIntersection), Collider2D and its
// BoxCollider2D / EdgeCollider2D / PolygonCollider2D kinds, RaycastHit2D, Ray.
// Plain: shapes sit in world space at transform.position + offset scaled by lossyScale (rotation ignored); rays hit the
// nearest enabled collider of an active object; once a frame (Physics2D.Step, called by the player loop after
// FixedUpdate) pairs where one collider is a trigger are checked and OnTriggerEnter2D / OnTriggerStay2D /
// OnTriggerExit2D are sent by name. No dynamics: nothing moves by itself.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    public static partial class Physics2D
    {
        public const int IgnoreRaycastLayer = 1 << 2;
        public const int DefaultRaycastLayers = ~IgnoreRaycastLayer;

        public static bool queriesHitTriggers = true;
        public static bool queriesStartInColliders = true;

        private static HashSet<(Collider2D a, Collider2D b)> contacts = new HashSet<(Collider2D, Collider2D)>();

        public static RaycastHit2D Raycast(Vector2 origin, Vector2 direction) => Raycast(origin, direction, Mathf.Infinity, DefaultRaycastLayers);
        public static RaycastHit2D Raycast(Vector2 origin, Vector2 direction, float distance, int layerMask)
        {
            var hits = RaycastAll(origin, direction, distance, layerMask);
            return hits.Length > 0 ? hits[0] : default;
        }

        /// <summary>Every collider along the ray, nearest first (a collider holding the origin at distance 0).</summary>
        public static RaycastHit2D[] RaycastAll(Vector2 origin, Vector2 direction, float distance = Mathf.Infinity, int layerMask = DefaultRaycastLayers)
        {
            var list = new List<RaycastHit2D>();
            var dir = direction.normalized;
            if (dir == Vector2.zero) return list.ToArray();
            foreach (var c in Queryable(layerMask))
            {
                if (!c.RayHit(origin, dir, out var t)) continue;
                if (t > distance) continue;
                if (t == 0 && !queriesStartInColliders) continue;
                list.Add(new RaycastHit2D(c, origin + dir * t, t));
            }
            return list.OrderBy(h => h.distance).ToArray();
        }

        /// <summary>A 3D ray (e.g. Camera.ScreenPointToRay) against the 2D colliders, each in the plane z = its object's z.</summary>
        public static RaycastHit2D GetRayIntersection(Ray ray) => GetRayIntersection(ray, Mathf.Infinity, DefaultRaycastLayers);
        public static RaycastHit2D GetRayIntersection(Ray ray, float distance) => GetRayIntersection(ray, distance, DefaultRaycastLayers);
        public static RaycastHit2D GetRayIntersection(Ray ray, float distance, int layerMask)
        {
            var hits = GetRayIntersectionAll(ray, distance, layerMask);
            return hits.Length > 0 ? hits[0] : default;
        }

        public static RaycastHit2D[] GetRayIntersectionAll(Ray ray, float distance = Mathf.Infinity, int layerMask = DefaultRaycastLayers)
        {
            var list = new List<RaycastHit2D>();
            var d = ray.direction;
            if (Math.Abs(d.z) < 1e-6f) return list.ToArray();
            foreach (var c in Queryable(layerMask))
            {
                var t = (c.transform.position.z - ray.origin.z) / d.z;
                if (t < 0 || t > distance) continue;
                var p = ray.GetPoint(t);
                if (!c.OverlapPoint(p)) continue;
                list.Add(new RaycastHit2D(c, p, t));
            }
            return list.OrderBy(h => h.distance).ToArray();
        }

        /// <summary>The enabled colliders of the active objects in the loaded scenes, in hierarchy order.</summary>
        internal static List<Collider2D> ActiveColliders() =>
            SceneManager.LoadedRoots().SelectMany(r => r.GetComponentsInChildren<Collider2D>(false)).Where(c => c.enabled).ToList();

        private static IEnumerable<Collider2D> Queryable(int layerMask) =>
            ActiveColliders().Where(c => (layerMask & (1 << c.gameObject.layer)) != 0 && (queriesHitTriggers || !c.isTrigger));

        /// <summary>
        /// Trigger contacts of this frame: a pair of colliders on different objects, one of them a trigger, whose shapes
        /// overlap (touching edges don't count). New pairs get OnTriggerEnter2D, lasting ones OnTriggerStay2D, ended
        /// ones OnTriggerExit2D, each sent to both objects' MonoBehaviours with the other collider.
        /// </summary>
        internal static void Step()
        {
            var all = ActiveColliders();
            var triggers = all.Where(c => c.isTrigger).ToList();
            var now = new HashSet<(Collider2D, Collider2D)>();
            // Pairs are found without checking for a Rigidbody2D or the layer collision matrix;
            // Unity reports trigger contacts only when one of the two colliders has a Rigidbody2D,
            // and only between layers set to collide.
            foreach (var t in triggers)
            {
                foreach (var c in all)
                {
                    if (c == t || c.gameObject == t.gameObject) continue;
                    var key = t.GetInstanceID() < c.GetInstanceID() ? (t, c) : (c, t);
                    if (now.Contains(key) || !Overlaps(t, c)) continue;
                    now.Add(key);
                }
            }
            var before = contacts;
            contacts = now;
            foreach (var pair in now.ToArray())
            {
                Send(pair, before.Contains(pair) ? "OnTriggerStay2D" : "OnTriggerEnter2D");
            }
            foreach (var pair in before.Where(p => !now.Contains(p)).ToArray())
            {
                Send(pair, "OnTriggerExit2D");
            }
        }

        private static void Send((Collider2D a, Collider2D b) pair, string message)
        {
            if (pair.a != null && pair.b != null) pair.a.gameObject.SendMessage(message, pair.b, SendMessageOptions.DontRequireReceiver);
            if (pair.a != null && pair.b != null) pair.b.gameObject.SendMessage(message, pair.a, SendMessageOptions.DontRequireReceiver);
        }

        internal static void Reset() { contacts = new HashSet<(Collider2D, Collider2D)>(); }

        private static bool Overlaps(Collider2D a, Collider2D b)
        {
            if (a is EdgeCollider2D && b is EdgeCollider2D) return false;
            if (a is EdgeCollider2D ea) return SegmentsCross(ea.WorldPoints(), b.bounds);
            if (b is EdgeCollider2D eb) return SegmentsCross(eb.WorldPoints(), a.bounds);
            // A polygon is compared here by its axis-aligned bounds, so it overlaps like its
            // bounding box; Unity tests the polygon's own shape.
            Bounds x = a.bounds, y = b.bounds;
            return Overlap1(x.min.x, x.max.x, y.min.x, y.max.x) && Overlap1(x.min.y, x.max.y, y.min.y, y.max.y);
        }

        /// <summary>Overlap along one axis, more than a thousandth of the smaller size (so touching boxes don't count).</summary>
        private static bool Overlap1(float aMin, float aMax, float bMin, float bMax)
        {
            var overlap = Math.Min(aMax, bMax) - Math.Max(aMin, bMin);
            var eps = 1e-3f * Math.Min(aMax - aMin, bMax - bMin);
            return overlap > Math.Max(eps, 1e-6f);
        }

        /// <summary>Whether a polyline passes through the inside of a box (Liang-Barsky clipping).</summary>
        private static bool SegmentsCross(Vector2[] points, Bounds box)
        {
            var eps = 1e-3f * Math.Min(box.size.x, box.size.y);
            float xMin = box.min.x + eps, xMax = box.max.x - eps, yMin = box.min.y + eps, yMax = box.max.y - eps;
            if (xMin >= xMax || yMin >= yMax) return false;
            for (var i = 0; i + 1 < points.Length; i++)
            {
                Vector2 p = points[i], d = points[i + 1] - points[i];
                float t0 = 0, t1 = 1;
                if (Clip(-d.x, p.x - xMin, ref t0, ref t1) && Clip(d.x, xMax - p.x, ref t0, ref t1) &&
                    Clip(-d.y, p.y - yMin, ref t0, ref t1) && Clip(d.y, yMax - p.y, ref t0, ref t1)) return true;
            }
            return false;
        }

        private static bool Clip(float p, float q, ref float t0, ref float t1)
        {
            if (p == 0) return q > 0;
            var r = q / p;
            if (p < 0) { if (r > t1) return false; if (r > t0) t0 = r; }
            else { if (r < t0) return false; if (r < t1) t1 = r; }
            return t0 < t1;
        }

        // ray helpers shared by the colliders; dir is normalized, t is the distance along it
        internal static bool RayBox(Vector2 o, Vector2 dir, Vector2 min, Vector2 max, out float t)
        {
            t = 0;
            if (o.x >= min.x && o.x <= max.x && o.y >= min.y && o.y <= max.y) return true;
            float tMin = float.NegativeInfinity, tMax = float.PositiveInfinity;
            for (var axis = 0; axis < 2; axis++)
            {
                float oa = o[axis], da = dir[axis], lo = min[axis], hi = max[axis];
                if (Math.Abs(da) < 1e-9f)
                {
                    if (oa < lo || oa > hi) return false;
                    continue;
                }
                float t1 = (lo - oa) / da, t2 = (hi - oa) / da;
                var near = Math.Min(t1, t2);
                if (near > tMin) tMin = near;
                tMax = Math.Min(tMax, Math.Max(t1, t2));
            }
            if (tMin > tMax || tMax < 0) return false;
            t = Math.Max(0, tMin);
            return true;
        }

        internal static bool RaySegment(Vector2 o, Vector2 dir, Vector2 a, Vector2 b, out float t)
        {
            t = 0;
            var e = b - a;
            var denom = Cross(dir, e);
            if (Math.Abs(denom) < 1e-12f) return false;
            var ao = a - o;
            var tt = Cross(ao, e) / denom;
            var u = Cross(ao, dir) / denom;
            if (tt < 0 || u < -1e-6f || u > 1 + 1e-6f) return false;
            t = tt;
            return true;
        }

        internal static bool RayPolyline(Vector2 o, Vector2 dir, Vector2[] pts, bool closed, out float t)
        {
            t = float.PositiveInfinity;
            var count = closed ? pts.Length : pts.Length - 1;
            for (var i = 0; i < count; i++)
            {
                if (RaySegment(o, dir, pts[i], pts[(i + 1) % pts.Length], out var ti) && ti < t) t = ti;
            }
            return !float.IsPositiveInfinity(t);
        }

        private static float Cross(Vector2 a, Vector2 b) => a.x * b.y - a.y * b.x;
    }

    public partial class Collider2D : Behaviour
    {
        [SerializeField] private Vector2 m_Offset;
        [SerializeField] private bool m_IsTrigger;

        public Vector2 offset { get { Fit(); return m_Offset; } set { Fit(); m_Offset = value; } }
        public bool isTrigger { get => m_IsTrigger; set => m_IsTrigger = value; }

        /// <summary>The world box: center at the object's z, no depth.</summary>
        public virtual Bounds bounds => new Bounds(WorldPoint(new Vector2(0, 0)), Vector3.zero);

        public virtual bool OverlapPoint(Vector2 point) => false;
        internal virtual bool RayHit(Vector2 origin, Vector2 dir, out float t) { t = 0; return false; }
        internal virtual void Fit() { }

        internal Vector2 Scale2 { get { var s = transform.lossyScale; return new Vector2(s.x, s.y); } }
        internal Vector3 WorldPoint(Vector2 local)
        {
            var p = transform.position;
            var w = Vector2.Scale(m_Offset + local, Scale2);
            return new Vector3(p.x + w.x, p.y + w.y, p.z);
        }
        internal static Bounds BoundsOf(IEnumerable<Vector2> points, float z)
        {
            var list = points.ToList();
            if (list.Count == 0) return new Bounds(new Vector3(0, 0, z), Vector3.zero);
            var b = new Bounds(new Vector3(list[0].x, list[0].y, z), Vector3.zero);
            foreach (var p in list) b.Encapsulate(new Vector3(p.x, p.y, z));
            return b;
        }
    }

    public partial class BoxCollider2D : Collider2D
    {
        [SerializeField] private Vector2 m_Size = new Vector2(1, 1);
        [SerializeField] private bool m_Fitted;

        /// <summary>Local size; on first use it takes the size of the object's sprite, as Unity does when the collider is added.</summary>
        public Vector2 size { get { Fit(); return m_Size; } set { Fit(); m_Size = value; } }

        internal override void Fit()
        {
            if (m_Fitted) return;
            m_Fitted = true;
            var sr = GetComponent<SpriteRenderer>();
            if (sr != null && sr.LocalBounds(out var center, out var s))
            {
                m_Size = s;
                offset = center;
            }
        }

        public override Bounds bounds
        {
            get
            {
                var sc = Scale2;
                var sz = size;
                return new Bounds(WorldPoint(new Vector2(0, 0)), new Vector3(Math.Abs(sz.x * sc.x), Math.Abs(sz.y * sc.y), 0));
            }
        }

        public override bool OverlapPoint(Vector2 point)
        {
            var b = bounds;
            return point.x >= b.min.x && point.x <= b.max.x && point.y >= b.min.y && point.y <= b.max.y;
        }

        internal override bool RayHit(Vector2 origin, Vector2 dir, out float t)
        {
            var b = bounds;
            return Physics2D.RayBox(origin, dir, b.min, b.max, out t);
        }
    }

    public partial class EdgeCollider2D : Collider2D
    {
        [SerializeField] private Vector2[] m_Points = { new Vector2(-0.5f, 0), new Vector2(0.5f, 0) };

        /// <summary>The local points of the line (a copy, as Unity gives).</summary>
        public Vector2[] points { get => (Vector2[])m_Points.Clone(); set => m_Points = value == null ? new Vector2[0] : (Vector2[])value.Clone(); }

        internal Vector2[] WorldPoints() => m_Points.Select(p => (Vector2)WorldPoint(p)).ToArray();
        public override Bounds bounds => BoundsOf(WorldPoints(), transform.position.z);
        internal override bool RayHit(Vector2 origin, Vector2 dir, out float t) =>
            Physics2D.RayPolyline(origin, dir, WorldPoints(), false, out t);
    }

    public partial class PolygonCollider2D : Collider2D
    {
        [SerializeField] private Vector2[] m_Points =
            { new Vector2(-0.5f, -0.5f), new Vector2(0.5f, -0.5f), new Vector2(0.5f, 0.5f), new Vector2(-0.5f, 0.5f) };

        internal Vector2[] WorldPoints() => m_Points.Select(p => (Vector2)WorldPoint(p)).ToArray();
        public override Bounds bounds => BoundsOf(WorldPoints(), transform.position.z);

        public override bool OverlapPoint(Vector2 point)
        {
            var pts = WorldPoints();
            var inside = false;
            for (int i = 0, j = pts.Length - 1; i < pts.Length; j = i++)
            {
                if ((pts[i].y > point.y) != (pts[j].y > point.y) &&
                    point.x < (pts[j].x - pts[i].x) * (point.y - pts[i].y) / (pts[j].y - pts[i].y) + pts[i].x) inside = !inside;
            }
            return inside;
        }

        internal override bool RayHit(Vector2 origin, Vector2 dir, out float t)
        {
            if (OverlapPoint(origin)) { t = 0; return true; }
            return Physics2D.RayPolyline(origin, dir, WorldPoints(), true, out t);
        }
    }

    public struct RaycastHit2D
    {
        private Collider2D m_Collider;
        private Vector2 m_Point;
        private float m_Distance;

        internal RaycastHit2D(Collider2D collider, Vector2 point, float distance)
        {
            m_Collider = collider; m_Point = point; m_Distance = distance;
        }

        public Collider2D collider => m_Collider;
        public Vector2 point { get => m_Point; set => m_Point = value; }
        public float distance { get => m_Distance; set => m_Distance = value; }
        public Transform transform => m_Collider != null ? m_Collider.transform : null;
    }

    public struct Ray
    {
        private Vector3 m_Origin, m_Direction;

        public Ray(Vector3 origin, Vector3 direction) { m_Origin = origin; m_Direction = direction.normalized; }
        public Vector3 origin { get => m_Origin; set => m_Origin = value; }
        public Vector3 direction { get => m_Direction; set => m_Direction = value.normalized; }
        public Vector3 GetPoint(float distance) => m_Origin + m_Direction * distance;
    }
}

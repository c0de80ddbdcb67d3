// Stand-in for Unity's 2D physics: Physics2D (Raycast, GetRayIntersection, OverlapPoint), Collider2D and its
// BoxCollider2D / EdgeCollider2D / PolygonCollider2D / CircleCollider2D kinds, Rigidbody2D, RaycastHit2D, Ray, Plane.
// Plain: shapes sit in world space at transform.position + offset scaled by lossyScale (rotation ignored); rays hit the
// nearest enabled collider of an active object; once a frame (Physics2D.Step, called by the player loop after
// FixedUpdate) pairs where one collider is a trigger are checked and OnTriggerEnter2D / OnTriggerStay2D /
// OnTriggerExit2D are sent by name. No dynamics: nothing moves by itself, and no Rigidbody2D is needed for contacts.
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
        public const int AllLayers = ~0;

        public static bool queriesHitTriggers = true;
        public static bool queriesStartInColliders = true;
        public static Vector2 gravity = new Vector2(0, -9.81f);

        private static HashSet<(Collider2D a, Collider2D b)> contacts = new HashSet<(Collider2D, Collider2D)>();

        public static RaycastHit2D Raycast(Vector2 origin, Vector2 direction) => Raycast(origin, direction, Mathf.Infinity, DefaultRaycastLayers);
        public static RaycastHit2D Raycast(Vector2 origin, Vector2 direction, float distance) => Raycast(origin, direction, distance, DefaultRaycastLayers);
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
                if (!c.RayHit(origin, dir, out var t, out var normal)) continue;
                if (t > distance) continue;
                if (t == 0 && !queriesStartInColliders) continue;
                list.Add(new RaycastHit2D(c, origin + dir * t, t == 0 ? -dir : normal, t, float.IsInfinity(distance) ? 0 : t / distance));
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
                list.Add(new RaycastHit2D(c, p, new Vector2(0, 0), t, float.IsInfinity(distance) ? 0 : t / distance));
            }
            return list.OrderBy(h => h.distance).ToArray();
        }

        public static Collider2D OverlapPoint(Vector2 point) => OverlapPoint(point, DefaultRaycastLayers);
        public static Collider2D OverlapPoint(Vector2 point, int layerMask) => OverlapPointAll(point, layerMask).FirstOrDefault();
        public static Collider2D[] OverlapPointAll(Vector2 point, int layerMask = DefaultRaycastLayers) =>
            Queryable(layerMask).Where(c => c.OverlapPoint(point)).ToArray();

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
        internal static bool RayBox(Vector2 o, Vector2 dir, Vector2 min, Vector2 max, out float t, out Vector2 normal)
        {
            t = 0; normal = new Vector2(0, 0);
            if (o.x >= min.x && o.x <= max.x && o.y >= min.y && o.y <= max.y) return true;
            float tMin = float.NegativeInfinity, tMax = float.PositiveInfinity;
            var n = new Vector2(0, 0);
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
                if (near > tMin)
                {
                    tMin = near;
                    n = new Vector2(0, 0);
                    n[axis] = da > 0 ? -1 : 1;
                }
                tMax = Math.Min(tMax, Math.Max(t1, t2));
            }
            if (tMin > tMax || tMax < 0) return false;
            t = Math.Max(0, tMin);
            normal = n;
            return true;
        }

        internal static bool RaySegment(Vector2 o, Vector2 dir, Vector2 a, Vector2 b, out float t, out Vector2 normal)
        {
            t = 0; normal = new Vector2(0, 0);
            var e = b - a;
            var denom = Cross(dir, e);
            if (Math.Abs(denom) < 1e-12f) return false;
            var ao = a - o;
            var tt = Cross(ao, e) / denom;
            var u = Cross(ao, dir) / denom;
            if (tt < 0 || u < -1e-6f || u > 1 + 1e-6f) return false;
            t = tt;
            normal = new Vector2(-e.y, e.x).normalized;
            if (Vector2.Dot(normal, dir) > 0) normal = -normal;
            return true;
        }

        internal static bool RayPolyline(Vector2 o, Vector2 dir, Vector2[] pts, bool closed, out float t, out Vector2 normal)
        {
            t = float.PositiveInfinity; normal = new Vector2(0, 0);
            var count = closed ? pts.Length : pts.Length - 1;
            for (var i = 0; i < count; i++)
            {
                if (RaySegment(o, dir, pts[i], pts[(i + 1) % pts.Length], out var ti, out var ni) && ti < t) { t = ti; normal = ni; }
            }
            return !float.IsPositiveInfinity(t);
        }

        private static float Cross(Vector2 a, Vector2 b) => a.x * b.y - a.y * b.x;
    }

    public partial class Collider2D : Behaviour
    {
        [SerializeField] private Vector2 m_Offset;
        [SerializeField] private bool m_IsTrigger;
        [SerializeField] private bool m_UsedByEffector;

        public Vector2 offset { get { Fit(); return m_Offset; } set { Fit(); m_Offset = value; } }
        public bool isTrigger { get => m_IsTrigger; set => m_IsTrigger = value; }
        public bool usedByEffector { get => m_UsedByEffector; set => m_UsedByEffector = value; }
        public Rigidbody2D attachedRigidbody => GetComponentInParent<Rigidbody2D>();

        /// <summary>The world box: center at the object's z, no depth.</summary>
        public virtual Bounds bounds => new Bounds(WorldPoint(new Vector2(0, 0)), Vector3.zero);

        public virtual bool OverlapPoint(Vector2 point) => false;
        internal virtual bool RayHit(Vector2 origin, Vector2 dir, out float t, out Vector2 normal) { t = 0; normal = default; return false; }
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
        [SerializeField] private float m_EdgeRadius;
        [SerializeField] private bool m_AutoTiling;

        /// <summary>Local size; on first use it takes the size of the object's sprite, as Unity does when the collider is added.</summary>
        public Vector2 size { get { Fit(); return m_Size; } set { Fit(); m_Size = value; } }
        public float edgeRadius { get => m_EdgeRadius; set => m_EdgeRadius = value; }
        public bool autoTiling { get => m_AutoTiling; set => m_AutoTiling = value; }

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

        internal override bool RayHit(Vector2 origin, Vector2 dir, out float t, out Vector2 normal)
        {
            var b = bounds;
            return Physics2D.RayBox(origin, dir, b.min, b.max, out t, out normal);
        }
    }

    public partial class EdgeCollider2D : Collider2D
    {
        [SerializeField] private Vector2[] m_Points = { new Vector2(-0.5f, 0), new Vector2(0.5f, 0) };
        [SerializeField] private float m_EdgeRadius;

        /// <summary>The local points of the line (a copy, as Unity gives).</summary>
        public Vector2[] points { get => (Vector2[])m_Points.Clone(); set => m_Points = value == null ? new Vector2[0] : (Vector2[])value.Clone(); }
        public int pointCount => m_Points.Length;
        public int edgeCount => Math.Max(0, m_Points.Length - 1);
        public float edgeRadius { get => m_EdgeRadius; set => m_EdgeRadius = value; }
        public void Reset() { m_Points = new[] { new Vector2(-0.5f, 0), new Vector2(0.5f, 0) }; }

        internal Vector2[] WorldPoints() => m_Points.Select(p => (Vector2)WorldPoint(p)).ToArray();
        public override Bounds bounds => BoundsOf(WorldPoints(), transform.position.z);
        internal override bool RayHit(Vector2 origin, Vector2 dir, out float t, out Vector2 normal) =>
            Physics2D.RayPolyline(origin, dir, WorldPoints(), false, out t, out normal);
    }

    public partial class PolygonCollider2D : Collider2D
    {
        [SerializeField] private Vector2[] m_Points =
            { new Vector2(-0.5f, -0.5f), new Vector2(0.5f, -0.5f), new Vector2(0.5f, 0.5f), new Vector2(-0.5f, 0.5f) };

        /// <summary>The local points of the (single) path.</summary>
        public Vector2[] points { get => (Vector2[])m_Points.Clone(); set => m_Points = value == null ? new Vector2[0] : (Vector2[])value.Clone(); }
        public int pathCount { get => 1; set { } }
        public Vector2[] GetPath(int index) => points;
        public void SetPath(int index, Vector2[] path) { points = path; }
        public int GetTotalPointCount() => m_Points.Length;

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

        internal override bool RayHit(Vector2 origin, Vector2 dir, out float t, out Vector2 normal)
        {
            if (OverlapPoint(origin)) { t = 0; normal = -dir; return true; }
            return Physics2D.RayPolyline(origin, dir, WorldPoints(), true, out t, out normal);
        }
    }

    public partial class CircleCollider2D : Collider2D
    {
        [SerializeField] private float m_Radius = 0.5f;

        public float radius { get => m_Radius; set => m_Radius = value; }
        private float WorldRadius { get { var s = Scale2; return m_Radius * Math.Max(Math.Abs(s.x), Math.Abs(s.y)); } }

        public override Bounds bounds
        {
            get { var r = WorldRadius; return new Bounds(WorldPoint(new Vector2(0, 0)), new Vector3(2 * r, 2 * r, 0)); }
        }

        public override bool OverlapPoint(Vector2 point) => ((Vector2)WorldPoint(new Vector2(0, 0)) - point).magnitude <= WorldRadius;

        internal override bool RayHit(Vector2 origin, Vector2 dir, out float t, out Vector2 normal)
        {
            t = 0; normal = -dir;
            var c = (Vector2)WorldPoint(new Vector2(0, 0));
            var r = WorldRadius;
            var oc = origin - c;
            if (oc.magnitude <= r) return true;
            var b = Vector2.Dot(oc, dir);
            var disc = b * b - (oc.sqrMagnitude - r * r);
            if (disc < 0) return false;
            t = -b - (float)Math.Sqrt(disc);
            if (t < 0) return false;
            normal = (origin + dir * t - c).normalized;
            return true;
        }
    }

    public enum RigidbodyType2D { Dynamic = 0, Kinematic = 1, Static = 2 }

    /// <summary>A body kept for the game's reads and writes; it doesn't simulate.</summary>
    public partial class Rigidbody2D : Component
    {
        [SerializeField] private RigidbodyType2D m_BodyType;
        [SerializeField] private bool m_Simulated = true;
        [SerializeField] private float m_GravityScale = 1;
        [SerializeField] private float m_Mass = 1;

        public RigidbodyType2D bodyType { get => m_BodyType; set => m_BodyType = value; }
        public bool isKinematic { get => m_BodyType == RigidbodyType2D.Kinematic; set => m_BodyType = value ? RigidbodyType2D.Kinematic : RigidbodyType2D.Dynamic; }
        public bool simulated { get => m_Simulated; set => m_Simulated = value; }
        public float gravityScale { get => m_GravityScale; set => m_GravityScale = value; }
        public float mass { get => m_Mass; set => m_Mass = value; }
        public Vector2 velocity { get; set; }
        public float angularVelocity { get; set; }
        public Vector2 position { get => transform.position; set => transform.position = new Vector3(value.x, value.y, transform.position.z); }
        public void MovePosition(Vector2 p) { position = p; }
    }

    public struct RaycastHit2D
    {
        private Collider2D m_Collider;
        private Vector2 m_Point, m_Normal;
        private float m_Distance, m_Fraction;

        internal RaycastHit2D(Collider2D collider, Vector2 point, Vector2 normal, float distance, float fraction)
        {
            m_Collider = collider; m_Point = point; m_Normal = normal; m_Distance = distance; m_Fraction = fraction;
        }

        public Collider2D collider => m_Collider;
        public Vector2 point { get => m_Point; set => m_Point = value; }
        public Vector2 normal { get => m_Normal; set => m_Normal = value; }
        public Vector2 centroid => m_Point;
        public float distance { get => m_Distance; set => m_Distance = value; }
        public float fraction { get => m_Fraction; set => m_Fraction = value; }
        public Rigidbody2D rigidbody => m_Collider != null ? m_Collider.attachedRigidbody : null;
        public Transform transform => m_Collider != null ? m_Collider.transform : null;

        public static implicit operator bool(RaycastHit2D hit) => hit.m_Collider != null;
    }

    public struct Ray
    {
        private Vector3 m_Origin, m_Direction;

        public Ray(Vector3 origin, Vector3 direction) { m_Origin = origin; m_Direction = direction.normalized; }
        public Vector3 origin { get => m_Origin; set => m_Origin = value; }
        public Vector3 direction { get => m_Direction; set => m_Direction = value.normalized; }
        public Vector3 GetPoint(float distance) => m_Origin + m_Direction * distance;
        public override string ToString() => string.Format("Origin: {0}, Dir: {1}", m_Origin, m_Direction);
    }

    public struct Plane
    {
        private Vector3 m_Normal;
        private float m_Distance;

        public Plane(Vector3 inNormal, Vector3 inPoint) { m_Normal = inNormal.normalized; m_Distance = -Vector3.Dot(m_Normal, inPoint); }
        public Plane(Vector3 inNormal, float d) { m_Normal = inNormal.normalized; m_Distance = d; }
        public Vector3 normal { get => m_Normal; set => m_Normal = value; }
        public float distance { get => m_Distance; set => m_Distance = value; }
        public float GetDistanceToPoint(Vector3 point) => Vector3.Dot(m_Normal, point) + m_Distance;
        public bool GetSide(Vector3 point) => GetDistanceToPoint(point) > 0;

        public bool Raycast(Ray ray, out float enter)
        {
            var vdot = Vector3.Dot(ray.direction, m_Normal);
            var ndot = -Vector3.Dot(ray.origin, m_Normal) - m_Distance;
            if (Math.Abs(vdot) < 1e-6f) { enter = 0; return false; }
            enter = ndot / vdot;
            return enter > 0;
        }
    }
}

// Stand-in for Unity's UI pieces in namespace UnityEngine: Canvas, RenderMode, CanvasGroup,
// RectTransformUtility, plus RectOffset and TextAnchor (layout values).
// No rendering. Geometry is the core RectTransform's: rect around the pivot, TransformPoint /
// InverseTransformPoint between local and world space.
//
// Host API (Unity drives this itself): Canvas.FitToScreen() sets a root screen-space canvas's
// RectTransform the way Unity does (size = screen / scaleFactor; overlay: centred on the screen in
// pixels; camera mode with an orthographic worldCamera: centred in front of the camera at
// planeDistance, one canvas unit = scaleFactor screen pixels).
using System;
using UnityEngine.EventSystems;

namespace UnityEngine
{
    public enum RenderMode { ScreenSpaceCamera = 1, WorldSpace = 2 }

    public enum TextAnchor { UpperLeft }

    [Serializable]
    public class RectOffset
    {
        public RectOffset() { }
    }

    public class Canvas : Behaviour
    {
        [SerializeField] private RenderMode m_RenderMode;
        [SerializeField] private Camera m_Camera;
        [SerializeField] private float m_PlaneDistance = 100f;
        [SerializeField] private float m_ScaleFactor = 1f;

        public RenderMode renderMode { get { return m_RenderMode; } set { m_RenderMode = value; } }
        public Camera worldCamera { get { return m_Camera; } set { m_Camera = value; } }
        public float scaleFactor { get { return m_ScaleFactor; } set { m_ScaleFactor = value > 0 ? value : 1f; } }

        /// <summary>The screen in pixels (the stand-in has one full-screen view).</summary>
        public Rect pixelRect { get { return new Rect(0, 0, Screen.width, Screen.height); } }

        /// <summary>Host: lay the root canvas over the screen as Unity does for screen-space canvases.</summary>
        public void FitToScreen()
        {
            var rt = UIGeometry.RectOf(this);
            if (rt == null || m_RenderMode == RenderMode.WorldSpace) return;
            float w = Screen.width, h = Screen.height, s = scaleFactor;
            rt.anchorMin = Vector2.zero;
            rt.anchorMax = Vector2.zero;
            rt.pivot = new Vector2(0.5f, 0.5f);
            rt.sizeDelta = new Vector2(w / s, h / s);
            if (m_RenderMode == RenderMode.ScreenSpaceCamera && m_Camera != null && h > 0)
            {
                var unitsPerPixel = 2f * m_Camera.orthographicSize / h;
                var c = m_Camera.transform.position;
                rt.localScale = new Vector3(unitsPerPixel * s, unitsPerPixel * s, unitsPerPixel * s);
                rt.position = new Vector3(c.x, c.y, c.z + m_PlaneDistance);
            }
            else
            {
                rt.localScale = new Vector3(s, s, s);
                rt.position = new Vector3(w / 2f, h / 2f, 0f);
            }
        }
    }

    public class CanvasGroup : Behaviour
    {
        [SerializeField] private float m_Alpha = 1f;
        [SerializeField] private bool m_Interactable = true;
        [SerializeField] private bool m_IgnoreParentGroups;

        public float alpha { get { return m_Alpha; } set { m_Alpha = value < 0 ? 0 : value > 1 ? 1 : value; } }
        public bool interactable { get { return m_Interactable; } set { m_Interactable = value; } }
        public bool ignoreParentGroups { get { return m_IgnoreParentGroups; } set { m_IgnoreParentGroups = value; } }
    }

    public static class RectTransformUtility
    {
        /// <summary>
        /// The screen point in the plane of rect (through cam; with no camera the screen point is the
        /// world point, as for an overlay canvas).
        /// </summary>
        public static bool ScreenPointToWorldPointInRectangle(RectTransform rect, Vector2 screenPoint, Camera cam, out Vector3 worldPoint)
        {
            var rectZ = UIGeometry.LocalToWorld(rect, new Vector3(0, 0, 0)).z;
            if (cam == null)
            {
                worldPoint = new Vector3(screenPoint.x, screenPoint.y, rectZ);
                return true;
            }
            var camZ = cam.transform.position.z;
            var w = cam.ScreenToWorldPoint(new Vector3(screenPoint.x, screenPoint.y, rectZ - camZ));
            worldPoint = new Vector3(w.x, w.y, rectZ);
            return true;
        }

        public static bool ScreenPointToLocalPointInRectangle(RectTransform rect, Vector2 screenPoint, Camera cam, out Vector2 localPoint)
        {
            localPoint = new Vector2(0, 0);
            if (rect == null) return false;
            Vector3 world;
            if (!ScreenPointToWorldPointInRectangle(rect, screenPoint, cam, out world)) return false;
            var local = UIGeometry.WorldToLocal(rect, world);
            localPoint = new Vector2(local.x, local.y);
            return true;
        }

        public static bool RectangleContainsScreenPoint(RectTransform rect, Vector2 screenPoint, Camera cam)
        {
            Vector2 local;
            if (!ScreenPointToLocalPointInRectangle(rect, screenPoint, cam, out local)) return false;
            return UIGeometry.Contains(rect.rect, local);
        }

        public static Vector2 WorldToScreenPoint(Camera cam, Vector3 worldPoint)
        {
            if (cam == null) return new Vector2(worldPoint.x, worldPoint.y);
            var s = cam.WorldToScreenPoint(worldPoint);
            return new Vector2(s.x, s.y);
        }
    }

    /// <summary>Rect geometry shared by the UI stand-ins.</summary>
    internal static class UIGeometry
    {
        internal static RectTransform RectOf(Component c)
        {
            if (c == null) return null;
            return c.transform as RectTransform ?? c.GetComponent<RectTransform>();
        }

        internal static Vector3 LocalToWorld(Transform t, Vector3 p) { return t != null ? t.TransformPoint(p) : p; }

        internal static Vector3 WorldToLocal(Transform t, Vector3 p) { return t != null ? t.InverseTransformPoint(p) : p; }

        /// <summary>A point in from's local space, in to's local space.</summary>
        internal static Vector3 Convert(Transform from, Vector3 p, Transform to)
        {
            return WorldToLocal(to, LocalToWorld(from, p));
        }

        internal static bool Contains(Rect r, Vector2 p)
        {
            return p.x >= r.xMin && p.x < r.xMax && p.y >= r.yMin && p.y < r.yMax;
        }

    }
}

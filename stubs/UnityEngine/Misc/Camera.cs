// Stand-in for Unity's Camera: nothing is rendered; points map between world, viewport and screen from the camera's
// transform (position and rotation), orthographicSize (or fieldOfView), its viewport rect and Screen.width/height.
// Camera.main is the first enabled camera tagged "MainCamera" among the active objects, else the first enabled camera.
using System;
using System.Linq;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    public partial class Camera : Behaviour
    {
        [SerializeField] private bool m_Orthographic = true;
        [SerializeField] private float m_OrthographicSize = 5f;
        [SerializeField] private float m_FieldOfView = 60f;
        [SerializeField] private float m_NearClipPlane = 0.3f;
        [SerializeField] private Rect m_Rect = new Rect(0, 0, 1, 1);
        [NonSerialized] private float m_Aspect = -1;

        public static Camera main
        {
            get
            {
                var cameras = allCameras;
                return cameras.FirstOrDefault(c => c.CompareTag("MainCamera")) ?? cameras.FirstOrDefault();
            }
        }

        /// <summary>The enabled cameras of the active objects in the loaded scenes.</summary>
        public static Camera[] allCameras =>
            SceneManager.LoadedRoots().SelectMany(r => r.GetComponentsInChildren<Camera>(false)).Where(c => c.enabled).ToArray();

        public float orthographicSize { get => m_OrthographicSize; set => m_OrthographicSize = value; }

        /// <summary>The viewport rect, normalized (0..1) on the screen.</summary>
        public Rect rect { get => m_Rect; set => m_Rect = value; }
        public Rect pixelRect
        {
            get => new Rect(m_Rect.x * Screen.width, m_Rect.y * Screen.height, m_Rect.width * Screen.width, m_Rect.height * Screen.height);
            set => m_Rect = new Rect(value.x / Screen.width, value.y / Screen.height, value.width / Screen.width, value.height / Screen.height);
        }

        /// <summary>Width over height of the viewport, unless set.</summary>
        public float aspect
        {
            get => m_Aspect > 0 ? m_Aspect : pixelRect.height > 0 ? pixelRect.width / pixelRect.height : 1f;
            set => m_Aspect = value;
        }

        // camera space: x right, y up, z forward (distance in front of the camera)
        private Vector3 ToCamera(Vector3 world) => Quaternion.Inverse(transform.rotation) * (world - transform.position);
        private Vector3 FromCamera(Vector3 local) => transform.position + transform.rotation * local;

        /// <summary>Half the view's width and height at distance z in front of the camera.</summary>
        private Vector2 HalfExtents(float z)
        {
            var halfH = m_Orthographic ? m_OrthographicSize : z * (float)Math.Tan(m_FieldOfView * Mathf.Deg2Rad / 2);
            return new Vector2(halfH * aspect, halfH);
        }

        public Vector3 WorldToViewportPoint(Vector3 position)
        {
            var c = ToCamera(position);
            var half = HalfExtents(c.z);
            if (half.x == 0 || half.y == 0) return new Vector3(0.5f, 0.5f, c.z);
            return new Vector3(0.5f + c.x / (2 * half.x), 0.5f + c.y / (2 * half.y), c.z);
        }

        public Vector3 ViewportToWorldPoint(Vector3 position)
        {
            var half = HalfExtents(position.z);
            return FromCamera(new Vector3((position.x - 0.5f) * 2 * half.x, (position.y - 0.5f) * 2 * half.y, position.z));
        }

        public Vector3 ViewportToScreenPoint(Vector3 position)
        {
            var r = pixelRect;
            return new Vector3(r.x + position.x * r.width, r.y + position.y * r.height, position.z);
        }

        public Vector3 ScreenToViewportPoint(Vector3 position)
        {
            var r = pixelRect;
            return new Vector3(r.width != 0 ? (position.x - r.x) / r.width : 0, r.height != 0 ? (position.y - r.y) / r.height : 0, position.z);
        }

        public Vector3 WorldToScreenPoint(Vector3 position) => ViewportToScreenPoint(WorldToViewportPoint(position));

        /// <summary>The screen point (pixels; z = distance in front of the camera) in world space.</summary>
        public Vector3 ScreenToWorldPoint(Vector3 position) => ViewportToWorldPoint(ScreenToViewportPoint(position));

        public Ray ViewportPointToRay(Vector3 position)
        {
            if (m_Orthographic)
            {
                var origin = ViewportToWorldPoint(new Vector3(position.x, position.y, m_NearClipPlane));
                return new Ray(origin, transform.rotation * Vector3.forward);
            }
            var near = ViewportToWorldPoint(new Vector3(position.x, position.y, m_NearClipPlane));
            return new Ray(near, near - transform.position);
        }

        public Ray ScreenPointToRay(Vector3 position) => ViewportPointToRay(ScreenToViewportPoint(position));
    }
}

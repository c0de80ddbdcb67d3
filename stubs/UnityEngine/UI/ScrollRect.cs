// Stand-in for Unity's UI (UnityEngine.UI) ScrollRect. The scroll position is real, as Unity
// computes it: the normalized position is where the viewport sits over the content's hidden length
// (content bounds taken in the viewport's space), and setting it moves content.localPosition on
// that axis. Dragging (OnBeginDrag/OnDrag/OnEndDrag, e.g. sent by the host) moves
// content.anchoredPosition by the pointer's travel in the viewport's space. No inertia, elasticity
// or scrollbars.
using System;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    /// <summary>
    /// Drag state is shared across calls: OnBeginDrag records the pointer's viewport-local start
    /// and the content's anchoredPosition, and OnDrag, which does nothing unless m_Dragging is set,
    /// adds the pointer's travel to that start.
    /// </summary>
    public class ScrollRect : UIBehaviour, IBeginDragHandler, IDragHandler, IEndDragHandler
    {
        [Serializable]
        public class ScrollRectEvent : UnityEvent<Vector2> { }

        [SerializeField] private RectTransform m_Content;
        [SerializeField] private bool m_Horizontal = true;
        [SerializeField] private bool m_Vertical = true;
        [SerializeField] private RectTransform m_Viewport;
        [SerializeField] private ScrollRectEvent m_OnValueChanged = new ScrollRectEvent();

        [NonSerialized] private bool m_Dragging;
        [NonSerialized] private Vector2 m_PointerStartLocalCursor;
        [NonSerialized] private Vector2 m_ContentStartPosition;

        public RectTransform content { get { return m_Content; } set { m_Content = value; } }
        public bool horizontal { get { return m_Horizontal; } set { m_Horizontal = value; } }
        public bool vertical { get { return m_Vertical; } set { m_Vertical = value; } }
        public RectTransform viewport { get { return m_Viewport; } set { m_Viewport = value; } }
        public ScrollRectEvent onValueChanged { get { return m_OnValueChanged ?? (m_OnValueChanged = new ScrollRectEvent()); } set { m_OnValueChanged = value; } }

        protected RectTransform viewRect { get { return m_Viewport != null ? m_Viewport : UIGeometry.RectOf(this); } }

        public Vector2 normalizedPosition
        {
            get { return new Vector2(horizontalNormalizedPosition, verticalNormalizedPosition); }
            set
            {
                SetNormalizedPosition(value.x, 0);
                SetNormalizedPosition(value.y, 1);
            }
        }

        public float horizontalNormalizedPosition
        {
            get { return GetNormalizedPosition(0); }
            set { SetNormalizedPosition(value, 0); }
        }

        public float verticalNormalizedPosition
        {
            get { return GetNormalizedPosition(1); }
            set { SetNormalizedPosition(value, 1); }
        }

        public virtual void OnBeginDrag(PointerEventData eventData)
        {
            if (eventData.button != PointerEventData.InputButton.Left || !IsActive() || m_Content == null) return;
            RectTransformUtility.ScreenPointToLocalPointInRectangle(viewRect, eventData.position, eventData.pressEventCamera, out m_PointerStartLocalCursor);
            m_ContentStartPosition = m_Content.anchoredPosition;
            m_Dragging = true;
        }

        public virtual void OnDrag(PointerEventData eventData)
        {
            if (!m_Dragging || eventData.button != PointerEventData.InputButton.Left || !IsActive() || m_Content == null) return;
            Vector2 local;
            if (!RectTransformUtility.ScreenPointToLocalPointInRectangle(viewRect, eventData.position, eventData.pressEventCamera, out local)) return;
            var pos = m_Content.anchoredPosition;
            if (m_Horizontal) pos.x = m_ContentStartPosition.x + local.x - m_PointerStartLocalCursor.x;
            if (m_Vertical) pos.y = m_ContentStartPosition.y + local.y - m_PointerStartLocalCursor.y;
            if (pos.x != m_Content.anchoredPosition.x || pos.y != m_Content.anchoredPosition.y)
            {
                m_Content.anchoredPosition = pos;
                // Raised during the drag call when the position changed, unlike Unity, which
                // raises onValueChanged from LateUpdate.
                onValueChanged.Invoke(normalizedPosition);
            }
        }

        public virtual void OnEndDrag(PointerEventData eventData)
        {
            if (eventData.button != PointerEventData.InputButton.Left) return;
            m_Dragging = false;
        }

        // Content and view extents on one axis, in the viewport's space.
        private bool GetBounds(int axis, out float viewMin, out float viewSize, out float contentMin, out float contentSize)
        {
            viewMin = viewSize = contentMin = contentSize = 0;
            var view = viewRect;
            if (m_Content == null || view == null) return false;
            var vr = view.rect;
            var cr = m_Content.rect;
            var a = UIGeometry.Convert(m_Content, new Vector3(cr.xMin, cr.yMin, 0), view);
            var b = UIGeometry.Convert(m_Content, new Vector3(cr.xMax, cr.yMax, 0), view);
            // Content smaller than the view keeps its own extent here, unlike Unity, which pads
            // content bounds up to the view's size.
            if (axis == 0)
            {
                viewMin = vr.xMin; viewSize = vr.width;
                contentMin = Math.Min(a.x, b.x); contentSize = Math.Abs(b.x - a.x);
            }
            else
            {
                viewMin = vr.yMin; viewSize = vr.height;
                contentMin = Math.Min(a.y, b.y); contentSize = Math.Abs(b.y - a.y);
            }
            return true;
        }

        private float GetNormalizedPosition(int axis)
        {
            float viewMin, viewSize, contentMin, contentSize;
            if (!GetBounds(axis, out viewMin, out viewSize, out contentMin, out contentSize)) return 0;
            var hidden = contentSize - viewSize;
            if (hidden <= 0) return viewMin > contentMin ? 1 : 0;
            return (viewMin - contentMin) / hidden;
        }

        private void SetNormalizedPosition(float value, int axis)
        {
            float viewMin, viewSize, contentMin, contentSize;
            if (!GetBounds(axis, out viewMin, out viewSize, out contentMin, out contentSize)) return;
            var hidden = contentSize - viewSize;
            if (hidden <= 0) return; // content fits: Unity leaves it where it is
            var contentBoundsMin = viewMin - value * hidden;
            // The move is in the viewport's space; the content's parent is taken to be the viewport.
            var local = m_Content.localPosition;
            var current = axis == 0 ? local.x : local.y;
            var target = current + contentBoundsMin - contentMin;
            if (Math.Abs(current - target) > 0.01f)
            {
                if (axis == 0) local.x = target; else local.y = target;
                m_Content.localPosition = local;
                // Also raised at once, not from LateUpdate as in Unity.
                onValueChanged.Invoke(normalizedPosition);
            }
        }
    }
}

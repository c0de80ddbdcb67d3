using System;
using UnityEngine;

namespace RoadTrip2017.Views
{
    /// <summary>
    /// The region over both pictures: while the pointer is over either picture a cursor shows at that
    /// point on both, and a press there raises ClickedEvent with the point's screen position on the
    /// left picture and on the right one.
    /// </summary>
    public class SpotTheDifferenceCursorRegion : MonoBehaviour
    {
        [SerializeField]
        private RectTransform leftSide;

        [SerializeField]
        private RectTransform rightSide;

        [SerializeField]
        private RectTransform leftCursor;

        [SerializeField]
        private RectTransform rightCursor;

        public event Action<Vector2, Vector2> ClickedEvent;

        public void Update()
        {
            Vector2 point = Input.mousePosition;
            var side = RectTransformUtility.RectangleContainsScreenPoint(leftSide, point, Camera.main) ? leftSide
                : RectTransformUtility.RectangleContainsScreenPoint(rightSide, point, Camera.main) ? rightSide : null;

            leftCursor.gameObject.SetActive(side != null);
            rightCursor.gameObject.SetActive(side != null);

            if (side == null)
            {
                return;
            }

            // The same place within each picture, measured from the picture's centre.
            Vector2 localPoint;
            RectTransformUtility.ScreenPointToLocalPointInRectangle(side, point, Camera.main, out localPoint);
            leftCursor.position = leftSide.TransformPoint(localPoint);
            rightCursor.position = rightSide.TransformPoint(localPoint);

            if (Input.GetMouseButtonDown(0))
            {
                OnClickedEvent(RectTransformUtility.WorldToScreenPoint(Camera.main, leftCursor.position),
                    RectTransformUtility.WorldToScreenPoint(Camera.main, rightCursor.position));
            }
        }

        public void HideCursor()
        {
            leftCursor.gameObject.SetActive(false);
            rightCursor.gameObject.SetActive(false);
        }

        protected virtual void OnClickedEvent(Vector2 leftPosition, Vector2 rightPosition)
        {
            var handler = ClickedEvent;
            if (handler != null)
            {
                handler(leftPosition, rightPosition);
            }
        }
    }
}

/*
 * Drives an orthographic camera on the same object from touch input each frame. Two fingers zoom
 * by the change in their distance, and one finger pans while the size differs from the starting
 * size. When no gesture is active, the position eases back inside bounds that depend on the
 * current size, and a size above the starting size eases back down. Awake records the starting
 * size and position and disables the component, so nothing runs until IsEnabled is set.
 */
using System;
using UnityEngine;

namespace RoadTrip2017.Game
{
    public class PinchZoom : MonoBehaviour
    {
        private Camera pzCamera;
        private Vector3 currentVelocity;
        private Vector3 initialCameraPosition;
        private Vector2 initialTouchPosition;
        private int previousTouchCount;

        private Vector3 startingPosition;

        private float speed;

        [SerializeField]
        private float orthoZoomSpeed = 0.5f;

        [SerializeField]
        private float smoothTime = 0.1f;

        [SerializeField]
        private float minOrthographicSize = 3.5f;

        [SerializeField]
        private float maxOrthographicSize = 12.5f;

        public Camera PinchZoomCamera
        {
            get
            {
                return pzCamera ?? (pzCamera = GetComponent<Camera>());
            }
        }

        public float StartingSize { get; set; }

        public bool IsDragging { get; set; }

        public bool IsEnabled
        {
            get
            {
                return enabled;
            }
            set
            {
                enabled = value;
            }
        }

        public void Awake()
        {
            StartingSize = PinchZoomCamera.orthographicSize;
            startingPosition = PinchZoomCamera.transform.position;

            enabled = false;
        }

        public void Update()
        {
            IsDragging = false;

            if (Input.touchCount == 2)
            {
                var tZero = Input.GetTouch(0);
                var tOne = Input.GetTouch(1);

                var touchZeroPrevPos = tZero.position - tZero.deltaPosition;
                var touchOnePrevPos = tOne.position - tOne.deltaPosition;

                var prevTouchDeltaMag = (touchZeroPrevPos - touchOnePrevPos).magnitude;
                var touchDeltaMag = (tZero.position - tOne.position).magnitude;

                // Fingers moving together give a positive difference, which grows the size and
                // zooms out. For example, a distance falling from 320 px to 300 px adds 20 * 0.5 =
                // 10 before clamping.
                var deltaMagnitudeDiff = prevTouchDeltaMag - touchDeltaMag;

                PinchZoomCamera.orthographicSize += deltaMagnitudeDiff * orthoZoomSpeed;


                // Keep the orthographic size within the allowed range.
                PinchZoomCamera.orthographicSize = Mathf.Clamp(PinchZoomCamera.orthographicSize, minOrthographicSize, maxOrthographicSize);

                IsDragging = true;
            }
            else if (Input.touchCount == 1 && Math.Abs(PinchZoomCamera.orthographicSize - StartingSize) > 0.01f)
            {
                var touch = Input.GetTouch(0);

                if(touch.phase == TouchPhase.Began || touch.phase == TouchPhase.Moved || touch.phase == TouchPhase.Stationary)
                {
                    // A finger left on the screen after a pinch pans from where it is now, as no
                    // Began phase comes for it.
                    if(touch.phase == TouchPhase.Began || previousTouchCount != 1)
                    {
                        initialTouchPosition = touch.position;
                        initialCameraPosition = PinchZoomCamera.transform.position;
                    }
                    else
                    {
                        // World offset of the finger since the pan began; subtracting it from the
                        // starting camera position keeps the touched point under the finger.
                        var diff = (Vector2)(PinchZoomCamera.ScreenToWorldPoint(touch.position) - PinchZoomCamera.ScreenToWorldPoint(initialTouchPosition));

                        var pos = initialCameraPosition;
                        pos.x -= diff.x;
                        pos.y -= diff.y;
                        PinchZoomCamera.transform.position = pos;
                    }
                    IsDragging = true;
                }
            }
            // Kept for the next frame's check for a finger left over from a pinch.
            previousTouchCount = Input.touchCount;

            var pinchZoomCameraPos = (Vector2)PinchZoomCamera.transform.position;
            var startingPos = (Vector2)startingPosition;

            if (!IsDragging && pinchZoomCameraPos != startingPos)
            {
                // Bounds are centred on the world origin and shrink as the size grows. For
                // example, aspect 1.6 and size 4 give width 12.8, maxY 4 and maxX 12.8 - 0.5 *
                // 12.8 = 6.4.
                var width = 8 * PinchZoomCamera.aspect;
                var maxY = 8 - PinchZoomCamera.orthographicSize;

                var maxX = (12.8f - PinchZoomCamera.orthographicSize / 8 * width);
                var minY = -maxY;
                var minX = -maxX;

                // Starting from startingPosition keeps its z. SmoothDamp moves part of the way
                // each frame, with currentVelocity carried between frames.
                var limit = startingPosition;
                limit.x = Mathf.Clamp(pinchZoomCameraPos.x, minX, maxX);
                limit.y = Mathf.Clamp(pinchZoomCameraPos.y, minY, maxY);

                PinchZoomCamera.transform.position = Vector3.SmoothDamp(PinchZoomCamera.transform.position, limit, ref currentVelocity, smoothTime);
            }

            // When zoomed out past the starting size, the camera snaps back to its starting
            // position while the size eases down, with speed carried between frames.
            if (!IsDragging && (PinchZoomCamera.orthographicSize > StartingSize))
            {
                PinchZoomCamera.transform.position = startingPosition;
                PinchZoomCamera.orthographicSize = Mathf.Clamp(
                    Mathf.SmoothDamp(PinchZoomCamera.orthographicSize, StartingSize, ref speed, smoothTime),
                    minOrthographicSize,
                    maxOrthographicSize
                );
            }
        }

        public void PanTo(Vector3 position)
        {
            if (!enabled || Mathf.Approximately(PinchZoomCamera.orthographicSize, StartingSize) ) // pan only while zoomed.
            {
                return;
            }

            // Set without clamping; once not dragging, Update eases it back inside the bounds.
            PinchZoomCamera.transform.position = position;
        }

        public void ResetPinchZoom()
        {
            PinchZoomCamera.orthographicSize = StartingSize;
            PinchZoomCamera.transform.position = startingPosition;
        }
    }
}

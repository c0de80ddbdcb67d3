using UnityEngine;

namespace GameKit
{
    public static class RectTransformUtility
    {
        /// <summary>
        /// A world point as a position within the canvas, measured from the canvas's centre, so it
        /// can be used as the local position of a child of the canvas.
        /// </summary>
        public static Vector2 WorldToCanvasPosition(RectTransform canvas, Camera camera, Vector3 position)
        {
            Vector3 screenPoint = camera.WorldToScreenPoint(position);
            var viewport = new Vector2(screenPoint.x / Screen.width, screenPoint.y / Screen.height);
            var size = canvas.sizeDelta;
            return new Vector2(viewport.x * size.x - size.x * 0.5f, viewport.y * size.y - size.y * 0.5f);
        }
    }
}

/*
 * At start, when a Canvas is present and has no world camera, it is given Camera.main.
 */
using UnityEngine;

namespace RoadTrip2017.UI
{
    public class CanvasCameraHelper : MonoBehaviour
    {
        public void Start()
        {
            Canvas canvas = GetComponent<Canvas>();
            if (canvas != null)
            {
                if (canvas.worldCamera == null)
                {
                    canvas.worldCamera = Camera.main;
                }
            }
        }
    }
}

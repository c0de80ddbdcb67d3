// Stand-in for Unity's SendMouseEvents: once a frame (before Update) the collider under Input.mousePosition, seen
// through the main camera, gets OnMouseEnter when the mouse comes over it, OnMouseOver each frame while it is there
// (the button held or not), and the one it left gets OnMouseExit. OnMouseDown/Drag/Up are sent by the host's commands.
using System.Linq;

namespace UnityEngine
{
    internal static class SendMouseEvents
    {
        private static GameObject over;

        internal static void Step()
        {
            var camera = Camera.main;
            var hit = camera == null ? default : Physics2D.GetRayIntersection(camera.ScreenPointToRay(Input.mousePosition));
            var now = hit.collider != null ? hit.collider.gameObject : null;
            if (over != null && over != now) Send(over, "OnMouseExit");
            if (now != null && now != over) Send(now, "OnMouseEnter");
            over = now;
            if (now != null) Send(now, "OnMouseOver");
        }

        private static void Send(GameObject go, string message)
        {
            foreach (var mb in go.GetComponents<MonoBehaviour>().ToArray()) Messages.Send(mb, message);
        }

        internal static void Reset() { over = null; }
    }
}

using System.Collections;
using UnityEngine;

namespace GameKit.Misc
{
    public static class ScreenUtility
    {
        /// <summary>
        /// Full screen takes the display's resolution; a window takes three quarters of it.
        /// </summary>
        public static Resolution GetResolution(bool fullScreen)
        {
            var current = Screen.currentResolution;
            if (fullScreen)
            {
                return current;
            }
            return new Resolution { width = current.width * 3 / 4, height = current.height * 3 / 4, refreshRate = current.refreshRate };
        }

        /// <summary>
        /// Asks for the new screen mode, then waits until the screen has taken it.
        /// </summary>
        public static IEnumerator WaitForScreenChange(int width, int height, bool fullScreen)
        {
            Screen.SetResolution(width, height, fullScreen);
            while (Screen.width != width || Screen.height != height || Screen.fullScreen != fullScreen)
            {
                yield return YieldHelpers.EndOfFrame;
            }
        }
    }
}

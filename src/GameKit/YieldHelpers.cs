using System.Collections.Generic;
using UnityEngine;

namespace GameKit.Misc
{
    /// <summary>
    /// Shared yield instructions, so coroutines don't allocate a new one each time they wait.
    /// </summary>
    public static class YieldHelpers
    {
        private static readonly Dictionary<float, WaitForSeconds> waits = new Dictionary<float, WaitForSeconds>();

        public static readonly WaitForEndOfFrame EndOfFrame = new WaitForEndOfFrame();
        public static readonly WaitForFixedUpdate FixedUpdate = new WaitForFixedUpdate();

        /// <summary>
        /// One WaitForSeconds is kept for each duration asked for.
        /// </summary>
        public static WaitForSeconds Get(float seconds)
        {
            WaitForSeconds wait;
            if (!waits.TryGetValue(seconds, out wait))
            {
                wait = new WaitForSeconds(seconds);
                waits[seconds] = wait;
            }
            return wait;
        }
    }
}

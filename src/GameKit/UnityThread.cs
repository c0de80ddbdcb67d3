using System;
using System.Threading;

namespace GameKit.Misc
{
    /// <summary>
    /// A worker thread for work that doesn't touch the engine. Abort asks the work to stop and waits for it:
    /// .NET has no Thread.Abort, so long work checks IsAbortRequested on its thread and returns early.
    /// </summary>
    public class UnityThread
    {
        [ThreadStatic]
        private static UnityThread current;

        private readonly Thread thread;
        private volatile bool isAbortRequested;

        public UnityThread(Action action)
        {
            // A background thread, so a worker still running never keeps the game from quitting.
            thread = new Thread(() =>
            {
                current = this;
                action();
            }) { IsBackground = true };
        }

        public bool IsAlive { get { return thread.IsAlive; } }

        /// <summary>
        /// True on a UnityThread's own thread once Abort was called; false on any other thread.
        /// </summary>
        public static bool IsAbortRequested { get { return current != null && current.isAbortRequested; } }

        public void Start()
        {
            thread.Start();
        }

        public void Abort()
        {
            isAbortRequested = true;
            thread.Join();
        }
    }
}

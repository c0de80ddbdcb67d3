// Stand-in for Unity's player loop: a fixed frame time; each frame, in Unity's order, Start of new behaviours,
// FixedUpdate, mouse events, Update with DOTween's tweens, coroutines, Invoke, animation and particles, LateUpdate,
// end-of-frame coroutines, then deferred destroys. Coroutines due in one pass resume in the order they fell due, and
// one that waits on another resumes the moment that one ends. Messages (Awake, OnEnable, Update, ...) are found by
// name, public or not, as Unity does.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    public static partial class PlayerLoop
    {
        /// <summary>The fixed frame time, in seconds.</summary>
        public const float FrameTime = 1f / 30f;
        /// <summary>While above zero (a scene being built), new objects get no Awake until the scene is injected.</summary>
        internal static int deferAwake;
        private static List<MonoBehaviour> pendingStart = new List<MonoBehaviour>();
        private static List<Coroutine> running = new List<Coroutine>();
        private static List<Invocation> invocations = new List<Invocation>();
        private static List<(Object target, float at)> destroyQueue = new List<(Object, float)>();
        /// <summary>Counts the waits of coroutines, so that those due at one time resume in the order they began.</summary>
        private static long waits;

        /// <summary>Set by Application.Quit; the host ends when it sees it.</summary>
        public static bool QuitRequested { get; internal set; }

        private class Invocation
        {
            public MonoBehaviour target; public string method; public float at, repeat;
        }

        /// <summary>Runs one frame.</summary>
        public static void Step()
        {
            Time.Advance(FrameTime);
            SceneManager.StepOperations();
            foreach (var mb in pendingStart.ToArray())
            {
                if (mb.destroyed || mb.started || !mb.isActiveAndEnabled) continue;
                pendingStart.Remove(mb);
                mb.started = true;
                if (Messages.Send(mb, "Start") is IEnumerator routine) mb.StartCoroutine(routine);
            }
            pendingStart.RemoveAll(mb => mb.destroyed || mb.started);
            var behaviours = Running();
            foreach (var mb in behaviours) SendIfRunning(mb, "FixedUpdate");
            Physics2D.Step();
            ResumeCoroutines(co => co.waitingFor is WaitForFixedUpdate);
            SendMouseEvents.Step();
            foreach (var mb in behaviours) SendIfRunning(mb, "Update");
            DG.Tweening.DOTween.Step(Time.deltaTime);
            ResumeCoroutines(Ready);
            foreach (var inv in invocations.Where(i => i.at <= Time.time).ToArray())
            {
                if (inv.target.destroyed) { invocations.Remove(inv); continue; }
                if (inv.repeat > 0) inv.at += inv.repeat; else invocations.Remove(inv);
                Messages.Send(inv.target, inv.method);
            }
            Animator.StepAll(Time.deltaTime);
            ParticleSystem.StepAll(Time.deltaTime);
            foreach (var mb in Running()) SendIfRunning(mb, "LateUpdate");
            ResumeCoroutines(co => co.waitingFor is WaitForEndOfFrame);
            foreach (var d in destroyQueue.Where(d => d.at <= Time.time).ToArray())
            {
                destroyQueue.Remove(d);
                Object.DestroyImmediate(d.target);
            }
            Input.EndFrame();
        }

        private static void SendIfRunning(MonoBehaviour mb, string message)
        {
            if (mb.started && !mb.destroyed && mb.isActiveAndEnabled) Messages.Send(mb, message);
        }

        /// <summary>The started, enabled behaviours of the loaded scenes, in hierarchy order.</summary>
        private static List<MonoBehaviour> Running() =>
            SceneManager.LoadedRoots().SelectMany(r => r.GetComponentsInChildren<MonoBehaviour>(false)).Where(mb => mb.started).ToList();

        private static bool Ready(Coroutine co)
        {
            switch (co.waitingFor)
            {
                case WaitForSeconds _: return Time.time >= co.dueAt;
                case WaitForEndOfFrame _: return false;
                case WaitForFixedUpdate _: return false;
                case Coroutine c: return c.done;
                case AsyncOperation op: return op.isDone;
                default: return true;
            }
        }

        /// <summary>Resumes the coroutines that are ready as this pass begins, in the order they fell due. A wait begun
        /// in this frame lasts into the next, but one for the end of this frame.</summary>
        private static void ResumeCoroutines(Func<Coroutine, bool> ready)
        {
            running.RemoveAll(co => co.done || co.owner.destroyed);
            var due = running
                .Where(co => (co.waitFrame < Time.frameCount || co.waitingFor is WaitForEndOfFrame) && ready(co))
                .OrderBy(co => co.dueAt).ThenBy(co => co.wait).Select(co => (co, co.wait)).ToArray();
            foreach (var (co, wait) in due)
            {
                if (!co.done && !co.owner.destroyed && co.wait == wait) co.Advance();
            }
        }

        internal static void StartCoroutine(Coroutine co)
        {
            co.Advance();
            if (!co.done) running.Add(co);
        }

        /// <summary>A coroutine begins to wait on what it yielded: due now, or when its seconds are up.</summary>
        internal static void BeginWait(Coroutine co)
        {
            co.wait = ++waits;
            co.waitFrame = Time.frameCount;
            co.dueAt = co.waitingFor is WaitForSeconds w ? Time.time + w.seconds : Time.time;
        }

        /// <summary>A coroutine ran to its end: those that wait on it resume at once.</summary>
        internal static void Ended(Coroutine co)
        {
            foreach (var waiter in running.Where(w => w.waitingFor == co).OrderBy(w => w.wait).ToArray())
            {
                if (!waiter.done && !waiter.owner.destroyed && waiter.waitingFor == co) waiter.Advance();
            }
        }

        internal static void StopCoroutines(MonoBehaviour mb)
        {
            foreach (var co in mb.coroutines.ToArray()) co.Stop();
        }

        internal static void QueueStart(MonoBehaviour mb)
        {
            if (!mb.started && !pendingStart.Contains(mb)) pendingStart.Add(mb);
        }

        internal static void QueueDestroy(Object target, float delay)
        {
            destroyQueue.Add((target, Time.time + delay));
        }

        internal static void Invoke(MonoBehaviour target, string method, float delay, float repeat) =>
            invocations.Add(new Invocation { target = target, method = method, at = Time.time + delay, repeat = repeat });

        /// <summary>Ends every scene and forgets all state, for a fresh start in the same process.</summary>
        public static void Reset()
        {
            SceneManager.Reset();
            pendingStart = new List<MonoBehaviour>();
            running = new List<Coroutine>();
            invocations = new List<Invocation>();
            destroyQueue = new List<(Object, float)>();
            waits = 0;
            QuitRequested = false;
            deferAwake = 0;
            Time.Reset();
            Input.EndFrame();
            PlayerPrefs.Reset();
            Resources.Reset();
            Screen.Reset();
            QualitySettings.Reset();
            Physics2D.Reset();
            SendMouseEvents.Reset();
            Animator.Reset();
            ParticleSystem.Reset();
            AudioSource.Reset();
            DG.Tweening.DOTween.Reset();
            Zenject.SceneContext.Reset();
            I2.Loc.LocalizationManager.Reset();
        }
    }

    /// <summary>Awake, OnEnable and OnDisable as objects become active or inactive.</summary>
    internal static class Activation
    {
        public static void Activate(GameObject go)
        {
            if (PlayerLoop.deferAwake > 0 && !go.InLoadedScene) return;
            foreach (var c in go.components.ToArray())
            {
                if (c is MonoBehaviour mb && !mb.destroyed)
                {
                    if (!mb.awoken) Awaken(mb); else if (mb.enabled) Enable(mb);
                }
            }
            foreach (var child in go.transform.children.ToArray())
            {
                if (child.gameObject.activeSelf && !child.destroyed) Activate(child.gameObject);
            }
        }

        public static void Awaken(Component c)
        {
            if (!(c is MonoBehaviour mb) || mb.awoken) return;
            if (PlayerLoop.deferAwake > 0 && !mb.gameObject.InLoadedScene) return;
            mb.awoken = true;
            Messages.Send(mb, "Awake");
            if (mb.enabled && !mb.destroyed && mb.gameObject.activeInHierarchy) Enable(mb);
        }

        public static void Enable(MonoBehaviour mb)
        {
            Messages.Send(mb, "OnEnable");
            PlayerLoop.QueueStart(mb);
        }

        public static void Deactivate(GameObject go)
        {
            foreach (var child in go.transform.children.ToArray())
            {
                if (child.gameObject.activeSelf) Deactivate(child.gameObject);
            }
            foreach (var c in go.components.ToArray())
            {
                if (c is MonoBehaviour mb && mb.awoken && !mb.destroyed)
                {
                    PlayerLoop.StopCoroutines(mb);
                    if (mb.enabled) Messages.Send(mb, "OnDisable");
                }
            }
        }
    }

    /// <summary>Finds and sends messages by name, as Unity does: any visibility, base classes included.</summary>
    public static class Messages
    {
        private static readonly Dictionary<(Type, string), MethodInfo> cache = new Dictionary<(Type, string), MethodInfo>();

        public static MethodInfo Find(Type type, string name)
        {
            if (cache.TryGetValue((type, name), out var found)) return found;
            MethodInfo m = null;
            for (var t = type; t != null && m == null; t = t.BaseType)
            {
                m = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                    .Where(x => x.Name == name && x.GetParameters().Length <= 1 && !x.IsAbstract)
                    .OrderBy(x => x.GetParameters().Length).FirstOrDefault();
            }
            return cache[(type, name)] = m;
        }

        /// <summary>Calls the method if the target has it; an exception is logged, as Unity does, and the game goes on.</summary>
        public static object Send(object target, string name, object arg = null)
        {
            var m = Find(target.GetType(), name);
            if (m == null) return null;
            try
            {
                return m.Invoke(target, m.GetParameters().Length == 0 ? null : new[] { arg });
            }
            catch (TargetInvocationException e)
            {
                Debug.LogException(e.InnerException);
                return null;
            }
        }
    }

    public class YieldInstruction { }

    public sealed class Coroutine : YieldInstruction
    {
        internal readonly MonoBehaviour owner;
        internal readonly IEnumerator Routine;
        private readonly Stack<IEnumerator> stack = new Stack<IEnumerator>();
        internal object waitingFor;
        internal bool done;
        /// <summary>The current wait: its number, the frame it began in, and when it falls due.</summary>
        internal long wait;
        internal int waitFrame;
        internal float dueAt;

        internal Coroutine(MonoBehaviour owner, IEnumerator routine)
        {
            this.owner = owner;
            Routine = routine;
            stack.Push(routine);
        }

        internal void Advance()
        {
            while (stack.Count > 0 && !done)
            {
                var top = stack.Peek();
                bool moved;
                try
                {
                    moved = top.MoveNext();
                }
                catch (Exception e)
                {
                    Debug.LogException(e);
                    Stop();
                    return;
                }
                if (done) return;
                if (!moved) { stack.Pop(); continue; }
                var y = top.Current;
                if (y is IEnumerator nested) { stack.Push(nested); continue; }
                if (y is Coroutine c && c.done) continue;
                waitingFor = y;
                PlayerLoop.BeginWait(this);
                return;
            }
            if (done) return;
            Stop();
            PlayerLoop.Ended(this);
        }

        internal void Stop()
        {
            done = true;
            owner.coroutines.Remove(this);
        }
    }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal readonly float seconds;
        public WaitForSeconds(float seconds) { this.seconds = seconds; }
    }

    public sealed class WaitForEndOfFrame : YieldInstruction { }
    public sealed class WaitForFixedUpdate : YieldInstruction { }

    public static class Time
    {
        public static float timeScale = 1;
        public static float deltaTime { get; private set; }
        public static float time { get; private set; }
        public static float unscaledTime { get; private set; }
        public static int frameCount { get; private set; }
        public static int renderedFrameCount => frameCount;

        internal static void Advance(float dt)
        {
            frameCount++;
            deltaTime = dt * timeScale;
            unscaledTime += dt;
            time += deltaTime;
        }

        internal static void Reset()
        {
            timeScale = 1; deltaTime = time = unscaledTime = 0; frameCount = 0;
        }
    }
}

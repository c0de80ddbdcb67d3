// Stand-in for DOTween (Demigiant): the tween engine. Tweeners interpolate a value from its start (read when
// the tween starts, after its delay) to an end value over a duration, through an ease (Penner formulas),
// with delays, loops (Restart, Yoyo), callbacks, and Sequences (Append, Insert, Join, AppendInterval,
// AppendCallback) that drive nested tweens on one timeline. Tweens play on creation, on scaled time; the frame
// loop calls DOTween.Step once a frame, in Update (before coroutines), as DOTween's own component does. As in
// DOTween's safe mode, a tween whose target was destroyed is killed, and an exception in a callback is logged as a
// warning.
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Object = UnityEngine.Object;

namespace DG.Tweening.Core
{
    public delegate T DOGetter<out T>();
    public delegate void DOSetter<in T>(T pNewValue);
}

namespace DG.Tweening
{
    using DG.Tweening.Core;

    public delegate void TweenCallback();

    /// <summary>The eases the game uses, with the same serialized numbers as DOTween's Ease.</summary>
    public enum Ease
    {
        Unset = 0, Linear = 1, InQuad = 5, OutQuad = 6
    }

    public enum LoopType { Restart, Yoyo }

    public static class DOTween
    {
        /// <summary>Ease of new Tweeners (Sequences start Linear), as DOTween's default.</summary>
        public static Ease defaultEaseType = Ease.OutQuad;

        private static readonly List<Tween> tweens = new List<Tween>();

        internal static void Add(Tween t) => tweens.Add(t);
        internal static void Remove(Tween t) => tweens.Remove(t);

        /// <summary>Called by the frame loop once a frame: advances every playing top-level tween by the scaled
        /// <paramref name="deltaTime"/>. Tweens created during this step get their first update on the next one.</summary>
        internal static void Step(float deltaTime)
        {
            foreach (var t in tweens.ToArray())
            {
                if (t.active) t.Update(deltaTime);
            }
        }

        /// <summary>Forgets every tween without callbacks, for a fresh start in the same process.</summary>
        internal static void Reset()
        {
            foreach (var t in tweens) t.active = false;
            tweens.Clear();
        }

        public static Sequence Sequence() => new Sequence();

        public static Tweener To(DOGetter<float> getter, DOSetter<float> setter, float endValue, float duration) =>
            new TweenerCore<float>(null, getter, setter, endValue, duration, Interp.Float);

        public static Tweener To(DOGetter<int> getter, DOSetter<int> setter, int endValue, float duration) =>
            new TweenerCore<int>(null, getter, setter, endValue, duration, Interp.Int);

        /// <summary>Kills the tweens whose target is <paramref name="targetOrId"/>; returns how many.</summary>
        public static int Kill(object targetOrId, bool complete = false) =>
            Each(t => t.Matches(targetOrId), t => t.DoKill(complete));

        public static int KillAll(bool complete = false) => Each(t => true, t => t.DoKill(complete));

        public static int Pause(object targetOrId) => Each(t => t.Matches(targetOrId) && t.isPlaying, t => t.DoPause());

        public static int Play(object targetOrId) =>
            Each(t => t.Matches(targetOrId) && !t.isPlaying && !t.isComplete, t => t.DoPlay());

        /// <summary>Does <paramref name="act"/> to each live tween that <paramref name="pick"/> picks; returns how many.</summary>
        private static int Each(Func<Tween, bool> pick, Action<Tween> act)
        {
            int n = 0;
            foreach (var t in tweens.ToArray())
            {
                if (t.active && pick(t)) { act(t); n++; }
            }
            return n;
        }

        /// <summary>Runs a callback as DOTween's safe mode does: an exception is logged as a warning.</summary>
        internal static bool Fire(TweenCallback callback)
        {
            if (callback == null) return true;
            try
            {
                callback();
                return true;
            }
            catch (Exception e)
            {
                Debug.LogWarning("DOTween: an error inside a tween callback was silently taken care of > " + e);
                return false;
            }
        }
    }

    public abstract class Tween
    {
        internal object target;
        internal float delay, duration;
        internal int loops = 1;
        internal LoopType loopType = LoopType.Restart;
        internal Ease easeType;
        internal bool active = true, isPlaying = true, isSequenced, isComplete;
        internal bool startupDone, playedOnce, delayComplete;
        internal float elapsedDelay, fullPosition;
        internal TweenCallback onUpdate, onComplete, onKill;

        internal Tween(Ease ease)
        {
            easeType = ease;
            DOTween.Add(this);
        }

        internal float FullDuration => loops < 0 ? float.PositiveInfinity : duration * loops;

        internal bool Matches(object targetOrId) => targetOrId != null && ReferenceEquals(target, targetOrId);

        internal bool TargetDestroyed => target is Object o && o == null;

        /// <summary>Reads the start values (Tweeners) or prepares the timeline (Sequences).</summary>
        internal abstract void Startup();

        /// <summary>Shows the state at <paramref name="pos"/> (0..duration, yoyo already resolved) of loop
        /// <paramref name="loopIndex"/>.</summary>
        internal abstract void Render(float pos, int loopIndex);

        /// <summary>Goes back to the start values without callbacks.</summary>
        internal abstract void RenderRewind();

        internal float Evaluate(float t) => Eases.Evaluate(easeType, t);

        /// <summary>Moves to a position on the whole (all loops) timeline, firing OnUpdate.</summary>
        internal void GotoFull(float pos, bool fireUpdate = true)
        {
            float full = FullDuration;
            if (pos > full) pos = full;
            if (pos < 0) pos = 0;
            fullPosition = pos;
            int loopIndex;
            float loopPos;
            if (duration <= 0) { loopIndex = Math.Max(0, loops - 1); loopPos = 0; }
            else if (pos >= full) { loopIndex = loops - 1; loopPos = duration; }
            else
            {
                loopIndex = (int)(pos / duration);
                loopPos = pos - loopIndex * duration;
            }
            if (loopType == LoopType.Yoyo && loopIndex % 2 == 1) loopPos = duration - loopPos;
            try
            {
                Render(loopPos, loopIndex);
            }
            catch (Exception e)
            {
                // DOTween's safe mode: a missing target or field kills the tween.
                Debug.LogWarning("DOTween: target or field is missing/null; the tween was killed > " + e.Message);
                if (!isSequenced) DoKill(false);
                return;
            }
            if (fireUpdate && active) DOTween.Fire(onUpdate);
        }

        /// <summary>One frame of a top-level tween.</summary>
        internal void Update(float dt)
        {
            if (!active || !isPlaying || isComplete) return;
            if (TargetDestroyed) { DoKill(false); return; }
            if (!delayComplete)
            {
                elapsedDelay += dt;
                if (elapsedDelay < delay) return;
                dt = elapsedDelay - delay;
                delayComplete = true;
            }
            if (!BeginIfNeeded()) return;
            GotoFull(fullPosition + dt);
            if (active && fullPosition >= FullDuration) Finish();
        }

        /// <summary>Startup the first time the tween plays; false if it was killed.</summary>
        internal bool BeginIfNeeded()
        {
            if (!startupDone)
            {
                startupDone = true;
                Startup();
            }
            playedOnce = true;
            return active;
        }

        private void Finish()
        {
            isComplete = true;
            isPlaying = false;
            DOTween.Fire(onComplete);
            if (active) DoKill(false);
        }

        /// <summary>Position of a tween nested in a sequence, set by the sequence.</summary>
        internal void GotoNested(float local)
        {
            if (!BeginIfNeeded()) return;
            if (TargetDestroyed) return;
            float full = FullDuration;
            GotoFull(local);
            if (local >= full)
            {
                if (!isComplete) { isComplete = true; DOTween.Fire(onComplete); }
            }
            else isComplete = false;
        }

        internal void DoComplete()
        {
            if (!active || isComplete || loops < 0) return;
            delayComplete = true;
            if (!BeginIfNeeded()) return;
            GotoFull(FullDuration);
            if (active) Finish();
        }

        internal void DoKill(bool complete)
        {
            if (!active) return;
            if (complete) DoComplete();
            if (!active) return;
            active = false;
            isPlaying = false;
            DOTween.Remove(this);
            DOTween.Fire(onKill);
            KillNested();
        }

        internal virtual void KillNested() { }

        internal void DoPause() => isPlaying = false;

        internal void DoPlay()
        {
            if (!isComplete) isPlaying = true;
        }
    }

    public abstract class Tweener : Tween
    {
        internal Tweener() : base(DOTween.defaultEaseType) { }

        /// <summary>Sets the start value (the tween won't read it from the target) and rewinds to it.</summary>
        public abstract Tweener ChangeStartValue(object newStartValue, float newDuration = -1);

        internal abstract void DoFrom();
    }

    /// <summary>A Tweener of one value of type T, read and written through getter and setter.</summary>
    internal sealed class TweenerCore<T> : Tweener
    {
        private readonly DOGetter<T> getter;
        private readonly DOSetter<T> setter;
        /// <summary>The value at progress k (0..1) from start to end.</summary>
        private readonly Func<T, T, float, T> interp;
        internal T startValue, endValue;

        internal TweenerCore(object target, DOGetter<T> getter, DOSetter<T> setter, T endValue, float duration, Func<T, T, float, T> interp)
        {
            this.target = target;
            this.getter = getter;
            this.setter = setter;
            this.endValue = endValue;
            this.duration = duration < 0 ? 0 : duration;
            this.interp = interp;
        }

        internal override void Startup() => startValue = getter();

        internal override void Render(float pos, int loopIndex)
        {
            float e = duration > 0 ? Evaluate(pos / duration) : 1f;
            setter(interp(startValue, endValue, e));
        }

        internal override void RenderRewind() => setter(interp(startValue, endValue, 0f));

        public override Tweener ChangeStartValue(object newStartValue, float newDuration = -1)
        {
            T v;
            try
            {
                v = newStartValue is T typed ? typed : (T)Convert.ChangeType(newStartValue, typeof(T));
            }
            catch (Exception)
            {
                Debug.LogWarning("DOTween: ChangeStartValue: incorrect newStartValue type (is " +
                                 newStartValue?.GetType().Name + ", should be " + typeof(T).Name + ")");
                return this;
            }
            startValue = v;
            startupDone = true;
            if (newDuration > 0) duration = newDuration;
            fullPosition = 0;
            isComplete = false;
            if (!TargetDestroyed) setter(startValue);
            return this;
        }

        internal override void DoFrom()
        {
            var current = getter();
            startValue = endValue;
            endValue = current;
            startupDone = true;
            setter(startValue);
        }
    }

    public sealed class Sequence : Tween
    {
        private sealed class Item
        {
            public float start;
            public Tween tween;
            public TweenCallback callback;
            public int order;
        }

        private readonly List<Item> items = new List<Item>();
        private float lastInsertTime;
        private float lastPos = -1;
        private int lastLoopIndex = -1;

        internal Sequence() : base(Ease.Linear) { }

        internal void AddTween(float at, Tween t)
        {
            if (t == null || t.isSequenced || !t.active) return;
            t.isSequenced = true;
            DOTween.Remove(t);
            at += t.delay;
            t.delay = 0;
            t.delayComplete = true;
            float full = t.loops < 0 ? t.duration : t.FullDuration;
            if (t.loops < 0) t.loops = 1; // an infinite loop can't be nested: one loop, as DOTween does
            items.Add(new Item { start = at, tween = t, order = items.Count });
            lastInsertTime = at;
            if (at + full > duration) duration = at + full;
        }

        internal void AddCallback(float at, TweenCallback cb)
        {
            items.Add(new Item { start = at, callback = cb, order = items.Count });
            if (at > duration) duration = at;
        }

        internal float LastInsertTime => lastInsertTime;
        internal void SetLastInsertTime(float time) => lastInsertTime = time;

        internal override void Startup()
        {
            items.Sort((a, b) => a.start != b.start ? a.start.CompareTo(b.start) : a.order.CompareTo(b.order));
        }

        internal override void Render(float pos, int loopIndex)
        {
            if (loopIndex != lastLoopIndex)
            {
                if (lastLoopIndex >= 0)
                {
                    bool wasBackwards = loopType == LoopType.Yoyo && lastLoopIndex % 2 == 1;
                    MoveTo(wasBackwards ? 0 : duration);
                    if (!active) return;
                    if (loopType != LoopType.Yoyo) { RenderRewind(); }
                }
                lastLoopIndex = loopIndex;
            }
            float eased = duration > 0 ? Evaluate(pos / duration) * duration : 0;
            MoveTo(eased);
        }

        internal override void RenderRewind()
        {
            for (int i = items.Count - 1; i >= 0; i--)
            {
                var t = items[i].tween;
                if (t == null || !t.startupDone) continue;
                if (!t.TargetDestroyed) t.RenderRewind();
                t.fullPosition = 0;
                t.isComplete = false;
            }
            lastPos = -1;
        }

        /// <summary>Moves the timeline to <paramref name="to"/>: nested tweens in their ranges get their positions,
        /// callbacks passed going forward fire.</summary>
        private void MoveTo(float to)
        {
            float from = lastPos;
            lastPos = to;
            if (to >= from)
            {
                foreach (var it in items)
                {
                    if (it.callback != null)
                    {
                        if (it.start > from && it.start <= to) DOTween.Fire(it.callback);
                    }
                    else
                    {
                        if (to < it.start) continue;
                        var t = it.tween;
                        float full = t.FullDuration;
                        float local = Math.Min(to - it.start, full);
                        if (t.isComplete && local >= full) continue;
                        t.GotoNested(local);
                    }
                    if (!active) return;
                }
            }
            else
            {
                for (int i = items.Count - 1; i >= 0; i--)
                {
                    var t = items[i].tween;
                    if (t == null || !t.startupDone || from < items[i].start) continue;
                    t.GotoNested(Math.Max(0, Math.Min(to - items[i].start, t.FullDuration)));
                    if (!active) return;
                }
            }
        }

        internal override void KillNested()
        {
            foreach (var it in items)
            {
                if (it.tween != null && it.tween.active)
                {
                    it.tween.active = false;
                    it.tween.isPlaying = false;
                    DOTween.Fire(it.tween.onKill);
                }
            }
        }
    }

    /// <summary>Waits (in a coroutine) until a tween is complete or killed. A YieldInstruction, as DOTween's
    /// WaitForCompletion returns; the coroutine runner steps it as a nested enumerator.</summary>
    internal sealed class WaitForTweenCompletion : YieldInstruction, IEnumerator
    {
        private readonly Tween tween;
        internal WaitForTweenCompletion(Tween tween) { this.tween = tween; }
        public bool keepWaiting => tween != null && tween.active && !tween.isComplete;
        public object Current => null;
        public bool MoveNext() => keepWaiting;
        public void Reset() { }
    }

    /// <summary>Settings (chainable, set before the tween starts) as DOTween's TweenSettingsExtensions.</summary>
    public static class TweenSettingsExtensions
    {
        public static T SetEase<T>(this T t, Ease ease) where T : Tween
        {
            if (t != null) t.easeType = ease;
            return t;
        }

        public static T SetDelay<T>(this T t, float delay) where T : Tween
        {
            if (t != null && !t.playedOnce)
            {
                t.delay = delay;
                t.delayComplete = delay <= 0;
            }
            return t;
        }

        public static T SetTarget<T>(this T t, object target) where T : Tween
        {
            if (t != null) t.target = target;
            return t;
        }

        public static T SetLoops<T>(this T t, int loops, LoopType loopType = LoopType.Restart) where T : Tween
        {
            if (t != null && !t.playedOnce)
            {
                t.loops = loops < 0 ? -1 : loops == 0 ? 1 : loops;
                t.loopType = loopType;
            }
            return t;
        }

        /// <summary>Tweens from the given end value to the current one; the target jumps to the given value now.</summary>
        public static T From<T>(this T t) where T : Tweener
        {
            if (t != null && t.active && !t.isSequenced) t.DoFrom();
            return t;
        }

        public static T OnUpdate<T>(this T t, TweenCallback action) where T : Tween { if (t != null) t.onUpdate = action; return t; }
        public static T OnComplete<T>(this T t, TweenCallback action) where T : Tween { if (t != null) t.onComplete = action; return t; }
        public static T OnKill<T>(this T t, TweenCallback action) where T : Tween { if (t != null) t.onKill = action; return t; }

        public static Sequence Append(this Sequence s, Tween t)
        {
            if (s != null && !s.startupDone) s.AddTween(s.duration, t);
            return s;
        }

        public static Sequence Insert(this Sequence s, float atPosition, Tween t)
        {
            if (s != null && !s.startupDone) s.AddTween(atPosition, t);
            return s;
        }

        /// <summary>Inserts at the start of the last appended, inserted or joined tween (or appended interval).</summary>
        public static Sequence Join(this Sequence s, Tween t)
        {
            if (s != null && !s.startupDone) s.AddTween(s.LastInsertTime, t);
            return s;
        }

        public static Sequence AppendInterval(this Sequence s, float interval)
        {
            if (s != null && !s.startupDone && interval > 0)
            {
                s.SetLastInsertTime(s.duration);
                s.duration += interval;
            }
            return s;
        }

        public static Sequence AppendCallback(this Sequence s, TweenCallback callback)
        {
            if (s != null && !s.startupDone && callback != null) s.AddCallback(s.duration, callback);
            return s;
        }
    }

    /// <summary>Control and queries, as DOTween's TweenExtensions. Safe on null or killed tweens.</summary>
    public static class TweenExtensions
    {
        public static void Kill(this Tween t, bool complete = false)
        {
            if (t != null && t.active && !t.isSequenced) t.DoKill(complete);
        }

        public static void Pause(this Tween t)
        {
            if (t != null && t.active && !t.isSequenced) t.DoPause();
        }

        public static void Play(this Tween t)
        {
            if (t != null && t.active && !t.isSequenced) t.DoPlay();
        }

        public static bool IsActive(this Tween t) => t != null && t.active;

        public static bool IsPlaying(this Tween t) => t != null && t.active && t.isPlaying;

        /// <summary>For a coroutine: <c>yield return tween.WaitForCompletion();</c> resumes once the tween
        /// has completed or was killed.</summary>
        public static YieldInstruction WaitForCompletion(this Tween t) => new WaitForTweenCompletion(t);
    }

    /// <summary>Robert Penner's easing equations; t in 0..1.</summary>
    internal static class Eases
    {
        internal static float Evaluate(Ease ease, float t)
        {
            if (t <= 0) t = 0;
            else if (t >= 1) t = 1;
            switch (ease)
            {
                case Ease.Unset: return Evaluate(DOTween.defaultEaseType == Ease.Unset ? Ease.OutQuad : DOTween.defaultEaseType, t);
                case Ease.Linear: return t;
                case Ease.InQuad: return t * t;
                case Ease.OutQuad: return -t * (t - 2);
                default: return t;
            }
        }
    }

    /// <summary>Unclamped interpolation from a to b by k, per value type.</summary>
    internal static class Interp
    {
        internal static float Float(float a, float b, float k) => a + (b - a) * k;
        internal static int Int(int a, int b, float k) => (int)Math.Round(a + (b - a) * (double)k);
        internal static Color Alpha(Color a, Color b, float k) => new Color(a.r, a.g, a.b, a.a + (b.a - a.a) * k);
        internal static Vector2 V2(Vector2 a, Vector2 b, float k) => new Vector2(a.x + (b.x - a.x) * k, a.y + (b.y - a.y) * k);
        internal static Vector3 V3(Vector3 a, Vector3 b, float k) =>
            new Vector3(a.x + (b.x - a.x) * k, a.y + (b.y - a.y) * k, a.z + (b.z - a.z) * k);
        internal static Vector2 V2Snap(Vector2 a, Vector2 b, float k)
        {
            var v = V2(a, b, k);
            return new Vector2((float)Math.Round(v.x), (float)Math.Round(v.y));
        }
        internal static Vector3 V3Snap(Vector3 a, Vector3 b, float k)
        {
            var v = V3(a, b, k);
            return new Vector3((float)Math.Round(v.x), (float)Math.Round(v.y), (float)Math.Round(v.z));
        }

        /// <summary>Spherical interpolation along the shorter arc.</summary>
        internal static Quaternion Slerp(Quaternion a, Quaternion b, float k)
        {
            double dot = a.x * b.x + a.y * b.y + a.z * b.z + a.w * b.w;
            double bx = b.x, by = b.y, bz = b.z, bw = b.w;
            if (dot < 0) { dot = -dot; bx = -bx; by = -by; bz = -bz; bw = -bw; }
            double wa, wb;
            if (dot > 0.9995)
            {
                wa = 1 - k; wb = k;
            }
            else
            {
                double theta = Math.Acos(Math.Min(1, dot));
                double sin = Math.Sin(theta);
                wa = Math.Sin((1 - k) * theta) / sin;
                wb = Math.Sin(k * theta) / sin;
            }
            double x = wa * a.x + wb * bx, y = wa * a.y + wb * by, z = wa * a.z + wb * bz, w = wa * a.w + wb * bw;
            double len = Math.Sqrt(x * x + y * y + z * z + w * w);
            if (len < 1e-9) return b;
            return new Quaternion((float)(x / len), (float)(y / len), (float)(z / len), (float)(w / len));
        }
    }
}

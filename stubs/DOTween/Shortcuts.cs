// Stand-in for DOTween (Demigiant): the shortcut extension methods the game calls (DOFade, DOFillAmount, DOMove,
// DOLocalMove, DOScale, DOLocalRotateQuaternion, DOAnchorPos, DOPunchScale, DOShakePosition, DOKill), each a
// tween of one member of its target (alpha, color.a, volume, fillAmount, position, ...). The target is the
// component, so DOTween.Kill(target) / DOKill find them and a destroyed target kills its tween.
using System;
using UnityEngine;
using UnityEngine.UI;

namespace DG.Tweening
{
    public static class ShortcutExtensions
    {
        // ---- alpha, fill, volume ----

        public static Tweener DOFade(this CanvasGroup target, float endValue, float duration) =>
            new TweenerCore<float>(target, () => target.alpha, x => target.alpha = x, endValue, duration, Interp.Float);

        /// <summary>Image, Text, TextMeshProUGUI: a tween of color whose alpha alone changes (DOTween's ToAlpha), so
        /// its start value is a Color.</summary>
        public static Tweener DOFade(this Graphic target, float endValue, float duration) =>
            new TweenerCore<Color>(target, () => target.color, x => { var c = target.color; c.a = x.a; target.color = c; },
                new Color(0, 0, 0, endValue), duration, Interp.Alpha);

        public static Tweener DOFade(this SpriteRenderer target, float endValue, float duration) =>
            new TweenerCore<float>(target, () => target.color.a, x => { var c = target.color; c.a = x; target.color = c; },
                endValue, duration, Interp.Float);

        /// <summary>The volume.</summary>
        public static Tweener DOFade(this AudioSource target, float endValue, float duration)
        {
            if (endValue < 0) endValue = 0; else if (endValue > 1) endValue = 1;
            return new TweenerCore<float>(target, () => target.volume, x => target.volume = x, endValue, duration, Interp.Float);
        }

        public static Tweener DOFillAmount(this Image target, float endValue, float duration)
        {
            if (endValue < 0) endValue = 0; else if (endValue > 1) endValue = 1;
            return new TweenerCore<float>(target, () => target.fillAmount, x => target.fillAmount = x, endValue, duration, Interp.Float);
        }

        // ---- transforms ----

        public static Tweener DOMove(this Transform target, Vector3 endValue, float duration, bool snapping = false) =>
            new TweenerCore<Vector3>(target, () => target.position, x => target.position = x, endValue, duration,
                snapping ? (Func<Vector3, Vector3, float, Vector3>)Interp.V3Snap : Interp.V3);

        public static Tweener DOLocalMove(this Transform target, Vector3 endValue, float duration, bool snapping = false) =>
            new TweenerCore<Vector3>(target, () => target.localPosition, x => target.localPosition = x, endValue, duration,
                snapping ? (Func<Vector3, Vector3, float, Vector3>)Interp.V3Snap : Interp.V3);

        public static Tweener DOScale(this Transform target, Vector3 endValue, float duration) =>
            new TweenerCore<Vector3>(target, () => target.localScale, x => target.localScale = x, endValue, duration, Interp.V3);

        public static Tweener DOLocalRotateQuaternion(this Transform target, Quaternion endValue, float duration) =>
            new TweenerCore<Quaternion>(target, () => target.localRotation, x => target.localRotation = x, endValue, duration,
                Interp.Slerp);

        public static Tweener DOAnchorPos(this RectTransform target, Vector2 endValue, float duration, bool snapping = false) =>
            new TweenerCore<Vector2>(target, () => target.anchoredPosition, x => target.anchoredPosition = x, endValue, duration,
                snapping ? (Func<Vector2, Vector2, float, Vector2>)Interp.V2Snap : Interp.V2);

        /// <summary>Punches the scale towards <paramref name="punch"/> (added to the start scale) and back, bouncing
        /// <paramref name="vibrato"/> times a second with decreasing strength; ends at the start scale.</summary>
        public static Tweener DOPunchScale(this Transform target, Vector3 punch, float duration, int vibrato = 10, float elasticity = 1)
        {
            if (elasticity > 1) elasticity = 1; else if (elasticity < 0) elasticity = 0;
            int n = Iterations(vibrato, duration);
            float strength = punch.magnitude, decay = strength / n;
            var offsets = new Vector3[n];
            for (int i = 0; i < n - 1; i++)
            {
                if (i == 0) offsets[i] = punch;
                else if (i % 2 != 0) offsets[i] = -ClampMagnitude(punch, strength * elasticity);
                else offsets[i] = ClampMagnitude(punch, strength);
                strength -= decay;
            }
            return new OffsetPathTweener(target, () => target.localScale, x => target.localScale = x, offsets, SegmentEnds(n), duration, false);
        }

        /// <summary>Shakes the position around the start by random offsets within <paramref name="strength"/>
        /// (fading out if <paramref name="fadeOut"/>); ends at the start position.</summary>
        public static Tweener DOShakePosition(this Transform target, float duration, Vector3 strength, int vibrato = 10,
            float randomness = 90, bool snapping = false, bool fadeOut = true)
        {
            int n = Iterations(vibrato, duration);
            var offsets = new Vector3[n];
            for (int i = 0; i < n - 1; i++)
            {
                float scale = fadeOut ? (n - i) / (float)n : 1f;
                double theta = ShakeRandom.NextDouble() * Math.PI * 2, z = ShakeRandom.NextDouble() * 2 - 1;
                double r = Math.Sqrt(1 - z * z);
                offsets[i] = new Vector3((float)(r * Math.Cos(theta)) * strength.x * scale,
                    (float)(r * Math.Sin(theta)) * strength.y * scale, (float)z * strength.z * scale);
            }
            return new OffsetPathTweener(target, () => target.localPosition, x => target.localPosition = x, offsets, SegmentEnds(n), duration, snapping);
        }

        /// <summary>Kills the tweens of this target; returns how many.</summary>
        public static int DOKill(this Component target, bool complete = false) => DOTween.Kill(target, complete);

        // ---- helpers ----

        private static readonly System.Random ShakeRandom = new System.Random(0);

        private static int Iterations(int vibrato, float duration)
        {
            int n = (int)(vibrato * duration);
            return n < 2 ? 2 : n;
        }

        /// <summary>Segment i lasts in proportion to i + 1, as DOTween's punch and shake; cumulative ends, last = 1.</summary>
        private static float[] SegmentEnds(int n)
        {
            var ends = new float[n];
            float sum = n * (n + 1) / 2f, acc = 0;
            for (int i = 0; i < n; i++) { acc += (i + 1) / sum; ends[i] = acc; }
            ends[n - 1] = 1;
            return ends;
        }

        private static Vector3 ClampMagnitude(Vector3 v, float max)
        {
            float m = v.magnitude;
            if (m <= max || m <= 0) return v;
            float f = max / m;
            return new Vector3(v.x * f, v.y * f, v.z * f);
        }
    }

    /// <summary>A Vector3 that goes from its start through start + offsets[0], start + offsets[1], ... (the last is
    /// zero, back to the start), each segment eased, as DOTween's punch and shake tweens.</summary>
    internal sealed class OffsetPathTweener : Tweener
    {
        private readonly Core.DOGetter<Vector3> getter;
        private readonly Core.DOSetter<Vector3> setter;
        private readonly Vector3[] offsets;
        private readonly float[] ends;
        private readonly bool snapping;
        private Vector3 startValue;

        internal OffsetPathTweener(object target, Core.DOGetter<Vector3> getter, Core.DOSetter<Vector3> setter, Vector3[] offsets,
            float[] ends, float duration, bool snapping)
        {
            this.target = target;
            this.getter = getter;
            this.setter = setter;
            this.offsets = offsets;
            this.ends = ends;
            this.duration = duration < 0 ? 0 : duration;
            this.snapping = snapping;
        }

        internal override void Startup() => startValue = getter();

        internal override void Render(float pos, int loopIndex)
        {
            float k = duration > 0 ? pos / duration : 1f;
            int i = 0;
            while (i < ends.Length - 1 && k > ends[i]) i++;
            float segStart = i == 0 ? 0 : ends[i - 1];
            float segLen = ends[i] - segStart;
            float e = Evaluate(segLen > 0 ? (k - segStart) / segLen : 1f);
            var from = i == 0 ? new Vector3(0, 0, 0) : offsets[i - 1];
            var off = Interp.V3(from, offsets[i], e);
            var v = new Vector3(startValue.x + off.x, startValue.y + off.y, startValue.z + off.z);
            if (snapping) v = new Vector3((float)Math.Round(v.x), (float)Math.Round(v.y), (float)Math.Round(v.z));
            setter(v);
        }

        internal override void RenderRewind() => setter(startValue);

        public override Tweener ChangeStartValue(object newStartValue, float newDuration = -1)
        {
            if (!(newStartValue is Vector3 v))
            {
                Debug.LogWarning("DOTween: ChangeStartValue: incorrect newStartValue type (should be Vector3)");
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

        /// <summary>Punch and shake can't be From tweens (DOTween ignores it too).</summary>
        internal override void DoFrom() { }
    }
}

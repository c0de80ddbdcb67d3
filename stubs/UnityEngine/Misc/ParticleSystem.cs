// Stand-in for Unity's ParticleSystem (main module, MinMaxCurve, ParticleSystemRenderer): no particles are drawn;
// a system plays for its duration (after its start delay), then its last particles live for startLifetime, and then it
// is stopped and no longer alive. Time runs in ParticleSystem.StepAll (called by the player loop) by deltaTime x
// simulationSpeed for the systems of active objects; playOnAwake systems start when their object becomes active, and a
// system whose object is deactivated is stopped and cleared, as in Unity.
// A system whose stop action is Destroy destroys its object when it stops.
// Defaults differ from Unity's editor defaults (5 s, looping) to suit one-shot effects: 1 s, not looping, lifetime 1 s.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    public enum ParticleSystemStopAction { Destroy = 2 }

    [RequireComponent(typeof(ParticleSystemRenderer))]
    public partial class ParticleSystem : Component
    {
        [Serializable]
        public struct MinMaxCurve
        {
            [SerializeField] private float m_ConstantMax;

            public MinMaxCurve(float constant) { m_ConstantMax = constant; }

            public float constantMax { get => m_ConstantMax; set => m_ConstantMax = value; }
        }

        /// <summary>The main module: a view onto its system's values, as Unity's struct is.</summary>
        public struct MainModule
        {
            private readonly ParticleSystem ps;
            internal MainModule(ParticleSystem ps) { this.ps = ps; }

            public float duration { get => ps.m_Duration; set => ps.m_Duration = Math.Max(0.05f, value); }
            public MinMaxCurve startDelay { get => ps.m_StartDelay; set => ps.m_StartDelay = value; }
            public float simulationSpeed { get => ps.m_SimulationSpeed; set => ps.m_SimulationSpeed = value; }
            public ParticleSystemStopAction stopAction { get => ps.m_StopAction; set => ps.m_StopAction = value; }
        }

        [SerializeField] private float m_Duration = 1f;
        [SerializeField] private bool m_Loop;
        [SerializeField] private bool m_PlayOnAwake = true;
        [SerializeField] private MinMaxCurve m_StartDelay = new MinMaxCurve(0f);
        [SerializeField] private MinMaxCurve m_StartLifetime = new MinMaxCurve(1f);
        [SerializeField] private float m_SimulationSpeed = 1f;
        [SerializeField] private ParticleSystemStopAction m_StopAction;

        [NonSerialized] private bool playing, paused, emitting;
        [NonSerialized] private float systemTime, emitEnd;
        [NonSerialized] private bool awoken;

        private static HashSet<ParticleSystem> activeLastFrame = new HashSet<ParticleSystem>();

        public MainModule main => new MainModule(this);

        public bool IsAlive(bool withChildren) => Systems(withChildren).Any(ps => ps.IsAliveSelf());

        /// <summary>Fast-forwards by t seconds (from the start if restart), then pauses, as Unity does.</summary>
        public void Simulate(float t, bool withChildren, bool restart) => Simulate(t, withChildren, restart, true);
        public void Simulate(float t, bool withChildren, bool restart, bool fixedTimeStep)
        {
            foreach (var ps in Systems(withChildren))
            {
                if (restart || !ps.playing) { ps.Finish(); ps.PlaySelf(); }
                ps.paused = false;
                ps.Advance(Math.Max(0, t));
                ps.paused = ps.playing;
            }
        }

        private IEnumerable<ParticleSystem> Systems(bool withChildren) =>
            withChildren ? gameObject.GetComponentsInChildren<ParticleSystem>(true) : new[] { this };

        private void PlaySelf()
        {
            if (paused) { paused = false; return; }
            if (playing && emitting) return;
            playing = true;
            emitting = true;
            systemTime = 0;
        }

        private void Finish() { playing = paused = emitting = false; systemTime = emitEnd = 0; }

        private bool IsAliveSelf() => playing && (emitting || systemTime < emitEnd + m_StartLifetime.constantMax);

        private void Advance(float dt)
        {
            if (!playing || paused) return;
            systemTime += dt;
            var end = m_StartDelay.constantMax + m_Duration;
            if (emitting && !m_Loop && systemTime >= end) { emitting = false; emitEnd = end; }
            if (emitting || systemTime < emitEnd + m_StartLifetime.constantMax) return;
            Finish();
            if (m_StopAction == ParticleSystemStopAction.Destroy) Object.Destroy(gameObject);
        }

        /// <summary>Advances the systems of the active objects in the loaded scenes; starts playOnAwake ones newly active.</summary>
        internal static void StepAll(float dt)
        {
            var active = SceneManager.LoadedRoots().SelectMany(r => r.GetComponentsInChildren<ParticleSystem>(false)).ToList();
            var now = new HashSet<ParticleSystem>(active);
            foreach (var gone in activeLastFrame.Where(p => !now.Contains(p)).ToArray())
            {
                if (!gone.destroyed && !gone.gameObject.activeInHierarchy) { gone.Finish(); gone.awoken = false; }
            }
            activeLastFrame = now;
            foreach (var ps in active)
            {
                if (ps.destroyed) continue;
                if (!ps.awoken)
                {
                    ps.awoken = true;
                    if (ps.m_PlayOnAwake && !ps.playing) ps.PlaySelf();
                }
                ps.Advance(dt * ps.m_SimulationSpeed);
            }
        }

        internal static void Reset() { activeLastFrame = new HashSet<ParticleSystem>(); }
    }

    public partial class ParticleSystemRenderer : Renderer
    {
    }
}

// Stand-in for Unity's Animator: it plays named states, nothing is animated. Where the host
// gave a state a clip (AddClip: its length and the methods its events call, as the clip asset would), the clip's time
// advances each frame (Animator.StepAll, called by the player loop, by deltaTime x speed, while the Animator is enabled
// and its object active) and each event's method is sent by name to the MonoBehaviours of the Animator's object when
// the clip passes its time; the end event when the clip ends. A state without a clip just stays current.
// StringToHash is a 32-bit FNV-1a of the name, so Play(name) and Play(StringToHash(name)) agree.
// Like Unity, an Animator whose object was deactivated starts over: its state is dropped, and its default state
// (if any) plays again when it is active.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    public partial class Animator : Behaviour
    {
        [Serializable]
        internal class ClipEvent
        {
            public float time;
            public string method;
        }

        [Serializable]
        internal class Clip
        {
            public string state;
            public int hash;
            public float length;
            public List<ClipEvent> events = new List<ClipEvent>();
        }

        [SerializeField] private List<Clip> m_Clips = new List<Clip>();
        [SerializeField] private string m_DefaultState;
        [SerializeField] private float m_Speed = 1;

        [NonSerialized] private int currentHash;
        [NonSerialized] private float stateTime;
        [NonSerialized] private bool playing, fresh;
        [NonSerialized] private int playCount;

        private static HashSet<Animator> activeLastFrame = new HashSet<Animator>();

        // ---- host API ----

        /// <summary>
        /// Host: gives state stateName a clip of length seconds; endEventMethod (if any) is sent when it ends,
        /// startEventMethod (if any) when it starts. Giving a state again replaces its clip.
        /// </summary>
        public void AddClip(string stateName, float length, string endEventMethod = null, string startEventMethod = null)
        {
            var hash = StringToHash(stateName);
            m_Clips.RemoveAll(c => c.hash == hash);
            var clip = new Clip { state = stateName, hash = hash, length = Math.Max(0, length) };
            if (startEventMethod != null) clip.events.Add(new ClipEvent { time = 0, method = startEventMethod });
            if (endEventMethod != null) clip.events.Add(new ClipEvent { time = clip.length, method = endEventMethod });
            m_Clips.Add(clip);
        }

        // ---- Unity API ----

        /// <summary>A 32-bit FNV-1a hash of the name.</summary>
        public static int StringToHash(string name)
        {
            unchecked
            {
                var h = 2166136261u;
                foreach (var ch in name ?? "")
                {
                    h ^= ch;
                    h *= 16777619u;
                }
                return (int)h;
            }
        }

        public float speed { get => m_Speed; set => m_Speed = value; }

        public void Play(string stateName) => Play(stateName, -1, float.NegativeInfinity);
        public void Play(string stateName, int layer, float normalizedTime) => Play(StringToHash(stateName), layer, normalizedTime);
        public void Play(int stateNameHash) => Play(stateNameHash, -1, float.NegativeInfinity);

        /// <summary>Starts the state from its beginning (or at normalizedTime); ignored while the object is inactive, as in Unity.</summary>
        public void Play(int stateNameHash, int layer, float normalizedTime)
        {
            if (!gameObject.activeInHierarchy) return;
            var clip = ClipOf(stateNameHash);
            currentHash = stateNameHash;
            var start = float.IsNegativeInfinity(normalizedTime) ? 0 : normalizedTime;
            stateTime = clip != null ? start * clip.length : 0;
            playing = true;
            fresh = stateTime <= 0;
            playCount++;
            activeLastFrame.Add(this);
        }

        // ---- stepping ----

        private Clip ClipOf(int hash) => m_Clips.FirstOrDefault(c => c.hash == hash);

        private void Stop()
        {
            playing = false;
            currentHash = 0;
            stateTime = 0;
        }

        /// <summary>Advances every enabled Animator of the active objects in the loaded scenes, in hierarchy order.</summary>
        internal static void StepAll(float dt)
        {
            var active = SceneManager.LoadedRoots().SelectMany(r => r.GetComponentsInChildren<Animator>(false)).ToList();
            var now = new HashSet<Animator>(active);
            foreach (var gone in activeLastFrame.Where(a => !now.Contains(a)).ToArray())
            {
                if (!gone.destroyed && !gone.gameObject.activeInHierarchy) gone.Stop();
            }
            activeLastFrame = now;
            foreach (var a in active)
            {
                if (a.destroyed || !a.gameObject.activeInHierarchy) continue;
                if (!a.playing && !string.IsNullOrEmpty(a.m_DefaultState)) a.Play(a.m_DefaultState);
                if (a.enabled) a.Advance(dt * a.m_Speed);
            }
        }

        internal static void Reset() { activeLastFrame = new HashSet<Animator>(); }

        /// <summary>Moves the clip's time on and sends the events it passed (a Play from an event ends the old clip's events).</summary>
        private void Advance(float delta)
        {
            if (!playing || delta < 0) return;
            var clip = ClipOf(currentHash);
            if (clip == null) return;
            var from = stateTime;
            var wasFresh = fresh;
            if (!wasFresh && delta == 0) return;
            fresh = false;
            stateTime += delta;
            var playId = playCount;
            foreach (var e in clip.events.OrderBy(e => e.time).ToList())
            {
                var passed = (wasFresh ? e.time >= from : e.time > from) && e.time <= stateTime;
                if (!passed) continue;
                SendEvent(clip, e.method);
                if (playCount != playId || destroyed || !playing) return;
            }
        }

        private void SendEvent(Clip clip, string method)
        {
            if (string.IsNullOrEmpty(method)) return;
            var receivers = gameObject.GetComponents<MonoBehaviour>().Where(mb => Messages.Find(mb.GetType(), method) != null).ToArray();
            if (receivers.Length == 0)
            {
                Debug.LogError(string.Format("AnimationEvent '{0}' on animation '{1}' has no receiver! Are you missing a component?", method, clip.state));
                return;
            }
            foreach (var mb in receivers)
            {
                if (!mb.destroyed) Messages.Send(mb, method);
            }
        }
    }
}

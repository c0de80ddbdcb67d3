// Stand-in for Unity's Animator (and AnimatorStateInfo): it plays named states, nothing is animated. Where the host
// gave a state a clip (AddClip: its length and the methods its events call, as the clip asset would), the clip's time
// advances each frame (Animator.StepAll, called by the player loop, by deltaTime x speed, while the Animator is enabled
// and its object active) and each event's method is sent by name to the MonoBehaviours of the Animator's object when
// the clip passes its time; the end event when the clip ends. A state without a clip just stays current.
// StringToHash is a 32-bit FNV-1a of the name, so Play(name) and Play(StringToHash(name)) agree.
// Like Unity, an Animator whose object was deactivated starts over: its state is dropped, and the host-given default
// state (if any) plays again when it is active.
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
        [NonSerialized] private string currentName;
        [NonSerialized] private float stateTime;
        [NonSerialized] private bool playing, fresh;
        [NonSerialized] private int playCount;
        [NonSerialized] private readonly Dictionary<int, float> floats = new Dictionary<int, float>();
        [NonSerialized] private readonly Dictionary<int, int> ints = new Dictionary<int, int>();
        [NonSerialized] private readonly Dictionary<int, bool> bools = new Dictionary<int, bool>();
        [NonSerialized] private readonly HashSet<int> triggers = new HashSet<int>();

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

        /// <summary>Host: an event at time seconds into the state's clip (a clip is made, as long as time, if there is none).</summary>
        public void AddEvent(string stateName, float time, string method)
        {
            var hash = StringToHash(stateName);
            var clip = m_Clips.FirstOrDefault(c => c.hash == hash);
            if (clip == null) { AddClip(stateName, time); clip = m_Clips.Last(); }
            clip.events.Add(new ClipEvent { time = Math.Max(0, time), method = method });
        }

        /// <summary>Host: the state the Animator enters when its object becomes active (the controller's default state).</summary>
        public string defaultState { get => m_DefaultState; set => m_DefaultState = value; }

        /// <summary>The state now playing (null if none), and how many times Play started a state; for the host and tests.</summary>
        public string currentStateName => currentName;
        public int playedCount => playCount;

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
        public bool isInitialized => gameObject.activeInHierarchy;
        public bool hasBoundPlayables => m_Clips.Count > 0;
        public int layerCount => 1;

        public void Play(string stateName) => Play(stateName, -1, float.NegativeInfinity);
        public void Play(string stateName, int layer) => Play(stateName, layer, float.NegativeInfinity);
        public void Play(string stateName, int layer, float normalizedTime) => Play(StringToHash(stateName), layer, normalizedTime, stateName);
        public void Play(int stateNameHash) => Play(stateNameHash, -1, float.NegativeInfinity);
        public void Play(int stateNameHash, int layer) => Play(stateNameHash, layer, float.NegativeInfinity);
        public void Play(int stateNameHash, int layer, float normalizedTime) => Play(stateNameHash, layer, normalizedTime, null);

        /// <summary>Starts the state from its beginning (or at normalizedTime); ignored while the object is inactive, as in Unity.</summary>
        private void Play(int hash, int layer, float normalizedTime, string name)
        {
            if (!gameObject.activeInHierarchy) return;
            var clip = ClipOf(hash);
            currentHash = hash;
            currentName = clip != null ? clip.state : name ?? hash.ToString();
            var start = float.IsNegativeInfinity(normalizedTime) ? 0 : normalizedTime;
            stateTime = clip != null ? start * clip.length : 0;
            playing = true;
            fresh = stateTime <= 0;
            playCount++;
            activeLastFrame.Add(this);
        }

        public void CrossFade(string stateName, float transitionDuration, int layer = -1, float normalizedTime = float.NegativeInfinity) =>
            Play(stateName, layer, normalizedTime);
        public void CrossFade(int stateHashName, float transitionDuration, int layer = -1, float normalizedTime = float.NegativeInfinity) =>
            Play(stateHashName, layer, normalizedTime);

        public bool HasState(int layerIndex, int stateID) => ClipOf(stateID) != null;

        public void SetFloat(string name, float value) => SetFloat(StringToHash(name), value);
        public void SetFloat(int id, float value) { floats[id] = value; }
        public float GetFloat(string name) => GetFloat(StringToHash(name));
        public float GetFloat(int id) => floats.TryGetValue(id, out var v) ? v : 0f;
        public void SetInteger(string name, int value) => SetInteger(StringToHash(name), value);
        public void SetInteger(int id, int value) { ints[id] = value; }
        public int GetInteger(string name) => GetInteger(StringToHash(name));
        public int GetInteger(int id) => ints.TryGetValue(id, out var v) ? v : 0;
        public void SetBool(string name, bool value) => SetBool(StringToHash(name), value);
        public void SetBool(int id, bool value) { bools[id] = value; }
        public bool GetBool(string name) => GetBool(StringToHash(name));
        public bool GetBool(int id) => bools.TryGetValue(id, out var v) && v;

        /// <summary>Sets the trigger; if the host gave a clip for a state of the trigger's name, that state plays.</summary>
        public void SetTrigger(string name) => SetTrigger(StringToHash(name));
        public void SetTrigger(int id)
        {
            if (ClipOf(id) != null && gameObject.activeInHierarchy)
            {
                Play(id);
                return;
            }
            triggers.Add(id);
        }
        public void ResetTrigger(string name) => ResetTrigger(StringToHash(name));
        public void ResetTrigger(int id) { triggers.Remove(id); }

        public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex)
        {
            var clip = ClipOf(currentHash);
            var length = clip?.length ?? 0;
            return new AnimatorStateInfo(playing ? currentHash : 0, length, length > 0 ? stateTime / length : playing ? 1 : 0, m_Speed);
        }
        public AnimatorStateInfo GetNextAnimatorStateInfo(int layerIndex) => default;
        public bool IsInTransition(int layerIndex) => false;

        public void Rebind() { Stop(); }
        public void Update(float deltaTime) { Advance(deltaTime); }

        // ---- stepping ----

        private Clip ClipOf(int hash) => m_Clips.FirstOrDefault(c => c.hash == hash);

        private void Stop()
        {
            playing = false;
            currentName = null;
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

    public struct AnimatorStateInfo
    {
        private readonly int m_Hash;
        private readonly float m_Length, m_NormalizedTime, m_Speed;

        internal AnimatorStateInfo(int hash, float length, float normalizedTime, float speed)
        {
            m_Hash = hash; m_Length = length; m_NormalizedTime = normalizedTime; m_Speed = speed;
        }

        /// <summary>The state's name, alone or as "Base Layer.name".</summary>
        public bool IsName(string name)
        {
            if (m_Hash == 0 || name == null) return false;
            const string layer = "Base Layer.";
            return Animator.StringToHash(name) == m_Hash || (name.StartsWith(layer) && Animator.StringToHash(name.Substring(layer.Length)) == m_Hash);
        }
        public bool IsTag(string tag) => false;
        public int shortNameHash => m_Hash;
        public int nameHash => m_Hash;
        public int fullPathHash => m_Hash;
        public float length => m_Length;
        public float normalizedTime => m_NormalizedTime;
        public float speed => m_Speed;
        public float speedMultiplier => 1;
        public bool loop => false;
        public int tagHash => 0;
    }
}

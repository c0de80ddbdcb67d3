// Stand-in for Unity's audio: AudioSource, AudioClip, AudioListener and UnityEngine.Audio's AudioMixer,
// AudioMixerGroup and AudioMixerSnapshot. No sound is made. AudioSource.Play records that it plays (isPlaying, a
// play count, and AudioSource.history, the names of the sources played in order); a source plays until Stop, or, not
// looping, until its clip's length has passed in unscaled time (a source without a clip, whose sound is blank art,
// plays for the frame it was started in). AudioMixer.SetFloat/GetFloat keep the values.
using System;
using System.Collections.Generic;
using UnityEngine.Audio;

namespace UnityEngine
{
    public class AudioClip : Object
    {
        private float m_Length;
        private int m_Frequency = 44100, m_Channels = 2;

        /// <summary>A silent clip of the given length, for the host (the game's clips are art).</summary>
        public static AudioClip Create(string name, float length) => new AudioClip { name = name, m_Length = Math.Max(0, length) };
        public static AudioClip Create(string name, int lengthSamples, int channels, int frequency, bool stream) =>
            new AudioClip { name = name, m_Length = frequency > 0 ? (float)lengthSamples / frequency : 0, m_Channels = channels, m_Frequency = frequency };

        public float length => m_Length;
        public int frequency => m_Frequency;
        public int channels => m_Channels;
        public int samples => (int)(m_Length * m_Frequency);
        public bool LoadAudioData() => true;
    }

    public partial class AudioBehaviour : Behaviour { }

    public partial class AudioListener : AudioBehaviour
    {
        public static float volume { get; set; } = 1;
        public static bool pause { get; set; }
    }

    public partial class AudioSource : AudioBehaviour
    {
        [SerializeField] private AudioClip m_Clip;
        [SerializeField] private AudioMixerGroup m_Output;
        [SerializeField] private float m_Volume = 1;
        [SerializeField] private float m_Pitch = 1;
        [SerializeField] private bool m_Loop;
        [SerializeField] private bool m_Mute;
        [SerializeField] private bool m_PlayOnAwake = true;
        [SerializeField] private float m_SpatialBlend;
        [SerializeField] private int m_Priority = 128;

        [NonSerialized] private bool playing, paused;
        [NonSerialized] private float playedAt, startsAt, pausedTime;
        [NonSerialized] private int plays, oneShots;

        private static List<string> played = new List<string>();

        /// <summary>The names of the sources played (Play, PlayDelayed, PlayOneShot), in order; for the host and tests.</summary>
        public static IReadOnlyList<string> history => played;
        /// <summary>How many times this source was played (PlayOneShot included).</summary>
        public int playCount => plays + oneShots;

        public AudioClip clip { get => m_Clip; set => m_Clip = value; }
        public AudioMixerGroup outputAudioMixerGroup { get => m_Output; set => m_Output = value; }
        public float volume { get => m_Volume; set => m_Volume = Mathf.Clamp01(value); }
        public float pitch { get => m_Pitch; set => m_Pitch = value; }
        public bool loop { get => m_Loop; set => m_Loop = value; }
        public bool mute { get => m_Mute; set => m_Mute = value; }
        public bool playOnAwake { get => m_PlayOnAwake; set => m_PlayOnAwake = value; }
        public float spatialBlend { get => m_SpatialBlend; set => m_SpatialBlend = value; }
        public int priority { get => m_Priority; set => m_Priority = value; }

        private static float Now => Time.unscaledTime;
        private float Length => m_Clip != null ? m_Clip.length / Math.Max(0.01f, Math.Abs(m_Pitch)) : 0;

        public bool isPlaying
        {
            get
            {
                if (!playing || paused) return false;
                if (m_Loop || Now < startsAt) return true;
                return Now < startsAt + Length || Now == playedAt;
            }
        }

        /// <summary>Seconds into the clip.</summary>
        public float time
        {
            get
            {
                if (!playing) return 0;
                var t = (paused ? pausedTime : Now) - startsAt;
                if (t < 0) return 0;
                var len = Length;
                return len <= 0 ? 0 : m_Loop ? t % len : Math.Min(t, len);
            }
            set { if (playing) startsAt = (paused ? pausedTime : Now) - Math.Max(0, value); }
        }

        public void Play() => PlayDelayed(0);
        public void Play(ulong delaySamples) => PlayDelayed(m_Clip != null && m_Clip.frequency > 0 ? (float)delaySamples / m_Clip.frequency : 0);

        /// <summary>Starts (or restarts) the clip after delay seconds; isPlaying is true from now on.</summary>
        public void PlayDelayed(float delay)
        {
            playing = true;
            paused = false;
            playedAt = Now;
            startsAt = Now + Math.Max(0, delay);
            plays++;
            played.Add(name);
        }

        public void PlayScheduled(double time) => PlayDelayed(0);

        public void PlayOneShot(AudioClip clip) => PlayOneShot(clip, 1);
        public void PlayOneShot(AudioClip clip, float volumeScale)
        {
            oneShots++;
            played.Add(name);
        }

        public void Stop() { playing = false; paused = false; }

        public void Pause()
        {
            if (!isPlaying) return;
            paused = true;
            pausedTime = Now;
        }

        public void UnPause()
        {
            if (!paused) return;
            paused = false;
            startsAt += Now - pausedTime;
            playedAt = Now;
        }

        internal static void Reset() { played = new List<string>(); }
    }
}

namespace UnityEngine.Audio
{
    /// <summary>A mixer asset: exposed parameters keep the values set (GetFloat answers false for one never set).</summary>
    public class AudioMixer : Object
    {
        private readonly Dictionary<string, float> values = new Dictionary<string, float>();
        private readonly List<AudioMixerGroup> groups = new List<AudioMixerGroup>();
        private readonly List<AudioMixerSnapshot> snapshots = new List<AudioMixerSnapshot>();

        public AudioMixer() { }
        public AudioMixer(string name) { this.name = name; }

        public AudioMixerGroup outputAudioMixerGroup { get; set; }
        public AudioMixerUpdateMode updateMode { get; set; }

        public bool SetFloat(string name, float value)
        {
            if (name == null) return false;
            values[name] = value;
            return true;
        }

        public bool GetFloat(string name, out float value) => values.TryGetValue(name ?? "", out value);
        public bool ClearFloat(string name) => name != null && values.Remove(name);

        /// <summary>Host: a group of this mixer (made if new).</summary>
        public AudioMixerGroup AddGroup(string name)
        {
            var g = groups.Find(x => x.name == name);
            if (g == null) groups.Add(g = new AudioMixerGroup(this, name));
            return g;
        }

        /// <summary>Host: a snapshot of this mixer (made if new) that sets the given values when transitioned to.</summary>
        public AudioMixerSnapshot AddSnapshot(string name, IDictionary<string, float> snapshotValues = null)
        {
            var s = snapshots.Find(x => x.name == name);
            if (s == null) snapshots.Add(s = new AudioMixerSnapshot(this, name));
            if (snapshotValues != null) foreach (var p in snapshotValues) s.values[p.Key] = p.Value;
            return s;
        }

        public AudioMixerGroup[] FindMatchingGroups(string subPath) =>
            groups.FindAll(g => string.IsNullOrEmpty(subPath) || g.name.Contains(subPath)).ToArray();
        public AudioMixerSnapshot FindSnapshot(string name) => snapshots.Find(s => s.name == name);

        public void TransitionToSnapshots(AudioMixerSnapshot[] snapshots, float[] weights, float timeToReach)
        {
            if (snapshots == null) return;
            foreach (var s in snapshots) s?.TransitionTo(timeToReach);
        }

        internal void Apply(AudioMixerSnapshot snapshot)
        {
            foreach (var p in snapshot.values) values[p.Key] = p.Value;
        }
    }

    public enum AudioMixerUpdateMode { Normal = 0, UnscaledTime = 1 }

    public class AudioMixerGroup : Object
    {
        internal AudioMixerGroup(AudioMixer mixer, string name) { audioMixer = mixer; this.name = name; }
        public AudioMixer audioMixer { get; }
    }

    public class AudioMixerSnapshot : Object
    {
        internal readonly Dictionary<string, float> values = new Dictionary<string, float>();
        internal AudioMixerSnapshot(AudioMixer mixer, string name) { audioMixer = mixer; this.name = name; }
        public AudioMixer audioMixer { get; }

        /// <summary>Takes the snapshot's values at once (the transition time is not waited for).</summary>
        public void TransitionTo(float timeToReach) { audioMixer?.Apply(this); }
    }
}

// Stand-in for Unity's audio: AudioSource, AudioClip and UnityEngine.Audio's AudioMixer. No sound is made.
// AudioSource.Play records that it plays (isPlaying, and AudioSource.history, the names of the sources played in
// order); a source plays until Stop, or, not looping, until its clip's length has passed in unscaled time (a source
// without a clip, whose sound is blank art, plays for the frame it was started in). AudioMixer.SetFloat/GetFloat keep
// the values.
using System;
using System.Collections.Generic;
using UnityEngine.Audio;

namespace UnityEngine
{
    public class AudioClip : Object
    {
        private float m_Length;

        public float length => m_Length;
    }

    public partial class AudioBehaviour : Behaviour { }

    public partial class AudioSource : AudioBehaviour
    {
        [SerializeField] private AudioClip m_Clip;
        [SerializeField] private float m_Volume = 1;
        [SerializeField] private float m_Pitch = 1;
        [SerializeField] private bool m_Loop;

        [NonSerialized] private bool playing, paused;
        [NonSerialized] private float playedAt, startsAt;

        private static List<string> played = new List<string>();

        /// <summary>The names of the sources played (Play, PlayDelayed), in order; for the host and tests.</summary>
        public static IReadOnlyList<string> history => played;

        public float volume { get => m_Volume; set => m_Volume = Mathf.Clamp01(value); }
        public bool loop { get => m_Loop; set => m_Loop = value; }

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

        public void Play() => PlayDelayed(0);

        /// <summary>Starts (or restarts) the clip after delay seconds; isPlaying is true from now on.</summary>
        public void PlayDelayed(float delay)
        {
            playing = true;
            paused = false;
            playedAt = Now;
            startsAt = Now + Math.Max(0, delay);
            played.Add(name);
        }

        public void Stop() { playing = false; paused = false; }

        internal static void Reset() { played = new List<string>(); }
    }
}

namespace UnityEngine.Audio
{
    /// <summary>A mixer asset: exposed parameters keep the values set (GetFloat answers false for one never set).</summary>
    public class AudioMixer : Object
    {
        private readonly Dictionary<string, float> values = new Dictionary<string, float>();

        public AudioMixer() { }

        public bool SetFloat(string name, float value)
        {
            if (name == null) return false;
            values[name] = value;
            return true;
        }

        public bool GetFloat(string name, out float value) => values.TryGetValue(name ?? "", out value);
    }
}

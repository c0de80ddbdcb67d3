/*
 * Plays music tracks from child AudioSource components, looked up by each child's GameObject name,
 * and keeps one of them as the current track. Awake builds the lookup, so Play and CrossFade must
 * not run before it. Start then writes the user's music setting to the mixer's musicVol parameter.
 * DOTween fades change track volumes, and each fade is killed before a new one starts on the same
 * source.
 */
using System.Collections.Generic;
using System.Linq;
using DG.Tweening;
using UnityEngine;
using UnityEngine.Audio;
using Zenject;

namespace RoadTrip2017.Audio
{
	public class MusicPlayer : MonoBehaviour
	{
		private static readonly ILogger log = Debug.unityLogger;

		/// <summary>
		/// The current track. It is null until the first Play or CrossFade, and Stop leaves it set.
		/// </summary>
		private AudioSource audioSource;
		private Dictionary<string, AudioSource> audioSources;

		[Inject] private User.UserSettings userSettings;

		[SerializeField] private AudioMixer audioMixer;
		[SerializeField][Range(0, 10)] private float crossFadeTime;
		[SerializeField][Range(0, 1)] private float maxVolume;

		public void Awake()
		{
			// ToDictionary throws if two child sources share a name.
			audioSources = gameObject.GetComponentsInChildren<AudioSource>().ToDictionary(source => source.name);
		}

		public void Start()
		{
			SetVolumeFromUserSettings();
		}

		public void SetVolumeFromUserSettings()
		{
			SetVolume(userSettings.ConvertToDb(userSettings.MusicVolume));
		}

		public void Stop()
		{
			if (audioSource != null)
			{
				audioSource.Stop();
			}
		}

		/// <summary>
		/// An unknown id is ignored. A different track that is playing is stopped. With a duration
		/// above zero, the track starts silent and fades up to maxVolume; otherwise its current
		/// volume is kept.
		/// </summary>
		public void Play(string musicId, float duration = 0.0f)
		{
			if (!audioSources.ContainsKey(musicId))
			{
				return;
			}

			// Only a different current track is stopped. Playing the current track again restarts
			// it through AudioSource.Play.
			if (audioSource != null && audioSource != audioSources[musicId])
			{
				audioSource.Stop();
			}

			audioSource = audioSources[musicId];

			if (audioSource.isPlaying)
			{
				log.LogFormat(LogType.Warning, "{0} already playing!", musicId);
			}

			// Kills a fade left from a cross-fade, whose completion would stop this track.
			audioSource.DOKill();
			audioSource.Play();

			if (duration > 0.0f)
			{
				audioSource.volume = 0.0f;
				audioSource.DOFade(maxVolume, duration);
			}
		}

		public void CrossFade(string musicId)
		{
			if (!audioSources.ContainsKey(musicId))
			{
				return;
			}

			// Cross-fading to a track that is already playing only logs a warning.
			if (audioSources[musicId].isPlaying)
			{
				log.LogFormat(LogType.Warning, "{0} already playing!", musicId);
				return;
			}
					
			// With no current track there is nothing to fade out, so the track starts at its
			// present volume with no fade.
			if (audioSource == null)
			{
				Play(musicId);
				return;
			}

			var oldAudioSource = audioSource;
			var newAudioSource = audioSources[musicId];
			audioSource = newAudioSource;
			newAudioSource.Play();
			// This kills a fade-out left from an earlier cross-fade, whose completion would
			// otherwise stop this source.
			newAudioSource.DOKill();
			newAudioSource.volume = 0.0f;
			newAudioSource.DOFade(maxVolume, crossFadeTime);
			// The old track's fade-in is killed first so two tweens don't set its volume at once.
			// After crossFadeTime seconds it is stopped.
			oldAudioSource.DOKill();
			oldAudioSource.DOFade(0.0f, crossFadeTime).OnComplete(() =>
			{
				oldAudioSource.Stop();
			});
		}

		public void SetVolume(float volume)
		{
			// Without an assigned mixer, the volume change is dropped.
			if (audioMixer != null)
			{
				audioMixer.SetFloat("musicVol", volume);
			}
		}

		public float GetVolume()
		{
			var vol = 0.0f;

			if (audioMixer != null)
			{
				audioMixer.GetFloat("musicVol", out vol);
			}

			// With no mixer this returns 0, which is also a valid decibel level.
			return vol;
		}
	}
}

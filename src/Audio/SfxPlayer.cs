/*
 * Plays sound effects from child AudioSource components, looked up by GameObject name, and sets
 * the mixer's sfxVol parameter from user settings in Start. Unknown ids are ignored by every
 * method. Awake must run before any play or stop call.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.Audio;
using Zenject;

namespace RoadTrip2017.Audio
{
	public class SfxPlayer : MonoBehaviour
	{
		private static readonly ILogger log = Debug.unityLogger;

		private Dictionary<string, AudioSource> audioSources;

		[Inject] private User.UserSettings userSettings;

		[SerializeField] private AudioMixer audioMixer;
		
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
			SetVolume(userSettings.ConvertToDb(userSettings.SfxVolume));
		}

		public void Stop(string sfxId)
		{
			if (audioSources.ContainsKey(sfxId) && audioSources[sfxId].isPlaying)
			{
				audioSources[sfxId].Stop();
			}
		}

		public void PlayOnly(string sfxId)
		{
			// This differs from Play: an effect that is already sounding is left alone rather than
			// restarted.
			if (audioSources.ContainsKey(sfxId) && !audioSources[sfxId].isPlaying)
			{
				audioSources[sfxId].Play();
			}
		}

		public void Play(string sfxId)
		{
			if (audioSources.ContainsKey(sfxId))
			{
				audioSources[sfxId].Play();
			}
		}

		public void PlayDelayed(string sfxId, float delay)
		{
			if (audioSources.ContainsKey(sfxId))
			{
				// The delay is in seconds and is counted from this call.
				audioSources[sfxId].PlayDelayed(delay);
			}
		}

		public void SetVolume(float volume)
		{
			// Every volume change is logged, even when no mixer is assigned.
			log.LogFormat(LogType.Log, "set sfx vol {0}", volume);

			if (audioMixer != null)
			{
				audioMixer.SetFloat("sfxVol", volume);
			}
		}

		public float GetVolume()
		{
			var vol = 0.0f;

			if (audioMixer != null)
			{
				audioMixer.GetFloat("sfxVol", out vol);
			}

			return vol;
		}
	}
}

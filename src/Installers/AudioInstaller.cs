/*
 * Binds the music and sound-effect players assigned in the inspector into the Zenject container so
 * other objects can have them injected. A field left empty is skipped, so no binding is made for
 * it.
 */
using RoadTrip2017.Audio;
using UnityEngine;
using Zenject;

namespace RoadTrip2017.Installers
{
	public class AudioInstaller : MonoInstaller<AudioInstaller>
	{
		[SerializeField]
		private MusicPlayer musicPlayer;
		[SerializeField]
		private SfxPlayer sfxPlayer;
		private static readonly ILogger log = Debug.unityLogger;

		public override void InstallBindings()
		{
			log.Log(LogType.Log, "InstallBindings");

			if (musicPlayer != null)
			{
				Container.BindInstance(musicPlayer);
			}
			if (sfxPlayer != null)
			{
				Container.BindInstance(sfxPlayer);
			}
		}
	}
}

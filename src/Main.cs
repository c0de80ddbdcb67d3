/*
 * Startup component that logs the application data paths and starts the "Kitsch" track with a fade
 * when a music player was injected. It then makes sure a front scene is open.
 */
using RoadTrip2017.Audio;
using UnityEngine;
using UnityEngine.SceneManagement;
using Zenject;

namespace RoadTrip2017
{
	public class Main : MonoBehaviour
	{

		[Inject]
		private MusicPlayer musicPlayer;
		[SerializeField]
		private float musicFadeDuration;

		private static readonly ILogger log = Debug.unityLogger;

		public void Awake()
		{

		}

		public void Start()
		{
			log.Log(LogType.Log, "Start");
			log.LogFormat(LogType.Log, "Application.dataPath {0}", Application.dataPath);
			log.LogFormat(LogType.Log, "Application.persistentDataPath {0}", Application.persistentDataPath);
			log.LogFormat(LogType.Log, "Application.streamingAssetsPath {0}", Application.streamingAssetsPath);
			if (musicPlayer != null)
			{
				musicPlayer.Play("Kitsch", musicFadeDuration);
			}

			// Loads "landing" additively only if neither "landing", "bonusMap" nor "map" is loaded
			// already. Starting from any of those scenes therefore does not add another on top.
			if (!SceneManager.GetSceneByName("landing").isLoaded &&
				!SceneManager.GetSceneByName("bonusMap").isLoaded &&
				!SceneManager.GetSceneByName("map").isLoaded)
			{
				SceneManager.LoadSceneAsync("landing", LoadSceneMode.Additive);
			}
		}
	}
}

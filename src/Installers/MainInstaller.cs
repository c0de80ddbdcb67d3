/*
 * Registers the app-wide services with the Zenject container. UserSettings is created once from
 * the "user_settings" ScriptableObject resource and shared as a single instance. The manager
 * objects assigned in the inspector, including the scene-level cache, bonus puzzles, purchase
 * manager and debug cheats, are bound as the exact instances given.
 */
using RoadTrip2017.Audio;
using RoadTrip2017.Game;
using RoadTrip2017.IAP;
using RoadTrip2017.User;
using UnityEngine;
using Zenject;

namespace RoadTrip2017.Installers
{
	public class MainInstaller : MonoInstaller<MainInstaller>
	{
		[SerializeField]
		private GameManager gameManager;
		[SerializeField]
		private PlayerProfiles playerProfiles;
		[SerializeField]
		private CacheSceneLevels cachedSceneLevels;
		[SerializeField]
		private BonusPuzzles bonusPuzzles;
		[SerializeField]
		private InAppPurchaseManager inAppPurchaseManager;
		[SerializeField]
		private DebugCheats debugCheats;
		private static readonly ILogger log = Debug.unityLogger;

		public override void InstallBindings()
		{
			log.Log(LogType.Log, "InstallBindings");

			// Settings
			Container.Bind<UserSettings>().FromNewScriptableObjectResource("user_settings").AsSingle();

			// Manager classes
			Container.BindInstance(playerProfiles);
			Container.BindInstance(gameManager);
			Container.BindInstance(cachedSceneLevels);
			Container.BindInstance(inAppPurchaseManager);
			Container.BindInstance(bonusPuzzles);
			Container.BindInstance(debugCheats);
		}

	}
}

/*
 * Binds the dialog factory as a single shared instance, then binds the view manager and score
 * float manager assigned in the inspector. Either manager is skipped when its field is empty, so
 * nothing can inject it.
 */
using RoadTrip2017.Game;
using RoadTrip2017.Views;
using UnityEngine;
using Zenject;

namespace RoadTrip2017.Installers
{
	public class UserInterfaceInstaller : MonoInstaller<UserInterfaceInstaller>
	{
		[SerializeField]
		private ScoreFloatManager scoreFloatManager;
		[SerializeField]
		private ViewManager viewManager;
		
		private static readonly ILogger log = Debug.unityLogger;

		public override void InstallBindings()
		{
			log.Log(LogType.Log, "InstallBindings");
			
			Container.Bind<RoadTrip2017.Views.Dialog.Factory>().AsSingle();

			if (viewManager != null)
			{
				Container.BindInstance(viewManager);
			}
			if (scoreFloatManager != null)
			{
				Container.BindInstance(scoreFloatManager);
			}
		}
	}
}

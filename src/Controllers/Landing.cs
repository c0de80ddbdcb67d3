using I2.Loc;
using RoadTrip2017.Game;
using RoadTrip2017.User;
using UnityEngine;
using UnityEngine.SceneManagement;
using Zenject;

namespace RoadTrip2017.Controllers
{
    /// <summary>
    /// Landing screen: welcomes the current player, changes player, and starts the game on the map.
    /// </summary>
    public class Landing : MonoBehaviour
    {
        [Inject] private GameManager gameManager;
        [Inject] private PlayerProfiles playerProfiles;

        [SerializeField] private Views.Landing landingView;
        [SerializeField] private DialogSelectPlayer dialogSelectPlayer;

        public void Start()
        {
            landingView.StartButton.onClick.RemoveAllListeners();
            landingView.StartButton.onClick.AddListener(OnStartButtonClicked);

            landingView.ChangePlayerButton.onClick.RemoveAllListeners();
            landingView.ChangePlayerButton.onClick.AddListener(OnChangePlayerButtonClicked);

            ShowWelcome();
        }

        private void ShowWelcome()
        {
            landingView.WelcomeLabel.text = string.Format(ScriptLocalization.Get("LANDING_WELCOME"), playerProfiles.Current.Name);
        }

        /// <summary>
        /// The map is told it comes from the launch; landing unloads once the map has loaded.
        /// </summary>
        private void OnStartButtonClicked()
        {
            landingView.IsInteractable = false;
            gameManager.IsFromLaunch = true;
            gameManager.LoadMap("map", () => {
                SceneManager.UnloadSceneAsync("landing");
            });
        }

        private void OnChangePlayerButtonClicked()
        {
            landingView.IsInteractable = false;

            dialogSelectPlayer.Load();
            dialogSelectPlayer.OnClose(dialog => {
                landingView.IsInteractable = true;
                ShowWelcome();
            });
            dialogSelectPlayer.Open();
        }
    }
}

/*
 * Shows the graphics quality levels and a fullscreen toggle, then applies only what the player
 * changed. Setup reads the current quality level and screen state, logs them and fills the view.
 * Apply compares the view with the live settings and switches quality directly. A fullscreen
 * change goes to a coroutine that waits for the screen to change. Both are recorded in the user
 * settings, which are then saved.
 */
using DG.Tweening;
using GameKit.Misc;
using System.Linq;
using UnityEngine;

namespace RoadTrip2017.Controllers
{
    public class DialogSettingsVideo : DialogBase<DialogSettingsVideo, Views.DialogSettingsVideo>
    {
        private static readonly ILogger log = Debug.unityLogger;
        public DialogSettingsVideo() { }
        public override void Setup() {
 
            // The names list is indexed by quality level, so names[level] gives the label of the
            // active level, for example level 2 of Low, Medium, High logs High.
            var names = QualitySettings.names.ToList();
            var level = QualitySettings.GetQualityLevel();
            var current = Screen.currentResolution;
            log.LogFormat( LogType.Log, "current resolution {0} x {1} @ {2} is fullscreen {3}", current.width, current.height, current.refreshRate, Screen.fullScreen );
            log.LogFormat( LogType.Log, "quality level {0} {1}", level, names[level] );

            dialogView.SetupQualitySettings( names, level );
            dialogView.EnableFullScreen.isOn = Screen.fullScreen;
            dialogView.ApplyButton.onClick.RemoveAllListeners();
            dialogView.ApplyButton.onClick.AddListener( OnApplyButtonClicked );
        }

        private void OnApplyButtonClicked() {

            var selectedSetting = dialogView.GetSelectedQuality();
            if( selectedSetting != QualitySettings.GetQualityLevel() ) {

                QualitySettings.SetQualityLevel( selectedSetting );
                userSettings.GraphicsQuality = selectedSetting;
                log.LogFormat( LogType.Log, "new quality settings {0}", QualitySettings.names[userSettings.GraphicsQuality] );
            }

            if( dialogView.EnableFullScreen.isOn != Screen.fullScreen ) {

                // The target resolution depends on the requested fullscreen state and is handed to
                // the coroutine rather than applied here.
                var resolution = ScreenUtility.GetResolution( dialogView.EnableFullScreen.isOn );
                userSettings.IsFullScreen = dialogView.EnableFullScreen.isOn;
                log.LogFormat( LogType.Log, "new resolution settings {0} x {1} full screen {2}", resolution.width, resolution.height, userSettings.IsFullScreen );
                StartCoroutine( ScreenUtility.WaitForScreenChange( resolution.width, resolution.height, userSettings.IsFullScreen ) );
            } 
 
            // The save runs even when nothing changed, writing the same values back.
            userSettings.Save( playerProfiles.GetPlayerProfileDataPath() );
            dialogView.Close();
        }
    }
}

/*
 * Lets the player set music and sound effect volumes with two sliders, previewing each change live
 * on the audio players and keeping it only on Apply. Setup must run first: it loads the stored
 * volumes into the sliders and binds the four handlers. Slider moves convert the value to decibels
 * and push it to the players. Cancel pushes the stored values back, while Apply copies the slider
 * values into the user settings and saves them to the profile path.
 */
using GameKit.Misc;
using RoadTrip2017.Audio;
using RoadTrip2017.Views;
using Newtonsoft.Json;
using UnityEngine;
using UnityEngine.UI;
using Zenject;
using System.Diagnostics;
using UnityEngine.SceneManagement;
using DG.Tweening;
using Debug = UnityEngine.Debug;
using TMPro;

namespace RoadTrip2017.Controllers
{
    public class DialogSettingsAudio : DialogBase<DialogSettingsAudio, Views.DialogSettingsAudio>
    {
        /// <summary>
        /// Both players are optional injections and may stay null, so each volume handler checks
        /// before use.
        /// </summary>
        [ InjectOptional ]
        private MusicPlayer musicPlayer = null;
        [ InjectOptional ]
        private SfxPlayer sfxPlayer = null;

        public DialogSettingsAudio() { }

        public override void Setup() {
         
            dialogView.MusicSlider.value    = userSettings.MusicVolume;
            dialogView.SfxSlider.value      = userSettings.SfxVolume;

            // Clearing before adding keeps handlers from stacking when Setup runs again on the
            // same view.
            dialogView.MusicSlider.onValueChanged.RemoveAllListeners();
            dialogView.MusicSlider.onValueChanged.AddListener( OnMusicVolumeChanged );

            dialogView.SfxSlider.onValueChanged.RemoveAllListeners();
            dialogView.SfxSlider.onValueChanged.AddListener( OnSfxVolumeChanged );

            dialogView.CancelButton.onClick.RemoveAllListeners();
            dialogView.CancelButton.onClick.AddListener( OnCancelButtonClicked );

            dialogView.ApplyButton.onClick.RemoveAllListeners();
            dialogView.ApplyButton.onClick.AddListener( OnApplyButtonClicked );
        }

        private void OnCancelButtonClicked() {

            // This reverts only the live players, since userSettings still holds the last applied
            // volumes.
            OnSfxVolumeChanged( userSettings.SfxVolume );
            OnMusicVolumeChanged( userSettings.MusicVolume );
            dialogView.Close();
        }

        private void OnApplyButtonClicked() {

            userSettings.SfxVolume      = dialogView.SfxSlider.value;
            userSettings.MusicVolume    = dialogView.MusicSlider.value;
 
            userSettings.Save( playerProfiles.GetPlayerProfileDataPath() );
            
            dialogView.Close();
        }
        private void OnSfxVolumeChanged( float volume ) {

            if( sfxPlayer != null ) {
                sfxPlayer.SetVolume( userSettings.ConvertToDb( volume ) );
            }
        }

        private void OnMusicVolumeChanged( float volume ) {
            if( musicPlayer != null ) {
                musicPlayer.SetVolume( userSettings.ConvertToDb( volume ) );
            }
        }
    }
}

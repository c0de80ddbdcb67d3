/*
 * Binds user settings to the options view. Awake caches a build info string once. Setup fills the
 * sliders, toggle and info text from userSettings and wires the handlers. Slider moves write each
 * volume to userSettings at once and to the audio players when present. The language list is
 * filled on the first open after each Setup. Exit applies the chosen language and pinch-zoom flag
 * and writes the settings to the player profile path.
 */
using UnityEngine;
using RoadTrip2017.Views;
using Newtonsoft.Json;
using System.Collections.Generic;
using RoadTrip2017.Audio;
using Zenject;
using RoadTrip2017.Game;
using RoadTrip2017.UI;
using RoadTrip2017.User;

namespace RoadTrip2017.Controllers
{
    public class DialogOptions : DialogBase<DialogOptions, RoadTrip2017.Views.DialogOptions>
    {
        private string buildInfo;
        /// <summary>
        /// These may stay null when no binding exists, which is why the volume handlers check them.
        /// </summary>
        [InjectOptional] MusicPlayer musicPlayer;
        [InjectOptional] SfxPlayer sfxPlayer;
        [InjectOptional] GameManager gameManager;
        /// <summary>
        /// Setup reads this, so SetShowCreditsAndHelpButtons must be called before Open to take
        /// effect.
        /// </summary>
        [SerializeField] bool showCreditsAndHelpButtons;

        public void Awake()
        {
            // BuildManifest returns null when the asset is absent, and Setup then assigns null to
            // the info text.
            buildInfo = BuildManifest();
        }

        public override void Setup()
        {
            dialogView.Info.text = buildInfo;
            // Values are assigned before the handlers are re-added below.
            dialogView.MusicSlider.value = userSettings.MusicVolume;
            dialogView.SfxSlider.value = userSettings.SfxVolume;
            dialogView.EnablePinchZoom.isOn = userSettings.IsPinchZoomEnabled;

            dialogView.MusicSlider.onValueChanged.RemoveAllListeners();
            dialogView.MusicSlider.onValueChanged.AddListener(OnMusicVolumeChanged);

            dialogView.SfxSlider.onValueChanged.RemoveAllListeners();
            dialogView.SfxSlider.onValueChanged.AddListener(OnSfxVolumeChanged);

            dialogView.ExitButton.onClick.RemoveAllListeners();
            dialogView.ExitButton.onClick.AddListener(OnExitButtonClicked);

            // Removing before adding leaves exactly one subscription however many times Setup
            // runs.
            dialogView.BeforeOpenEvent -= OnBeforeOpen;
            dialogView.BeforeOpenEvent += OnBeforeOpen;

            // Only the credits button is touched here, and only toward hidden.
            if (!showCreditsAndHelpButtons)
            {
                dialogView.CreditsButton.gameObject.SetActive(false);
            }
        }

        /// <summary>
        /// //READ THE CONTENTS OF BUILDMANIFEST AND SHOW THE DETAILS ON THE OPTIONS DIALOG
        /// </summary>
        public static string BuildManifest()
        {
            // The asset must be a JSON object of string values with "version" and "buildTime"
            // keys, or the indexers below throw KeyNotFoundException. For example, version "1.2"
            // and buildTime "b7" give "v 1.2 built b7 Unity " followed by the engine version.
            TextAsset buildmanifest = Resources.Load<TextAsset>("buildmanifest");

            if (buildmanifest != null)
            {
                var buildData = JsonConvert.DeserializeObject<Dictionary<string, string>>(buildmanifest.text);

                string version = buildData["version"];
                string buildTime = buildData["buildTime"];
                return string.Format("v {0} built {1} Unity {2}", version, buildTime, Application.unityVersion); ;
            }

            return null;
        }

        private void OnBeforeOpen(UIManager uiManager)
        {
            // It unhooks itself, so the language list is rebuilt once per Setup rather than on
            // every open.
            dialogView.BeforeOpenEvent -= OnBeforeOpen;

            string region = I2.Loc.LocalizationManager.CurrentRegion;
            string regionCode = I2.Loc.LocalizationManager.CurrentRegionCode;
            string languageCode = I2.Loc.LocalizationManager.CurrentLanguageCode;

            Debug.LogFormat("region {0} regionCode {1} languageCode {2}", region, regionCode, languageCode);

            // The list is filled before selecting the current code, so the selection has entries
            // to match.
            dialogView.SetupLanguages();
            dialogView.SetSelectedLanguageInfo(languageCode);
        }

        public DialogOptions SetShowCreditsAndHelpButtons(bool isShown)
        {
            showCreditsAndHelpButtons = isShown;
            return this;
        }

        private void OnExitButtonClicked()
        {
            // The volumes are already in userSettings from the slider handlers, but they reach
            // storage only through the Save call here.
            LanguageInfo languageInfo = dialogView.GetSelectedLanguageInfo();
            //set current language code
            I2.Loc.LocalizationManager.CurrentLanguageCode = languageInfo.Code;

            Debug.LogFormat("LocalizationManager.CurrentLanguageCode {0}", I2.Loc.LocalizationManager.CurrentLanguageCode);

            userSettings.IsPinchZoomEnabled = dialogView.EnablePinchZoom.isOn;
            userSettings.Save(playerProfiles.GetPlayerProfileDataPath());
        }

        private void OnSfxVolumeChanged(float volume)
        {
            // The raw slider value is stored, while the player gets its ConvertToDb result.
            userSettings.SfxVolume = volume;

            if (sfxPlayer != null)
                sfxPlayer.SetVolume(userSettings.ConvertToDb(volume));
        }

        private void OnMusicVolumeChanged(float volume)
        {
            userSettings.MusicVolume = volume;

            if (musicPlayer != null)
                musicPlayer.SetVolume(userSettings.ConvertToDb(volume));
        }
    }
}

using UnityEngine;

namespace RoadTrip2017.Controllers
{
    /// <summary>
    /// Settings dialog: build info, the audio and video dialogs, and the language pager. The
    /// language is applied and the settings saved only on Apply; Cancel changes nothing.
    /// </summary>
    public class DialogSettings : DialogBase<DialogSettings, Views.DialogSettings>
    {
        [SerializeField] private DialogSettingsAudio dialogSettingsAudio;
        [SerializeField] private DialogSettingsVideo dialogSettingsVideo;

        private bool isVideoSettingsHidden;

        public override DialogSettings Load()
        {
            isVideoSettingsHidden = false;
            return base.Load();
        }

        /// <summary>
        /// Hides the video button of the loaded dialog, so call it after Load.
        /// </summary>
        public DialogSettings HideVideoSettings()
        {
            isVideoSettingsHidden = true;
            return this;
        }

        public override void Setup()
        {
            dialogView.Info.text = DialogOptions.BuildManifest();
            dialogView.VideoButton.gameObject.SetActive(!isVideoSettingsHidden);

            dialogView.AudioButton.onClick.RemoveAllListeners();
            dialogView.AudioButton.onClick.AddListener(OnAudioButtonClicked);

            dialogView.VideoButton.onClick.RemoveAllListeners();
            dialogView.VideoButton.onClick.AddListener(OnVideoButtonClicked);

            dialogView.ApplyButton.onClick.RemoveAllListeners();
            dialogView.ApplyButton.onClick.AddListener(OnApplyButtonClicked);

            dialogView.CancelButton.onClick.RemoveAllListeners();
            dialogView.CancelButton.onClick.AddListener(dialogView.Close);

            dialogView.SetupLanguages();
            dialogView.SetSelectedLanguageInfo(I2.Loc.LocalizationManager.CurrentLanguageCode);
        }

        private void OnAudioButtonClicked()
        {
            dialogSettingsAudio.Load();
            dialogSettingsAudio.Open();
        }

        private void OnVideoButtonClicked()
        {
            dialogSettingsVideo.Load();
            dialogSettingsVideo.Open();
        }

        private void OnApplyButtonClicked()
        {
            var languageInfo = dialogView.GetSelectedLanguageInfo();
            I2.Loc.LocalizationManager.CurrentLanguageCode = languageInfo.Code;
            Debug.LogFormat("LocalizationManager.CurrentLanguageCode {0}", I2.Loc.LocalizationManager.CurrentLanguageCode);

            userSettings.Save(playerProfiles.GetPlayerProfileDataPath());
            dialogView.Close();
        }
    }
}

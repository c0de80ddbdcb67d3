/*
 * Help dialog that pages through its view with Prev and Next buttons and records in the player
 * profile that it has been shown once.
 */
using UnityEngine;
using I2.Loc;

namespace RoadTrip2017.Controllers
{
    public class DialogHelp : DialogBase<DialogHelp, Views.DialogHelp>
    {
        public bool GetCanShow()
        {
            // The flag is stored under the prefab's name, so dialogs created from the same prefab
            // share it.
            return !userSettings.GetIsFirstTimeDialogOpened(dialogPrefab.name);
        }
        public void SetIsShown()
        {
            // Marks the dialog as shown and writes the settings to the profile path straight away.
            userSettings.SetIsFirstTimeDialogOpened(dialogPrefab.name);
            userSettings.Save(playerProfiles.GetPlayerProfileDataPath());
        }

        public override void Setup()
        {
            // Existing listeners are removed first, so repeated Setup calls do not add a second
            // handler to each button.
            dialogView.PrevButton.onClick.RemoveAllListeners();
            dialogView.PrevButton.onClick.AddListener(OnPrevButtonClicked);
            dialogView.NextButton.onClick.RemoveAllListeners();
            dialogView.NextButton.onClick.AddListener(OnNextButtonClicked);
        }

        private void OnNextButtonClicked()
        {
            dialogView.GotoNext();
        }

        private void OnPrevButtonClicked()
        {
            dialogView.GotoPrev();
        }
    }
}

/*
 * Dialog offering to restart a scene's levels. It shows a special-item count in its view and fills
 * its title and top labels from localized templates that include the scene name.
 */
using I2.Loc;
using RoadTrip2017.Game;
using RoadTrip2017.User;
using RoadTrip2017.Views;
using UnityEngine;
using UnityEngine.Events;

namespace RoadTrip2017.Controllers
{
    public class DialogRestartSceneLevels : DialogBase<DialogRestartSceneLevels, Views.DialogRestartSceneLevels>
    {
        public int SpecialItemCount { get; set; }

        public override void Setup()
        {
            // SpecialItemCount must be set before Setup runs, because Setup reads it; if it is
            // never set, the view is given 0.
            dialogView.ShowSpecialItems(SpecialItemCount);
        }

        public DialogRestartSceneLevels SetSceneName(string localizedSceneName)
        {
            dialogView.TitleLabel.text = string.Format(ScriptLocalization.Get("RESTARTSCENELEVELS_TITLE"), localizedSceneName);
            dialogView.TopLabel.text = string.Format(ScriptLocalization.Get("RESTARTSCENELEVELS_TOP"), localizedSceneName);
            return this;
        }
    }
}

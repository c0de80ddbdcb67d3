/*
 * Dialog announcing that bonus levels are unlocked for a scene. Setup does nothing; SetSceneName
 * fills the top label from a localized template and returns the dialog so calls can be chained.
 */
using I2.Loc;
using RoadTrip2017.Views;
namespace RoadTrip2017.Controllers
{
    public class DialogBonusSceneLevelsUnlocked : DialogBase<DialogBonusSceneLevelsUnlocked, Views.DialogBonusSceneLevelsUnlocked>
    {
        #region IDialog implementation

        public override void Setup()
        {
        }

        public DialogBonusSceneLevelsUnlocked SetSceneName(string localizedSceneName)
        {
            dialogView.TopLabel.text = string.Format(ScriptLocalization.Get("BONUSSCENELEVELSUNLOCKED"), localizedSceneName);
            return this;
        }

        #endregion
    }
}

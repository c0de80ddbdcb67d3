/*
 * Dialog that exposes its continue button and top label so other code can wire the button and set
 * the text. It adds no behaviour of its own.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace RoadTrip2017.Views
{
    public class DialogBonusSceneLevelsUnlocked : Dialog
    {
        [SerializeField]
        private Button continueButton;

        [SerializeField]
        private TextMeshProUGUI topLabel;

        public Button ContinueButton
        {
            get { return continueButton; }
        }

        public TextMeshProUGUI TopLabel
        {
            get { return topLabel; }
        }
    }
}

using TMPro;
using UnityEngine;
using UnityEngine.UI;


namespace RoadTrip2017.Views
{
    /// <summary>
    /// Overlay for the spot-the-difference game, adding the hint button and the count of differences
    /// left to the shared display.
    /// </summary>
    public class SpotTheDifference : MiniGameBase
    {
        [SerializeField]
        private Button hintButton;

        [SerializeField]
        private TextMeshProUGUI remain;


        private Vector3 remainScale;


        public Button HintButton { get { return hintButton; } }

        public TextMeshProUGUI Remain { get { return remain; } }


        /// <summary>
        /// The scale is captured once at rest so later punches can restore it instead of a mid-punch
        /// scale.
        /// </summary>
        public void Start()
        {
            remainScale = remain.GetComponent<RectTransform>().localScale;
        }


        /// <summary>
        /// Shows the differences still to find on the screen.
        /// </summary>
        public void ShowRemain(int count, bool showPunch = false)
        {
            remain.text = string.Format("{0:N0}", count);

            if (showPunch)
            {
                PunchText(remain, remainScale);
            }
        }
    }
}

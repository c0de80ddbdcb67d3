/*
 * Dialog offering to restart a scene's levels. It exposes its continue button and labels, and
 * shows one shield image for each special item.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using System.Collections.Generic;

namespace RoadTrip2017.Views
{
    public class DialogRestartSceneLevels : Dialog
    {
        [SerializeField]
        private TextMeshProUGUI titleLabel;

        [SerializeField]
        private TextMeshProUGUI topLabel;

        [SerializeField]
        private Button continueButton;

        [SerializeField]
        private List<Image> shields;

        public Button ContinueButton
        {
            get { return continueButton; }
        }

        public TextMeshProUGUI TitleLabel
        {
            get { return titleLabel; }
        }

        public TextMeshProUGUI TopLabel
        {
            get { return topLabel; }
        }

        /// <summary>
        /// Shows the first specialItemCount shields and hides the rest. For example, with 5 shields
        /// and a count of 3, shields 0–2 are shown and 3–4 are hidden. A count of 0 or below hides
        /// all of them.
        /// </summary>
        public void ShowSpecialItems(int specialItemCount)
        {
            for (var i = 0; i < shields.Count; i++)
            {
                var image = shields[i];
                image.gameObject.SetActive(i < specialItemCount);
            }
        }
    }
}

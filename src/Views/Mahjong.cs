/*
 * Adds the available-match and remaining-tile counters to the mini-game HUD, with an optional
 * punch on each update. Start records each label's resting scale. Later punches through the
 * inherited PunchText reset to that scale, so Start must run before the first punched update.
 */
using DG.Tweening;
using TMPro;
using UnityEngine;
using UnityEngine.UI;


namespace RoadTrip2017.Views
{
    public class Mahjong : MiniGameBase
    {
        [SerializeField]
        private Button hintButton;

        [SerializeField]
        private TextMeshProUGUI availableMatches;

        [SerializeField]
        private TextMeshProUGUI tilesRemaining;


        /// <summary>
        /// These are resting scales captured in Start. Passing them to PunchText means a punch that
        /// interrupts another starts from normal size, not a mid-punch size.
        /// </summary>
        private Vector3 matchesScale;
        private Vector3 tilesScale;


        public TextMeshProUGUI AvailableMatches { get { return availableMatches; } }

        public TextMeshProUGUI TilesRemaining { get { return tilesRemaining; } }

        public Button HintButton { get { return hintButton; } }


        public void Start()
        {
            scoreLabelScale = scoreCounter.GetComponent<RectTransform>().localScale;
            matchesScale = availableMatches.GetComponent<RectTransform>().localScale;
            tilesScale = tilesRemaining.GetComponent<RectTransform>().localScale;
        }


        /// <summary>
        /// Shows the remaining matches on the screen.
        /// </summary>
        public void ShowMatches(int numMatches, bool showPunch = false)
        {
            // N0 prints no decimals and uses the current culture's group separator, so 1234 shows
            // as 1,234 in English cultures.
            availableMatches.text = string.Format("{0:N0}", numMatches);

            if (showPunch)
            {
                PunchText(availableMatches, matchesScale);
            }
        }


        /// <summary>
        /// Shows the remaining tiles on the screen.
        /// </summary>
        public void ShowTilesRemain(int numTiles, bool showPunch = false)
        {
            tilesRemaining.text = string.Format("{0:N0}", numTiles);

            if (showPunch)
            {
                // The punch follows the text change, so the new value is what animates.
                PunchText(tilesRemaining, tilesScale);
            }
        }
    }
}

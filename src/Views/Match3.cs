/*
 * Adds target and moves counters to the mini-game HUD. Start records the score and target labels'
 * resting scales so the inherited PunchText can restore them, so it must run before any punched
 * update. The two ShowMoves overloads split the work: one sets the moves text, the other shows or
 * hides the counter together with its label.
 */
using DG.Tweening;
using TMPro;
using UnityEngine;
using UnityEngine.UI;


namespace RoadTrip2017.Views
{
    public class Match3 : MiniGameBase
    {
        [SerializeField]
        private TextMeshProUGUI targetCounter;

        [SerializeField]
        private TextMeshProUGUI targetLabel;

        [SerializeField]
        private TextMeshProUGUI movesCounter;

        [SerializeField]
        private TextMeshProUGUI movesLabel;

        [SerializeField]
        private Image targetImage;


        /// <summary>
        /// This is the target counter's resting scale from Start, restored after each punch.
        /// </summary>
        private Vector3 targetCounterScale;


        public TextMeshProUGUI TargetCounter { get { return targetCounter; } }

        public TextMeshProUGUI MovesCounter { get { return movesCounter; } }

        public TextMeshProUGUI TargetLabel { get { return targetLabel; } }

        public Image TargetImage { get { return targetImage; } }


        public void Start()
        {
            scoreLabelScale = scoreCounter.GetComponent<RectTransform>().localScale;
            targetCounterScale = targetCounter.GetComponent<RectTransform>().localScale;
        }


        /// <summary>
        /// Displays the moves left.
        /// </summary>
        public void ShowMoves(int numMoves)
        {
            // Plain formatting with no group separators, unlike the N0 score and Mahjong counters,
            // so 1234 shows as 1234.
            movesCounter.text = string.Format("{0}", numMoves);
        }


        /// <summary>
        /// Displays the target of the level.
        /// </summary>
        public void ShowTarget(string text, bool showPunch = false)
        {
            // The caller supplies the finished text, so any formatting is its job.
            targetCounter.text = text;

            if (showPunch)
            {
                PunchText(targetCounter, targetCounterScale);
            }
        }


        /// <summary>
        /// Toggles the Moves counter between on and off.
        /// </summary>
        public void ShowMoves(bool showNumMoves)
        {
            // This only toggles visibility and never changes the number. The counter and its label
            // always share one state.
            movesCounter.gameObject.SetActive(showNumMoves);
            movesLabel.gameObject.SetActive(showNumMoves);
        }
    }
}

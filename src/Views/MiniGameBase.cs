using DG.Tweening;
using TMPro;
using UnityEngine;
using UnityEngine.UI;


namespace RoadTrip2017.Views
{
    /// <summary>
    /// Shared overlay for the mini-games: fades, skip timer and an animated score counter.
    /// </summary>
    public class MiniGameBase : MonoBehaviour
    {
        [SerializeField]
        private CanvasGroup canvasGroup;

        [SerializeField]
        private TextMeshProUGUI titleText;

        [SerializeField]
        private TextMeshProUGUI goalText;

        [SerializeField]
        protected TextMeshProUGUI scoreCounter;

        [SerializeField]
        private Image disabled;

        [SerializeField]
        private Image overlay;

        [SerializeField]
        private Button optionsButton;

        [SerializeField]
        private Button skipButton;

        [SerializeField]
        private Vector3 punchScale;

        [SerializeField, Range(0, 1)]
        private float punchDuration;

        [SerializeField, Range(0, 1)]
        private float scoreDuration;


        private Tweener tweener;

        private int currentScore;

        // This contains the size of the score label for punch purposes.
        // When punching, reset this value so don't go too small.
        protected Vector3 scoreLabelScale;


        public Button OptionsButton { get { return optionsButton; } }

        public Button SkipButton { get { return skipButton; } }

        public Image Overlay { get { return overlay; } }

        public TextMeshProUGUI TitleText { get { return titleText; } }

        public TextMeshProUGUI GoalText { get { return goalText; } }

        public virtual bool IsInteractable
        {
            get { return canvasGroup.interactable; }
            set { canvasGroup.interactable = value; }
        }

        public TextMeshProUGUI ScoreCounter { get { return scoreCounter; } }


        /// <summary>
        /// Displays the timer of the skip button by filling it's background.
        /// </summary>
        public Tweener StartSkipTimer(float duration)
        {
            // The fill drains from its current amount to 0, so it must be refilled before reuse.
            return disabled.DOFillAmount(0, duration);
        }


        /// <summary>
        /// Fades in the scene, for animating at start time.
        /// </summary>
        public Tweener FadeIn(float duration)
        {
            overlay.gameObject.SetActive(true);
            overlay.color = Color.black;
            // The overlay is forced to black and fully opaque before fading, so it always starts
            // as a full cover.
            return overlay.DOFade(0, duration).ChangeStartValue(Color.black);
        }


        /// <summary>
        /// Fades out the scene.
        /// </summary>
        public Tweener FadeOut(float duration)
        {
            overlay.gameObject.SetActive(true);
            // Keeps the overlay's current color; only alpha animates from 0 to 1.
            var color = overlay.color;
            color.a = 0f;
            return overlay.DOFade(1, duration).ChangeStartValue(color);
        }


        /// <summary>
        /// Animates the text.
        /// </summary>
        protected void PunchText(TextMeshProUGUI text, Vector3 localScale)
        {
            var rect = text.GetComponent<RectTransform>();

            // Scale is reset before punching so overlapping punches don't start from an already
            // enlarged size.
            rect.localScale = localScale;
            rect.DOPunchScale(punchScale, punchDuration).OnComplete(() =>
            {
                // Make sure the scale is back to normal, because the punch can be small.
                rect.localScale = localScale;
            });
        }


        /// <summary>
        /// Show a new score.
        /// </summary>
        public void ShowScore(int newScore, bool showPunch)
        {
            // Immediately update score's variable.
            int displayScore = currentScore;
            // The stored score jumps at once; only the display counts up, starting from the
            // previous value.
            currentScore = newScore;

            // If the label's tween is playing, then kill it.
            if (tweener != null && tweener.IsPlaying())
            {
                // Killing the old tween prevents two counters writing the label; the new one
                // starts from the last target, not the shown value.
                tweener.Kill();
            }

            // Start the tween of the numbers.
            tweener = DOTween.To(() => displayScore, x => displayScore = x, newScore, scoreDuration).SetEase(Ease.Linear)

                // As the tween is moving up, update the score label.
                .OnUpdate(() =>
                {
                    // Fires every frame, so the label follows the counting value with the same
                    // number format.
                    ShowScore(displayScore);
                })

                // Once the tween is finished, show punch if required.
                .OnComplete(() =>
                {
                    if (showPunch)
                    {
                        // Make the score punch.
                        PunchText(scoreCounter, scoreLabelScale);
                    }
                })
            ;
        }


        public void ShowScore(int displayScore)
        {
            // Formatted with group separators, e.g. 12500 shows as "12,500" in an English culture.
            scoreCounter.text = string.Format("{0:N0}", displayScore);
        }
    }
}

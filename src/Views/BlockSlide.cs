using DG.Tweening;

using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace RoadTrip2017.Views
{
    /// <summary>
    /// Puzzle screen view that shows the move count, a hint button, a restart button and a light
    /// that marks the exit.
    /// </summary>
    public class BlockSlide : MiniGameBase
    {
        [SerializeField]
        private TextMeshProUGUI movesCount;

        [SerializeField]
        private Button hintButton;

        [SerializeField]
        private Button restartButton;

        [SerializeField]
        private Image lightImage;

        [SerializeField]
        [Range(0, 1)]
        private float fadeDuration;

        public Button RestartButton
        {
            get { return restartButton; }
        }

        public Button HintButton
        {
            get { return hintButton; }
        }

        public Image LightImage
        {
            get { return lightImage; }
        }

        public void ShowMoves(int count)
        {
            // N0 adds group separators and no decimals, so 12345 shows as "12,345" in an English
            // culture.
            movesCount.text = string.Format("{0:N0}", count);
        }

        /// <summary>
        /// Opening activates the light before fading it up from 0. Closing fades it down from 1 and
        /// deactivates it only when the tween ends. ChangeStartValue makes each fade start from a
        /// fixed alpha, not the current one; the fade tweens the colour, so it takes a colour.
        /// A fade still running is killed first, so a closing one cannot hide a reopened light.
        /// </summary>
        public void ShowExitOpen(bool isOpen)
        {
            lightImage.DOKill();
            var color = lightImage.color;
            if (isOpen)
            {
                lightImage.gameObject.SetActive(true);
                color.a = 0f;
                lightImage
                    .DOFade(1, fadeDuration)
                    .ChangeStartValue(color);
            }
            else
            {
                color.a = 1f;
                lightImage
                    .DOFade(0, fadeDuration)
                    .ChangeStartValue(color)
                    .OnComplete(() => lightImage.gameObject.SetActive(false));
            }
        }
    }
}

/*
 * Fades the level-complete panel in and then, after a pause, fades in its continue button. It
 * keeps the panel non-interactive until both fades finish. The continue button is wired to the
 * inherited Close.
 */
using DG.Tweening;
using RoadTrip2017.UI;
using UnityEngine;
using UnityEngine.UI;


namespace RoadTrip2017.Views
{
    public class LevelComplete : UIManager
    {

        [SerializeField]
        private Button continueButton;

        [SerializeField]
        private CanvasGroup buttonCanvasGroup;

        [SerializeField, Range(0, 1)]
        private float fadeIn;

        [SerializeField, Range(0, 1)]
        private float delay;

        public void Start()
        {
            // Start the canvas group with an alpha of 0.
            canvasGroup.alpha = 0;
            buttonCanvasGroup.alpha = 0;

            // This is set back to true only by the sequence's OnComplete. For example, with
            // duration 0.5, delay 0.2 and fadeIn 0.3, input stays off for 1.0 s.
            IsInteractable = false;

            // Animate in.
            var sequence = DOTween.Sequence();
            sequence.Append(canvasGroup.DOFade(1, duration));
            sequence.AppendInterval(delay);
            sequence.Append(buttonCanvasGroup.DOFade(1, fadeIn));
            sequence.OnComplete(() =>
            {
                IsInteractable = true;
            });

            // Setup the continue button to close the panel.
            continueButton.onClick.RemoveAllListeners();
            // Removing earlier runtime listeners first means Close is registered only once even if
            // Start runs again.
            continueButton.onClick.AddListener(Close);
        }

    }
}

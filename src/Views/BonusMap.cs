/*
 * Bonus map screen view that gives other code its navigation buttons and scroll view and fades in
 * from black when it starts. While the fade runs, the screen is not interactable.
 */
using DG.Tweening;

using RoadTrip2017.UI;
using UnityEngine;
using UnityEngine.UI;

namespace RoadTrip2017.Views
{
    public class BonusMap : UIManager
    {

        [SerializeField]
        private RectTransform scrollRectRectTransform;

        [SerializeField]
        private ScrollRect scrollRect;

        [SerializeField]
        private Button optionsButton;

        [SerializeField]
        private Button homeButton;

        [SerializeField]
        private Button prevButton;

        [SerializeField]
        private Button nextButton;

        [SerializeField]
        private Image shade;

        [SerializeField]
        [Range(0,5)]
        private float fadeInDuration;

        public Button OptionsButton
        {
            get { return optionsButton; }
        }

        public Button HomeButton
        {
            get { return homeButton; }
        }

        public Button PrevButton
        {
            get { return prevButton; }
        }

        public Button NextButton
        {
            get { return nextButton; }
        }

        /// <summary>
        /// Returns the scroll rect's current content on each call, not a cached reference.
        /// </summary>
        public RectTransform Content
        {
            get { return scrollRect.content; }
        }

        public RectTransform ScrollRectRectTransform
        {
            get { return scrollRectRectTransform; }
        }

        public ScrollRect Scroller
        {
            get { return scrollRect; }
        }

        /// <summary>
        /// Setting the colour to black first brings the shade's alpha back to 1, so the fade always
        /// starts fully covered. IsInteractable stays false for the whole fadeInDuration. Only the
        /// tween's completion hides the shade and turns interaction back on.
        /// </summary>
        public void Start()
        {
            IsInteractable = false;
            shade.gameObject.SetActive(true);
            shade.color = Color.black;
            shade
                .DOFade(0, fadeInDuration)
                .OnComplete(() =>
                {
                    shade.gameObject.SetActive(false);
                    IsInteractable = true;
                });
        }
    }
}

/*
 * Drives the map screen. On Start it either shows at once when a scene named splash is loaded, or
 * fades an opaque shade out and then enables input and raises FadeInCompleteEvent. It splits the
 * content's children into scroll-snap pages and jumps to the screen saved in the injected
 * UserSettings, and SetMapScreen writes the current screen back. UnlockBonusPuzzles animates or
 * instantly sets the bonus lock, label and button.
 */
using System;
using System.Collections.Generic;
using DG.Tweening;
using RoadTrip2017.UI;
using RoadTrip2017.User;
using TMPro;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Zenject;


namespace RoadTrip2017.Views
{
    public class Map : UIManager
    {
        [SerializeField]
        private Button buyButton;

        [SerializeField]
        private Button optionsButton;

        [SerializeField]
        private Button feedbackButton;

        [SerializeField]
        private Button helpButton;

        [SerializeField]
        private Button bonusButton;

        [SerializeField]
        private Button exitButton;

        [SerializeField]
        private TextMeshProUGUI feedbackLabel;

        [SerializeField]
        private TextMeshProUGUI bonusLabel;

        [SerializeField]
        private TextMeshProUGUI bonusCount;

        [SerializeField]
        private RectTransform content;

        [SerializeField]
        private ScrollRect scrollRect;

        [SerializeField]
        private HorizontalScrollSnap horizontalScrollSnap;

        [SerializeField]
        private Image shade;

        [SerializeField]
        private Image lockImage;

        [SerializeField]
        private Image progress;

        [SerializeField, Range(0, 5)]
        private float fadeInDuration;

        [SerializeField]
        private Vector3 punchScale;


        /// <summary>
        /// Supplied by Zenject. Start checks it for null before reading the saved screen, but
        /// SetMapScreen reads it directly, so it must be injected by then.
        /// </summary>
        [Inject]
        private UserSettings userSettings;


        public Button OptionsButton { get { return optionsButton; } }

        public Button ExitButton { get { return exitButton; } }

        public Button FeedbackButton { get { return feedbackButton; } }

        public Button HelpButton { get { return helpButton; } }

        public Button BonusButton { get { return bonusButton; } }

        public TextMeshProUGUI FeedbackLabel { get { return feedbackLabel; } }

        public TextMeshProUGUI BonusCount { get { return bonusCount; } }

        public RectTransform Content { get { return content; } }

        public Image Progress { get { return progress; } }

        public Button BuyButton { get { return buyButton; } }

        /// <summary>
        /// Only the setter is overridden and the getter is inherited. Turning the ScrollRect off
        /// too stops the map being dragged while locked.
        /// </summary>
        public override bool IsInteractable
        {
            set
            {
                scrollRect.enabled = value;
                base.IsInteractable = value;
            }
        }


        /// <summary>
        /// Called after the shade fades out on the map.
        /// </summary>
        public event Action FadeInCompleteEvent;


        public void Start()
        {
            // When no loaded scene has this name, isLoaded is false and the fade branch runs.
            var isSplashLoaded = SceneManager.GetSceneByName("splash").isLoaded;
            if (isSplashLoaded)
            {
                // Coming from the splash screen, show the map straight away.
                shade.gameObject.SetActive(false);
                IsInteractable = true;
            }
            else
            {
                // Otherwise fade the shade out before allowing interaction.
                IsInteractable = false;
                shade.gameObject.SetActive(true);
                // ChangeStartValue forces the fade to begin fully opaque whatever alpha the image
                // had; the fade tweens the colour, so it takes a colour.
                var color = shade.color;
                color.a = 1f;
                // When the fade ends, OnFadeInComplete hides the shade, enables input and raises
                // the event.
                shade.DOFade(0, fadeInDuration).ChangeStartValue(color).OnComplete(OnFadeInComplete);
            }

            if (horizontalScrollSnap != null)
            {
                // The page sizes come from the number of direct children of content. With seven
                // children the pages are 3, 2 and 2.
                horizontalScrollSnap.Setup(CalcPages(content.transform.childCount));
                if (userSettings != null)
                {
                    // The second argument is passed as true when restoring the saved screen.
                    horizontalScrollSnap.GotoScreen(userSettings.MapScreen, true);
                }
            }
        }


        /// <summary>
        /// Unlock the bonus puzzles.
        /// </summary>
        public void UnlockBonusPuzzles(bool isAnimated, bool isUnlocked)
        {
            // Only an animated unlock tweens. An animated relock, or any call with isAnimated
            // false, takes the instant branch.
            if (isAnimated && isUnlocked)
            {
                // First punch the lock.
                var sequence = DOTween.Sequence();
                // The punch runs from 0 to 0.5 s and the lock fade from 0.5 to 1.0 s. The label
                // fade is inserted at 0.5 s, so it runs alongside the lock fade.
                sequence.Append(lockImage.rectTransform.DOPunchScale(punchScale, 0.5f));

                // Fade away the lock.
                sequence.Append(lockImage.DOFade(0, 0.5f));

                // As the lock fades out, also fade out the bonus label.
                sequence.Insert(0.5f, bonusLabel.DOFade(0, 0.5f));

                sequence.OnComplete(() =>
                {
                    // Enable the button.
                    bonusLabel.gameObject.SetActive(false);
                    // The objects are hidden before their colours are restored to opaque white.
                    // The restore is never seen, and a later instant relock shows them fully
                    // visible.
                    lockImage.gameObject.SetActive(false);
                    bonusButton.interactable = true;

                    // Reset the colors back to white.
                    lockImage.color = Color.white;
                    bonusLabel.color = Color.white;
                });
            }
            else
            {
                // Locking shows the lock and label and disables the button; unlocking does the
                // reverse.
                lockImage.gameObject.SetActive(!isUnlocked);
                bonusLabel.gameObject.SetActive(!isUnlocked);
                bonusButton.interactable = isUnlocked;
            }
        }


        /// <summary>
        /// This is called when the shade has faded out.
        /// </summary>
        private void OnFadeInComplete()
        {
            shade.gameObject.SetActive(false);
            // Input is enabled before listeners are notified, so handlers see an interactive map.
            IsInteractable = true;
            OnFadeInCompleteEvent();
        }


        /// <summary>
        /// This is called when the map advances, to save the progress.
        /// </summary>
        public void SetMapScreen()
        {
            if (horizontalScrollSnap != null)
            {
                // This saves the scroll snap's current screen index so Start can jump back to it
                // next time.
                userSettings.MapScreen = horizontalScrollSnap.CurrentScreen();
            }
        }


        /// <summary>
        /// Splits count items into pages of at most three, turning a final 3+1 into 2+2. For 7:
        /// pageSize is 3, so 3 is added and 4 remain; count is 4, so pageSize becomes 2, then 2 and
        /// 2 are added, giving [3,2,2]. For 5 the result is [3,2], for 4 it is [2,2], and zero or
        /// less gives an empty list.
        /// </summary>
        private static List<int> CalcPages(int count)
        {
            var result = new List<int>();

            const int max = 3;
            var pageSize = Math.Min(max, count);

            while (count > 0)
            {
                if (count == 4)
                {
                    pageSize = 2;
                }

                result.Add(pageSize);
                count -= pageSize;
                // Shrinking to the remainder keeps the last page from exceeding the items left.
                if (count < pageSize)
                {
                    pageSize = count;
                }
            }

            return result;
        }

        protected virtual void OnFadeInCompleteEvent()
        {
            // Copying to a local keeps the delegate from becoming null between the check and the
            // call.
            var handler = FadeInCompleteEvent;
            if (handler != null)
            {
                handler();
            }
        }
    }
}

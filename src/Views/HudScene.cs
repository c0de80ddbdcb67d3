/*
 * Drives the in-game heads-up display. Start caches the labels' rest scales and the touchable
 * images; other code then pushes time, score, item and shield counts into it and reads its buttons
 * and lists through properties. ShowAnim picks between the word list and the silhouette list and
 * plays the matching enter animation. ShowScore counts the score label up and, when the count-up
 * ends, punches the label and plays the star animation on the same Animator. The punch helpers and
 * the touch test use values cached in Start, so Start must run before either is used.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using DG.Tweening;
using I2.Loc;
using RoadTrip2017.Game;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace RoadTrip2017.Views
{
    public class HudScene : MonoBehaviour
    {
        /// <summary>
        /// Animator state hashes are computed once per instance so Play calls avoid string lookups.
        /// </summary>
        private readonly int enterSilhouetteAnim = Animator.StringToHash("scene_enter_silhouette");
        private readonly int enterWordAnim = Animator.StringToHash("scene_enter_word");
        private readonly int starsAnim = Animator.StringToHash("scene_stars");
        /// <summary>
        /// Fetched lazily by ShowAnim or PunchStars, whichever runs first.
        /// </summary>
        private Animator anim;
        /// <summary>
        /// The running score count-up, kept so that a new score can stop it.
        /// </summary>
        private Tweener tweener;

        [SerializeField] private RectTransform clipRect;
        [SerializeField] private RectTransform clipRectSilhouette;
        [SerializeField] private ItemListWord itemListWord;
        [SerializeField] private ItemListSilhouette itemListSilhouette;
        [SerializeField] private Button hintButton;
        [SerializeField] private Image hintImage;
        [SerializeField] private Image shieldImage;
        [SerializeField] private Image checkmarkImage;
        [SerializeField] private Image disabledShieldImage;
        [SerializeField] private TextMeshProUGUI itemsLeftCountLabel;
        [SerializeField] private TextMeshProUGUI itemsLeftLabel;
        [SerializeField] private Button pauseButton;
        [SerializeField] private Vector3 punchScale;
        [SerializeField] [Range(0f, 1f)] private float punchDuration;
        [SerializeField] [Range(0f, 1f)] private float scoreDuration;
        [SerializeField] private TextMeshProUGUI scoreLabel;
        [SerializeField] private TextMeshProUGUI shieldLabel;
        [SerializeField] private TextMeshProUGUI timerLabel;
        [SerializeField] private TextMeshProUGUI silhouetteTimerLabel;

        /// <summary>
        /// Rest scales captured in Start; PunchText resets to these so repeated punches never
        /// drift.
        /// </summary>
        private Vector3 shieldLabelScale;
        private Vector3 scoreLabelScale;
        private Vector3 itemLabelScale;
        /// <summary>
        /// Last score target passed to ShowScore; the next count-up starts from it.
        /// </summary>
        private int currentScore;
        /// <summary>
        /// Raycast-target child images, filled in Start and scanned by GetIsTouched.
        /// </summary>
        private List<RectTransform> images;

        public event Action EnterAnimCompleteEvent;

        public TextMeshProUGUI ScoreLabel
        {
            get { return scoreLabel; }
        }

        public TextMeshProUGUI ShieldLabel
        {
            get { return shieldLabel; }
        }

        public Button HintButton
        {
            get { return hintButton; }
        }

        public Button PauseButton
        {
            get { return pauseButton; }
        }

        public Image HintImage
        {
            get { return hintImage; }
        }

        public RectTransform ClipRect
        {
            get { return clipRect; }
        }

        public RectTransform ClipRectSilhouette
        {
            get { return clipRectSilhouette; }
        }

        public Image ShieldImage
        {
            get { return shieldImage; }
        }

        public ItemListWord ItemListWord
        {
            get { return itemListWord; }
        }

        public ItemListSilhouette ItemListSilhouette
        {
            get { return itemListSilhouette; }
        }

        public Image CheckmarkImage
        {
            get { return checkmarkImage; }
        }

        public Image DisabledShieldImage
        {
            get { return disabledShieldImage; }
        }

        public void Start()
        {
            shieldLabelScale = shieldLabel.GetComponent<RectTransform>().localScale;
            scoreLabelScale = scoreLabel.GetComponent<RectTransform>().localScale;
            itemLabelScale = itemsLeftCountLabel.GetComponent<RectTransform>().localScale;

            // Only images that block raycasts count as HUD area for GetIsTouched.
            images = GetComponentsInChildren<Image>()
                .Where(image => image.raycastTarget)
                .Select(image => image.GetComponent<RectTransform>())
                .ToList();

            scoreLabel.text = "0";
        }

        public void SetupShield(GameMode gameMode, int numShieldsFound,
            int totalShields, bool canFindSpecialItem)
        {
            // With 2 of 3 shields found the count label shows; at 3 of 3 the checkmark replaces
            // it; above the total neither shows, and both need canFindSpecialItem.
            shieldLabel.gameObject.SetActive(canFindSpecialItem && numShieldsFound < totalShields);
            checkmarkImage.gameObject.SetActive(canFindSpecialItem && numShieldsFound == totalShields);
            shieldImage.gameObject.SetActive(canFindSpecialItem);
            // Exactly one of the enabled or disabled shield images is shown.
            disabledShieldImage.gameObject.SetActive(!canFindSpecialItem);
        }

        public void ShowAnim(GameMode gameMode)
        {
            var sceneMode = gameMode.GetSceneMode(SceneMode.Word);
            // Only the list matching the scene mode stays active.
            itemListWord.gameObject.SetActive(sceneMode == SceneMode.Word);
            itemListSilhouette.gameObject.SetActive(sceneMode == SceneMode.Silhouette);

            if (anim == null)
            {
                anim = GetComponent<Animator>();
            }

            anim.Play(sceneMode == SceneMode.Word ? enterWordAnim : enterSilhouetteAnim);
        }

        public bool GetIsTouched(Vector3 point)
        {
            // Returns true as soon as any cached image contains the screen point, tested against
            // the main camera; images stays null until Start has run.
            for (var i = 0; i < images.Count; i++)
            {
                if (RectTransformUtility.RectangleContainsScreenPoint(images[i], point, Camera.main))
                {
                    return true;
                }
            }

            return false;
        }

        public void ShowTime(int min, int sec, bool isWordList)
        {
            if (isWordList)
            {
                // D2 pads to two digits, so 3 minutes 5 seconds shows as 03:05.
                timerLabel.text = string.Format("{0:D2}:{1:D2}", min, sec);
            }
            else
            {
                silhouetteTimerLabel.text = string.Format("{0:D2}:{1:D2}", min, sec);
            }
        }

        public void ShowScore(int newScore)
        {
            // The count-up starts from the previous target, not from a value shown mid-tween: if a
            // tween from 0 to 100 is cut at 40 by a call with 150, the new tween runs from 100 to
            // 150.
            var displayScore = currentScore;
            currentScore = newScore;

            if (tweener != null && tweener.IsPlaying())
            {
                // Killing without completing skips the old OnComplete, so an interrupted count-up
                // does not punch.
                tweener.Kill(false);
            }

            tweener = DOTween.To(() => displayScore, (x) => displayScore = x, newScore, scoreDuration)
                .SetEase(Ease.Linear).OnUpdate(() =>
                {
                    // N0 prints the integer with culture group separators and no decimals.
                    scoreLabel.text = string.Format("{0:N0}", displayScore);
                }).OnComplete(() =>
                {
                    PunchText(scoreLabel, scoreLabelScale);
                    PunchStars();
                });
        }

        public void ShowItemCount(int itemCount, bool showPunch = true)
        {
            // Two-digit padding, so 7 shows as 07.
            itemsLeftCountLabel.text = string.Format("{0:00}", itemCount);

            if (showPunch)
            {
                PunchText(itemsLeftCountLabel, itemLabelScale);
            }

            // Only a count of exactly 1 takes the singular term; 0 uses the plural.
            itemsLeftLabel.text = itemCount == 1 ? ScriptLocalization.Get("ITEMLEFT") : ScriptLocalization.Get("ITEMSLEFT");
        }

        public void ShowShieldCount(int count, bool showPunch = true)
        {
            shieldLabel.text = string.Format("{0:N0}", count);

            if (showPunch)
            {
                PunchText(shieldLabel, shieldLabelScale);
            }
        }

        private void PunchStars()
        {
            if (anim == null)
            {
                anim = GetComponent<Animator>();
            }

            anim.Play(starsAnim);
        }

        private void PunchText(TextMeshProUGUI text, Vector3 localScale)
        {
            var rectTransform = text.GetComponent<RectTransform>();
            // Restarting from the rest scale keeps a punch that interrupts another from stacking
            // on top of it.
            rectTransform.localScale = localScale;
            // One vibration with full elasticity; the completion callback sets the rest scale
            // again once the punch ends.
            rectTransform.DOPunchScale(punchScale, punchDuration, 1, 1f).OnComplete(() => { rectTransform.localScale = localScale; });
        }

        protected virtual void OnEnterAnimCompleteEvent()
        {
            // Copying to a local keeps an unsubscribe between the null check and the call from
            // leaving a null delegate.
            var handler = EnterAnimCompleteEvent;
            if (handler != null)
            {
                handler();
            }
        }

        public void SetInteractable(bool isInteractable)
        {
            // Needs a CanvasGroup on the same object; its interactable flag applies to the
            // selectables beneath it.
            GetComponent<CanvasGroup>().interactable = isInteractable;
        }
    }
}

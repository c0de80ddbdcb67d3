/*
 * Holds the serialized parts of a scene entry for other code to fill in. SetIsLocked switches
 * between the locked view and the play button. SetShieldCount shows either the count or a
 * checkmark once every special item is collected.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;


namespace RoadTrip2017.Views
{
    public class SceneButton : MonoBehaviour
    {
        [SerializeField]
        private Image thumbnail;

        [SerializeField]
        private Image checkmark;

        [SerializeField]
        private Image disabled;

        [SerializeField]
        private Image lockImage;

        [SerializeField]
        private Image modeImage;

        [SerializeField]
        private TextMeshProUGUI shieldCount;

        [SerializeField]
        private TextMeshProUGUI sceneName;

        [SerializeField]
        private Button playButton;


        public Image Thumbnail { get { return thumbnail; } }

        public Image Checkmark { get { return checkmark; } }

        public TextMeshProUGUI ShieldCount { get { return shieldCount; } }

        public Button PlayButton { get { return playButton; } }

        public Image Disabled { get { return disabled; } }

        public Image LockImage { get { return lockImage; } }

        public TextMeshProUGUI SceneName { get { return sceneName; } }

        public Image ModeImage { get { return modeImage; } }


        /// <summary>
        /// Locked shows the lock and the disabled overlay and hides the play button; unlocked does
        /// the opposite.
        /// </summary>
        public void SetIsLocked(bool isLocked)
        {
            lockImage.gameObject.SetActive(isLocked);
            disabled.gameObject.SetActive(isLocked);
            playButton.gameObject.SetActive(!isLocked);
        }


        public void SetShieldCount(int count, int maxSpecialItems)
        {
            shieldCount.text = count.ToString();
            // Only exact equality counts as complete. With a maximum of 3, a count of 3 shows the
            // checkmark and a count of 2 shows "2". A count above the maximum shows the number,
            // not the checkmark.
            var isComplete = maxSpecialItems == count;
            shieldCount.gameObject.SetActive(!isComplete);
            checkmark.gameObject.SetActive(isComplete);
        }
    }
}

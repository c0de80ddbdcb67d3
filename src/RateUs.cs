using RoadTrip2017.Controllers;
using System;
using UnityEngine;

namespace RoadTrip2017
{
    /// <summary>
    /// Decides when to show the store rating dialog, keeping launch count, reference date, opt-out
    /// and last rated version in PlayerPrefs under "rateus.*" keys.
    /// </summary>
    public class RateUs : MonoBehaviour
    {
        private static readonly ILogger log = Debug.unityLogger;

        [SerializeField]
        private string iOSAppId;
        [SerializeField]
        private string macOSAppId;
        [SerializeField]
        private string windows10AppId;
        [SerializeField]
        private int minLaunches;
        [SerializeField]
        private int minDays;
        [SerializeField]
        private int askLaterDays;
        [SerializeField]
        private DialogRateUs dialogRateUs;

        /// <summary>
        /// Stored as an int through SetBool, so a missing key reads as false and the prompt stays
        /// enabled.
        /// </summary>
        static bool IsDisabled
        {
            get { return GetBool("rateus.disabled"); }
            set { SetBool("rateus.disabled", value); }
        }

        /// <summary>
        /// Prompts when the check for the moment passes: the launch check from launch, else the
        /// day check; never right after a skipped puzzle.
        /// </summary>
        public void AskForReview(bool isFromLaunch, bool isPuzzleSkipped = false)
        {
            var shouldAsk = isFromLaunch ? ShouldAskForReviewAtLaunch() : ShouldAskForReview();
            if (shouldAsk && !isPuzzleSkipped)
            {
                PromptForReview();
            }
        }

        public void PromptForReview()
        {
            dialogRateUs.Load();
            // The close handler must be attached before Open so the player's choice is recorded;
            // closing with any other result changes nothing.
            dialogRateUs.OnClose((dialog) =>
            {
                if (dialog.Result == DialogRateUs.RateUsResult.Yes)
                {
                    RequestReview();
                }
                else if (dialog.Result == DialogRateUs.RateUsResult.Later)
                {
                    RemindLater();
                }
                else if (dialog.Result == DialogRateUs.RateUsResult.No)
                {
                    IsDisabled = true;
                }
            });
            dialogRateUs.Open();

        }

        /// <summary>
        /// Unlike the launch check, this ignores the launch count and, on first call, only records
        /// today's date and returns false.
        /// </summary>
        public bool ShouldAskForReview()
        {
            if (IsDisabled)
            {
                return false;
            }

            if (!GetPassesVersion())
            {
                return false;
            }

            if (!GetPassesMinDays())
            {
                return false;
            }

            return true;
        }

        public bool ShouldAskForReviewAtLaunch()
        {
            if (IsDisabled)
            {
                return false;
            }

            if (!GetPassesVersion())
            {
                return false;
            }

            // Incrementing here means every call counts as a launch, so call this once per
            // start-up.
            int launchCount = PlayerPrefs.GetInt("rateus.launches", 0) + 1;
            PlayerPrefs.SetInt("rateus.launches", launchCount);

            if (launchCount < minLaunches)
            {
                log.LogFormat(LogType.Log, "rejected by {0} < minLaunches {1}", launchCount, minLaunches);
                return false;
            }

            // With no stored date the launch check passes on launch count alone and does not start
            // the day clock.
            if (PlayerPrefs.HasKey("rateus.date"))
            {
                if (!GetPassesMinDays())
                {
                    return false;
                }
            }

            return true;
        }

        public void DebugReset()
        {
            log.LogFormat(LogType.Log, "reset");
            PlayerPrefs.DeleteKey("rateus.date");
            PlayerPrefs.DeleteKey("rateus.disabled");
            PlayerPrefs.DeleteKey("rateus.launches");
            PlayerPrefs.DeleteKey("rateus.version");
        }

        bool GetPassesMinDays()
        {
            string dateNowString = PlayerPrefs.GetString("rateus.date");
            if (string.IsNullOrEmpty(dateNowString))
            {
                // Round-trip "o" format so DateTime.Parse later reads it back exactly; the first
                // call only starts the clock and always rejects.
                dateNowString = DateTime.Now.ToString("o");
                PlayerPrefs.SetString("rateus.date", dateNowString);
                return false;
            }

            DateTime parsedDate = DateTime.Parse(dateNowString);
            // Whole days only, so 47 hours counts as 1 day.
            int dayDiff = (DateTime.Now - parsedDate).Days;
            if (dayDiff < minDays)
            {
                log.LogFormat(LogType.Log, "rejected by {0} < minDays {1}", dayDiff, minDays);
                return false;
            }
            return true;
        }

        static bool GetPassesVersion()
        {
            if (PlayerPrefs.GetString("rateus.version") == Application.version)
            {
                log.LogFormat(LogType.Log, "rejected already rated this version {0}", Application.version);
                return false;
            }

            return true;
        }

        void RemindLater()
        {
            // The check adds minDays back, so the prompt returns after askLaterDays; e.g.
            // askLaterDays 3, minDays 5 stores a date 2 days back.
            DateTime date = DateTime.Now.AddDays(askLaterDays - minDays);
            PlayerPrefs.SetString("rateus.date", date.ToString("o"));
            log.LogFormat(LogType.Log, "remind in {0} days {1}", askLaterDays, date);
        }

        /// <summary>
        /// Opens the store page of this platform's app, where the player writes the review.
        /// </summary>
        void RequestReview()
        {
#if UNITY_IOS
            string url = string.Format("itms-apps://itunes.apple.com/app/id{0}?action=write-review", iOSAppId);
#elif UNITY_STANDALONE_OSX
            string url = string.Format("macappstore://itunes.apple.com/app/id{0}?action=write-review", macOSAppId);
#else
            string url = string.Format("ms-windows-store://review/?ProductId={0}", windows10AppId);
#endif
            log.LogFormat(LogType.Log, "request review {0}", url);
            Application.OpenURL(url);
            OnReviewPromptCompleted();
        }

        /// <summary>
        /// Recording the version blocks further prompts until Application.version changes, and the
        /// date restarts the minDays wait.
        /// </summary>
        static void OnReviewPromptCompleted()
        {
            PlayerPrefs.SetString("rateus.version", Application.version);
            PlayerPrefs.SetString("rateus.date", DateTime.Now.ToString("o"));
            PlayerPrefs.Save();
        }

        public static void SetBool(string key, bool value)
        {
            PlayerPrefs.SetInt(key, value ? 1 : 0);
        }

        public static bool GetBool(string key)
        {
            // Any stored value other than 1, including a missing key, reads as false.
            return PlayerPrefs.GetInt(key) == 1;
        }
    }
}

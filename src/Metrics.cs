/*
 * Sends named custom analytics events through Unity Analytics when a level starts loading,
 * finishes loading and is completed, and when the purchase cart is opened and closed. Each public
 * static method builds a new parameter dictionary, passes it with a fixed event name to
 * Analytics.CustomEvent, and hands the returned AnalyticsResult to LogResult. LogResult writes an
 * error through the shared Unity logger for any result other than Ok. No state is kept between
 * calls, so the methods can be called in any order.
 */
using DG.Tweening;
using RoadTrip2017.Controllers;
using RoadTrip2017.Game;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Analytics;
using UnityEngine.Events;

namespace RoadTrip2017
{
    public class Metrics
    {
        #region Implementation

        /// <summary>
        /// Unity's default logger, shared by every method, so failures appear in the normal console
        /// output.
        /// </summary>
        private static readonly ILogger log = Debug.unityLogger;

        #region Public Methods

        public static void LevelLoading(string sceneName, GameMode gameMode)
        {
            string eventName = "level-loading";
        
            // gameMode goes into the dictionary as the boxed enum value, not as its ToString text
            // as CartClosed does with its status.
            AnalyticsResult result = Analytics.CustomEvent(eventName, new Dictionary<string, object>() {
                {  "sceneName", sceneName },
                { "gameMode", gameMode }
            });
            LogResult(result);
        }

        public static void LevelLoaded(string sceneName, GameMode gameMode)
        {
            string eventName = "level-loaded";

            AnalyticsResult result = Analytics.CustomEvent(eventName, new Dictionary<string, object>() {
                { "sceneName", sceneName },
                { "gameMode", gameMode }
            });
            LogResult(result);
        }

        public static void LevelCompleted(string sceneName, GameMode gameMode, bool skipped, int numSpecialItems)
        {
            string eventName = "level-completed";

            // The item count is stored under the key "specialItms" exactly as spelled here, so any
            // query on the collected data must use that spelling.
            AnalyticsResult result = Analytics.CustomEvent(eventName, new Dictionary<string, object>() {
                { "sceneName", sceneName },
                { "gameMode", gameMode },
                { "specialItms", numSpecialItems },
                { "skipped", skipped }
            });
            LogResult(result);
        }

        public static void CartOpened(int grandCanyonlevelCount, int rushmoreLevelCount, string isoCurrencyCode, string localizedPriceString)
        {
            string eventName = "cart-opened";

            // "time" holds Time.renderedFrameCount, the number of frames rendered so far, not a
            // time in seconds.
            AnalyticsResult result = Analytics.CustomEvent(eventName, new Dictionary<string, object>() {
                { "grandcanyon-lvl", grandCanyonlevelCount },
                { "rushmore-lvl", rushmoreLevelCount },
                { "time", Time.renderedFrameCount },
				{ "isoCurrencyCode", isoCurrencyCode },
				{ "localizedPriceString", localizedPriceString }
			});
            LogResult(result);
        }

        public static void CartClosed(DialogCart.Status status)
        {
            string eventName = "cart-closed";

            AnalyticsResult result = Analytics.CustomEvent(eventName, new Dictionary<string, object>() {
                { "status", status.ToString() }
            });
            LogResult(result);
        }

        #endregion Public Methods
        #region Private Methods

        /// <summary>
        /// Only failures are logged, with the AnalyticsResult value as the message; an Ok result
        /// leaves no trace.
        /// </summary>
        private static void LogResult(AnalyticsResult result)
        {
            if (result != AnalyticsResult.Ok)
                log.Log(LogType.Error, result);
        }

        #endregion Private Methods

        #endregion Implementation
    }
}

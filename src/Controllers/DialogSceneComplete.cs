/*
 * Shows end-of-scene results. The caller fills the properties before Open. Setup draws the
 * special-item slots and the hint and bonus markers. After the view opens, the score and time are
 * compared with the cached bests for CurrentSceneName. Any new records are stored, the cache is
 * saved to the player profile path, and the values are passed to the view.
 */
using UnityEngine;
using RoadTrip2017.Views;
using RoadTrip2017.Game;
using Zenject;
using RoadTrip2017.UI;

namespace RoadTrip2017.Controllers
{
    public class DialogSceneComplete : DialogBase<DialogSceneComplete, RoadTrip2017.Views.DialogSceneComplete>
    {
        [Inject] CacheSceneLevels cachedSceneLevels;

        public float Accuracy { get; set; }
        public int AccuracyBonus { get; set; }

        public int CurrentScore { get; set; }
        public float CurrentTime { get; set; }
        public int SpecialItemCount { get; set; }
        public bool IsSpecialItemFound { get; set; }
        public bool IsHintUsed { get; set; }
        public string CurrentSceneName { get; set; }

        public override void Setup()
        {
            // An item found in this scene is left out here and shown afterwards by
            // ShowSpecialItemFound. For example, SpecialItemCount 3 with the item found draws 2
            // slots.
            int specialItemCount = IsSpecialItemFound? SpecialItemCount - 1: SpecialItemCount;
            // True only when nothing new was found and the count has reached the maximum, for
            // example a maximum of 5 with a count of 5.
            bool isCollected = !IsSpecialItemFound && SpecialItemCount >= userSettings.MaxSpecialItems;

            // First called with the full maximum and both flags false, then with the earned count.
            dialogView.SetupSpecialItems(userSettings.MaxSpecialItems, false, false);
            dialogView.SetupSpecialItems(specialItemCount, true, isCollected);
            dialogView.AccuracyBonus.gameObject.SetActive(!IsHintUsed);
            dialogView.HintUsed.gameObject.SetActive(IsHintUsed);

            dialogView.AfterOpenEvent -= OnAfterOpenEvent;
            dialogView.AfterOpenEvent += OnAfterOpenEvent;
        }

        void OnAfterOpenEvent(UIManager uiManager)
        {
            // Only a strictly higher score counts, so a tie keeps the stored best and
            // isNewBestScore stays false.
            int _bestScore = cachedSceneLevels.GetBestScore(CurrentSceneName);
            bool isNewBestScore = CurrentScore > _bestScore;

            if (isNewBestScore)
            {
                _bestScore = CurrentScore;
                cachedSceneLevels.SetBestScore(CurrentSceneName, _bestScore);
            }

            float _bestTime = cachedSceneLevels.GetBestTime(CurrentSceneName);
            // A stored time of about 0 means no record yet, so any time wins. Otherwise the lower
            // time wins, for example a best of 42.5 against 40 gives 40.
            bool isNewBestTime = Mathf.Approximately(_bestTime, 0f) || _bestTime > CurrentTime;

            if (isNewBestTime)
            {
                _bestTime = CurrentTime;
                cachedSceneLevels.SetBestTime(CurrentSceneName, _bestTime);
            }

            //Save updates to CacheLevelSceneData
            cachedSceneLevels.Save(CurrentSceneName, playerProfiles.GetPlayerProfileDataPath());

            //Display values
            dialogView.UpdateValues(Accuracy, AccuracyBonus, CurrentScore, _bestScore, 
                CurrentTime, _bestTime, isNewBestScore, isNewBestTime, IsHintUsed);

            if(IsSpecialItemFound)
                dialogView.ShowSpecialItemFound(SpecialItemCount);
        }
    }
}

/*
 * Keeps, for each scene name in the serialized list, the loaded SceneLevels progress object and a
 * snapshot of its current SceneLevelInfo, and routes reads and writes of score, time, level count
 * and special items to them. Load must run before any other call; most accessors index the
 * dictionaries directly, so an unknown scene name throws KeyNotFoundException. OnGameModeComplete
 * advances the level, saves it and refreshes the snapshot, which keeps the mode, resource path and
 * data in step with progress.
 */
using System.Collections.Generic;
using System.Linq;
using RoadTrip2017.User;
using UnityEngine;
using Zenject;

namespace RoadTrip2017.Game
{
    public class CacheSceneLevels : MonoBehaviour
    {
        [Inject] private UserSettings userSettings;
        [SerializeField] private List<string> sceneNames = new List<string>();

        private readonly Dictionary<string, SceneLevelInfo> cachedSceneLevelInfos = new Dictionary<string, SceneLevelInfo>();
        private readonly Dictionary<string, SceneLevels> cachedSceneLevels = new Dictionary<string, SceneLevels>();

        /// <summary>
        /// Previous SceneLevels objects are destroyed before the dictionaries are cleared, so
        /// reloading for another profile leaves no stale objects; if a name appears twice in the
        /// list, its later load overwrites the earlier one.
        /// </summary>
        public void Load(string profilePath)
        {
            foreach (var sceneName in sceneNames)
            {
                if (cachedSceneLevels.ContainsKey(sceneName) && cachedSceneLevels[sceneName] != null)
                {
                    DestroyImmediate(cachedSceneLevels[sceneName]);
                }
            }

            cachedSceneLevels.Clear();
            cachedSceneLevelInfos.Clear();
            foreach (var sceneName in sceneNames)
            {
                cachedSceneLevels[sceneName] = SceneLevels.Load(sceneName, profilePath);
                CacheSceneLevelInfos(sceneName);
            }
        }

        /// <summary>
        /// The info is a snapshot, so it must be refreshed after anything that changes the level
        /// count, as OnGameModeComplete does.
        /// </summary>
        public void CacheSceneLevelInfos(string sceneName)
        {
            cachedSceneLevelInfos[sceneName] = cachedSceneLevels[sceneName].GetCurrentSceneLevelInfo();
        }

        public void Save(string sceneName, string profilePath)
        {
            cachedSceneLevels[sceneName].Save(profilePath);
        }

        public bool GetIsEndOfSceneLevels(string sceneName)
        {
            return cachedSceneLevels[sceneName].IsCompleted;
        }

        public int GetBestScore(string sceneName)
        {
            return cachedSceneLevels[sceneName].BestScore;
        }

        public void SetBestScore(string sceneName, int bestScore)
        {
            cachedSceneLevels[sceneName].BestScore = bestScore;
        }

        public float GetBestTime(string sceneName)
        {
            return cachedSceneLevels[sceneName].BestTime;
        }

        public void SetBestTime(string sceneName, float bestTime)
        {
            cachedSceneLevels[sceneName].BestTime = bestTime;
        }

        public int GetLevelCount(string sceneName)
        {
            return cachedSceneLevels[sceneName].LevelCount;
        }

        public void SetLevelCount(string sceneName, int count)
        {
            cachedSceneLevels[sceneName].LevelCount = count;
        }

        public GameMode GetGameMode(string sceneName)
        {
            return cachedSceneLevelInfos[sceneName].GameMode;
        }

        public string GetResourcePath(string sceneName)
        {
            return cachedSceneLevelInfos[sceneName].ResourcePath;
        }

        public SceneLevelInfo.SceneModeInfo GetSceneModeInfo(string sceneName)
        {
            return cachedSceneLevelInfos[sceneName].ModeInfo;
        }

        /// <summary>
        /// The default is returned unless the scene is in spot-the-difference mode with non-empty
        /// Data; otherwise Data is parsed as JSON into a new instance.
        /// </summary>
        public SceneLevelInfo.SpotTheDifferenceInfo GetSpotTheDifferenceInfo(string sceneName, SceneLevelInfo.SpotTheDifferenceInfo defaultValue)
        {
            var gameMode = GetGameMode(sceneName);
            if (gameMode != GameMode.SpotTheDifference)
            {
                return defaultValue;
            }

            var data = cachedSceneLevelInfos[sceneName].Data;
            if (string.IsNullOrEmpty(data))
            {
                return defaultValue;
            }

            return JsonUtility.FromJson<SceneLevelInfo.SpotTheDifferenceInfo>(data);
        }

        public SceneLevels GetSceneLevels(string sceneName)
        {
            return cachedSceneLevels[sceneName];
        }

        /// <summary>
        /// Unlike the other accessors, this ignores names that are not loaded.
        /// </summary>
        public void OnGameModeComplete(string sceneName, string profilePath)
        {
            if (cachedSceneLevels.ContainsKey(sceneName))
            {
                cachedSceneLevels[sceneName].LevelCount++;
                cachedSceneLevels[sceneName].Save(profilePath);
                CacheSceneLevelInfos(sceneName);
            }
        }

        public void SetNumSpecialItems(string sceneName, int count)
        {
            // Clamped per scene: a count of 7 with MaxSpecialItems 5 stores 5.
            cachedSceneLevels[sceneName].NumSpecialItems = Mathf.Min(count, userSettings.MaxSpecialItems);
        }

        public int GetNumSpecialItems(string sceneName)
        {
            return cachedSceneLevels[sceneName].NumSpecialItems;
        }

        public int GetTotalNumSpecialItems()
        {
            return cachedSceneLevels.Sum(cachedSceneLevel => cachedSceneLevel.Value.NumSpecialItems);
        }

        public int GetMaxSpecialItems()
        {
            // The cap is the number of loaded scenes times the per-scene cap, matching how
            // GetTotalNumSpecialItems sums across scenes; 4 scenes with a cap of 5 gives 20.
            return cachedSceneLevels.Count * userSettings.MaxSpecialItems;
        }
    }
}

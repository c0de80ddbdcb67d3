/*
 * Loads and unloads level, puzzle and map scenes additively through Unity's SceneManager, and
 * hands mini-games their layout assets from Resources. LoadGameMode looks up a level's GameMode
 * and its attribute. It then either loads the level scene by name or loads a puzzle scene under
 * Assets/Scenes/Puzzles named by the attribute. Each load method stores one completion callback in
 * onSceneLoaded, which OnSceneLoaded calls after making the new scene active; a later load
 * replaces it. resourcePath is set by the puzzle loads, and the three layout getters read it or
 * fill it from cachedSceneLevels on demand.
 */
using RoadTrip2017.MiniGames.BlockSlide;
using RoadTrip2017.MiniGames.Mahjong;
using RoadTrip2017.MiniGames.Match3;
using RoadTrip2017.User;
using System;
using System.Collections;
using System.IO;
using System.Text.RegularExpressions;
using UnityEngine;
using UnityEngine.SceneManagement;
using Zenject;

namespace RoadTrip2017.Game
{
    public class GameManager : MonoBehaviour
    {
        private static readonly ILogger log = Debug.unityLogger;

        /// <summary>
        /// Path of the last puzzle scene started by LoadPuzzleGame; UnloadPuzzleGame unloads it.
        /// </summary>
        private string currentPuzzle;
        /// <summary>
        /// Name of the last scene loaded through LoadScene; UnloadScene unloads this, not scenes
        /// opened by LoadUnityScene or LoadMap.
        /// </summary>
        private string currentSceneName;
        private string resourcePath;
        /// <summary>
        /// The single pending callback for the next sceneLoaded. It is not cleared after running,
        /// so it fires again on any later scene load until a load method replaces it.
        /// </summary>
        private Action onSceneLoaded;

        [Inject]
        private UserSettings userSettings;

        [Inject]
        private PlayerProfiles playerProfiles;

        [Inject]
        private CacheSceneLevels cachedSceneLevels;

        /// <summary>
        /// Raised once per frame with progress from 0 to 1, but only for loads run through the
        /// LoadSceneAsync coroutine, that is LoadPuzzleGame and LoadScene.
        /// </summary>
        public event Action<float> AsyncLoadingEvent;

        public string Map { get; set; }
        public bool IsFromLaunch { get; set; }
        public bool IsPuzzleSkipped { get; set; }

        public string ResourcePath {
            get
            {
                return resourcePath;
            }
        }

        /// <summary>
        /// Removing before adding keeps one subscription per handler even if this public method is
        /// called again while enabled.
        /// </summary>
        public void OnEnable()
        {
            SceneManager.sceneLoaded -= OnSceneLoaded;
            SceneManager.sceneLoaded += OnSceneLoaded;

            SceneManager.sceneUnloaded -= OnSceneUnloaded;
            SceneManager.sceneUnloaded += OnSceneUnloaded;
        }

        public void OnDisable()
        {
            SceneManager.sceneUnloaded -= OnSceneUnloaded;
            SceneManager.sceneLoaded -= OnSceneLoaded;
        }

        /// <summary>
        /// The cast keeps the numeric value, so each PuzzleMode member must have the same number as
        /// the GameMode member whose attribute names its puzzle file.
        /// </summary>
        public void LoadPuzzleMode(PuzzleMode puzzleMode, string path, Action onPuzzleGameLoadedAction)
        {
            resourcePath = path;
            LoadPuzzleGame((GameMode)puzzleMode, onPuzzleGameLoadedAction);
        }

        /// <summary>
        /// Load puzzle game or scene based on game mode
        /// </summary>
        public void LoadGameMode(string sceneName, Action onGameModeLoadedAction)
        {
            // Stored before the lookup, so the layout getters use this scene even when no load
            // follows.
            userSettings.CurrentSceneName = sceneName;

            var gameMode = cachedSceneLevels.GetGameMode(sceneName);
            var gameModeType = GameModeType.Scene;
            var useResourcePath = false;
            // When the GameMode has no GameModeAttribute this returns false and nothing is loaded,
            // so onGameModeLoadedAction is never called.
            if (gameMode.TryGetAttributeProperties(ref gameModeType, ref useResourcePath))
            {
                if (gameModeType == GameModeType.Scene)
                {
                    // A scene level has no puzzle path, so a mini-game in it falls back to the
                    // scene's own path rather than a puzzle's loaded earlier.
                    resourcePath = null;
                    Metrics.LevelLoading(sceneName, gameMode);
                    LoadScene(sceneName, onGameModeLoadedAction);
                }
                else
                {
                    // The puzzle branch takes its layout path from the level cache; LoadPuzzleGame
                    // then reads the puzzle file name from the same GameMode.
                    resourcePath = cachedSceneLevels.GetResourcePath(sceneName);
                    LoadPuzzleGame(gameMode, onGameModeLoadedAction);
                }
            }
        }

        /// <summary>
        /// Load Puzzle Game Separate from Unity Scene
        /// </summary>
        private void LoadPuzzleGame(GameMode gameMode, Action onSceneLoadedAction)
        {
            Metrics.LevelLoading(ResourcePath, gameMode);

            // Stored before the load starts so OnSceneLoaded finds it when Unity reports the
            // puzzle scene loaded.
            onSceneLoaded = onSceneLoadedAction;

            // GetFileName returns null for a GameMode without attribute, and string.Format then
            // leaves the path as the bare Puzzles folder.
            currentPuzzle = string.Format("Assets/Scenes/Puzzles/{0}", gameMode.GetFileName());
            StartCoroutine(LoadSceneAsync(currentPuzzle));
        }

        private IEnumerator LoadSceneAsync(string sceneName)
        {
            // Additive mode keeps the scenes already loaded, so a puzzle or level opens on top of
            // the current one.
            var operation = SceneManager.LoadSceneAsync(sceneName, LoadSceneMode.Additive);

            // Yields once per frame. The loop exits on the frame isDone turns true without a final
            // report, so the last value listeners get may be below 1.
            while (!operation.isDone)
            {
                // Unity's load progress stops at 0.9 until scene activation, so dividing by 0.9
                // rescales it to 0..1; for example 0.45 becomes 0.5 and 0.9 becomes 1.
                var progress = Mathf.Clamp01(operation.progress / 0.9f);

                Debug.LogFormat("Loading progress: {0}", progress * 100f + "%");

                OnAsyncLoadingEvent(progress);

                yield return null;
            }
        }

        public void UnloadPuzzleGame()
        {
            // Skips the unload when the puzzle scene is not loaded, for example after an earlier
            // call already unloaded it.
            if (SceneManager.GetSceneByPath(currentPuzzle).isLoaded)
            {
                SceneManager.UnloadSceneAsync(currentPuzzle);
            }
        }

        /// <summary>
        /// Unlike LoadScene, this neither records the name for UnloadScene nor raises
        /// AsyncLoadingEvent.
        /// </summary>
        public void LoadUnityScene(string sceneName, Action onSceneLoadedAction)
        {
            onSceneLoaded = onSceneLoadedAction;
            SceneManager.LoadSceneAsync(sceneName, LoadSceneMode.Additive);
        }

        private void LoadScene(string sceneName, Action onSceneLoadedAction)
        {
            onSceneLoaded = onSceneLoadedAction;
            currentSceneName = sceneName;
            StartCoroutine(LoadSceneAsync(sceneName));
        }

        public void UnloadScene()
        {
            SceneManager.UnloadSceneAsync(currentSceneName);
        }

        public void LoadMap(string sceneName, Action onSceneLoadedAction)
        {
            onSceneLoaded = onSceneLoadedAction;

            SceneManager.LoadSceneAsync(sceneName, LoadSceneMode.Additive);
        }

        public void UnloadMap(string sceneName)
        {
            SceneManager.UnloadSceneAsync(sceneName);
        }

        public Scene GetScenePrefabForMiniGame()
        {
            // Loads the Resources asset at Scenes/ followed by the scene name LoadGameMode last
            // stored.
            return Resources.Load<Scene>(string.Format("Scenes/{0}", userSettings.CurrentSceneName));
        }

        public TileLayout GetLayoutForMahjong()
        {
            // Each getter refills an empty path from the cache for CurrentSceneName, which covers
            // a mini-game inside a scene level whose path LoadGameMode set to null. The filled
            // value stays until the next load sets resourcePath.
            if (string.IsNullOrEmpty(ResourcePath))
            {
                resourcePath = cachedSceneLevels.GetResourcePath(userSettings.CurrentSceneName);
            }
            return Resources.Load<TileLayout>(GetResourcesRelativePath(ResourcePath));
        }

        public Layout GetLayoutForMatch3()
        {
            if (string.IsNullOrEmpty(ResourcePath))
            {
                resourcePath = cachedSceneLevels.GetResourcePath(userSettings.CurrentSceneName);
            }
            return Resources.Load<Layout>(GetResourcesRelativePath(ResourcePath));
        }

        public BlockSlideLayout GetLayoutForBlockSlide()
        {
            if (string.IsNullOrEmpty(ResourcePath))
            {
                resourcePath = cachedSceneLevels.GetResourcePath(userSettings.CurrentSceneName);
            }
            return Resources.Load<BlockSlideLayout>(GetResourcesRelativePath(ResourcePath));
        }

        public void ResetPlayerData(bool isBonusReset = true)
        {
            // Read before LoadFromDefault overwrites the settings, so a reset with isBonusReset
            // false can put it back.
            var isBonusPuzzlesUnlocked = userSettings.IsBonusPuzzlesUnlocked;

            var playerProfilePath = playerProfiles.GetPlayerProfileDataPath();
            try
            {
                // Deletes the .json files directly in the profile folder; subfolders are not
                // searched. A failure, such as a missing folder, is logged and the reset carries
                // on with the defaults.
                string[] files = Directory.GetFiles(playerProfilePath, "*.json");
                foreach (var file in files)
                {
                    File.Delete(file);
                }
            }
            catch (Exception e)
            {
                log.Log(e);
            }

            userSettings.LoadFromDefault();
            if (!isBonusReset)
            {
                userSettings.IsBonusPuzzlesUnlocked = isBonusPuzzlesUnlocked;
            }
            // Defaults are written back to the emptied folder, then the level cache is loaded from
            // that same folder.
            userSettings.Save(playerProfilePath);
            cachedSceneLevels.Load(playerProfilePath);
        }

        /// <summary>
        /// Regex.Replace removes every match, not only a leading prefix or a trailing extension.
        /// </summary>
        public string GetResourcesRelativePath(string fullPath)
        {
            // Strips the "Assets/Resources/" prefix and the ".asset" extension for Resources.Load.
            // For example, "Assets/Resources/Lv/A.asset" becomes "Lv/A".
            return Regex.Replace(fullPath, "Assets\\/Resources\\/|\\.asset", string.Empty);
        }

        private void OnSceneUnloaded(UnityEngine.SceneManagement.Scene sceneUnloaded)
        {
            log.LogFormat(LogType.Log, "sceneUnloaded {0} {1}", sceneUnloaded.name, sceneUnloaded.path);
        }

        private void OnSceneLoaded(UnityEngine.SceneManagement.Scene sceneLoaded, LoadSceneMode mode)
        {
            log.LogFormat(LogType.Log, "sceneLoaded {0} {1} mode {2}", sceneLoaded.name, sceneLoaded.path, mode);

            // Each loaded scene becomes the active scene, so objects created afterwards without a
            // parent go into the newest additive scene.
            SceneManager.SetActiveScene(sceneLoaded);

            if (onSceneLoaded != null)
            {
                onSceneLoaded();
            }
        }

        protected virtual void OnAsyncLoadingEvent(float progress)
        {
            var handler = AsyncLoadingEvent;
            if (handler != null)
            {
                handler(progress);
            }
        }
    }
}

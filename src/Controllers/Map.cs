/*
 * Runs the main map screen. At Start it wires the view's buttons, creates one SceneButton per
 * MapInfo showing that scene's cached special-item count and game mode, and follows the game
 * manager's loading progress. Picking a scene saves the user settings, loads that game mode and
 * then unloads the map; the bonus button loads the bonus map the same way. When the map finishes
 * fading in, OnMapFadeInComplete picks which dialog, if any, to show based on
 * GameManager.IsFromLaunch, and then clears that flag. Special-item counts are kept both in a
 * per-scene ItemCountStore and in CacheSceneLevels, and this class writes the store's value into
 * the cache.
 */
using I2.Loc;
using RoadTrip2017.Audio;
using RoadTrip2017.Game;
using RoadTrip2017.UI;
using RoadTrip2017.User;
using RoadTrip2017.Views;
using System;
using System.Collections.Generic;
using System.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Zenject;

namespace RoadTrip2017.Controllers {
    /// <summary>
    /// Dialogs opened from here set mapView.IsInteractable to false and set it back to true in
    /// their close callbacks, so clicks cannot reach the map while a dialog is open.
    /// </summary>
    public class Map : MonoBehaviour {

        private int cheatSceneIndex = 0;

        [Inject] private UserSettings userSettings;
        [Inject] private PlayerProfiles playerProfiles;
        [Inject] private ViewManager viewManager;
        [Inject] private GameManager gameManager;
        [Inject] private CacheSceneLevels cachedSceneLevels;
        [Inject] private MusicPlayer musicPlayer;
        [Inject] private SfxPlayer sfxPlayer;
        [InjectOptional] private DebugCheats debugCheats;

        [SerializeField] private RateUs rateUs;
        [SerializeField] private bool showCheats;

        [SerializeField] private DialogSettings dialogSettings;
        [SerializeField] private DialogOptions dialogOptions;
        [SerializeField] private DialogHelp dialogHelp;
        [SerializeField] private DialogCart dialogCart;
        [SerializeField] private DialogNotification dialogNotification;
        [SerializeField] private DialogRestartSceneLevels dialogRestartSceneLevels;
        [SerializeField] private DialogBonusSceneLevelsUnlocked dialogBonusSceneLevelsUnlocked;

        [SerializeField] private Finale finalePrefab;
        [SerializeField] private LevelComplete levelCompletePrefab;
        [SerializeField] private RoadTrip2017.Views.Map mapView;
        [SerializeField] private SceneButton sceneButtonPrefab;

        /// <summary>
        /// Each entry becomes one scene button, and its Name is also used as the button's
        /// GameObject name, which is how UpdateMap finds the button again.
        /// </summary>
        [SerializeField, HideInInspector] private List<MapInfo> mapInfos = new List<MapInfo>();
        /// <summary>
        /// Sized to the number of GameMode names and indexed by the cast enum value in
        /// UpdateSceneButton, so the lookup holds only while GameMode values run from zero without
        /// gaps.
        /// </summary>
        [SerializeField, HideInInspector] private Sprite[] modeIcons = new Sprite[Enum.GetNames(typeof(GameMode)).Length];

        public void OnEnable() { }

        /// <summary>
        /// Removes the progress handler that Start added, so a disabled map no longer gets loading
        /// callbacks.
        /// </summary>
        public void OnDisable() {
            gameManager.AsyncLoadingEvent -= OnAsyncLoading;
        }

        public void Start() {
            gameManager.Map = "map";

            // Removing before adding leaves at most one subscription, even if Start runs again on
            // the same game manager.
            gameManager.AsyncLoadingEvent -= OnAsyncLoading;
            gameManager.AsyncLoadingEvent += OnAsyncLoading;

            mapView.Progress.fillAmount = 0;

            mapView.OptionsButton.onClick.RemoveAllListeners();
            mapView.OptionsButton.onClick.AddListener(OnOptionsButtonClicked);

            mapView.ExitButton.onClick.RemoveAllListeners();
            mapView.ExitButton.onClick.AddListener(Application.Quit);

            mapView.BonusButton.onClick.RemoveAllListeners();
            mapView.BonusButton.onClick.AddListener(OnBonusButtonClicked);

            mapView.FeedbackButton.gameObject.SetActive(false);
            mapView.FeedbackLabel.gameObject.SetActive(false);

            mapView.HelpButton.onClick.RemoveAllListeners();
            mapView.HelpButton.onClick.AddListener(OnHelpButtonClicked);

            mapView.FadeInCompleteEvent -= OnMapFadeInComplete;
            mapView.FadeInCompleteEvent += OnMapFadeInComplete;

            // The first argument is false here and true in UnlockBonusPuzzles, where the unlock
            // happens right now rather than being restored from saved settings.
            mapView.UnlockBonusPuzzles(false, GetIsBonusPuzzlesUnlocked());

            // GetHasFullGameUnlock returns true, so the buy button is hidden and UpdateSceneButton
            // ignores the flag it is given.
            var hasFullGameUnlock = GetHasFullGameUnlock();
            mapView.BuyButton.gameObject.SetActive(!hasFullGameUnlock);

            // The store-to-cache check runs only on the first map visit after launch, not every
            // time play returns from a scene.
            if (gameManager.IsFromLaunch) {
                CheckSpecialItemCount();
            }

            foreach (var mapInfo in mapInfos) {
                var sceneButton = Instantiate(sceneButtonPrefab, Vector3.zero, Quaternion.identity);

                if (sceneButton != null) {

                    sceneButton.transform.SetParent(mapView.Content, false);

                    // These values are copied into locals so that each button's click lambda keeps
                    // its own scene name instead of sharing the loop variable.
                    var sceneName = mapInfo.Name;
                    var sceneThumbSprite = mapInfo.ThumbSprite;
                    var localizedSceneName = ScriptLocalization.Get(mapInfo.TextId);

                    sceneButton.name = sceneName;
                    sceneButton.SceneName.text = localizedSceneName;
                    sceneButton.Thumbnail.sprite = sceneThumbSprite;

                    sceneButton.PlayButton.onClick.RemoveAllListeners();
                    // Clicking turns off map interaction at once, which blocks a second click
                    // while the game mode loads.
                    sceneButton.PlayButton.onClick.AddListener(() => {
                        PlaySfx("click");
                        mapView.IsInteractable = false;
                        mapView.SetMapScreen();

                        // Settings are saved before the load starts, so the profile on disk is up
                        // to date when the scene changes.
                        userSettings.Save(playerProfiles.GetPlayerProfileDataPath());

                        // The map is unloaded only in the completion callback, so it stays on
                        // screen and its progress bar keeps updating during the load.
                        gameManager.LoadGameMode(sceneName, () => {
                            gameManager.UnloadMap("map");
                        });
                    });

                    // Fills in the shield count and mode icon from the cache; UpdateMap calls this
                    // again later to refresh them.
                    UpdateSceneButton(sceneButton, mapInfo, hasFullGameUnlock);
                }
            }

            UpdateTotalCount();

            // DebugCheats is optional in the injection, so the key bindings exist only when a
            // binding for it is provided.
            if (debugCheats != null) {
                debugCheats.RemoveAllListeners();

                debugCheats.AddListener(KeyCode.B, UnlockBonusPuzzles);

                debugCheats.AddListener(KeyCode.S, () => {
                    AddSpecialItem();
                    UpdateMap();
                });

                debugCheats.AddListener(KeyCode.L, () => {
                    LocalizationManager.Sources[0].Import_Google(true);
                });
            }
        }

        /// <summary>
        /// For each scene, loads the special-item store from the player's profile and compares its
        /// count with the cached count.
        /// </summary>
        private void CheckSpecialItemCount() {
            string profilePath = playerProfiles.GetPlayerProfileDataPath();
            ItemCountStore specialItemCountStore = new ItemCountStore("specialitem");
            foreach (MapInfo mapInfo in mapInfos) {
                string name = mapInfo.Name;
                specialItemCountStore.Load(name, profilePath);
                int count = specialItemCountStore.Count;
                int cachedCount = cachedSceneLevels.GetNumSpecialItems(name);
                // On a mismatch the store wins: its count is written into the cache and the cache
                // is saved. For example, a cached 3 against a stored 4 logs the mismatch and sets
                // the cache to 4.
                if (cachedCount != count)
                {
                    Debug.LogFormat("mismatch special item count expected {0} actual {1}", cachedCount, count);
                    cachedSceneLevels.SetNumSpecialItems(name, count);
                    cachedSceneLevels.Save(name, profilePath);
                }
            }
        }

        /// <summary>
        /// Everything that checks this, such as the buy button, bonus puzzles and the review
        /// prompt, sees the full game as unlocked.
        /// </summary>
        private bool GetHasFullGameUnlock() {
            return true;
        }

        private void OnAsyncLoading(float progress) {
            mapView.Progress.fillAmount = progress;
        }

        /// <summary>
        /// Bonus puzzles count as unlocked only when both the full-game unlock and the saved user
        /// setting are true.
        /// </summary>
        private bool GetIsBonusPuzzlesUnlocked() {
            return GetHasFullGameUnlock() && userSettings.IsBonusPuzzlesUnlocked;
        }

        private void OnBonusButtonClicked() {
            PlaySfx("click");
            gameManager.LoadMap("bonusMap", () => {
                gameManager.UnloadMap("map");
            });
        }

        private void OnLevelCompleteClose(UIManager uiManager) {
            mapView.IsInteractable = true;
        }

        /// <summary>
        /// Shows the finale overlay under the view manager. When it closes, OnFinaleClose unlocks
        /// the bonus puzzles, so the unlock comes after the finale is dismissed.
        /// </summary>
        private void ShowFinale() {
            if (finalePrefab == null)
                return;

            mapView.IsInteractable = false;

            var finale = Instantiate(finalePrefab);
            if (finale != null) {
                finale.transform.SetParent(viewManager.transform, false);
                // Removing before adding keeps a single close handler on this finale instance.
                finale.AfterCloseEvent -= OnFinaleClose;
                finale.AfterCloseEvent += OnFinaleClose;

                PlaySfx("dialog_puzzle_complete");
            }
        }

        private void OnFinaleClose(UIManager uiManager) {
            UnlockBonusPuzzles();
            mapView.IsInteractable = true;
        }

        /// <summary>
        /// Saves the flag right away, so the unlock survives a restart and stops the finale from
        /// being offered again on later fade-ins.
        /// </summary>
        private void UnlockBonusPuzzles() {
            userSettings.IsBonusPuzzlesUnlocked = true;
            userSettings.Save(playerProfiles.GetPlayerProfileDataPath());
            mapView.UnlockBonusPuzzles(true, true);
            sfxPlayer.Play("unlock");
        }

        /// <summary>
        /// Runs after each map fade-in, and decides from launch state and progress which dialog or
        /// prompt to show.
        /// </summary>
        private void OnMapFadeInComplete() {
            // The finale appears only while bonus puzzles are still locked and the total special
            // items have reached the maximum.
            if (!userSettings.IsBonusPuzzlesUnlocked) {
                if (cachedSceneLevels.GetTotalNumSpecialItems() >= cachedSceneLevels.GetMaxSpecialItems()) {
                    ShowFinale();
                }
            }

            // On launch the help dialog is shown once; SetIsShown is called first, so GetCanShow
            // will refuse it next time.
            if (gameManager.IsFromLaunch && dialogHelp.GetCanShow()) {
                dialogHelp.SetIsShown();
                OnHelpButtonClicked();
            }
            else {
                // Only on a return from play, and only when the current scene has reached the end
                // of its levels, does one of the two end-of-scene dialogs appear.
                if (!gameManager.IsFromLaunch && GetCanShowEndOfSceneLevelsDialog()) {
                    // SingleOrDefault gives null when no MapInfo matches, and then the raw scene
                    // name is shown; if more than one matches, it throws.
                    var mapInfo = mapInfos.SingleOrDefault(info => info.Name.Equals(userSettings.CurrentSceneName));
                    var localizedSceneName = mapInfo != null ? ScriptLocalization.Get(mapInfo.TextId) : userSettings.CurrentSceneName;

                    // Too few special items means the scene's levels restart. Otherwise the
                    // bonus-unlocked dialog appears once, and either branch skips the review
                    // prompt.
                    if (cachedSceneLevels.GetNumSpecialItems(userSettings.CurrentSceneName) < userSettings.MaxSpecialItems) {
                        ShowRestartSceneLevelsDialog(localizedSceneName);
                        gameManager.IsFromLaunch = false;
                        return;
                    }

                    // The completed flag is set inside ShowBonusSceneLevelsUnlocked, so this
                    // dialog appears once per scene.
                    if (!userSettings.GetIsSceneLevelsCompleted(userSettings.CurrentSceneName)) {
                        ShowBonusSceneLevelsUnlocked(localizedSceneName);
                        gameManager.IsFromLaunch = false;
                        return;
                    }
                }

                if (rateUs != null && GetHasFullGameUnlock()) {
                    rateUs.AskForReview(gameManager.IsFromLaunch, gameManager.IsPuzzleSkipped);
                }
            }

            // Cleared on every path, so the next fade-in is treated as a return from play.
            gameManager.IsFromLaunch = false;
        }

        private void ShowBonusSceneLevelsUnlocked(string localizedSceneName) {
            // Marked completed and saved before the dialog opens, so the dialog will not show
            // again even if it is never closed normally.
            userSettings.SetSceneLevelsCompleted(userSettings.CurrentSceneName);
            userSettings.Save(playerProfiles.GetPlayerProfileDataPath());

            mapView.IsInteractable = false;

            dialogBonusSceneLevelsUnlocked.Load().SetSceneName(localizedSceneName);
            dialogBonusSceneLevelsUnlocked.OnClose(levels => {
                mapView.IsInteractable = true;
            });

            dialogBonusSceneLevelsUnlocked.Open();
        }

        private void ShowRestartSceneLevelsDialog(string localizedSceneName) {
            // Resets the stored level count to zero, saves it, and rebuilds the cached level infos
            // before the dialog opens, so the scene starts again from its first level.
            cachedSceneLevels.SetLevelCount(userSettings.CurrentSceneName, 0);
            cachedSceneLevels.Save(userSettings.CurrentSceneName, playerProfiles.GetPlayerProfileDataPath());
            cachedSceneLevels.CacheSceneLevelInfos(userSettings.CurrentSceneName);

            mapView.IsInteractable = false;

            // Passes the current special-item count, which this path only reaches while it is
            // below the maximum.
            dialogRestartSceneLevels.SpecialItemCount = cachedSceneLevels.GetNumSpecialItems(userSettings.CurrentSceneName);
            dialogRestartSceneLevels.Load().SetSceneName(localizedSceneName);
            dialogRestartSceneLevels.OnClose(levels => {
                mapView.IsInteractable = true;
                UpdateMap();
            });

            dialogRestartSceneLevels.Open();
        }

        private bool GetCanShowEndOfSceneLevelsDialog() {
            if (string.IsNullOrEmpty(userSettings.CurrentSceneName))
                return false;

            return cachedSceneLevels.GetIsEndOfSceneLevels(userSettings.CurrentSceneName);
        }

        /// <summary>
        /// Debug helper that gives one special item to the first scene, in mapInfos order, that is
        /// below the maximum, then stops.
        /// </summary>
        private void AddSpecialItem() {
            var profilePath = playerProfiles.GetPlayerProfileDataPath();
            var specialItemCountStore = new ItemCountStore("specialitem");

            var random = new System.Random();

            foreach (var mapInfo in mapInfos) {
                var sceneName = mapInfo.Name;
                var specialItemCount = cachedSceneLevels.GetNumSpecialItems(sceneName);

                // Scenes already at the maximum are skipped, so repeated calls fill the scenes one
                // after another.
                if (specialItemCount < userSettings.MaxSpecialItems) {
                    specialItemCountStore.Load(sceneName, profilePath);
                    // Candidate ids are indexes 1 to 5; for a scene named "x" they run from
                    // sc_x_interstate1 to sc_x_interstate5.
                    var allItems = Enumerable.Range(1, 5).Select(i => string.Format("sc_{0}_interstate{1}", sceneName, i)).ToList();

                    var previouslyFound = specialItemCountStore.GetPreviouslyFound(allItems).ToList();
                    // Picks a random id that has not been found yet. If all five are found, the
                    // store is left alone but the cached count below still goes up.
                    var notPreviouslyFound = allItems.Except(previouslyFound).ToList();

                    if (notPreviouslyFound.Any()) {
                        var itemToAdd = notPreviouslyFound.ElementAt(random.Next(0, notPreviouslyFound.Count));
                        specialItemCountStore.OnFound(itemToAdd);
                        specialItemCountStore.Save(sceneName, profilePath);
                    }

                    // Raises the cached count by exactly one, for example from 2 to 3, and the
                    // following break stops the loop so only this scene changes.
                    cachedSceneLevels.SetNumSpecialItems(sceneName, specialItemCount + 1);
                    cachedSceneLevels.Save(sceneName, profilePath);
                    break;
                }
            }
        }

        private void UpdateSceneButton(SceneButton sceneButton, MapInfo mapInfo, bool hasFullGameUnlock) {
            var sceneName = mapInfo.Name;
            var localizedSceneName = ScriptLocalization.Get(mapInfo.TextId);
            sceneButton.SceneName.text = localizedSceneName;

            sceneButton.SetIsLocked(false);
            sceneButton.SetShieldCount(cachedSceneLevels.GetNumSpecialItems(sceneName), userSettings.MaxSpecialItems);
            // The scene's current game mode cast to int picks its icon from modeIcons.
            sceneButton.ModeImage.sprite = modeIcons[(int)cachedSceneLevels.GetGameMode(sceneName)];
        }

        private void UpdateMap() {
            var hasFullGameUnlock = GetHasFullGameUnlock();
            var sceneButtons = mapView.Content.GetComponentsInChildren<SceneButton>();

            mapView.BuyButton.gameObject.SetActive(!hasFullGameUnlock);

            foreach (var mapInfo in mapInfos) {
                // Matches on the GameObject name that Start set from MapInfo.Name. A missing
                // button is skipped, and more than one match makes SingleOrDefault throw.
                var button = sceneButtons.SingleOrDefault(b => b.name.Equals(mapInfo.Name));
                if (button != null) {
                    UpdateSceneButton(button, mapInfo, hasFullGameUnlock);
                }
            }

            mapView.UnlockBonusPuzzles(false, GetIsBonusPuzzlesUnlocked());
            UpdateTotalCount();
        }

        private void UpdateTotalCount() {
            // The localized BONUS_GAMES_COUNT format string gets the total special items as {0}
            // and the maximum as {1}.
            mapView.BonusCount.text = string.Format(ScriptLocalization.Get("BONUS_GAMES_COUNT"), cachedSceneLevels.GetTotalNumSpecialItems(), cachedSceneLevels.GetMaxSpecialItems());
        }

        private void OnHelpButtonClicked() {
            mapView.IsInteractable = false;

            dialogHelp.Load();
            // Help only turns interaction back on when it closes, while the settings close handler
            // also refreshes the map, because settings can change what the buttons show.
            dialogHelp.OnClose(help => {
                mapView.IsInteractable = true;
            });

            dialogHelp.Open();
        }

        private void OnOptionsButtonClicked() {
            mapView.IsInteractable = false;

            dialogSettings.Load();
            // The named handler refreshes every scene button after the settings dialog closes.
            dialogSettings.OnClose(OnDialogSettingsClose);
            dialogSettings.Open();
        }

        private void OnDialogSettingsClose(DialogSettings dialog) {
            mapView.IsInteractable = true;
            UpdateMap();
        }

        private void OnDialogOptionsClose(DialogOptions dialog) {
            mapView.IsInteractable = true;
            UpdateMap();
        }

        /// <summary>
        /// Skips the sound when no SfxPlayer is present instead of throwing.
        /// </summary>
        public void PlaySfx(string sfxId) {
            if (sfxPlayer != null) {
                sfxPlayer.Play(sfxId);
            }
        }
    }
}

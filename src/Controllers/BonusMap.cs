/*
 * Builds the bonus puzzle map when the component starts. It marks the game's current map, loads
 * bonus puzzle progress, wires the options and home buttons, and adds a grid layout to the scroll
 * content using the serialized layout fields. It then creates one puzzle button per serialized
 * level entry and sizes the content width. Each play button saves the scroll position in user
 * settings before asking the game manager to load that puzzle, and Start restores the saved
 * position. The page-stepping helpers read containersCount, positions and scrollStartPosition,
 * which they share.
 */
using RoadTrip2017.Game;
using RoadTrip2017.User;
using RoadTrip2017.Views;
using System;
using System.Linq;
using System.Linq.Expressions;
using I2.Loc;
using RoadTrip2017.Audio;
using UnityEngine;
using UnityEngine.UI;
using Zenject;

namespace RoadTrip2017.Controllers
{
    public class BonusMap : MonoBehaviour
    {
        [Inject] UserSettings userSettings;
        [Inject] PlayerProfiles playerProfiles;
        [Inject] ViewManager viewManager;
        [Inject] GameManager gameManager;
        [Inject] BonusPuzzles bonusPuzzles;
        [Inject] MusicPlayer musicPlayer;
        [Inject] SfxPlayer sfxPlayer;

        [SerializeField] DialogOptions dialogOptions;
        [SerializeField] DialogSettings dialogSettings;
        [SerializeField] Views.BonusMap bonusMapView;
        [SerializeField] PuzzleButton puzzleButtonPrefab;

        [SerializeField] int maxContainerSize;
        [Header("Grid Layout Group")]
        [SerializeField] RectOffset padding;
        [SerializeField] Vector2 cellSize;
        [SerializeField] Vector2 spacing;
        [SerializeField] GridLayoutGroup.Corner startCorner;
        [SerializeField] GridLayoutGroup.Axis startAxis;
        [SerializeField] TextAnchor childAlignment;
        [SerializeField] GridLayoutGroup.Constraint constraint;

        private int containersCount;
        private float scrollStartPosition;
        readonly System.Collections.Generic.List<Vector3> positions = new System.Collections.Generic.List<Vector3>();

        /// <summary>
        /// Level entries come only from serialized data; Start creates one button per entry.
        /// </summary>
        [SerializeField, HideInInspector]
        private System.Collections.Generic.List<PuzzleLevelInfo> puzzleLevels = new System.Collections.Generic.List<PuzzleLevelInfo>();
        /// <summary>
        /// Sized to the number of PuzzleMode names and indexed by each mode's position in
        /// Enum.GetValues, so icons must follow the enum's value order.
        /// </summary>
        [SerializeField, HideInInspector]
        private Sprite[] modeIcons = new Sprite[Enum.GetNames(typeof(PuzzleMode)).Length];

        public void Start()
        {
            gameManager.Map = "bonusMap";
            bonusPuzzles.Load();
            bonusMapView.OptionsButton.onClick.RemoveAllListeners();
            bonusMapView.OptionsButton.onClick.AddListener(OnOptionsButtonClicked);

            bonusMapView.HomeButton.onClick.RemoveAllListeners();
            bonusMapView.HomeButton.onClick.AddListener(OnHomeButtonClicked);

            // The layout group is added at run time and then fetched so the serialized grid
            // settings can be copied onto it.
            bonusMapView.Content.gameObject.AddComponent<GridLayoutGroup>();
            GridLayoutGroup group = bonusMapView.Content.gameObject.GetComponent<GridLayoutGroup>();
            group.cellSize = cellSize;
            group.constraint = constraint;
            group.childAlignment = childAlignment;
            group.spacing = spacing;
            group.padding = padding;
            group.startAxis = startAxis;
            group.startCorner = startCorner;

            // ToList iterates over a copy of the level list.
            foreach (var info in puzzleLevels.ToList())
            {
                var button = Instantiate(puzzleButtonPrefab);
                if (button != null)
                {
                    button.transform.SetParent(bonusMapView.Content.transform, false);
                    var mode = info.PuzzleMode;
                    var resourcePath = info.ResourcePath;
                    // Enum.GetValues returns values sorted by their underlying number, so the
                    // third value gives index 2 and selects modeIcons[2].
                    var modeIndex = Array.IndexOf(Enum.GetValues(mode.GetType()), mode);
                    button.SetIsPlayed(bonusPuzzles.GetHasBeenPlayed(resourcePath));
                    button.PuzzleMode = mode;
                    button.Thumbnail.sprite = modeIcons[modeIndex];
                    // The localization key is the mode's enum name in upper case.
                    button.PuzzleName.text = ScriptLocalization.Get(mode.ToString().ToUpper());
                    button.PlayButton.onClick.RemoveAllListeners();
                    // mode and resourcePath are declared inside the loop, so each button's handler
                    // keeps its own level.
                    button.PlayButton.onClick.AddListener(() =>
                        {
                            PlaySfx("click");
                            Debug.LogFormat("play {0} resourcePath {1}", mode, resourcePath);
                            // Input is disabled first, and the current horizontal scroll position
                            // is saved to the player profile, so Start can restore it when the map
                            // is loaded again.
                            bonusMapView.IsInteractable = false;
                            userSettings.BonusMapContainer = bonusMapView.Scroller.horizontalNormalizedPosition;
                            userSettings.Save(playerProfiles.GetPlayerProfileDataPath());
                            // The callback passed to the game manager unloads this bonus map
                            // scene.
                            gameManager.LoadPuzzleMode(mode, resourcePath, () =>
                            {
                               gameManager.UnloadMap("bonusMap");
                            });
                        }
                    );
                   
                }
            }
            // Assumes three rows: a column per three levels, plus one for a remainder. Example: cell
            // 200, spacing 20, 10 levels gives 3 + 1 columns of 220, so width 880.
            int count = puzzleLevels.Count % 3;
            float width = (cellSize.x + spacing.x) * (puzzleLevels.Count / 3 + (count > 0 ? 1 : 0));
            // Only the width changes; the content keeps its current height.
            bonusMapView.Content.sizeDelta = new Vector2(width, bonusMapView.Content.sizeDelta.y);
            Debug.LogFormat("width {0}", width);
            // The saved position is applied after resizing, because a normalized position is
            // measured against the content's current width.
            bonusMapView.Scroller.horizontalNormalizedPosition = userSettings.BonusMapContainer;
        }

        /// <summary>
        /// With containersCount 3, container 0 disables Prev and container 2 disables Next.
        /// </summary>
        void UpdateButtons(int container)
        {
            bonusMapView.PrevButton.interactable = container > 0;
            bonusMapView.NextButton.interactable = container < containersCount - 1;
        }

        void GotoContainer(int container)
        {
            // positions must hold an entry for every container index, or this indexing throws.
            bonusMapView.Content.localPosition = positions[container];
        }

        public int CurrentContainer()
        {
            float w = bonusMapView.ScrollRectRectTransform.rect.width;
            // The offset from the start position is counted in viewport widths. With start 0 and
            // width 800, x = 1200 gives 1.5, and Mathf.Round rounds that half to the even number
            // 2, while x = 400 gives 0.5 and rounds to 0.
            int currentContainer = (int)Mathf.Round((bonusMapView.Content.localPosition.x - scrollStartPosition) / w);
            Debug.LogFormat("currentContainer {0}", currentContainer);
            return currentContainer;
        }

        /// <summary>
        /// Splits count into pages of at most maxContainerSize. With max 6 and count 14 it adds 6
        /// (8 left), then 6 (2 left, so size becomes 2), then 2, returning [6, 6, 2]. A count of 0
        /// returns an empty list.
        /// </summary>
        System.Collections.Generic.List<int> CalcContainerSizes(int count)
        {
            System.Collections.Generic.List<int> list = new System.Collections.Generic.List<int>();
            //add max container sizes
            int csize = maxContainerSize;
            while (count > 0)
            {
                list.Add(csize);
                count -= csize;
                if (count < csize)
                    csize = count;
            }
            return list;
        }

        void OnHomeButtonClicked()
        {
            PlaySfx("click");
            // The callback unloads the bonus map; the home button does not save the scroll
            // position.
            gameManager.LoadMap("map",
                () => {
                    gameManager.UnloadMap("bonusMap");
                });
        }

        void OnOptionsButtonClicked()
        {
            // The map stays non-interactive while the settings dialog is open. The close handler
            // is registered before Open, and on close it relabels the buttons, since the language
            // may have changed.
            bonusMapView.IsInteractable = false;
            dialogSettings.Load();
            dialogSettings.OnClose((options) =>
            {
                UpdateMap();
                bonusMapView.IsInteractable = true;

            });
            dialogSettings.Open();
        }

        void UpdateMap()
       {
            PuzzleButton[] buttons = bonusMapView.Content.GetComponentsInChildren<PuzzleButton>();
            foreach (var button in buttons)
            {
                // Labels are rebuilt from each button's stored PuzzleMode, so they follow the
                // current localization.
                button.PuzzleName.text = ScriptLocalization.Get(button.PuzzleMode.ToString().ToUpper());
            }
        }

        void OnNextButtonClicked()
        {
            // Steps one page right only when not on the last page, then refreshes the Prev and
            // Next buttons for the new index.
            if (CurrentContainer() < containersCount - 1)
            {
                int container = CurrentContainer() + 1;
                GotoContainer(container);
                UpdateButtons(container);
                PlaySfx("click");
            }
        }

        void OnPrevButtonClicked()
        {
            // Steps one page left only when not on the first page.
            if (CurrentContainer() > 0)
            {
                int container = CurrentContainer() - 1;
                GotoContainer(container);
                UpdateButtons(container);
                PlaySfx("click");
            }
        }

        public void PlaySfx(string sfxId)
        {
            // Clicks still work when no sound player is bound.
            if (sfxPlayer != null)
                sfxPlayer.Play(sfxId);
        }

    }
}

// The puzzle frame and the bonus map: the common part of every puzzle scene (its controller's view, the skip and
// fade timings, the confirmation, puzzle-complete and settings dialogs) and the bonus map with its puzzle levels.
using System;
using System.Collections.Generic;
using System.Linq;
using RoadTrip2017.Game;
using RoadTrip2017.UI;
using RoadTrip2017.Views;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Controllers = RoadTrip2017.Controllers;

namespace Host
{
    public static partial class Scenes
    {
        /// <summary>The bonus map's levels: a few of each puzzle mode, with the layout paths of the puzzle issues.</summary>
        public static readonly (PuzzleMode mode, string path)[] PuzzleLevels =
        {
            (PuzzleMode.Match3, "Assets/Resources/Puzzles/Match3/match3_1.asset"),
            (PuzzleMode.Mahjong, "Assets/Resources/Puzzles/Mahjong/mahjong_1.asset"),
            (PuzzleMode.BlockSlide, "Assets/Resources/Puzzles/BlockSlide/blockslide_1.asset"),
            (PuzzleMode.Match3, "Assets/Resources/Puzzles/Match3/match3_2.asset"),
            (PuzzleMode.Mahjong, "Assets/Resources/Puzzles/Mahjong/mahjong_2.asset"),
            (PuzzleMode.BlockSlide, "Assets/Resources/Puzzles/BlockSlide/blockslide_2.asset"),
        };

        static partial void RegisterPuzzles()
        {
            SceneManager.Register("bonusMap", BonusMap);
        }

        /// <summary>
        /// The common part of a puzzle scene: a root object with the controller T, its fields filled as the scene holds
        /// them, its skip and fade timings; its view (the Views.MiniGameBase child) with its canvas group, fade overlay,
        /// skip timer, title and score timings; the confirmation, puzzle-complete and settings dialogs with their prefabs.
        /// </summary>
        public static T PuzzleScene<T>(string name, params string[] prefabFields) where T : Controllers.MiniGameBase
        {
            SceneViews(true);
            var controller = Root<T>(name, prefabFields);
            controller.Set("skipDuration", 30f).Set("fadeInDuration", 0.5f).Set("fadeOutDuration", 0.5f);

            var view = controller.GetComponentInChildren<RoadTrip2017.Views.MiniGameBase>();
            OwnCanvasGroup(view);
            view.Set("punchScale", new Vector3(0.2f, 0.2f, 0f)).Set("punchDuration", 0.3f).Set("scoreDuration", 0.5f);
            var disabled = (Image)view.Get("disabled");
            disabled.type = Image.Type.Filled;
            disabled.fillAmount = 1f;
            view.Overlay.color = Color.black;
            // the title is the term of the puzzle's mode (MATCH3, MAHJONG, BLOCKSLIDE), as the scene's label holds it
            view.TitleText.gameObject.AddComponent<I2.Loc.Localize>().mTerm = typeof(T).Name.ToUpper();

            var confirmation = Prefab<RoadTrip2017.Views.DialogConfirmation>("DialogConfirmation");
            ((Controllers.DialogConfirmation)controller.Get("dialogConfirmation")).Set("dialogPrefab", DialogPrefab(confirmation));

            var complete = Prefab<RoadTrip2017.Views.DialogPuzzleComplete>("DialogPuzzleComplete");
            complete.Set("openSfx", "dialog_puzzle_complete");
            Close(complete.HomeButton);
            ((Controllers.DialogPuzzleComplete)controller.Get("dialogPuzzleComplete")).Set("dialogPrefab", DialogPrefab(complete));

            SettingsDialog((Controllers.DialogSettings)controller.Get("dialogSettings"));
            return controller;
        }

        /// <summary>A view's canvas group on its own object, as the prefabs hold it, on a canvas.</summary>
        private static void OwnCanvasGroup(Component view)
        {
            UnityEngine.Object.DestroyImmediate(((CanvasGroup)view.Get("canvasGroup")).gameObject);
            view.Set("canvasGroup", view.gameObject.AddComponent<CanvasGroup>());
            view.gameObject.AddComponent<Canvas>();
        }

        /// <summary>The dialog prefab's object, with the duration of its fades.</summary>
        private static GameObject DialogPrefab(UIManager view)
        {
            view.Set("duration", 0.3f);
            return view.gameObject;
        }

        /// <summary>A button that closes its dialog, as the prefab wires it (UIButton with isClose).</summary>
        private static void Close(Button button)
        {
            button.gameObject.AddComponent<UIButton>().Set("isClose", true);
        }

        /// <summary>The scroll rect's content object.</summary>
        private static RectTransform Content(ScrollRect scroll)
        {
            var content = new GameObject("Content", typeof(RectTransform)).GetComponent<RectTransform>();
            content.SetParent(scroll.transform, false);
            return content;
        }

        private static void BonusMap(UnityEngine.SceneManagement.Scene scene)
        {
            SceneViews();
            var bonusMap = Root<Controllers.BonusMap>("BonusMap");
            bonusMap.Set("maxContainerSize", 6).Set("padding", new RectOffset()).Set("cellSize", new Vector2(200, 200))
                .Set("spacing", new Vector2(20, 20)).Set("constraint", GridLayoutGroup.Constraint.FixedRowCount);
            var levels = new List<PuzzleLevelInfo>();
            foreach (var (mode, path) in PuzzleLevels)
            {
                levels.Add(new PuzzleLevelInfo().Set("puzzleMode", mode).Set("resourcePath", path));
            }
            bonusMap.Set("puzzleLevels", levels);
            // blank placeholders for the mode icons' art, one per puzzle mode
            bonusMap.Set("modeIcons", Enum.GetNames(typeof(PuzzleMode)).Select(mode =>
            {
                var sprite = Sprite.Create(null, new Rect(0, 0, 1, 1), new Vector2(0.5f, 0.5f));
                sprite.name = mode;
                return sprite;
            }).ToArray());

            var view = (RoadTrip2017.Views.BonusMap)bonusMap.Get("bonusMapView");
            OwnCanvasGroup(view);
            view.Set("duration", 0.3f).Set("fadeInDuration", 0.5f);
            var scroll = (ScrollRect)view.Get("scrollRect");
            scroll.viewport = scroll.GetComponent<RectTransform>();
            scroll.viewport.sizeDelta = new Vector2(1200, 660);
            view.Set("scrollRectRectTransform", scroll.viewport);
            scroll.content = Content(scroll);
            scroll.content.sizeDelta = new Vector2(1200, 660);

            SettingsDialog((Controllers.DialogSettings)bonusMap.Get("dialogSettings"));
        }
    }
}

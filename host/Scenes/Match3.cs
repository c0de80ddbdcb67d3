// The Match3 puzzle scene: the controller with its grid and board, the tile, lock, hint and effect prefabs, the tile
// types and scoring assets and the scene's timings; its view on a canvas; the dialogs it opens.
using System.Linq;
using I2.Loc;
using RoadTrip2017.MiniGames.Match3;
using RoadTrip2017.UI;
using TMPro;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Match3Controller = RoadTrip2017.Controllers.Match3;
using Scene = UnityEngine.SceneManagement.Scene;

namespace Host
{
    public static partial class Scenes
    {
        static partial void RegisterMatch3()
        {
            SceneManager.Register("Assets/Scenes/Puzzles/match3", Match3);
        }

        private static readonly string[] Match3Effects =
            { "tileClearingFx", "powerupClearingFx", "areaClearFx", "lineCearFx", "bombClearFx", "lightingFx" };

        private static void Match3(Scene scene)
        {
            var camera = Root<Camera>("Main Camera");
            camera.tag = "MainCamera";
            camera.transform.position = new Vector3(0, 0, -10);
            var canvas = new GameObject("Canvas", typeof(Canvas));
            var view = PuzzleView<RoadTrip2017.Views.Match3>(canvas.transform, "match3View");
            view.Set("punchScale", new Vector3(0.2f, 0.2f, 0.2f)).Set("punchDuration", 0.3f).Set("scoreDuration", 0.5f);
            Localized(view.TitleText, "MATCH3_TITLE");
            Localized(view.Get("movesLabel"), "MATCH3_MOVES");

            // the board's cells are 1 unit wide, the 6x6 board centred on the camera
            var go = new GameObject("Match3");
            go.transform.position = new Vector3(-2.5f, -2.5f, 0);
            var match3 = go.AddComponent<Match3Controller>();
            var grid = new GameObject("grid").AddComponent<Grid>();
            grid.transform.SetParent(go.transform, false);
            grid.Set("prefab", Prefabs.Create("gridTile", typeof(SpriteRenderer), typeof(GridTile))).Set("tileSize", new Vector2(1, 1));
            var board = new GameObject("board").AddComponent<Board>().Set("grid", grid);
            board.transform.SetParent(go.transform, false);
            match3.Set("grid", grid).Set("board", board).Set("match3View", view);
            PuzzleDialogs(match3);
            var noMoreMoves = Add<RoadTrip2017.Controllers.DialogNoMoreMoves>(go.transform, "dialogNoMoreMoves");
            var noMoreMovesView = Prefab<RoadTrip2017.Views.DialogNoMoreMoves>("dialogNoMoreMoves").Set("duration", 0.3f);
            Localized(Add<TextMeshProUGUI>(noMoreMovesView.transform, "title"), "MATCH3_NO_MORE_MOVES");
            Add<Button>(noMoreMovesView.transform, "okButton").gameObject.AddComponent<UIButton>().Set("isClose", true);
            noMoreMoves.Set("dialogPrefab", noMoreMovesView.gameObject);
            match3.Set("dialogNoMoreMoves", noMoreMoves);
            Prefabs.Fill(match3, Match3Effects.Concat(new[] { "popupMatch3", "hintV", "hintH" }).ToArray());

            match3.Set("tileTypes", Resources.Load<TileTypes>("Puzzles/Match3/tileTypes"));
            match3.Set("scoring", Resources.Load<Scoring>("Puzzles/Match3/scoring"));
            match3.Set("ensureNoMatches", true).Set("ensureNoMatchesAttempts", 10).Set("bombSize", 1);
            match3.Set("fadeIn", 0.3f).Set("fadeOut", 0.3f).Set("preFillTime", 0.1f).Set("fillTime", 0.1f);
            match3.Set("swapTime", 0.2f).Set("swapDelayTime", 0.1f).Set("clearDelayTime", 0.05f).Set("scoreUpdateTime", 0.5f);
            match3.Set("hintInactiveTimer", 5f).Set("hintTimer", 3f).Set("bombDelay", 0.5f).Set("bombLightingDelay", 0.2f);
            match3.Set("fillEasing", DG.Tweening.Ease.InQuad).Set("swapEasing", DG.Tweening.Ease.OutQuad);
            match3.Set("skipDuration", 60f).Set("fadeInDuration", 0.5f).Set("fadeOutDuration", 0.5f);

            // a tile: its renderers (the power-up ones shown by their animation states), a box to be pointed at, and
            // the clear clip that reports the clearing and ends in OnCleared; power-up states loop
            var tile = (BoardTile)match3.Get("boardTilePrefab");
            foreach (var renderer in tile.GetComponentsInChildren<SpriteRenderer>(true).Skip(1)) renderer.gameObject.SetActive(false);
            tile.gameObject.AddComponent<BoxCollider2D>().size = new Vector2(1, 1);
            tile.gameObject.AddComponent<Animator>().AddClip("clear", 0.3f, "OnCleared", "OnClearingEvent");
            var barrier = (BarrierLockTile)match3.Get("barrierLockPrefab");
            barrier.gameObject.AddComponent<SpriteRenderer>();
            barrier.gameObject.AddComponent<Animator>().AddClip("unlock", 0.3f, "OnClear");
            ((OilSlickLockTile)match3.Get("oldSlickLockPrefab")).Set("fadeOutDuration", 0.3f);

            foreach (var name in Match3Effects)
            {
                var fx = (ParticleBase)match3.Get(name);
                fx.Set("duration", 0.5f).Set("isKilled", name == "lightingFx");
                var main = fx.gameObject.AddComponent<ParticleSystem>().main;
                main.duration = 0.5f;
                main.stopAction = ParticleSystemStopAction.Destroy;
            }
            ((ParticleFx)match3.Get("lineCearFx")).Set("time", 0.1f);
            var popup = (RoadTrip2017.Views.PopupMatch3)match3.Get("popupMatch3");
            popup.gameObject.AddComponent<RectTransform>();
            popup.Set("from", new Vector2(0, -600)).Set("to", new Vector2(0, 600)).Set("inDuration", 0.3f)
                .Set("stayDuration", 1f).Set("outDelay", 0.2f).Set("outDuration", 0.3f);
        }

        /// <summary>A puzzle's view on the canvas: its CanvasGroup on its own object, its texts, counters and buttons.</summary>
        private static T PuzzleView<T>(Transform canvas, string name) where T : RoadTrip2017.Views.MiniGameBase
        {
            var go = new GameObject(name);
            go.transform.SetParent(canvas, false);
            var view = go.AddComponent<T>().Set("canvasGroup", go.AddComponent<CanvasGroup>());
            Prefabs.Fill(view);
            ((Image)view.Get("disabled")).type = Image.Type.Filled;
            return view;
        }

        /// <summary>The puzzle-complete dialog (its home button closes it) and the confirmation of a skip.</summary>
        private static void PuzzleDialogs(RoadTrip2017.Controllers.MiniGameBase puzzle)
        {
            var complete = Add<RoadTrip2017.Controllers.DialogPuzzleComplete>(puzzle.transform, "dialogPuzzleComplete");
            var completeView = Prefab<RoadTrip2017.Views.DialogPuzzleComplete>("dialogPuzzleComplete").Set("duration", 0.3f);
            completeView.HomeButton.gameObject.AddComponent<UIButton>().Set("isClose", true);
            puzzle.Set("dialogPuzzleComplete", complete.Set("dialogPrefab", completeView.gameObject));
        }

        private static void Localized(object label, string term) => ((Component)label).gameObject.AddComponent<Localize>().Term = term;
    }
}

// The Match3 puzzle scene: the common part of a puzzle scene, and the controller's grid and board, the tile, lock,
// hint and effect prefabs, the tile types and scoring assets, the scene's timings, the no-more-moves dialog.
using System.Linq;
using RoadTrip2017.MiniGames.Match3;
using TMPro;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Controllers = RoadTrip2017.Controllers;

namespace Host
{
    public static partial class Scenes
    {
        /// <summary>
        /// Binds the Match3 builder to this scene path, so the build below runs for that scene.
        /// </summary>
        static partial void RegisterMatch3()
        {
            SceneManager.Register("Assets/Scenes/Puzzles/match3", Match3);
        }

        /// <summary>
        /// The six effect fields filled as prefabs; the loop below gives each one a particle
        /// system, and only lightingFx gets isKilled set to true.
        /// </summary>
        private static readonly string[] Match3Effects =
            { "tileClearingFx", "powerupClearingFx", "areaClearFx", "lineCearFx", "bombClearFx", "lightingFx" };

        private static void Match3(UnityEngine.SceneManagement.Scene scene)
        {
            var camera = Root<Camera>("Main Camera");
            camera.tag = "MainCamera";
            camera.transform.position = new Vector3(0, 0, -10);

            // The extra names (the effects plus popupMatch3, hintV and hintH) are passed to Root
            // as prefab fields, so those fields are filled along with the shared puzzle frame.
            var match3 = PuzzleScene<Controllers.Match3>("Match3", Match3Effects.Concat(new[] { "popupMatch3", "hintV", "hintH" }).ToArray());
            // cells of 1 unit, a 6x6 board centred on the camera; the board works on the controller's grid
            match3.transform.position = new Vector3(-2.5f, -2.5f, 0);
            var grid = (Grid)match3.Get("grid");
            // Destroys the old tile prefab before replacing it, so only the new prefab object
            // remains.
            Object.DestroyImmediate((GameObject)grid.Get("prefab"));
            grid.Set("prefab", Prefabs.Create("GridTile", typeof(SpriteRenderer), typeof(GridTile))).Set("tileSize", new Vector2(1, 1));
            var board = (Board)match3.Get("board");
            // Destroys the board's own grid object and points the board at the controller's grid,
            // so both share one grid.
            Object.DestroyImmediate(((Grid)board.Get("grid")).gameObject);
            board.Set("grid", grid);
            var view = (RoadTrip2017.Views.Match3)match3.Get("match3View");
            Localized(view.Get("movesLabel") as Component, "MATCH3_MOVES");

            // Resources.Load returns null when no asset of that type is at the path, which would
            // leave the field empty.
            match3.Set("tileTypes", Resources.Load<TileTypes>("Puzzles/Match3/tileTypes"));
            match3.Set("scoring", Resources.Load<Scoring>("Puzzles/Match3/scoring"));
            match3.Set("ensureNoMatches", true).Set("ensureNoMatchesAttempts", 10).Set("bombSize", 1);
            match3.Set("fadeIn", 0.3f).Set("fadeOut", 0.3f).Set("preFillTime", 0.1f).Set("fillTime", 0.1f);
            match3.Set("swapTime", 0.2f).Set("swapDelayTime", 0.1f).Set("clearDelayTime", 0.05f).Set("scoreUpdateTime", 0.5f);
            match3.Set("hintInactiveTimer", 5f).Set("hintTimer", 3f).Set("bombDelay", 0.5f).Set("bombLightingDelay", 0.2f);
            match3.Set("fillEasing", DG.Tweening.Ease.InQuad).Set("swapEasing", DG.Tweening.Ease.OutQuad);

            // a tile: its renderers (the power-up ones shown by their animation states, which loop), a box to point
            // at, and the clear clip that reports the clearing and ends in OnCleared
            var tile = (BoardTile)match3.Get("boardTilePrefab");
            // The true argument includes inactive children; Skip(1) leaves the first renderer
            // found, the base sprite, visible and hides the rest.
            foreach (var renderer in tile.GetComponentsInChildren<SpriteRenderer>(true).Skip(1)) renderer.gameObject.SetActive(false);
            // A 1x1 collider matching the 1-unit cell, so the tile can be pointed at.
            tile.gameObject.AddComponent<BoxCollider2D>().size = new Vector2(1, 1);
            tile.gameObject.AddComponent<Animator>().AddClip("clear", 0.3f, "OnCleared", "OnClearingEvent");
            var barrier = (BarrierLockTile)match3.Get("barrierLockPrefab");
            barrier.name = "BarrierLock";
            barrier.gameObject.AddComponent<SpriteRenderer>();
            // The unlock clip runs 0.3 s and ends in OnClear.
            barrier.gameObject.AddComponent<Animator>().AddClip("unlock", 0.3f, "OnClear");
            var oilSlick = ((OilSlickLockTile)match3.Get("oldSlickLockPrefab")).Set("fadeOutDuration", 0.3f);
            oilSlick.name = "OilSlickLock";

            foreach (var name in Match3Effects)
            {
                // Each effect's duration (0.5 s) matches its particle system's duration.
                var fx = ((ParticleBase)match3.Get(name)).Set("duration", 0.5f).Set("isKilled", name == "lightingFx");
                var main = fx.gameObject.AddComponent<ParticleSystem>().main;
                main.duration = 0.5f;
                // Destroy removes the effect's object once its particles finish, so played effects
                // don't pile up.
                main.stopAction = ParticleSystemStopAction.Destroy;
            }
            ((ParticleFx)match3.Get("lineCearFx")).Set("time", 0.1f);
            var popup = (RoadTrip2017.Views.PopupMatch3)match3.Get("popupMatch3");
            popup.gameObject.AddComponent<RectTransform>();
            // The popup moves from 600 below the centre to 600 above it.
            popup.Set("from", new Vector2(0, -600)).Set("to", new Vector2(0, 600)).Set("inDuration", 0.3f)
                .Set("stayDuration", 1f).Set("outDelay", 0.2f).Set("outDuration", 0.3f);

            // The no-more-moves dialog gets a localized title and an OK button that closes it;
            // DialogPrefab gives it a 0.3 s fade.
            var noMoreMoves = Prefab<RoadTrip2017.Views.DialogNoMoreMoves>("DialogNoMoreMoves");
            Localized(Add<TextMeshProUGUI>(noMoreMoves.transform, "title"), "MATCH3_NO_MORE_MOVES");
            Close(Add<Button>(noMoreMoves.transform, "okButton"));
            ((Controllers.DialogNoMoreMoves)match3.Get("dialogNoMoreMoves")).Set("dialogPrefab", DialogPrefab(noMoreMoves));
        }
    }
}

// The Mahjong puzzle scene: the controller with its view, board, Grid and TileSets assets, the tile prefab and the
// dialogs; the layout comes from the level (src/Resources/Puzzles/Mahjong).
using System;
using RoadTrip2017;
using RoadTrip2017.MiniGames.Mahjong;
using RoadTrip2017.UI;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using Scene = UnityEngine.SceneManagement.Scene;

namespace Host
{
    public static partial class Scenes
    {
        static partial void RegisterMahjong()
        {
            SceneManager.Register("Assets/Scenes/Puzzles/mahjong", Mahjong);
        }

        private static void Mahjong(Scene scene)
        {
            var grid = ScriptableObject.CreateInstance<RoadTrip2017.MiniGames.Mahjong.Grid>();
            grid.Set("tileSortingOffset", 4).Set("maxCols", 9).Set("maxRows", 4).Set("maxLayers", 3).Set("pixelsPerUnit", 100f)
                .Set("spacing", Vector2.zero).Set("tileSize", new Vector2(64, 84)).Set("offset", new Vector2(-0.06f, 0.06f));
            var camera = Root<Camera>("Main Camera");
            camera.tag = "MainCamera";
            camera.orthographic = true;
            camera.orthographicSize = 5;
            camera.transform.position = new Vector3(0, 0, -10);
            var tileSets = ScriptableObject.CreateInstance<TileSets>();
            foreach (TileSetType type in Enum.GetValues(typeof(TileSetType)))
            {
                var set = tileSets.AddTileSet(type);
                set.name = type.ToString().ToLowerInvariant();
                set.Set("scoring", type <= TileSetType.Number ? 10 : type <= TileSetType.Dragon ? 20 : 40);
                tileSets.SetTileSet(type, set);
            }

            var tile = Prefabs.Create<Tile>("Tile");
            var fx = Prefabs.Create("matchFx", typeof(ParticleSystem), typeof(ParticleHelper));
            fx.GetComponent<ParticleHelper>().Set("isKilled", true);
            tile.Set("particlePrefab", fx).Set("shadeDurationIn", 0.2f).Set("shadeDurationOut", 0.2f).Set("lightSize", 0.2f)
                .Set("lightMax", 1f).Set("lightDuration", 0.5f).Set("matchFadeOutDuration", 0.3f).Set("punchScaleDuration", 0.2f)
                .Set("punchScale", new Vector3(0.2f, 0.2f, 0));
            Prefabs.Fill(tile);
            foreach (var name in new[] { "highlight", "shade" }) tile.transform.Find(name).gameObject.SetActive(false);

            var view = MahjongView<RoadTrip2017.Views.Mahjong>("MahjongView", "MAHJONG_TITLE", "MAHJONG_GOAL");
            var controller = new GameObject("Mahjong").AddComponent<RoadTrip2017.Controllers.Mahjong>();
            controller.Set("mahjongView", view).Set("grid", grid).Set("tileSets", tileSets).Set("tilePrefab", tile)
                .Set("reshuffleAttempts", 100).Set("skipDuration", 60f).Set("fadeInDuration", 0.5f).Set("fadeOutDuration", 0.5f);
            controller.Set("dialogPuzzleComplete", MahjongDialog<RoadTrip2017.Controllers.DialogPuzzleComplete, RoadTrip2017.Views.DialogPuzzleComplete>(controller, "homeButton"));
            var reshuffle = MahjongDialog<RoadTrip2017.Controllers.DialogReshuffle, RoadTrip2017.Views.DialogReshuffle>(controller, "okButton");
            var body = Add<TextMeshProUGUI>(((GameObject)reshuffle.Get("dialogPrefab")).transform, "body");
            body.gameObject.AddComponent<I2.Loc.Localize>().mTerm = "MAHJONG_RESHUFFLE";
            controller.Set("dialogReshuffle", reshuffle);
            Prefabs.Fill(controller);
            ((Board)controller.Get("board")).Set("grid", grid);
        }

        /// <summary>A puzzle's view on its own canvas, its CanvasGroup on its object, the skip timer's image filled, title and goal terms.</summary>
        private static T MahjongView<T>(string name, string title, string goal) where T : RoadTrip2017.Views.MiniGameBase
        {
            var go = new GameObject(name, typeof(Canvas), typeof(CanvasGroup));
            var view = go.AddComponent<T>().Set("canvasGroup", go.GetComponent<CanvasGroup>());
            Prefabs.Fill(view);
            view.Set("punchScale", new Vector3(0.2f, 0.2f, 0)).Set("punchDuration", 0.2f).Set("scoreDuration", 0.5f);
            var disabled = (Image)view.Get("disabled");
            disabled.type = Image.Type.Filled;
            disabled.fillAmount = 1;
            view.TitleText.gameObject.AddComponent<I2.Loc.Localize>().mTerm = title;
            view.GoalText.gameObject.AddComponent<I2.Loc.Localize>().mTerm = goal;
            return view;
        }

        /// <summary>A dialog controller under the parent, its prefab holding the view with a button that closes it.</summary>
        private static TController MahjongDialog<TController, TView>(Component parent, string closeButton)
            where TController : Component where TView : RoadTrip2017.Views.Dialog
        {
            var view = Prefab<TView>(typeof(TView).Name);
            view.Set("duration", 0.25f);
            var button = view.transform.Find(closeButton)?.gameObject ?? Add<Button>(view.transform, closeButton).gameObject;
            button.AddComponent<UIButton>().Set("isClose", true);
            var controller = Add<TController>(parent.transform, char.ToLowerInvariant(typeof(TController).Name[0]) + typeof(TController).Name.Substring(1));
            return controller.Set("dialogPrefab", view.gameObject);
        }
    }
}

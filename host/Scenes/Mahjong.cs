// The Mahjong puzzle scene: the common part of a puzzle scene, and the controller's board, Grid and TileSets assets,
// the tile prefab and the reshuffle dialog; the layout comes from the level (src/Resources/Puzzles/Mahjong).
using System;
using RoadTrip2017.MiniGames.Mahjong;
using TMPro;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Controllers = RoadTrip2017.Controllers;

namespace Host
{
    public static partial class Scenes
    {
        static partial void RegisterMahjong()
        {
            SceneManager.Register("Assets/Scenes/Puzzles/mahjong", Mahjong);
        }

        private static void Mahjong(UnityEngine.SceneManagement.Scene scene)
        {
            var camera = Root<Camera>("Main Camera");
            camera.tag = "MainCamera";
            camera.transform.position = new Vector3(0, 0, -10);

            var mahjong = PuzzleScene<Controllers.Mahjong>("Mahjong");
            Localized(((RoadTrip2017.Views.Mahjong)mahjong.Get("mahjongView")).GoalText, "MAHJONG_GOAL");

            // tiles of 64 x 84 px, each layer shifted up and left; the sub-cell grid holds the layouts
            var grid = ScriptableObject.CreateInstance<RoadTrip2017.MiniGames.Mahjong.Grid>();
            grid.Set("tileSortingOffset", 4).Set("maxCols", 9).Set("maxRows", 4).Set("maxLayers", 3).Set("pixelsPerUnit", 100f)
                .Set("spacing", Vector2.zero).Set("tileSize", new Vector2(64, 84)).Set("offset", new Vector2(-0.06f, 0.06f));
            ((Board)mahjong.Get("board")).Set("grid", grid);
            var tileSets = ScriptableObject.CreateInstance<TileSets>();
            foreach (TileSetType type in Enum.GetValues(typeof(TileSetType)))
            {
                var set = tileSets.AddTileSet(type);
                set.name = type.ToString().ToLowerInvariant();
                set.Set("scoring", type <= TileSetType.Number ? 10 : type <= TileSetType.Dragon ? 20 : 40);
                tileSets.SetTileSet(type, set);
            }
            mahjong.Set("grid", grid).Set("tileSets", tileSets).Set("reshuffleAttempts", 100);

            // a tile: its renderers (highlight and shade hidden until used), its timings, and a match effect that goes
            // when it has played
            var tile = ((Tile)mahjong.Get("tilePrefab")).Set("shadeDurationIn", 0.2f).Set("shadeDurationOut", 0.2f)
                .Set("lightSize", 0.2f).Set("lightMax", 1f).Set("lightDuration", 0.5f).Set("matchFadeOutDuration", 0.3f)
                .Set("punchScaleDuration", 0.2f).Set("punchScale", new Vector3(0.2f, 0.2f, 0));
            tile.name = "Tile";
            tile.gameObject.AddComponent<BoxCollider2D>();
            foreach (var name in new[] { "highlight", "shade" }) tile.transform.Find(name).gameObject.SetActive(false);
            var fx = ((GameObject)tile.Get("particlePrefab")).AddComponent<ParticleSystem>().main;
            fx.duration = 0.5f;
            fx.stopAction = ParticleSystemStopAction.Destroy;

            var reshuffle = Prefab<RoadTrip2017.Views.DialogReshuffle>("DialogReshuffle");
            Localized(Add<TextMeshProUGUI>(reshuffle.transform, "body"), "MAHJONG_RESHUFFLE");
            Close(Add<Button>(reshuffle.transform, "okButton"));
            ((Controllers.DialogReshuffle)mahjong.Get("dialogReshuffle")).Set("dialogPrefab", DialogPrefab(reshuffle));
        }
    }
}

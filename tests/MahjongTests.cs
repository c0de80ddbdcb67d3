/*
 * Plays the museum's Mahjong level, reached through the map by StartMuseum. Tiles reads the board
 * as the player sees it, as name-and-free records taken from each active Tile's shade child, and
 * TileView derives the matching face and points from the name. The reshuffle test instead
 * registers a six-tile, one-row layout and rewrites the faces so the dead end is known. The hint
 * test follows the shiny-reflect components' Light value to tell a running animation from a frozen
 * one.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Host;
using RoadTrip2017.Game;
using RoadTrip2017.MiniGames.Mahjong;
using UnityEngine;
using Xunit;

namespace Tests
{
    public class MahjongTests
    {
        [Fact]
        public void ClearingTheLayoutPairByPairWinsThePuzzle()
        {
            using var play = StartMuseum();
            Assert.Contains("tilesRemaining \"32\"", play.Screen);
            var score = 0;
            // Up to 40 rounds; each removes one free matching pair or, when none is free, presses
            // OK on the no-matches dialog so the tiles are reshuffled.
            for (var rounds = 0; Tiles(play).Any() && rounds < 40; rounds++)
            {
                // Grouping by Face lets any two flowers or any two seasons pair; the first group
                // holding two free tiles is taken.
                var pair = Tiles(play).Where(t => t.IsFree).GroupBy(t => t.Face).FirstOrDefault(g => g.Count() > 1)?.ToList();
                if (pair == null)
                {
                    play.Run("click okButton\nwait 1");
                    continue;
                }
                // Points come from the pair's first tile, e.g. a circle pair adds 10 and a dragon
                // pair 20; the expected counter formats the sum with N0, so group separators
                // follow the current culture.
                score += pair[0].Points;
                play.Run($"click {pair[0].Name}\nclick {pair[1].Name}\nwait 1");
            }
            play.Run("wait 2");
            Assert.Empty(Tiles(play));
            Assert.Contains("tilesRemaining \"0\"", play.Screen);
            Assert.Contains($"scoreCounter \"{score:N0}\"", play.Screen);
            Assert.Contains("DialogPuzzleComplete(Clone)", play.Screen);

            play.Run("click homeButton\nwait 2");
            Assert.DoesNotContain("[mahjong]", play.Screen);
            Assert.Contains("[map]", play.Screen);
            Assert.Contains("\"levelCount\": 1", File.ReadAllText(Path.Combine(play.ProfileFolder, "museum_levels.json")));
            Assert.DoesNotContain("Exception", play.Game.Log);
        }

        [Fact]
        public void ACoveredOrSideBlockedTileCannotBePicked()
        {
            using var play = StartMuseum();
            // 1 sits between two tiles of its row; 7 lies under a tile of the upper layer
            foreach (var index in new[] { "1:", "7:" })
            {
                // The prefixes end in a colon, so "1:" picks index 1 and never 10 or 11.
                var tile = Tiles(play).Single(t => t.Name.StartsWith(index));
                Assert.False(tile.IsFree);
                play.Run($"click {tile.Name}\nwait 0.5");
                // The record is a snapshot, so the live tile is found again by name to read its
                // selection.
                Assert.False(Play.Find<Tile>(tile.Name).IsSelected);
            }
            Assert.Contains("tilesRemaining \"32\"", play.Screen);
        }

        [Fact]
        public void TwoDifferentFacesDoNotMatchAndTheSelectionMoves()
        {
            using var play = StartMuseum();
            var free = Tiles(play).Where(t => t.IsFree).ToList();
            var first = free.First(t => t.Face != free[0].Face);
            // second may be free[0] itself; either way its face differs from first's, so the two
            // cannot match.
            var second = free.First(t => t.Face != first.Face);
            play.Run($"click {first.Name}\nclick {second.Name}\nwait 1");
            Assert.False(Play.Find<Tile>(first.Name).IsSelected);
            Assert.True(Play.Find<Tile>(second.Name).IsSelected);
            Assert.Contains("tilesRemaining \"32\"", play.Screen);
            Assert.Contains("scoreCounter \"0\"", play.Screen);
        }

        [Fact]
        public void WhenNoPairIsFreeTheDialogOpensAndTheTilesAreReshuffledToASolvableBoard()
        {
            // a row of six: X 1 2 1 2 X; once the ends go, the free ends 1 and 2 don't match
            var layout = ScriptableObject.CreateInstance<TileLayout>();
            // One row of six positions two columns apart; only Col is set, the other fields keep
            // their defaults.
            layout.Save(Enumerable.Range(0, 6).Select(i => new TilePosition { Col = i * 2 }).ToList());
            layout.TileSetTypes.Add(TileSetType.Circle);
            layout.PairIndices.AddRange(new[] { 0, 5, 1, 2, 3, 4 });
            // Registered under the path the load below names, so LoadPuzzleMode finds this layout.
            Resources.Register("Puzzles/Mahjong/row", layout);
            using var play = new Play();
            Play.Find<GameManager>("gameManager").LoadPuzzleMode(PuzzleMode.Mahjong, "Assets/Resources/Puzzles/Mahjong/row.asset", null);
            play.Run("wait 2");
            var circles = ((TileSets)Play.Find<RoadTrip2017.Controllers.Mahjong>("Mahjong").Get("tileSets")).GetTileSet(TileSetType.Circle);
            var faces = new[] { "9", "1", "2", "1", "2", "9" };
            // Faces are overwritten by index, giving 9 1 2 1 2 9 from left to right whatever was
            // dealt.
            foreach (var tile in Play.Find<Board>("board").GetComponentsInChildren<Tile>())
            {
                tile.TileSet = circles;
                tile.Value = faces[tile.Index];
                tile.UpdateTileFace();
            }

            // Removing the two 9s leaves 1 2 1 2, whose only free tiles, the ends, differ.
            play.Run("click 0:circle-9\nclick 5:circle-9\nwait 1");
            Assert.Contains("No more matches! The tiles will be reshuffled.", play.Screen);
            Assert.False(Play.Find<Tile>("2:circle-2").IsInteractable);

            play.Run("click okButton\nwait 1");
            Assert.DoesNotContain("No more matches!", play.Screen);
            // All four remaining tiles were reshuffled; now the two free ends share a face and one
            // match is counted.
            Assert.Contains("reshuffled 4 tiles", play.Game.Log);
            var free = Tiles(play).Where(t => t.IsFree).ToList();
            Assert.Equal(2, free.Count);
            Assert.Equal(free[0].Face, free[1].Face);
            Assert.Contains("availableMatches \"1\"", play.Screen);
            Assert.True(Play.Find<Tile>(free[0].Name).IsInteractable);
        }

        [Fact]
        public void TheHintShinesOnASecondPressHoldsStillWhilePausedAndStopsWhenCleared()
        {
            using var play = StartMuseum();
            // One press does not start the shine; the second press does.
            play.Run("click hintButton\nframes 1\nclick hintButton\nframes 3");
            // the pair and their faces
            var shines = GameHost.FindAll("board").SelectMany(b => b.GetComponentsInChildren<_2dxFX_Shiny_Reflect>()).ToList();
            Assert.Equal(4, shines.Count);
            var light = shines[0].Light;
            play.Run("frames 3");
            // A Light that changes between frames shows the shine is animating.
            Assert.NotEqual(light, shines[0].Light);

            // Opening options pauses the game: the Light holds still for a second and moves again
            // after cancel.
            play.Run("click optionsButton\nframes 1");
            light = shines[0].Light;
            play.Run("wait 1");
            Assert.Equal(light, shines[0].Light);
            play.Run("click cancelButton\nwait 1");
            Assert.NotEqual(light, shines[0].Light);

            // picking a tile clears the hint
            play.Run($"click {shines.First(s => s.GetComponent<Tile>() != null).name}\nframes 1");
            light = shines[0].Light;
            play.Run("frames 3");
            // After the click the Light no longer changes and no shiny effect is left on the
            // board.
            Assert.Equal(light, shines[0].Light);
            Assert.Empty(GameHost.FindAll("board").SelectMany(b => b.GetComponentsInChildren<_2dxFX_Shiny_Reflect>()));
        }

        /// <summary>From the start to the museum's first level, the Mahjong puzzle, through the map; waits for the fade-in.</summary>
        private static Play StartMuseum()
        {
            var play = new Play();
            play.ToMap().Run("click museum/playButton\nwait 2");
            return play;
        }

        private record TileView(string Name, bool IsFree)
        {
            /// <summary>"index:set-value"; any two flowers or two seasons match.</summary>
            public string Face => Name.Split(':')[1] is var face && (face.StartsWith("flower") || face.StartsWith("season")) ? face.Split('-')[0] : face;
            public int Points => Face.StartsWith("circle") ? 10 : Face.StartsWith("dragon") ? 20 : 40;
        }

        /// <summary>The tiles on the board, as the screen shows them: a blocked tile is shaded.</summary>
        private static List<TileView> Tiles(Play play) =>
            GameHost.FindAll("board").SelectMany(b => b.GetComponentsInChildren<Tile>())
                .Where(t => t.IsActive)
                .Select(t => new TileView(t.name, !t.transform.Find("shade").gameObject.activeSelf)).ToList();
    }
}

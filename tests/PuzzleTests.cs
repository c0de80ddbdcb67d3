/*
 * Drives puzzle flows from the map. One test skips the museum's Mahjong level through its confirm
 * dialog, another wins a bonus puzzle with the cheat keys and sees it recorded, and the last loads
 * a Mahjong level from a resource whose name contains "asset". Results are checked on the rendered
 * screen, on the game manager and in the player's JSON files. The first two tests also check the
 * log for exceptions after returning to the map.
 */
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using RoadTrip2017.Game;
using RoadTrip2017.MiniGames.Mahjong;
using UnityEngine;
using Xunit;

namespace Tests
{
    public class PuzzleTests
    {
        [Fact]
        public void SkipAsksNoResumesYesReturnsToTheMapWithTheLevelAdvanced()
        {
            // the museum's first level is the Mahjong puzzle
            using var play = new Play();
            play.ToMap().Run("click museum/playButton\nwait 2");
            // Skip is disabled right after the puzzle opens and is clickable only after the
            // 30-second wait below.
            Assert.Contains("skipButton [button, not interactable]", play.Screen);

            play.Run("wait 30\nclick skipButton\nwait 1");
            Assert.Contains("title \"Mahjong\"", play.Screen);
            Assert.Contains("body \"Skip this puzzle?\"", play.Screen);
            // While the confirm dialog is up the options button is disabled; No closes it and
            // enables both buttons again.
            Assert.Contains("optionsButton [button, not interactable]", play.Screen);
            play.Run("click noButton\nwait 1");
            Assert.Contains("optionsButton [button]", play.Screen);
            Assert.Contains("skipButton [button]", play.Screen);

            play.Run("click skipButton\nwait 1\nclick yesButton\nwait 2");
            // Yes ends the puzzle: the manager flags the skip, the map returns, and the museum's
            // saved level count becomes 1.
            Assert.True(Play.Find<GameManager>("gameManager").IsPuzzleSkipped);
            Assert.Contains("[map]", play.Screen);
            Assert.DoesNotContain("[mahjong]", play.Screen);
            Assert.Contains("\"levelCount\": 1", File.ReadAllText(Path.Combine(play.ProfileFolder, "museum_levels.json")));
            Assert.DoesNotContain("Exception", play.Game.Log);
        }

        [Fact]
        public void ABonusPuzzleWonIsRecordedAndShownAsPlayed()
        {
            // boot: false leaves the game unrun, so the cheat flag is in PlayerPrefs before the
            // first wait starts it.
            using var play = new Play(boot: false);
            PlayerPrefs.SetInt("cheats.enabled", 1);
            play.Run("wait 4");
            play.ToMap().Run("key B\nwait 1\nclick bonusButton\nwait 2");
            // The bonus map lists Match 3 twice, and neither entry is marked played yet.
            Assert.Equal(2, Regex.Matches(play.Screen, "puzzleName \"Match 3\"").Count);
            Assert.DoesNotContain("played", play.Screen);

            // Key C, with cheats on, brings up the completion dialog.
            play.Run("click playButton\nwait 2\nkey C\nwait 2");
            Assert.Contains("DialogPuzzleComplete(Clone)", play.Screen);
            play.Run("click homeButton\nwait 2");
            Assert.DoesNotContain("[match3]", play.Screen);
            // The won level is saved by its asset path in bonus_puzzles.json.
            Assert.Contains("\"Assets/Resources/Puzzles/Match3/match3_1.asset\"", File.ReadAllText(Path.Combine(play.ProfileFolder, "bonus_puzzles.json")));
            // Only one of the two Match 3 entries gets the played marker, and the word boundaries
            // in the second pattern count only the whole word.
            Assert.Single(Regex.Matches(play.Screen, @"played\s+puzzleName ""Match 3"""));
            Assert.Single(Regex.Matches(play.Screen, @"\bplayed\b"));

            play.Run("click BonusMap/bonusMapView/homeButton\nwait 2");
            Assert.Contains("[map]", play.Screen);
            Assert.DoesNotContain("[bonusMap]", play.Screen);
            Assert.DoesNotContain("Exception", play.Game.Log);
        }

        [Fact]
        public void APuzzleWhoseNameHoldsAssetLoadsItsOwnLayout()
        {
            // only the ".asset" extension is stripped from the level's path, not "asset" in "basset"
            var layout = ScriptableObject.CreateInstance<TileLayout>();
            // Four tiles at columns 0, 2, 4 and 6, with one circle tile set and pair indices 0 to
            // 3, so a correct load shows 4 tiles remaining.
            layout.Save(Enumerable.Range(0, 4).Select(i => new TilePosition { Col = i * 2 }).ToList());
            layout.TileSetTypes.Add(TileSetType.Circle);
            layout.PairIndices.AddRange(new[] { 0, 1, 2, 3 });
            Resources.Register("Puzzles/Mahjong/basset", layout);
            using var play = new Play();
            // The full asset path goes in, and the level has to resolve to the resource registered
            // above before the game started.
            Play.Find<GameManager>("gameManager").LoadPuzzleMode(PuzzleMode.Mahjong, "Assets/Resources/Puzzles/Mahjong/basset.asset", null);
            play.Run("wait 2");
            Assert.Contains("tilesRemaining \"4\"", play.Screen);
        }
    }
}

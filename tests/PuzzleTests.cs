using System.IO;
using System.Text.RegularExpressions;
using RoadTrip2017.Game;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

namespace Tests
{
    public class PuzzleTests
    {
        /// <summary>A puzzle of the frame alone: set up, skip timer after the fade, cheat C wins.</summary>
        public class FramePuzzle : RoadTrip2017.Controllers.MiniGameBase
        {
            [SerializeField] RoadTrip2017.Views.MiniGameBase puzzleView;

            public void Start()
            {
                sceneName = userSettings.CurrentSceneName;
                Setup(puzzleView, OnFadeInComplete, resumed => IsPaused = !resumed);
                debugCheats.RemoveAllListeners();
                debugCheats.AddListener(KeyCode.C, ShowPuzzleCompleteDialog);
            }

            protected override void OnFadeInComplete() => StartSkipTimer();
        }

        /// <summary>The game with cheats on, on the map (as landing's Start does it), the puzzle scene of the frame alone.</summary>
        private static Play ToMap(string puzzle)
        {
            var play = new Play(boot: false);
            PlayerPrefs.SetInt("cheats.enabled", 1);
            play.Run("wait 4");
            SceneManager.Register("Assets/Scenes/Puzzles/" + puzzle, s => Host.Scenes.PuzzleScene<FramePuzzle>("FramePuzzle"));
            var gameManager = Play.Find<GameManager>("gameManager");
            gameManager.LoadMap("map", () => gameManager.UnloadMap("landing"));
            play.Run("wait 2");
            return play;
        }

        [Fact]
        public void SkipAsksNoResumesYesReturnsToTheMapWithTheLevelAdvanced()
        {
            using var play = ToMap("mahjong");
            play.Run("click museum/playButton\nwait 2");
            var puzzle = Object.FindObjectOfType<FramePuzzle>();
            Assert.Contains("skipButton [button, not interactable]", play.Screen);

            play.Run("wait 30\nclick skipButton\nwait 1");
            Assert.True(puzzle.IsPaused);
            Assert.Contains("body \"Skip this puzzle?\"", play.Screen);
            play.Run("click noButton\nwait 1");
            Assert.False(puzzle.IsPaused);
            Assert.Contains("skipButton [button]", play.Screen);

            play.Run("click skipButton\nwait 1\nclick yesButton\nwait 2");
            Assert.True(Play.Find<GameManager>("gameManager").IsPuzzleSkipped);
            Assert.Contains("[map]", play.Screen);
            Assert.DoesNotContain("[mahjong]", play.Screen);
            Assert.Contains("\"levelCount\": 1", File.ReadAllText(Path.Combine(play.ProfileFolder, "museum_levels.json")));
        }

        [Fact]
        public void ABonusPuzzleWonIsRecordedAndShownAsPlayed()
        {
            using var play = ToMap("match3");
            play.Run("key B\nwait 1\nclick bonusButton\nwait 2");
            Assert.DoesNotContain("played", play.Screen);

            play.Run("click playButton\nwait 2\nkey C\nwait 1");
            Assert.Contains("DialogPuzzleComplete(Clone)", play.Screen);
            play.Run("click homeButton\nwait 2");
            Assert.DoesNotContain("[match3]", play.Screen);
            Assert.Contains("\"Assets/Resources/Puzzles/Match3/match3_1.asset\"", File.ReadAllText(Path.Combine(play.ProfileFolder, "bonus_puzzles.json")));
            Assert.Single(Regex.Matches(play.Screen, @"played\s+puzzleName ""Match 3"""));
            Assert.Single(Regex.Matches(play.Screen, @"\bplayed\b"));

            play.Run("click BonusMap/bonusMapView/homeButton\nwait 2");
            Assert.Contains("[map]", play.Screen);
            Assert.DoesNotContain("[bonusMap]", play.Screen);
        }
    }
}

/*
 * Exercises the block-slide puzzle end to end. Each test drives a Play session with scripted
 * clicks, drags, waits and frame steps, then checks the rendered screen text, the game log,
 * component state or the saved profile JSON. Open loads a layout straight through
 * GameManager.LoadPuzzleMode, while the first test reaches the puzzle through the map after
 * marking the motel's first level done. Hints come from a solver on its own thread, so WaitFor
 * mixes real sleeps with single frames until the hint block exists. The solver test skips booting
 * and solves a Board built straight from a layout asset.
 */
using System;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using Host;
using RoadTrip2017.Game;
using RoadTrip2017.MiniGames.BlockSlide;
using RoadTrip2017.MiniGames.BlockSlide.Solver;
using UnityEngine;
using Xunit;
using Block = RoadTrip2017.MiniGames.BlockSlide.Block;
using Object = UnityEngine.Object;

namespace Tests
{
    public class BlockSlideTests
    {
        [Fact]
        public void HintsLeadTheKeyToTheExitAndSlidingItThroughCompletesThePuzzle()
        {
            using var play = new Play();
            // the motel's first level played; its second is the block-slide puzzle
            Play.Find<CacheSceneLevels>("cachedSceneLevels").OnGameModeComplete("motel", play.ProfileFolder);
            play.ToMap().Run("click motel/playButton\nwait 2");
            Assert.Contains("titleText \"Block Slide\"", play.Screen);
            var view = Play.Find<RoadTrip2017.Views.BlockSlide>("blockSlideView");
            // At most ten hint-and-drag rounds, stopping as soon as the exit light turns on; the
            // assertions below expect three rounds for this layout.
            for (var i = 0; i < 10 && !view.LightImage.gameObject.activeSelf; i++)
            {
                play.Run("click hintButton");
                var hint = WaitFor(play, () => Object.FindObjectOfType<HintBlock>());
                // Only the first round is checked for the label, since later hints reuse the
                // cached solution.
                if (i == 0) Assert.Contains("label \"Solving...\"", play.Screen);
                // the hint block starts over the block to move, its arrow showing the way
                var block = Object.FindObjectsOfType<Block>().Single(b => b.transform.localPosition == hint.transform.localPosition);
                // Exactly one arrow child is active, and its lowercased suffix is the direction
                // word the drag script takes.
                var arrow = new[] { "Up", "Down", "Left", "Right" }.Single(a => hint.transform.Find("arrow" + a).gameObject.activeSelf);
                play.Run("drag " + block.name + " " + arrow.ToLower() + "\nwait 1");
            }

            // the shortest way, solved once: later hints follow the cached solution
            Assert.Contains("movesCount \"3\"", play.Screen);
            // A single log match for the three-step solution shows the solver ran once across all
            // three hints.
            Assert.Single(Regex.Matches(play.Game.Log, "solution in 3 steps"));
            Assert.True(view.LightImage.gameObject.activeSelf);
            Assert.False(view.HintButton.interactable);

            // The hints only clear the key's path; this drag slides the key itself, which the
            // asserts expect to reach column 7, play the unlock sound and open the completion
            // dialog.
            play.Run("drag Key(Clone) right\nwait 2");
            Assert.Equal(7, Play.Find<Key>("Key(Clone)").Col);
            Assert.Contains("unlock", AudioSource.history);
            Assert.Contains("DialogPuzzleComplete(Clone)", play.Screen);
            play.Run("click homeButton\nwait 2");
            Assert.DoesNotContain("[blockSlide]", play.Screen);
            Assert.Contains("[map]", play.Screen);
            // A level count of 2 covers the level marked done at the start plus this completed
            // puzzle.
            Assert.Contains("\"levelCount\": 2", File.ReadAllText(Path.Combine(play.ProfileFolder, "motel_levels.json")));
            Assert.DoesNotContain("Exception", play.Game.Log);
        }

        [Fact]
        public void ABlockSlidesAlongItsAxisUntilABlockOrTheEdgeStopsIt()
        {
            using var play = Open("blockslide_1");
            var key = Play.Find<Key>("Key(Clone)");
            var v2 = Play.Find<Block>("BlockV2(Clone)");
            var h2 = Play.Find<Block>("BlockH2(Clone)");

            play.Run("drag BlockV2(Clone) up\nwait 1");
            Assert.Equal(3, v2.Row);
            // H2 slides only along its row, so the up drag leaves it in place and the left one
            // takes it to column 0; with the blocked key drag below, four drags leave the counter
            // at 2.
            play.Run("drag BlockH2(Clone) up\nwait 1\ndrag BlockH2(Clone) left\nwait 1");
            Assert.Equal((5, 0), (h2.Row, h2.Col));
            play.Run("drag Key(Clone) right\nwait 1");
            Assert.Equal(0, key.Col);
            Assert.Equal(new Vector2(100, 350), key.RectTransform.anchoredPosition);
            Assert.Contains("movesCount \"2\"", play.Screen);
            Assert.False(Play.Find<RoadTrip2017.Views.BlockSlide>("blockSlideView").LightImage.gameObject.activeSelf);
        }

        [Fact]
        public void RestartPutsEveryBlockBackAndZeroesTheMoves()
        {
            using var play = Open("blockslide_1");
            var h2 = Play.Find<Block>("BlockH2(Clone)");
            var v3 = Play.Find<Block>("BlockV3(Clone)");
            play.Run("drag BlockH2(Clone) left\nwait 1\ndrag BlockV3(Clone) down\nwait 1");
            Assert.Equal((0, 0), (h2.Col, v3.Row));

            play.Run("click restartButton\nwait 1");
            // Restart resets the grid coordinates, the RectTransform positions and the move
            // counter alike.
            Assert.Equal((2, 3), (h2.Col, v3.Row));
            Assert.Equal(new Vector2(300, 550), h2.RectTransform.anchoredPosition);
            Assert.Equal(new Vector2(450, 450), v3.RectTransform.anchoredPosition);
            Assert.Contains("movesCount \"0\"", play.Screen);
        }

        [Fact]
        public void AHintClearedByAMoveStopsWhereItIs()
        {
            using var play = Open("blockslide_1");
            play.Run("click hintButton");
            var hint = WaitFor(play, () => Object.FindObjectOfType<HintBlock>());
            var block = Object.FindObjectsOfType<Block>().Single(b => b.transform.localPosition == hint.transform.localPosition);
            var arrow = new[] { "Up", "Down", "Left", "Right" }.Single(a => hint.transform.Find("arrow" + a).gameObject.activeSelf);
            // past its slide (0.2 s fade-in, 0.5 s move), short of starting over at 0.9 s
            play.Run("frames 24");
            // The hint's position partway through its loop is kept to check that clearing it
            // neither moves nor snaps it back.
            var shown = hint.transform.localPosition;

            play.Run("drag " + block.name + " " + arrow.ToLower());
            Assert.Null(Object.FindObjectOfType<HintBlock>());
            Assert.Equal(shown, hint.transform.localPosition);
        }

        [Fact]
        public void TheExitLightFadesFromFullOrDarkAndStaysOnWhenTheExitReopensWhileItFades()
        {
            using var play = Open("blockslide_1");
            // the light's fade at the longest its range allows, 1 s
            var light = Play.Find<RoadTrip2017.Views.BlockSlide>("blockSlideView").Set("fadeDuration", 1f).LightImage;
            // Three drags open the exit; four frames leave the light partway into its one-second
            // fade-in.
            play.Run("drag BlockH2(Clone) left\nwait 1\ndrag BlockV2(Clone) up\nwait 1\ndrag BlockV3(Clone) down\nframes 4");
            Assert.True(light.gameObject.activeSelf);

            // closed while it still fades in: it fades out from full
            play.Run("drag BlockV2(Clone) down");
            // An alpha above half right after closing, with only four frames of fade-in behind it,
            // means the fade-out started from full.
            Assert.True(light.color.a > 0.5f);
            // reopened while it still fades out: it stays on
            play.Run("drag BlockV2(Clone) up");
            play.Run("wait 2");
            Assert.True(light.gameObject.activeSelf);
            Assert.Equal(1f, light.color.a);
        }

        [Fact]
        public void TheSolverFindsTheShortestSolution()
        {
            // boot: false leaves the game unbooted; only Resources loading and the solver classes
            // are used.
            using var play = new Play(boot: false);
            var board = new Board();
            board.Populate(Resources.Load<BlockSlideLayout>("Puzzles/BlockSlide/blockslide_2"));

            var solution = new Solver().Solve(board);

            // Moves holds one more entry than MoveCount, and its last entry reports the board
            // completed.
            Assert.Equal(8, solution.MoveCount);
            Assert.Equal(9, solution.Moves.Count);
            Assert.True(solution.Moves.Last().GetIsCompleted());
        }

        /// <summary>Loads the puzzle of the layout as a level or bonus puzzle does, and waits for its fade-in.</summary>
        private static Play Open(string layout)
        {
            var play = new Play();
            Object.FindObjectOfType<GameManager>().LoadPuzzleMode(PuzzleMode.BlockSlide, "Assets/Resources/Puzzles/BlockSlide/" + layout + ".asset", null);
            play.Run("wait 1");
            return play;
        }

        /// <summary>Runs frames until the thing shows (the hint's solver works on its own thread, in real time).</summary>
        private static T WaitFor<T>(Play play, Func<T> find) where T : class
        {
            // Up to 300 tries, each checking first, then sleeping 5 ms of real time so the solver
            // thread can progress, then stepping one frame; after about 1.5 s of sleeping it
            // throws TimeoutException.
            for (var i = 0; i < 300; i++)
            {
                var found = find();
                if (found != null) return found;
                System.Threading.Thread.Sleep(5);
                play.Run("frames 1");
            }
            throw new TimeoutException();
        }
    }
}

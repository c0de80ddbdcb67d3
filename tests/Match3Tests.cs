using System;
using System.Collections.Generic;
using System.Linq;
using RoadTrip2017.Game;
using RoadTrip2017.MiniGames.Match3;
using Host;
using UnityEngine;
using Xunit;

namespace Tests
{
    public class Match3Tests
    {
        // A board tile is named after its type, and a drag starts on the first tile of that name (the first laid
        // out); it ends on a grid cell ("R1 C2"), and the swap is with the neighbour the pointer first comes over.

        [Fact]
        public void PlaysTheDinersMatch3LevelFromTheMapToItsGoalThroughDrags()
        {
            using var play = new Play();
            // the diner's first two levels played; its third is the Match3 puzzle
            var levels = Play.Find<CacheSceneLevels>("cachedSceneLevels");
            levels.OnGameModeComplete("diner", play.ProfileFolder);
            levels.OnGameModeComplete("diner", play.ProfileFolder);
            play.ToMap();
            UnityEngine.Random.InitState(1);
            play.Run("click diner/playButton\nwait 3");
            var screen = play.Screen;
            Assert.Contains("titleText \"Match 3\"", screen);
            Assert.Contains("goalText \"Score 200 points in 3 moves\"", screen);
            Assert.Contains("targetCounter \"200\"", screen);
            Assert.Contains("movesCounter \"3\"", screen);
            play.Run("wait 5");
            Assert.Matches(@"hint[HV]\(Clone\)", play.Screen);

            // four maps in the top row make a power-up; two plain matches then reach the goal
            play.Run("drag cup#10 R4 C2\nwait 2");
            Assert.Contains("movesCounter \"2\"", play.Screen);
            Assert.Contains("scoreCounter \"100\"", play.Screen);
            play.Run("drag tire R1 C2\nwait 2\ndrag map R1 C4\nwait 3");
            Assert.Contains("scoreCounter \"200\"", play.Screen);
            Assert.Contains("DialogPuzzleComplete(Clone)", play.Screen);

            play.Run("click homeButton\nwait 2");
            // the diner's levels are all played: the map offers to start them over
            Assert.Contains("titleLabel \"Diner: once more\"", play.Screen);
            Assert.DoesNotContain("[match3]", play.Screen);
            Assert.DoesNotContain("Exception", play.Game.Log);
        }

        [Fact]
        public void ASwapWithoutAMatchSwapsBackAndCostsNoMove()
        {
            using var play = Open("match3_1");
            var before = Board();
            play.Run("drag cup R1 C0\nwait 1");
            Assert.Contains("SWAP cup r0 c0 <-> map r1 c0", play.Game.Log);
            Assert.Contains("SWAP cup r1 c0 <-> map r0 c0", play.Game.Log);
            Assert.Equal(before, Board());
            Assert.Contains("movesCounter \"3\"", play.Screen);
            Assert.Contains("scoreCounter \"0\"", play.Screen);
        }

        [Theory]
        [InlineData(MatchType.MatchH, 0, 2, "tire R0 C2", ". . t . / t t c t")]
        [InlineData(MatchType.MatchV, 1, 0, "cup R1 C1", "t . / t . / c t / t .")]
        [InlineData(MatchType.MatchAll, 1, 2, "cup R0 C2", ". . t . / . . t . / t t c t / k m t s")]
        [InlineData(MatchType.MatchBomb, 0, 2, "cup R1 C2", "k m t s k / t t c t t")]
        [InlineData(MatchType.MatchNuke, 0, 0, "key R2 C3", ". . t t . . / . . k m . . / . . m k . . / t t m k t t")]
        public void EachPowerUpComesFromItsMatchShape(MatchType powerUp, int row, int col, string drag, string rows)
        {
            using var play = Open(Layout(rows));
            play.Run("drag " + drag);
            Until(play, () => Tiles().Any(t => t.IsPowerUp));
            var tile = Tiles().Single(t => t.IsPowerUp);
            Assert.Equal((powerUp, row, col), (tile.MatchType, tile.Row, tile.Col));
        }

        [Fact]
        public void AMatchedPowerUpFiresAndClearsItsLine()
        {
            using var play = Open(Layout(". k . / . m . / t t2 c / s k t"));
            play.Run("drag cup R0 C2\nwait 1");
            Assert.Equal(". . .\n. . .\n. . .\ns . c", Board());
            Assert.Contains("scoreCounter \"150\"", play.Screen);
        }

        [Fact]
        public void TheHintShowsTheSwapOfAPowerUpThatMakesTheLongerLine()
        {
            // the tire power-up makes three in the top row; the key power-up, moved up, four in the middle one
            using var play = Open(Layout("t3 c t t / k k m k / . . k3 ."));
            play.Run("wait 5");
            Assert.Contains("hintV(Clone)", play.Screen);
        }

        [Theory]
        [InlineData("ClearAllTilesGoal", "MATCH3_GOAL_CLEAR", 1)]
        [InlineData("ClearAllTilesMinScoreGoal", "MATCH3_TARGET_SCORE", 2)]
        [InlineData("ClearOfTypeMinScoreGoal", "MATCH3_GOAL_CLEAR", 1)]
        [InlineData("MinScoreInNumMovesGoal", "MATCH3_GOAL_SCORE", 1)]
        public void AGoalPlayedAgainRaisesItsEventsAgain(string goal, string term, int perPlay)
        {
            // both rows match at once: three tires (one on a filled cell) and three cups, 100 points, the only move
            var name = Layout("c t c / t c t", moves: 1);
            var layout = Resources.Load<Layout>("Puzzles/Match3/" + name);
            JsonUtility.FromJsonOverwrite($"{{\"targetScore\":50,\"goal\":{{\"$type\":\"{goal}\",\"goalTerm\":\"{term}\"," +
                "\"numToClear\":3,\"tileType\":\"tire\"}}", layout);
            layout.GetGridLayoutInfo(0, 0).TileType = GridTileType.Filled;
            var raised = 0;
            layout.Goal.TileGoalCompleteEvent += () => raised++;
            layout.Goal.ScoreGoalCompleteEvent += () => raised++;
            using var play = new Play();
            for (var n = 1; n <= 2; n++)
            {
                Open(play, name);
                play.Run("drag tire R0 C1\nwait 3");
                Assert.Contains("DialogPuzzleComplete(Clone)", play.Screen);
                Assert.Equal(n * perPlay, raised);
                play.Run("click homeButton\nwait 2");
            }
        }

        [Fact]
        public void ALockComesOffOnlyAsItsRuleSays()
        {
            using var play = Open(Layout(". m# k . / k k# c s~"));
            play.Run("drag map R1 C2\nwait 1");
            Assert.DoesNotContain("SWAP", play.Game.Log);

            // the barrier on the matched key comes off but the key stays; the one beside the match stays on; the oil
            // slick comes off with the match beside it
            play.Run("drag cup R1 C2\nwait 1");
            Assert.Equal(". m# . .\n. k c s", Board());
            Assert.Single(GameHost.FindAll("BarrierLock(Clone)"));
            Assert.Empty(GameHost.FindAll("OilSlickLock(Clone)"));
        }

        [Fact]
        public void ThreePlainMatchesFallShortOfTheGoalOpenOutOfMovesThenBackToTheMap()
        {
            using var play = Open("match3_1");
            play.Run("drag tire R1 C2\nwait 2\ndrag map R1 C4\nwait 2\ndrag key R1 C3\nwait 3");
            Assert.Contains("scoreCounter \"150\"", play.Screen);
            Assert.Contains("movesCounter \"0\"", play.Screen);
            Assert.Contains("title \"Out of moves!\"", play.Screen);
            Assert.DoesNotContain("DialogPuzzleComplete(Clone)", play.Screen);
            play.Run("click okButton\nwait 2");
            Assert.Contains("[bonusMap]", play.Screen);
            Assert.DoesNotContain("[match3]", play.Screen);
        }

        [Fact]
        public void WithNoMoveLeftTheBoardClearsAndRefills()
        {
            using var play = Open(Layout("t c m / c m t / m t c", dropIn: true));
            Until(play, () => play.Screen.Contains("\"No more matches!\""));
            Until(play, () => Tiles().Count() == 9 && Tiles().All(t => !t.IsMoving) && Board() != "t c m\nc m t\nm t c");
        }

        [Fact]
        public void PlayedWellPastAMinuteTheBoardSaysNoMoreMatchesOnlyWithNoMoveLeft()
        {
            // thirty moves, each once the board has been full and still for ten frames, and 3 s or more after the last
            using var play = Open(Layout(string.Join(" / ", Enumerable.Repeat(". . . . . .", 6)), moves: 30, dropIn: true));
            var start = Time.time;
            int shown = 0, still = 0;
            for (var move = 0; move < 30; move++)
            {
                var from = Time.time;
                for (var i = 0; i < 300 && (still < 10 || Time.time - from < 3); i++)
                {
                    play.Run("frames 1");
                    still = Tiles().Count(t => !t.IsMoving && !t.IsClearing) < 36 ? 0 : still + 1;
                    // "No more matches!" (the game logs it as it opens) only on a board where no swap makes a match
                    var n = play.Game.Log.Split("NO MORE MATCHES").Length - 1;
                    if (n > shown) Assert.Null(Swap());
                    shown = n;
                }
                var (a, b) = Swap().Value;
                play.Run($"drag {a.name}#{GameHost.FindAll(a.name).IndexOf(a.gameObject) + 1} R{b.Row} C{b.Col}");
            }
            play.Run("wait 2");
            Assert.True(Time.time - start > 90);
            Assert.Contains("movesCounter \"0\"", play.Screen);
        }

        [Fact]
        public void CheatCCompletesThePuzzle()
        {
            using var play = new Play(boot: false);
            PlayerPrefs.SetInt("cheats.enabled", 1);
            play.Run("wait 4");
            Open(play, "match3_1");
            play.Run("key C\nwait 2");
            Assert.Contains("DialogPuzzleComplete(Clone)", play.Screen);
        }

        private static readonly Dictionary<char, string> Types = new Dictionary<char, string>
            { ['t'] = "tire", ['c'] = "cup", ['m'] = "map", ['k'] = "key", ['s'] = "sign" };

        /// <summary>
        /// A layout asset of these rows (top row first, split by '/'; t c m k s tiles or '.'; after a letter '#' a
        /// barrier, '~' an oil slick, a digit its power-up), laid out from the top row, with the score goal of 1000 in
        /// those moves; with dropIn, drops above each column fill the board at the start.
        /// </summary>
        private static string Layout(string rows, int moves = 5, bool dropIn = false)
        {
            var cells = rows.Split('/').Select(r => r.Trim().Split(' ')).ToArray();
            int n = cells.Length, m = cells[0].Length;
            var grid = Enumerable.Range(0, n * m).Select(i => $"{{\"row\":{i / m},\"col\":{i % m}}}");
            var tiles = Enumerable.Range(0, n * m).Select(i => (r: n - 1 - i / m, c: i % m, s: cells[i / m][i % m]))
                .Where(x => x.s != ".").Select(x => $"{{\"row\":{x.r},\"col\":{x.c},\"tileType\":\"{Types[x.s[0]]}\"," +
                    $"\"lockType\":{(x.s.EndsWith("#") ? 1 : x.s.EndsWith("~") ? 2 : 0)}," +
                    $"\"matchType\":{(x.s.Length > 1 && char.IsDigit(x.s[1]) ? x.s[1] - '0' : 0)}}}");
            var drops = Enumerable.Range(0, dropIn ? m : 0).Select(c => $"{{\"row\":{n},\"col\":{c}}}");
            var json = $"{{\"gridLayout\":[{string.Join(",", grid)}],\"boardLayout\":[{string.Join(",", tiles)}]," +
                $"\"dropsLayout\":[{string.Join(",", drops)}],\"tileTypes\":[\"tire\",\"cup\",\"map\"],\"numMoves\":{moves}," +
                $"\"animateDropIn\":{(dropIn ? "true" : "false")}," +
                $"\"targetScore\":1000,\"maxRows\":{n},\"maxCols\":{m},\"goal\":{{\"$type\":\"MinScoreInNumMovesGoal\"," +
                "\"goalTerm\":\"MATCH3_GOAL_SCORE\",\"targetLabelTerm\":\"MATCH3_TARGET_SCORE\"}}";
            var layout = ScriptableObject.CreateInstance<Layout>();
            JsonUtility.FromJsonOverwrite(json, layout);
            var name = "test_" + Guid.NewGuid().ToString("N");
            Resources.Register("Puzzles/Match3/" + name, layout);
            return name;
        }

        /// <summary>Boots, then opens the Match3 puzzle of that layout as the bonus map does, Random seeded.</summary>
        private static Play Open(string layout)
        {
            var play = new Play();
            Open(play, layout);
            return play;
        }

        private static void Open(Play play, string layout)
        {
            UnityEngine.Random.InitState(1);
            var gameManager = Play.Find<GameManager>("gameManager");
            gameManager.Map = "bonusMap";
            gameManager.LoadPuzzleMode(PuzzleMode.Match3, "Assets/Resources/Puzzles/Match3/" + layout + ".asset", null);
            play.Run("wait 2");
        }

        private static IEnumerable<BoardTile> Tiles()
        {
            var board = Play.Find<Board>("board");
            return board.GetComponentsInChildren<BoardTile>().Where(t => board.GetTileAt(t.Row, t.Col) == t);
        }

        /// <summary>The board, top row first: each cell's first letter of its type ('.' none), '#' or '~' if locked.</summary>
        private static string Board()
        {
            var board = Play.Find<Board>("board");
            var grid = Play.Find<RoadTrip2017.MiniGames.Match3.Grid>("grid");
            return string.Join("\n", Enumerable.Range(0, grid.MaxRows).Reverse().Select(r => string.Join(" ", Enumerable.Range(0, grid.MaxCols)
                .Select(c => board.GetTileAt(r, c) is BoardTile t ? t.name.Substring(0, 1) + (t.LockTile is BarrierLockTile ? "#" : t.IsLocked ? "~" : "") : "."))));
        }

        /// <summary>Two neighbours, neither locked nor clearing, whose swap makes a match; null if there are none.</summary>
        private static (BoardTile, BoardTile)? Swap()
        {
            var board = Play.Find<Board>("board");
            var tiles = Tiles().Where(t => !t.IsLocked && !t.IsClearing).ToList();
            foreach (var a in tiles)
            {
                foreach (var b in tiles.Where(a.GetIsAdjacent))
                {
                    board.GetMatches(a, b.Row, b.Col, out var match);
                    if (match != MatchType.None) return (a, b);
                }
            }
            return null;
        }

        private static void Until(Play play, Func<bool> done)
        {
            for (var i = 0; i < 300 && !done(); i++) play.Run("frames 1");
            Assert.True(done());
        }
    }
}

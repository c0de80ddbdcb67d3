using System.Linq;
using RoadTrip2017.Game;
using RoadTrip2017.MiniGames.Match3;
using UnityEngine;
using Xunit;
using Xunit.Abstractions;

namespace Tests
{
    public class Match3Tests
    {
        private readonly ITestOutputHelper output;
        public Match3Tests(ITestOutputHelper output) { this.output = output; }

        /// <summary>Boots and opens the Match3 puzzle of that layout as the bonus map does, and waits for its fade-in.</summary>
        private static Play Open(string layout, int seed = 1)
        {
            var play = new Play();
            Random.InitState(seed);
            Play.Find<GameManager>("gameManager").LoadPuzzleMode(PuzzleMode.Match3, "Assets/Resources/Puzzles/Match3/" + layout + ".asset", null);
            play.Run("wait 2");
            return play;
        }

        private static string Board()
        {
            var board = Play.Find<Board>("board");
            var grid = Play.Find<RoadTrip2017.MiniGames.Match3.Grid>("grid");
            var rows = Enumerable.Range(0, grid.MaxRows).Reverse().Select(r => string.Join(" ",
                Enumerable.Range(0, grid.MaxCols).Select(c => board.GetTileAt(r, c) is BoardTile t ? t.name.Substring(0, 1) + (t.IsLocked ? "*" : t.IsPowerUp ? "+" : "") : ".")));
            return string.Join("\n", rows);
        }

        [Fact]
        public void Scratch()
        {
            using var play = Open("match3_1");
            output.WriteLine(Board());
            foreach (var move in new[] { "tire R1 C2", "map R1 C4", "key R1 C3" })
            {
                output.WriteLine(play.Run("drag " + move + "\nwait 1.5"));
                output.WriteLine(move + "\n" + Board() + "\n");
            }
            play.Run("wait 2");
            output.WriteLine(play.Screen);
            output.WriteLine(play.Game.Log);
        }
    }
}

// Spot the difference: museum's third level, two copies of its scene side by side.
using System.IO;
using System.Linq;
using Host;
using Xunit;

namespace Tests
{
    public class SpotTheDifferenceTests
    {
        [Fact]
        public void FindingEveryDifferenceWinsThePuzzleAndAdvancesTheLevel()
        {
            using var play = HiddenObjectTests.Returning(("museum", 2));
            play.Run("click museum/playButton\nwait 2");
            Assert.Contains("remain \"3\"", play.Screen);
            var differences = Differences();
            Assert.Equal(3, differences.Length);

            play.Run("click hintButton\nwait 1");
            Assert.Single(differences, item => GameHost.FindAll("hint_" + item).Any());

            for (var i = 0; i < 3; i++)
            {
                var effects = GameHost.FindAll("foundFx(Clone)").Count;
                play.Run("click " + differences[i]);
                Assert.Equal(effects + 2, GameHost.FindAll("foundFx(Clone)").Count);
                Assert.Contains("remain \"" + (2 - i) + "\"", play.Screen);
                play.Run("wait 1");
                Assert.Empty(GameHost.FindAll(differences[i]));
            }

            play.Run("wait 3");
            Assert.Contains("DialogPuzzleComplete(Clone)", play.Screen);
            play.Run("click homeButton\nwait 3");
            Assert.DoesNotContain("[spotTheDifference]", play.Screen);
            // back on the map after museum's last level: its levels start over, as shields are missing
            Assert.Contains("titleLabel \"Museum: once more\"", play.Screen);
            Assert.DoesNotContain("Exception", play.Game.Log);
        }

        [Fact]
        public void AClickOnNoDifferenceCountsNothing()
        {
            using var play = HiddenObjectTests.Returning(("museum", 2));
            play.Run("click museum/playButton\nwait 2\nclick background\nwait 1");
            // the pointer is over the pictures: a cursor on both
            Assert.Contains("leftCursor", play.Screen);
            Assert.Contains("rightCursor", play.Screen);
            Assert.Contains("remain \"3\"", play.Screen);
            Assert.Empty(GameHost.FindAll("foundFx(Clone)"));
            Assert.Equal(3, Differences().Length);
        }

        /// <summary>The items shown on one side only.</summary>
        private static string[] Differences() =>
            new[] { "Statue", "Painting", "Vase", "Helmet" }.Where(item => GameHost.FindAll(item).Count == 1).ToArray();
    }
}

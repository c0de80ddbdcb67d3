/*
 * Manages player profiles through the landing screen's player dialog: creating, renaming,
 * selecting and deleting players, showing the launch help once per player, and deciding which rows
 * may be deleted. The helpers read profiles.json in the data root, which maps each player's name
 * to an id that is also the name of that player's folder. This lets tests check files on disk
 * against what the screen shows.
 */
using System.IO;
using System.Linq;
using Newtonsoft.Json.Linq;
using Xunit;

namespace Tests
{
    public class PlayersTests
    {
        private static JArray Profiles(Play play) => JArray.Parse(File.ReadAllText(Path.Combine(play.Data, "profiles.json")));

        /// <summary>
        /// Single throws unless exactly one profile has the name, so a missing or duplicated player
        /// fails the test here.
        /// </summary>
        private static string Folder(Play play, string name) =>
            Path.Combine(play.Data, (string)Profiles(play).Single(p => (string)p["name"] == name)["id"]);

        [Fact]
        public void PlayerCreatesRenamesSwitchesToAndDeletesPlayers()
        {
            using var play = new Play();
            Assert.Contains("welcomeLabel \"Welcome Player 1\"", play.Screen);
            var first = Folder(play, "Player 1");

            // A new player is offered the default name "Player 2", and typing into the field
            // renames it.
            play.Run("click changePlayerButton\nwait 1\nclick createNewPlayerButton\nwait 1");
            Assert.Contains("inputField input \"Player 2\"", play.Screen);
            play.Run("type inputField Pat");
            var pat = Folder(play, "Pat");
            Assert.True(File.Exists(Path.Combine(pat, "user_settings.json")));

            // the new player's own settings are loaded when it is selected
            var settings = Path.Combine(pat, "user_settings.json");
            var json = JObject.Parse(File.ReadAllText(settings));
            json["sfxVolume"] = 1.0;
            File.WriteAllText(settings, json.ToString());
            play.Run("click Pat/selectedToggle\nclick Player 1/deleteButton\nwait 1");
            // Carriage returns are stripped so the match holds whatever line ending the log uses.
            Assert.Contains("set sfx vol 0\n", play.Game.Log.Replace("\r", ""));
            // Deleting Player 1 removes both its folder and its entry in profiles.json, leaving
            // Pat as the only profile.
            Assert.False(Directory.Exists(first));
            Assert.Equal("Pat", (string)Profiles(play).Single()["name"]);

            play.Run("click selectPlayerButton\nwait 1");
            Assert.Contains("welcomeLabel \"Welcome Pat\"", play.Screen);
            Assert.DoesNotContain("DialogSelectPlayer", play.Screen);
        }

        [Fact]
        public void StartOpensTheMapFromTheLaunchWithItsHelpOncePerPlayer()
        {
            string data;
            // The first run is disposed, which quits the game, before the second starts on the
            // same data folder, so only what was saved to disk carries over.
            using (var play = new Play())
            {
                data = play.Data;
                play.Run("click startButton\nwait 3");
                Assert.Contains("[map]", play.Screen);
                Assert.DoesNotContain("[landing]", play.Screen);
                Assert.Contains("titleLabel \"The map\"", play.Screen);
            }
            using var again = new Play(data);
            again.Run("click startButton\nwait 3");
            Assert.Contains("[map]", again.Screen);
            // On the second launch the same player gets straight to the map with no help dialog.
            Assert.DoesNotContain("DialogHelp", again.Screen);
        }

        [Fact]
        public void OnlyPlayersNotSelectedCanBeDeleted()
        {
            using var play = new Play();
            play.Run("click changePlayerButton\nwait 1\nclick createNewPlayerButton\nwait 1\ntype inputField Pat");
            // Right after creation Player 1 is still the selected player, so its delete button is
            // disabled and Pat's is not.
            Assert.Contains("deleteButton [button, not interactable]", Row(play, "Player 1"));
            Assert.Contains("deleteButton [button]", Row(play, "Pat"));

            play.Run("click Pat/selectedToggle");
            Assert.Contains("deleteButton [button]", Row(play, "Player 1"));
            Assert.Contains("deleteButton [button, not interactable]", Row(play, "Pat"));
            Assert.Contains("selectedToggle [on]", Row(play, "Pat"));
            Assert.Contains("selectedToggle [off]", Row(play, "Player 1"));
        }

        /// <summary>The screen lines of one player's row.</summary>
        private static string Row(Play play, string name)
        {
            var lines = play.Screen.Split('\n');
            // Finds the line holding only the name, then takes the following lines that are
            // indented deeper, which are the row's children. With "  Pat" at indent 2, "
            // deleteButton [button]" at indent 4 is kept and the next "  Player 1" ends the row. A
            // name not on screen gives index -1, and looking up that line throws.
            var start = System.Array.FindIndex(lines, l => l.Trim() == name);
            var indent = lines[start].Length - lines[start].TrimStart().Length;
            return string.Join("\n", lines.Skip(start + 1).TakeWhile(l => l.Length - l.TrimStart().Length > indent));
        }
    }
}

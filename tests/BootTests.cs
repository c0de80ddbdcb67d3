/*
 * Boots a fresh game and checks what a first start leaves behind: one "Player 1" profile in
 * profiles.json, its settings file, playing music and the landing screen. A second Play on the
 * same data folder must pick that profile again.
 */
using System.IO;
using System.Linq;
using Newtonsoft.Json.Linq;
using UnityEngine;
using Xunit;

namespace Tests
{
    public class BootTests
    {
        [Fact]
        public void FirstStartMakesTheFirstProfilePlaysMusicAndLoadsLanding()
        {
            using var play = new Play();
            var profiles = JArray.Parse(File.ReadAllText(Path.Combine(play.Data, "profiles.json")));
            Assert.Equal("Player 1", (string)profiles.Single()["name"]);
            // Each profile's files live in a folder named by its id under the data folder.
            var folder = Path.Combine(play.Data, (string)profiles.Single()["id"]);
            Assert.True(File.Exists(Path.Combine(folder, "user_settings.json")));
            Assert.True(Play.Find<AudioSource>("Kitsch").isPlaying);
            Assert.Contains("[landing]", play.Screen);
            Assert.DoesNotContain("[splash]", play.Screen);
            Assert.DoesNotContain("Exception", play.Game.Log);
        }

        [Fact]
        public void SecondStartRestoresTheSameProfile()
        {
            string data, id;
            using (var first = new Play())
            {
                data = first.Data;
                id = Path.GetFileName(first.ProfileFolder);
            }
            // Passing the first session's data folder makes this a relaunch rather than a fresh
            // install.
            using var second = new Play(data);
            Assert.Equal(id, Path.GetFileName(second.ProfileFolder));
            Assert.Contains("changing player from " + id + " to name 'Player 1' id " + id, second.Game.Log);
        }
    }
}

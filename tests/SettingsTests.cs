using System.IO;
using Host;
using Newtonsoft.Json.Linq;
using RoadTrip2017;
using RoadTrip2017.Audio;
using RoadTrip2017.Controllers;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

namespace Tests
{
    public class SettingsTests
    {
        private static JObject UserSettings(Play play) =>
            JObject.Parse(File.ReadAllText(Path.Combine(play.ProfileFolder, "user_settings.json")));

        [Fact]
        public void OptionsDialogPlaysVolumesLiveAndAppliesLanguageAndPinchZoomOnExit()
        {
            using var play = new Play();
            // no screen opens it: a scene of dialogs holds it, as the game's test scene does
            SceneManager.Register("DialogTEST", scene => Scenes.Options((DialogOptions)Scenes.Root<DialogTEST>("DialogTEST").Get("dialogOptions")));
            SceneManager.LoadSceneAsync("DialogTEST", LoadSceneMode.Additive);
            play.Run("wait 1");
            var options = Play.Find<DialogOptions>("dialogOptions").Load();
            options.Open();
            play.Run("wait 1\nslider musicSlider 0.1\nclick enablePinchZoom\nclick nextButton\nwait 1");
            Assert.Equal(-80f, Play.Find<MusicPlayer>("musicPlayer").GetVolume(), 3);
            Assert.DoesNotContain("creditsButton", play.Screen);
            Assert.Contains("label \"Start\"", play.Screen);

            play.Run("click exitButton\nwait 1");
            Assert.DoesNotContain("DialogOptions", play.Screen);
            Assert.Contains("label \"Jouer\"", play.Screen);
            Assert.Equal(0.1f, (float)UserSettings(play)["musicVolume"], 3);
            Assert.False((bool)UserSettings(play)["isPinchZoomEnabled"]);
        }
    }
}

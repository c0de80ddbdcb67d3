/*
 * Tests the settings dialogs against both the live game and what is saved. The map's settings
 * dialog has audio, video and language pages, where Apply saves and Cancel restores. The options
 * dialog changes music volume as the slider moves but applies language and pinch zoom only on
 * exit. Saved values are read back from the player's user_settings.json and from playerprefs.json
 * in the data root.
 */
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

        /// <summary>From the start to the map's settings dialog (the help of the first launch closed).</summary>
        private static Play ToSettings()
        {
            // Returns the running game undisposed; the caller's using declaration quits it.
            var play = new Play();
            play.ToMap().Run("click optionsButton\nwait 1");
            return play;
        }

        [Fact]
        public void PlayerChangesVolumeQualityAndLanguageThroughTheSettingsDialogs()
        {
            using var play = ToSettings();
            Assert.Contains("label \"English <sprite name=\"en-US\">\"", play.Screen);
            play.Run("click audioButton\nwait 1\nslider musicSlider 0.1");
            // The slider moves the music player at once, before Apply: a slider value of 0.1 gives
            // a volume of -80.
            Assert.Equal(-80f, Play.Find<MusicPlayer>("musicPlayer").GetVolume(), 3);
            play.Run("click DialogSettingsAudio(Clone)/applyButton\nwait 1");
            // Apply stores the slider value itself, 0.1, not the player's volume.
            Assert.Equal(0.1f, (float)UserSettings(play)["musicVolume"], 3);

            play.Run("click videoButton\nwait 1\nclick qualityScrollSnap/prevButton\nwait 1\nclick DialogSettingsVideo(Clone)/applyButton\nwait 1");
            // One step back from the current quality saves level 1 and sets Unity's quality level
            // to match.
            Assert.Equal(1, (int)UserSettings(play)["graphicsQuality"]);
            Assert.Equal(1, QualitySettings.GetQualityLevel());

            // the pages are the shown languages: the second is French, though a hidden one comes first in the list
            play.Run("click DialogSettings(Clone)/horizontalScrollSnap/nextButton\nwait 1\nclick DialogSettings(Clone)/applyButton\nwait 1");
            Assert.DoesNotContain("DialogSettings", play.Screen);
            // Apply closes the dialog, and the scene label reads "Restaurant" instead of the
            // "Diner" seen in English. The language goes to playerprefs.json while the earlier
            // music volume stays saved.
            Assert.Contains("sceneName \"Restaurant\"", play.Screen);
            Assert.Contains("\"French\"", File.ReadAllText(Path.Combine(play.Data, "playerprefs.json")));
            Assert.Equal(0.1f, (float)UserSettings(play)["musicVolume"], 3);
        }

        [Fact]
        public void CancelLeavesVolumesAndLanguageAsTheyWere()
        {
            using var play = ToSettings();
            // The saved file and the live volume are snapshotted before any change, so Cancel can
            // be checked against them exactly.
            var saved = File.ReadAllText(Path.Combine(play.ProfileFolder, "user_settings.json"));
            var music = Play.Find<MusicPlayer>("musicPlayer").GetVolume();
            play.Run("click audioButton\nwait 1\nslider musicSlider 0.1\nslider sfxSlider 0.1\nclick DialogSettingsAudio(Clone)/cancelButton\nwait 1");
            // Cancel undoes the slider's live change to the music player.
            Assert.Equal(music, Play.Find<MusicPlayer>("musicPlayer").GetVolume(), 3);

            play.Run("click DialogSettings(Clone)/horizontalScrollSnap/nextButton\nwait 1\nclick DialogSettings(Clone)/cancelButton\nwait 1");
            Assert.DoesNotContain("DialogSettings", play.Screen);
            Assert.Contains("sceneName \"Diner\"", play.Screen);
            Assert.Equal("en-US", I2.Loc.LocalizationManager.CurrentLanguageCode);
            // Neither the audio cancel nor the language cancel wrote anything: the file is
            // unchanged byte for byte.
            Assert.Equal(saved, File.ReadAllText(Path.Combine(play.ProfileFolder, "user_settings.json")));
        }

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
            // Clicking the pinch zoom toggle turns it off, as the saved false below shows, and
            // nextButton changes the page so the credits button leaves the screen.
            play.Run("wait 1\nslider musicSlider 0.1\nclick enablePinchZoom\nclick nextButton\nwait 1");
            Assert.Equal(-80f, Play.Find<MusicPlayer>("musicPlayer").GetVolume(), 3);
            Assert.DoesNotContain("creditsButton", play.Screen);
            // Before exit the label still reads "Start"; only after exit does it read "Jouer", so
            // the language is applied on exit.
            Assert.Contains("label \"Start\"", play.Screen);

            play.Run("click exitButton\nwait 1");
            Assert.DoesNotContain("DialogOptions", play.Screen);
            Assert.Contains("label \"Jouer\"", play.Screen);
            // Exit also saves the music volume and the pinch zoom flag to the player's settings
            // file.
            Assert.Equal(0.1f, (float)UserSettings(play)["musicVolume"], 3);
            Assert.False((bool)UserSettings(play)["isPinchZoomEnabled"]);
        }
    }
}

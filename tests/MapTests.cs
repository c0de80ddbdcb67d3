// The map: picking a scene, the dialogs on coming back from a scene's levels, the rate-us rules.
using System;
using System.IO;
using Host;
using Newtonsoft.Json.Linq;
using RoadTrip2017;
using RoadTrip2017.Game;
using RoadTrip2017.User;
using RoadTrip2017.Views;
using UnityEngine;
using Xunit;

namespace Tests
{
    public class MapTests
    {
        [Fact]
        public void PickingASceneLoadsItsLevelUnloadsTheMapAndSavesSettings()
        {
            // A first launch reaches the map with the help dialog up.
            using var play = ToMap(new Play());
            Assert.Contains("titleLabel \"The map\"", play.Screen);
            // a second press in the same frame (a second finger on next) still moves one page
            Play.Find<DialogHelp>("DialogHelp(Clone)").GotoNext();
            // Both presses together move one page, so the title shown is the second page's.
            play.Run("click nextButton\nwait 1");
            Assert.Contains("titleLabel \"Hidden objects\"", play.Screen);
            play.Run("click exitButton\nwait 1");
            var screen = play.Screen;
            Assert.DoesNotContain("DialogHelp", screen);
            Assert.Contains("sceneName \"Diner\"", screen);
            Assert.Contains("bonusCount \"Shields found: 0 of 15\"", screen);
            Assert.Contains("bonusButton [button, not interactable]", screen);
            Assert.Equal("Mahjong", Play.Find<SceneButton>("museum").ModeImage.sprite.name);

            var settings = Path.Combine(play.ProfileFolder, "user_settings.json");
            // The settings file is deleted first, so its reappearance proves that picking a scene
            // saves settings.
            File.Delete(settings);
            play.Run("click diner/playButton\nwait 2");
            Assert.True(File.Exists(settings));
            Assert.Contains("Loading progress", play.Game.Log);
            Assert.Contains("[diner]", play.Screen);
            Assert.DoesNotContain("[map]", play.Screen);
        }

        [Fact]
        public void BackFromDoneLevelsTheMapRestartsThemOrUnlocksBonusLevelsOnceAndAllShieldsBringTheFinale()
        {
            // Unbooted so the cheat flag is in PlayerPrefs before the game starts; ToMap runs the
            // boot wait ahead of the Start click.
            using var play = new Play(boot: false);
            PlayerPrefs.SetInt("cheats.enabled", 1);
            ToMap(play, "wait 4");
            // Two S presses bring the shield count to 2; later presses bring the diner to 5 and
            // the total to 15.
            play.Run("click exitButton\nwait 1\nkey S\nkey S");
            Assert.Contains("shieldCount \"2\"", play.Screen);

            // With every diner level done the map offers to start them over, and the saved level
            // count is back to 0.
            BackToMap(play, "diner", levelsDone: true);
            var screen = play.Screen;
            Assert.Contains("titleLabel \"Diner: once more\"", screen);
            Assert.Contains("shield2", screen);
            Assert.DoesNotContain("shield3", screen);
            Assert.Equal(0, (int)Levels(play, "diner")["levelCount"]);
            play.Run("click continueButton\nwait 1\nkey S\nkey S\nkey S");
            Assert.Equal(5, (int)Levels(play, "diner")["numSpecialItems"]);

            // With five diner shields this return unlocks the diner's bonus levels and adds diner
            // to completedScenes.
            BackToMap(play, "diner", levelsDone: true);
            Assert.Contains("topLabel \"You found every shield of Diner: bonus levels unlocked!\"", play.Screen);
            Assert.Contains("diner", Settings(play)["completedScenes"].ToString());
            play.Run("click continueButton\nwait 1");

            BackToMap(play, "diner", levelsDone: false);
            Assert.DoesNotContain("Dialog", play.Screen);

            // Ten more shields make 2 + 3 + 10 = 15 of 15, and the next return to the map opens
            // the finale.
            for (var i = 0; i < 10; i++) play.Run("key S");
            Assert.Contains("bonusCount \"Shields found: 15 of 15\"", play.Screen);
            BackToMap(play, "motel", levelsDone: false);
            Assert.Contains("text \"You found every shield! The bonus games are unlocked.\"", play.Screen);
            play.Run("wait 1\nclick Finale(Clone)/continueButton\nwait 2");
            // Continuing the finale saves isBonusPuzzlesUnlocked and enables the bonus button.
            Assert.True((bool)Settings(play)["isBonusPuzzlesUnlocked"]);
            Assert.Contains("bonusButton [button]", play.Screen);
            Assert.DoesNotContain("Finale", play.Screen);
        }

        [Fact]
        public void RateUsAsksAfterEnoughLaunchesOrDaysNotAfterASkippedPuzzleAndStopsOnAnAnswer()
        {
            using var play = ToMap(new Play());
            play.Run("click exitButton\nwait 1");
            var rateUs = Play.Find<RateUs>("rateUs");
            // Asks calls the check directly, waits a second and reports whether the rate-us dialog
            // appeared.
            bool Asks(bool fromLaunch, bool skipped = false)
            {
                rateUs.AskForReview(fromLaunch, skipped);
                play.Run("wait 1");
                return play.Screen.Contains("DialogRateUs");
            }
            // Stores the date in round-trip format, the given number of days before now.
            void SetDaysAgo(int days) => PlayerPrefs.SetString("rateus.date", DateTime.Now.AddDays(-days).ToString("o"));

            // from launch: not before the third launch; No stops it for good
            Assert.False(Asks(true));
            Assert.False(Asks(true));
            Assert.True(Asks(true));
            Assert.Contains("title \"Enjoying the game?\"", play.Screen);
            play.Run("click noButton\nwait 1");
            SetDaysAgo(10);
            // Even ten days later, after No neither launches nor map returns ask.
            Assert.False(Asks(true));
            Assert.False(Asks(false));

            // back on the map: the first time starts the clock; not after a skipped puzzle; Later waits one more day
            rateUs.DebugReset();
            Assert.False(Asks(false));
            SetDaysAgo(3);
            // Three days on, a skipped puzzle still blocks it, while a plain return asks.
            Assert.False(Asks(false, true));
            Assert.True(Asks(false));
            play.Run("click laterButton\nwait 1");
            // Later blocks the very next check; three more days make it ask again.
            Assert.False(Asks(false));
            SetDaysAgo(3);
            Assert.True(Asks(false));

            // Yes opens the store's review page and stops it for this version
            play.Run("click yesButton\nwait 1");
            Assert.Contains("OpenURL ms-windows-store://review/?ProductId=", play.Game.Log);
            // Yes stores the app version under rateus.version, and later checks stay off even ten
            // days on.
            Assert.Equal(Application.version, PlayerPrefs.GetString("rateus.version"));
            SetDaysAgo(10);
            Assert.False(Asks(false));
        }

        [Fact]
        public void RateUsDayRuleCarriesOverARelaunch()
        {
            string data;
            using (var first = new Play().ToMap())
            {
                data = first.Data;
                // Five launches and a date four days back are stored before the first session
                // closes, for the relaunch to read.
                PlayerPrefs.SetInt("rateus.launches", 5);
                PlayerPrefs.SetString("rateus.date", DateTime.Now.AddDays(-4).ToString("o"));
            }

            // four days back: the next launch asks; Later keeps it two days back, short of the three
            using (var second = ToMap(new Play(data)))
            {
                Assert.Contains("DialogRateUs", second.Screen);
                second.Run("click laterButton\nwait 1");
            }
            using var third = ToMap(new Play(data));
            Assert.DoesNotContain("DialogRateUs", third.Screen);
            // The third start's log shows the two-day gap falling short of the three days needed.
            Assert.Contains("rejected by 2 < minDays 3", third.Game.Log);
        }

        /// <summary>From the landing screen to the map, by its Start button; the help is up on a first launch.</summary>
        private static Play ToMap(Play play, string before = "")
        {
            // The before script runs in the same Run, ahead of the Start click.
            play.Run(before + "\nclick startButton\nwait 2");
            return play;
        }

        /// <summary>Back on the map from the scene's level, as a scene does it when the level is over.</summary>
        private static void BackToMap(Play play, string scene, bool levelsDone)
        {
            var levels = Play.Find<CacheSceneLevels>("cachedSceneLevels");
            var settings = (UserSettings)Play.Find<RoadTrip2017.Controllers.Map>("Map").Get("userSettings");
            // The scene is set as current and, with levelsDone, its levels are marked complete one
            // by one until its end is reached.
            settings.CurrentSceneName = scene;
            while (levelsDone && !levels.GetIsEndOfSceneLevels(scene)) levels.OnGameModeComplete(scene, play.ProfileFolder);
            var gameManager = Play.Find<GameManager>("gameManager");
            // The map is unloaded and loaded again with one frame between, then two seconds let
            // its dialogs open.
            gameManager.UnloadMap("map");
            play.Run("frames 1");
            gameManager.LoadMap("map", null);
            play.Run("wait 2");
        }

        private static JObject Levels(Play play, string scene) =>
            JObject.Parse(File.ReadAllText(Path.Combine(play.ProfileFolder, scene + "_levels.json")));

        private static JObject Settings(Play play) =>
            JObject.Parse(File.ReadAllText(Path.Combine(play.ProfileFolder, "user_settings.json")));
    }
}

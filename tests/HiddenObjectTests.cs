// The hidden-object scene: finding the listed items to scene complete, the modes' item labels, hint, pause and pinch zoom.
using System.IO;
using System.Linq;
using Host;
using Newtonsoft.Json.Linq;
using RoadTrip2017.Game;
using RoadTrip2017.Views;
using UnityEngine;
using Xunit;

namespace Tests
{
    public class HiddenObjectTests
    {
        [Fact]
        public void FindingTheListedItemsCompletesTheSceneSavesTheFindsAndAdvancesTheLevel()
        {
            using var play = new Play().ToMap();
            play.Run("click diner/playButton\nwait 2");
            Assert.DoesNotContain("[map]", play.Screen);
            // Four items to find, shown with two digits.
            Assert.Contains("itemsLeftCountLabel \"04\"", play.Screen);

            // a click on nothing, the shield flies to the HUD, the hidden item scores
            var shield = Shield("diner");
            // Each click counts for accuracy, the background miss too. That is 7 clicks in all by
            // the end.
            play.Run("click background\nclick " + shield + "\nwait 3\nclick Cat\nwait 1");
            Assert.Contains("shieldLabel \"1\"", play.Screen);
            // Shield 500 plus hidden item 1000 makes 1,500.
            Assert.Contains("scoreLabel \"1,500\"", play.Screen);

            var first = Listed();
            play.Run("click " + first[0]);
            // Each listed item scores 100.
            Assert.Contains("body \"+100\"", play.Screen);
            play.Run("wait 1\nclick " + first[1]);
            // The second find within a second of the first earns the speed bonus.
            Assert.Contains("Speed bonus", play.Screen);
            Assert.Contains("itemsLeftCountLabel \"02\"", play.Screen);
            play.Run("wait 1");
            // Two finds leave two open slots: the third first word and one new item. The found two
            // are gone.
            Assert.Equal(2, Listed().Length);
            Assert.Contains(first[2], Listed());
            Assert.Empty(Listed().Intersect(first.Take(2)));
            while (Listed().Any()) play.Run("click " + Listed()[0] + "\nwait 1");
            Assert.Contains("itemsLeftCountLabel \"00\"", play.Screen);
            // The slots of the last three finds stay crossed out.
            Assert.Equal(3, Object.FindObjectsOfType<ItemLabel>().Count(l => l.Stroke.gameObject.activeSelf));

            // 4 items + 300 speed bonus + shield 500 + hidden item 1000, and 6 finds in 7 clicks: 857 accuracy bonus
            play.Run("wait 3");
            var screen = play.Screen;
            Assert.Contains("accuracy \"86%\"", screen);
            // 400 + 300 + 500 + 1000 + 857 makes 3,057. 6 of 7 is 85.7%, shown as 86%.
            Assert.Contains("score \"3,057\"", screen);
            Assert.Contains("shield1", screen);
            // Only the four listed items are saved here. The shield and the hidden item have their
            // own files.
            Assert.Equal(new[] { "Burger", "Jukebox", "Ketchup", "Napkin" }, Saved(play, "diner_item").Properties().Select(p => p.Name).OrderBy(n => n));
            Assert.Equal(shield, Saved(play, "diner_specialitem").Properties().Single().Name);
            Assert.Equal(1, (int)Saved(play, "diner_hiddenitem")["Cat"]);
            var levels = Saved(play, "diner_levels");
            Assert.Equal(1, (int)levels["levelCount"]);
            Assert.Equal(3057, (int)levels["bestScore"]);

            play.Run("click homeButton\nwait 2");
            Assert.Contains("[map]", play.Screen);
            Assert.DoesNotContain("[diner]", play.Screen);
            Assert.DoesNotContain("Exception", play.Game.Log);
        }

        [Fact]
        public void ScrambleShufflesTheWordsAndMissingLettersBlanksTheirVowels()
        {
            // a French player back with diner at its Scramble level and museum at its MissingLetters level
            using var play = Returning(("diner", 1), ("museum", 1));
            // Next then apply steps the language once and closes the options.
            play.Run("click optionsButton\nwait 1\nclick nextButton\nwait 1\nclick applyButton\nwait 1");

            play.Run("click diner/playButton\nwait 2");
            var words = new[] { "Juke-box", "Hamburger", "Serviette", "Ketchup" };
            Assert.Equal(3, Listed().Length);
            // Each shown word is a shuffled French item word, never the word unchanged. They are
            // compared in lower case.
            Assert.All(Listed(), shown => Assert.Contains(words, w => w.ToLower() != shown && w.ToLower().OrderBy(c => c).SequenceEqual(shown.OrderBy(c => c))));
            play.Run("click pauseButton\nwait 1\nclick mapButton\nwait 2");

            play.Run("click museum/playButton\nwait 2");
            // Every vowel becomes an underscore. Only three of the four words fill the slots.
            Assert.Subset(new[] { "St_t__", "T_bl___", "V_s_", "C_sq__" }.ToHashSet(), Listed().ToHashSet());
            Assert.Equal(3, Listed().Length);

            // cheat C completes the scene
            play.Run("key C\nwait 1");
            Assert.Contains("DialogSceneComplete(Clone)", play.Screen);
            // The cheat still counts as a completed level: from 1 to 2.
            Assert.Equal(2, (int)Saved(play, "museum_levels")["levelCount"]);
        }

        [Fact]
        public void ALevelOfFewerSetsThanSlotsLeavesASlotEmptyAndItsItemsAndALanguageChangeStillWork()
        {
            using var play = new Play().ToMap();
            // here the diner's and the motel's first levels ask two sets; the lists have three slots
            var levels = Play.Find<CacheSceneLevels>("cachedSceneLevels");
            // The data is set on the cached levels before the scene loads, so the scene reads two
            // sets.
            foreach (var scene in new[] { "diner", "motel" }) levels.GetSceneLevels(scene).Levels[0].Set("data", "{ \"totalSets\": 2, \"amount\": 1.0 }");

            play.Run("click diner/playButton\nwait 2");
            // The empty slot has an empty label, which is skipped.
            play.Run("click " + Listed().First(w => !string.IsNullOrEmpty(w)) + "\nwait 1");
            Assert.Contains("itemsLeftCountLabel \"01\"", play.Screen);
            play.Run("click pauseButton\nwait 1\nclick optionsButton\nwait 1\nclick nextButton\nwait 1\nclick applyButton\nwait 1");
            Assert.Subset(new[] { "Juke-box", "Hamburger", "Serviette", "Ketchup" }.ToHashSet(), Listed().Where(w => !string.IsNullOrEmpty(w)).ToHashSet());

            play.Run("click mapButton\nwait 2\nclick motel/playButton\nwait 2");
            // The empty slot's silhouette has no Set.
            var silhouettes = Object.FindObjectsOfType<ItemSilhouette>().Where(s => s.Set != null).ToArray();
            Assert.Equal(2, silhouettes.Length);
            play.Run("click " + silhouettes[0].Set.Items[0].name + "\nwait 1");
            Assert.Contains("itemsLeftCountLabel \"01\"", play.Screen);
            Assert.DoesNotContain("Exception", play.Game.Log);
        }

        [Fact]
        public void HintShowsAListedItemAndRefillsPauseStopsTheClockOptionsRelabelsAndMapLeaves()
        {
            using var play = new Play().ToMap();
            play.Run("click diner/playButton\nwait 2\nclick hintButton");
            Assert.Single(Listed(), word => GameHost.FindAll(word).Count == 2);
            // The hint is spent: the meter empties and the button is off until it refills.
            Assert.Contains("hintImage fill 0", play.Screen);
            Assert.Contains("hintButton [button, not interactable]", play.Screen);
            play.Run("wait 5");
            // It refills over 10 s: half at 5 s, full at 10 s, and only then is the button usable.
            Assert.Contains("hintImage fill 0.5", play.Screen);
            play.Run("wait 5");
            Assert.Contains("hintImage fill 1", play.Screen);
            Assert.Contains("hintButton [button]", play.Screen);

            play.Run("click pauseButton\nwait 1");
            var time = Time(play);
            play.Run("wait 2");
            // The timer label does not change while paused.
            Assert.Equal(time, Time(play));
            play.Run("click resumeButton\nwait 2");
            Assert.DoesNotContain("HudPause", play.Screen);
            Assert.NotEqual(time, Time(play));

            // options without the video settings; the language applies to the list on closing
            play.Run("click pauseButton\nwait 1\nclick optionsButton\nwait 1");
            // Options opened from the pause leave out the video settings.
            Assert.DoesNotContain("videoButton", play.Screen);
            play.Run("click nextButton\nwait 1\nclick applyButton\nwait 1");
            Assert.Subset(new[] { "Juke-box", "Hamburger", "Serviette", "Ketchup" }.ToHashSet(), Listed().ToHashSet());

            play.Run("click mapButton\nwait 2");
            Assert.Contains("[map]", play.Screen);
            Assert.DoesNotContain("[diner]", play.Screen);
            Assert.DoesNotContain("HudPause", play.Screen);
        }

        [Fact]
        public void TwoFingersZoomInAndOneFingerPansTheCameraWhichEasesBackInsideTheScene()
        {
            using var play = new Play().ToMap();
            play.Run("click diner/playButton\nwait 2");
            Assert.Contains("Main Camera size 7.2 at (0, 0, -10)", play.Screen);

            // the spread zooms in as far as it goes; a drag left past the scene's right edge eases back to it
            play.Run("touch 960,540 860,540 960,540 1060,540");
            // 3.5 is the smallest size, so a wider spread zooms no further.
            Assert.Contains("Main Camera size 3.5 at (0, 0, -10)", play.Screen);
            play.Run("touch 1800,540 100,540");
            // While dragging, the camera may go past the scene's edge.
            Assert.True(Camera.main.transform.position.x > 10);
            play.Run("wait 2");
            // After the drag it eases back to x 6.58, the edge at this zoom.
            Assert.Contains("Main Camera size 3.5 at (6.58, 0, -10)", play.Screen);
        }

        /// <summary>A player back on the map, with cheats on and the scenes' levels as given.</summary>
        internal static Play Returning(params (string scene, int level)[] levels)
        {
            string data;
            // The first run must end before its level files are rewritten, so the second start
            // reads them.
            using (var first = new Play())
            {
                data = first.Data;
                foreach (var (scene, level) in levels)
                {
                    File.WriteAllText(Path.Combine(first.ProfileFolder, scene + "_levels.json"), "{ \"levelCount\": " + level + " }");
                }
            }
            var play = new Play(data, boot: false);
            // Set before any frame of the second run.
            PlayerPrefs.SetInt("cheats.enabled", 1);
            play.Run("wait 4");
            return play.ToMap();
        }

        /// <summary>The words of the list not crossed out.</summary>
        private static string[] Listed() =>
            Object.FindObjectsOfType<ItemLabel>().Where(l => !l.Stroke.gameObject.activeSelf).Select(l => l.Label.text).ToArray();

        /// <summary>The scene's shield to find this time.</summary>
        private static string Shield(string scene) =>
            Enumerable.Range(1, 5).Select(i => "sc_" + scene + "_interstate" + i).Single(name => GameHost.FindAll(name).Any());

        private static string Time(Play play) => play.Screen.Split('\n').Single(l => l.Contains("timerLabel"));

        private static JObject Saved(Play play, string file) => JObject.Parse(File.ReadAllText(Path.Combine(play.ProfileFolder, file + ".json")));
    }
}

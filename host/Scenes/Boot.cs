// The boot scenes: splash (publisher screens, title, fade), main (the installers and managers that every other
// scene uses) and landing.
using System.Collections.Generic;
using RoadTrip2017;
using RoadTrip2017.Audio;
using RoadTrip2017.Game;
using RoadTrip2017.IAP;
using RoadTrip2017.Installers;
using RoadTrip2017.User;
using RoadTrip2017.Views;
using UnityEngine;
using UnityEngine.Audio;
using Scene = UnityEngine.SceneManagement.Scene;
using UnityEngine.UI;
using Zenject;

namespace Host
{
    public static partial class Scenes
    {
        /// <summary>The map scenes, in the order of the map; each has its levels in Resources/Scenes.</summary>
        public static readonly List<string> SceneNames = new List<string> { "diner", "motel", "museum" };

        public static readonly string[] Sounds =
        {
            "click", "tab_click", "hint", "item_found", "item_miss_click", "rewards", "unlock", "dialog_puzzle_complete",
            "scene_complete_new_best_time", "scene_complete_new_high_score", "scene_complete_shield_found",
            "match3_clear_barrier", "match3_clear_oilslick", "match3_match_bomb", "match3_match_line",
            "match3_match_single", "match3_powerup"
        };

        private static void Splash(Scene scene)
        {
            var splash = Root<Splash>("Splash", "pubGroupPrefab");
            var canvas = splash.Get("canvasGroup") as CanvasGroup;
            canvas.gameObject.AddComponent<Canvas>();
            canvas.GetComponent<RectTransform>().sizeDelta = new Vector2(1920, 1080);
            splash.Set("delay", 0.5f).Set("fadeIn", 0.5f).Set("fadeOut", 0.5f).Set("titleDelay", 0.5f);
            // the publisher screen: a background image, and its first child holds the picture
            var pub = (CanvasGroup)splash.Get("pubGroupPrefab");
            pub.gameObject.AddComponent<Image>();
            new GameObject("image", typeof(Image)).transform.SetParent(pub.transform, false);
            ((Component)splash.Get("loading")).GetComponent<TMPro.TextMeshProUGUI>().text = "Loading...";
        }

        private static void MainScene(Scene scene)
        {
            var context = Root<SceneContext>("SceneContext");
            var main = Root<RoadTrip2017.Main>("Main").Set("musicFadeDuration", 1f);

            var installer = Add<MainInstaller>(context.transform, "MainInstaller");
            var levels = (CacheSceneLevels)installer.Get("cachedSceneLevels");
            levels.Set("sceneNames", new List<string>(SceneNames));
            var cheats = (DebugCheats)installer.Get("debugCheats");

            var mixer = new AudioMixer();
            var audio = Add<AudioInstaller>(context.transform, "AudioInstaller");
            var music = ((MusicPlayer)audio.Get("musicPlayer")).Set("audioMixer", mixer).Set("crossFadeTime", 1f).Set("maxVolume", 1f);
            new GameObject("Kitsch", typeof(AudioSource)).transform.SetParent(music.transform, false);
            music.GetComponentInChildren<AudioSource>().loop = true;
            var sfx = ((SfxPlayer)audio.Get("sfxPlayer")).Set("audioMixer", mixer);
            foreach (var sound in Sounds) new GameObject(sound, typeof(AudioSource)).transform.SetParent(sfx.transform, false);

            context.Installers.AddRange(new MonoInstaller[] { installer, audio });
            UserInterface(context, true);

            var hockeyApp = Root<HockeyAppLoader>("HockeyAppLoader");
            hockeyApp.Set("hockeyAppPrefab", Prefabs.Create("HockeyApp"));
        }

        /// <summary>
        /// A scene's own user-interface installer on its context: the view manager (on a canvas) that its views load
        /// under, and with scoreFloats the score pop-ups, so what the scene loads goes when it unloads.
        /// </summary>
        private static void UserInterface(SceneContext context, bool scoreFloats)
        {
            var ui = Add<UserInterfaceInstaller>(context.transform, "UserInterfaceInstaller", "scoreFloatPrefab");
            var views = (ViewManager)ui.Get("viewManager");
            views.gameObject.AddComponent<Canvas>();
            var scores = (ScoreFloatManager)ui.Get("scoreFloatManager");
            if (scoreFloats)
            {
                scores.Set("canvas", views.GetComponent<Canvas>());
                ((ScoreFloat)scores.Get("scoreFloatPrefab")).Set("floatDistance", 50f).Set("duration", 1f).Set("minFontSize", 24f);
                ((ScoreFloat)scores.Get("scoreFloatPrefab")).gameObject.AddComponent<RectTransform>();
            }
            else
            {
                Object.DestroyImmediate(scores.gameObject);
                ui.Set("scoreFloatManager", null);
            }
            context.Installers.Add(ui);
        }

        /// <summary>A scene's own context, with its user-interface installer.</summary>
        private static void SceneViews(bool scoreFloats = false) => UserInterface(Root<SceneContext>("SceneContext"), scoreFloats);

        /// <summary>The landing view and its controller on one object, with the select-player dialog; its own views.</summary>
        private static void Landing(Scene scene)
        {
            SceneViews();
            var view = Root<Landing>("Landing");
            view.gameObject.AddComponent<Canvas>();
            Label(view.StartButton, "START");
            Label(view.ChangePlayerButton, "CHANGE_PLAYER");
            var landing = view.gameObject.AddComponent<RoadTrip2017.Controllers.Landing>().Set("landingView", view);
            SelectPlayer((RoadTrip2017.Controllers.DialogSelectPlayer)Prefabs.Fill(landing).Get("dialogSelectPlayer"));
        }
    }
}

// The map scene: one scene button per map scene, the pager, the bonus count, the help, end-of-scene, finale and
// rate-us dialogs; and the settings dialog with its audio and video dialogs, which every scene with options holds.
using System;
using System.Collections.Generic;
using System.Linq;
using I2.Loc;
using RoadTrip2017;
using RoadTrip2017.Game;
using RoadTrip2017.UI;
using RoadTrip2017.Views;
using TMPro;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Controllers = RoadTrip2017.Controllers;
using Object = UnityEngine.Object;

namespace Host
{
    public static partial class Scenes
    {
        static partial void RegisterMap()
        {
            SceneManager.Register("map", MapScene);
        }

        private static void MapScene(UnityEngine.SceneManagement.Scene scene)
        {
            SceneViews();
            var map = Root<Controllers.Map>("Map");
            map.gameObject.AddComponent<Canvas>();
            map.Set("mapInfos", SceneNames.Select(name => new MapInfo().Set("name", name).Set("textId", name.ToUpper())).ToList());
            // blank placeholders for the mode icons' art, one per mode
            map.Set("modeIcons", Enum.GetNames(typeof(GameMode)).Select(mode =>
            {
                var sprite = Sprite.Create(null, new Rect(0, 0, 1, 1), new Vector2(0.5f, 0.5f));
                sprite.name = mode;
                return sprite;
            }).ToArray());

            var view = (RoadTrip2017.Views.Map)map.Get("mapView");
            OnOwnCanvasGroup(view).Set("fadeInDuration", 0.5f).Set("punchScale", new Vector3(0.2f, 0.2f, 0f));
            var snap = (HorizontalScrollSnap)view.Get("horizontalScrollSnap");
            Object.DestroyImmediate(((ScrollRect)view.Get("scrollRect")).gameObject);
            view.Set("content", Pager(snap, 1500)).Set("scrollRect", snap.GetComponent<ScrollRect>());
            ((Image)view.Get("progress")).type = Image.Type.Filled;
            Localized((Component)view.Get("bonusLabel"), "BONUS_GAMES_LOCKED");
            ((SceneButton)map.Get("sceneButtonPrefab")).gameObject.AddComponent<RectTransform>().sizeDelta = new Vector2(400, 500);

            var help = Prefab<RoadTrip2017.Views.DialogHelp>("DialogHelp").Set("fadeIn", 0.25f).Set("fadeOut", 0.25f);
            help.Set("container", new GameObject("container", typeof(RectTransform)).transform);
            ((Transform)help.Get("container")).SetParent(help.transform, false);
            help.Set("helpItems", new[] { "MAP", "SCENE", "BONUS" }.Select(page =>
            {
                var item = Prefabs.Create("Help" + page, typeof(CanvasGroup), typeof(DialogHelpItem)).GetComponent<DialogHelpItem>();
                item.Set("canvasGroup", item.GetComponent<CanvasGroup>()).Set("textId", "HELP_" + page + "_TITLE");
                Localized(Add<TextMeshProUGUI>(item.transform, "body"), "HELP_" + page);
                return item;
            }).ToList());
            ClosesDialog(help.ExitButton);
            WithDialog(map.Get("dialogHelp"), help);

            var restart = Prefab<RoadTrip2017.Views.DialogRestartSceneLevels>("DialogRestartSceneLevels");
            restart.Set("shields", Enumerable.Range(1, 5).Select(i => Add<Image>(restart.transform, "shield" + i)).ToList());
            ClosesDialog(restart.ContinueButton);
            WithDialog(map.Get("dialogRestartSceneLevels"), restart);

            var unlocked = Prefab<RoadTrip2017.Views.DialogBonusSceneLevelsUnlocked>("DialogBonusSceneLevelsUnlocked");
            ClosesDialog(unlocked.ContinueButton);
            WithDialog(map.Get("dialogBonusSceneLevelsUnlocked"), unlocked);

            var finale = Prefab<Finale>("Finale").Set("duration", 0.5f).Set("fadeIn", 0.5f).Set("delay", 0.5f);
            Localized(Add<TextMeshProUGUI>(((CanvasGroup)finale.Get("textCanvasGroup")).transform, "text"), "FINALE");
            map.Set("finalePrefab", finale);

            var rateUs = ((RateUs)map.Get("rateUs")).Set("iOSAppId", "1000000000").Set("macOSAppId", "1000000001")
                .Set("windows10AppId", "9N0000000000").Set("minLaunches", 3).Set("minDays", 3).Set("askLaterDays", 1);
            var rate = Prefab<RoadTrip2017.Views.DialogRateUs>("DialogRateUs");
            Localized(rate.Title, "RATEUS_TITLE");
            Localized(rate.Body, "RATEUS_BODY");
            WithDialog(rateUs.Get("dialogRateUs"), rate);

            SettingsDialog(map.transform);
        }

        /// <summary>
        /// The settings dialog under parent (the one the scene's dialogSettings field holds, or a new one), with the
        /// prefabs of its view and of its audio and video dialogs.
        /// </summary>
        public static Controllers.DialogSettings SettingsDialog(Transform parent)
        {
            var settings = parent.GetComponentInChildren<Controllers.DialogSettings>();
            if (settings == null) settings = Add<Controllers.DialogSettings>(parent, "dialogSettings");
            return SettingsDialog(settings);
        }

        /// <summary>A view's canvas group on its own object, as the prefabs hold it.</summary>
        private static T OnOwnCanvasGroup<T>(T view) where T : UIManager
        {
            Object.DestroyImmediate(((CanvasGroup)view.Get("canvasGroup")).gameObject);
            return view.Set("canvasGroup", view.gameObject.AddComponent<CanvasGroup>());
        }

        /// <summary>
        /// A pager as the prefabs hold it: its own rect is the viewport (width wide), holding the content that scrolls;
        /// one page marker under its pagination. Returns the content.
        /// </summary>
        private static RectTransform Pager(HorizontalScrollSnap snap, float width)
        {
            var scroll = snap.GetComponent<ScrollRect>();
            scroll.vertical = false;
            scroll.viewport = snap.GetComponent<RectTransform>();
            scroll.viewport.sizeDelta = new Vector2(width, 100);
            scroll.content = new GameObject("content", typeof(RectTransform)).GetComponent<RectTransform>();
            scroll.content.SetParent(snap.transform, false);
            new GameObject("page", typeof(Toggle)).transform.SetParent(snap.Pagination.transform, false);
            return scroll.content;
        }

        /// <summary>The dialog controller's view prefab, with the duration of its fades.</summary>
        private static void WithDialog(object controller, UIManager view)
        {
            controller.Set("dialogPrefab", view.Set("duration", 0.3f).gameObject);
        }

        /// <summary>A button that closes its dialog, as the prefab wires it.</summary>
        private static void ClosesDialog(Button button)
        {
            button.gameObject.AddComponent<UIButton>().Set("isClose", true);
        }

        /// <summary>A label whose text is the term's, in the current language.</summary>
        private static void Localized(Component label, string term)
        {
            label.gameObject.AddComponent<Localize>().mTerm = term;
        }
    }
}

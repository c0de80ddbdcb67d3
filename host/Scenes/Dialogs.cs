// The dialogs that several scenes hold, as their prefab assets are: the settings dialog with its audio and video
// dialogs, the options dialog and the select-player dialog. A scene passes the controller it holds (as
// Prefabs.Fill made it) and its dialogPrefab gets the view, wired and labelled as the prefab is.
using System.Collections.Generic;
using I2.Loc;
using RoadTrip2017.UI;
using RoadTrip2017.Views;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Controllers = RoadTrip2017.Controllers;

namespace Host
{
    public static partial class Scenes
    {
        /// <summary>The language pages the prefabs list; German is for localized builds only.</summary>
        public static List<LanguageInfo> Languages() => new List<LanguageInfo>
        {
            Language("de", "GERMAN", true), Language("en-US", "ENGLISH", false), Language("fr", "FRENCH", false)
        };

        private static LanguageInfo Language(string code, string term, bool isLocalized) =>
            new LanguageInfo().Set("code", code).Set("term", term).Set("spriteId", code).Set("isLocalized", isLocalized);

        /// <summary>The settings dialog (Options of the map, the bonus map and the game scenes) and its audio and video dialogs.</summary>
        public static Controllers.DialogSettings SettingsDialog(Controllers.DialogSettings settings)
        {
            var view = View<DialogSettings>(settings, "DialogSettings", "SETTINGS");
            Label(view.AudioButton, "AUDIO");
            Label(view.VideoButton, "VIDEO");
            view.Set("content", LanguagePager((HorizontalScrollSnap)view.Get("horizontalScrollSnap"), (Component)view.Get("languagePrefab")));
            view.Set("languageInfos", Languages());

            var audio = View<DialogSettingsAudio>((Component)settings.Get("dialogSettingsAudio"), "DialogSettingsAudio", "AUDIO");
            Label(audio.MusicSlider, "MUSIC");
            Label(audio.SfxSlider, "SFX");

            var video = View<DialogSettingsVideo>((Component)settings.Get("dialogSettingsVideo"), "DialogSettingsVideo", "VIDEO");
            ClosesDialog(video.CancelButton);
            Label(video.EnableFullScreen, "FULLSCREEN");
            video.Set("qualityContent", Pager((HorizontalScrollSnap)video.Get("qualityScrollSnap"), 300));
            ((Component)video.Get("qualityTemplate")).gameObject.SetActive(false);
            ((Component)video.Get("screenResolutionsTemplate")).gameObject.SetActive(false);
            return settings;
        }

        /// <summary>The options dialog: volumes, pinch zoom, languages; Exit applies them and closes.</summary>
        public static Controllers.DialogOptions Options(Controllers.DialogOptions options)
        {
            var view = View<DialogOptions>(options, "DialogOptions", "OPTIONS");
            ClosesDialog(view.ExitButton);
            Label(view.ExitButton, "EXIT");
            Label(view.CreditsButton, "CREDITS");
            Label(view.EnablePinchZoom, "PINCH_ZOOM");
            Label(view.MusicSlider, "MUSIC");
            Label(view.SfxSlider, "SFX");
            view.Set("content", LanguagePager(view.ScrollSnap, (Component)view.Get("languagePrefab")));
            view.Set("languageInfos", Languages());
            return options;
        }

        /// <summary>The select-player dialog and its player row, whose name field is wired to the row.</summary>
        public static Controllers.DialogSelectPlayer SelectPlayer(Controllers.DialogSelectPlayer selectPlayer)
        {
            var view = View<DialogSelectPlayer>(selectPlayer, "DialogSelectPlayer", "PLAYERS");
            Label(view.CreateNewPlayerButton, "CREATE_NEW_PLAYER");
            Label(view.SelectPlayerButton, "SELECT_PLAYER");
            var scrollRect = (ScrollRect)view.Get("scrollRect");
            scrollRect.viewport = scrollRect.GetComponent<RectTransform>();
            scrollRect.viewport.sizeDelta = new Vector2(400, 100);
            scrollRect.vertical = false;
            view.Set("content", scrollRect.content = Content(scrollRect));

            var player = (Player)selectPlayer.Get("playerPrefab");
            var input = (TMP_InputField)player.Get("inputField");
            input.onValueChanged.AddPersistentListener(player, "OnValueChanged");
            input.onEndEdit.AddPersistentListener(player, "OnEditEdit");
            return selectPlayer;
        }

        /// <summary>The controller's dialog prefab holding the view, with its fade, open sound and title.</summary>
        private static T View<T>(Component controller, string name, string title) where T : Dialog
        {
            var prefab = (GameObject)controller.Get("dialogPrefab") ?? Prefabs.Create(name);
            controller.Set("dialogPrefab", prefab);
            prefab.name = name;
            var view = Build<T>(prefab, new string[0]).Set("duration", 0.25f).Set("openSfx", "click");
            Localized(Add<TextMeshProUGUI>(view.transform, "title"), title);
            if (view is DialogSettingsBase buttons)
            {
                Label(buttons.ApplyButton, "APPLY");
                Label(buttons.CancelButton, "CANCEL");
            }
            return view;
        }

        /// <summary>A text child showing the term in the current language.</summary>
        private static void Label(Component parent, string term)
        {
            Localized(Add<TextMeshProUGUI>(parent.transform, "label"), term);
        }

        /// <summary>A language pager (one page 400 wide a language); the language pages are UI objects.</summary>
        private static RectTransform LanguagePager(HorizontalScrollSnap pager, Component languagePrefab)
        {
            languagePrefab.gameObject.AddComponent<RectTransform>();
            return Pager(pager, 400);
        }
    }
}

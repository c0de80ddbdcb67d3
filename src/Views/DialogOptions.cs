/*
 * Options dialog that exposes its sliders, pinch-zoom toggle and buttons, and builds a snapping
 * horizontal language picker from languageInfos. SetupLanguages must run before
 * SetSelectedLanguageInfo or GetSelectedLanguageInfo. It creates one page and one pagination
 * bullet for each language that passes GetShowLanguage. The two selection methods recompute the
 * same filtered list, so a scroll-snap screen index and a position in that list refer to the same
 * language.
 */
using System.Collections.Generic;
using System.Linq;
using I2.Loc;
using RoadTrip2017.UI;
using UnityEngine;
using UnityEngine.UI;

namespace RoadTrip2017.Views
{
    public class DialogOptions : Dialog
    {
        [SerializeField]
        private Text info;

        [SerializeField]
        private Button exitButton;

        [SerializeField]
        private Button creditsButton;

        [SerializeField]
        private Toggle enablePinchZoom;

        [SerializeField]
        private Slider musicSlider;

        [SerializeField]
        private Slider sfxSlider;

        [SerializeField]
        private RectTransform content;

        [SerializeField]
        private HorizontalScrollSnap horizontalScrollSnap;

        [SerializeField]
        private List<LanguageInfo> languageInfos =  new List<LanguageInfo>();

        [SerializeField]
        private OptionsLanguage languagePrefab;


        public Slider MusicSlider
        {
            get { return musicSlider; }
        }

        public Slider SfxSlider
        {
            get { return sfxSlider; }
        }

        public Button CreditsButton
        {
            get { return creditsButton; }
        }

        public Button ExitButton
        {
            get { return exitButton; }
        }

        public HorizontalScrollSnap ScrollSnap
        {
            get { return horizontalScrollSnap; }
        }

        public List<LanguageInfo> LanguageInfos
        {
            get { return languageInfos; }
        }

        public Toggle EnablePinchZoom
        {
            get { return enablePinchZoom; }
        }

        public Text Info
        {
            get { return info; }
        }

        public void SetupLanguages()
        {
            // Only the languages that pass the filter become pages, in the order of languageInfos.
            var showLanguages = languageInfos
                .Where(GetShowLanguage)
                .ToList();

            foreach (var langInfo in showLanguages)
            {
                var language = Instantiate(languagePrefab, Vector3.zero, Quaternion.identity);
                if (language != null)
                {
                    // Passing false keeps the prefab's local layout values rather than its world
                    // position.
                    language.transform.SetParent(content, false);
                    language.name = langInfo.Code;
                    // The label is the localized term followed by a TextMeshPro sprite tag. If the
                    // term localizes to X and SpriteId is Y, the text reads X <sprite name="Y">.
                    language.Label.text = string.Format("{0} <sprite name=\"{1}\">", ScriptLocalization.Get(langInfo.Term), langInfo.SpriteId);
                }
            }

            // The existing first bullet is cloned for each further language. With 4 shown
            // languages, 3 clones are added, giving 4 bullets. With 0 or 1 shown languages, no
            // clones are made.
            var bullet = horizontalScrollSnap.Pagination.transform.GetChild(0);
            for (var i = 1; i < showLanguages.Count; i++)
                Instantiate(bullet, horizontalScrollSnap.Pagination.transform);

            horizontalScrollSnap.Setup(showLanguages.Count, horizontalScrollSnap.DistributePages4Languages);
        }

        private bool GetShowLanguage(LanguageInfo languageInfo)
        {
            // A localized build shows every language; otherwise only entries whose IsLocalized is
            // false are shown.
            if (Config.Instance != null && Config.Instance.IsLocalizedBuild)
                return true;

            return languageInfo.IsLocalized == false;
        }
        public void SetSelectedLanguageInfo(string languageCode)
        {
            // Codes must be unique, because SingleOrDefault throws when two entries match. An
            // unknown code changes nothing.
            var langInfo = languageInfos.SingleOrDefault(m => m.Code == languageCode);
            if (langInfo != null)
            {
                // The index is taken within the filtered list. It is -1 when the language is
                // filtered out, such as a localized entry in a non-localized build, and then the
                // picker does not move.
                var index = languageInfos.Where(GetShowLanguage).ToList().IndexOf(langInfo);
                if (index != - 1)
                    horizontalScrollSnap.GotoScreen(index, true);
            }
        }

        public LanguageInfo GetSelectedLanguageInfo()
        {
            // The current screen indexes the filtered list, so it throws when no languages are
            // shown.
            var curScreen = horizontalScrollSnap.CurrentScreen();
            return languageInfos.Where(GetShowLanguage).ToList()[curScreen];
        }
    }
}

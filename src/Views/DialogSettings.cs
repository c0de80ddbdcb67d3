/*
 * Settings dialog with audio and video buttons and a language carousel. SetupLanguages builds one
 * labelled page per visible language plus one pagination bullet per page, then sets up the scroll
 * snap. SetSelectedLanguageInfo and GetSelectedLanguageInfo filter the list with the same
 * GetShowLanguage rule, so a page index matches a position in that filtered list.
 */
using System.Collections.Generic;
using System.Linq;
using I2.Loc;
using RoadTrip2017.UI;
using UnityEngine;
using UnityEngine.UI;

namespace RoadTrip2017.Views
{
  public class DialogSettings : DialogSettingsBase
  {
    [SerializeField]
    private Text info;
    public Text Info { get { return info; } }

    [SerializeField]
    private Button audioButton;
    public Button AudioButton { get { return audioButton; } }

    [SerializeField]
    private Button videoButton;
    public Button VideoButton { get { return videoButton; } }

    [SerializeField]
    private CanvasGroup languageGroup;
    public CanvasGroup LanguageGroup { get { return languageGroup; } }

    [SerializeField]
    private RectTransform content;

    [SerializeField]
    private HorizontalScrollSnap horizontalScrollSnap;

    [SerializeField]
    private OptionsLanguage languagePrefab;

    [SerializeField]
    private List<LanguageInfo> languageInfos = new List<LanguageInfo>();

    public void SetupLanguages()
    {
      var showLanguageInfos = languageInfos.Where(GetShowLanguage).ToList();

      foreach (var languageInfo in showLanguageInfos)
      {
        var language = Instantiate(languagePrefab, Vector3.zero, Quaternion.identity);
        if (language != null)
        {
          language.transform.SetParent(content, false);
          language.name = languageInfo.Code;
          // The label joins the localized term and a rich-text sprite tag that names the
          // language's sprite.
          language.Label.text = string.Format("{0} <sprite name=\"{1}\">", ScriptLocalization.Get(languageInfo.Term), languageInfo.SpriteId);
        }
      }

      // The pagination already holds one bullet that serves as a template, so it is cloned count
      // minus one times: four languages give three clones.
      var bullet = horizontalScrollSnap.Pagination.transform.GetChild(0);
      for (int index = 1; index < showLanguageInfos.Count; index++)
      {
        Instantiate(bullet, horizontalScrollSnap.Pagination.transform);
      }

      horizontalScrollSnap.Setup(showLanguageInfos.Count, horizontalScrollSnap.DistributePages4Languages);
    }

    /// <summary>
    /// A localized build shows every language; otherwise, or when Config.Instance is null, only
    /// entries whose IsLocalized is false are shown.
    /// </summary>
    private bool GetShowLanguage(LanguageInfo languageInfo)
    {
      if (Config.Instance != null && Config.Instance.IsLocalizedBuild)
        return true;

      return !languageInfo.IsLocalized;
    }

    public void SetSelectedLanguageInfo(string languageCode)
    {
      // SingleOrDefault throws if two entries share a code. An unknown code, or a language hidden
      // by the filter (index -1), leaves the page unchanged.
      var languageInfo = languageInfos.SingleOrDefault(langInfo => langInfo.Code == languageCode);
      if (languageInfo != null)
      {
        var index = languageInfos.Where(GetShowLanguage).ToList().IndexOf(languageInfo);
        if (index != -1)
          horizontalScrollSnap.GotoScreen(index, true);
      }
    }

    public LanguageInfo GetSelectedLanguageInfo()
    {
      // The current screen must be within the filtered list, or the indexer throws.
      return languageInfos.Where(GetShowLanguage).ToList()[horizontalScrollSnap.CurrentScreen()];
    }
  }
}

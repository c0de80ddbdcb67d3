/*
 * Video settings dialog that fills two snap carousels, one of quality names and one of screen
 * resolutions, by cloning template labels. It reads the choice back as the current page index.
 * Resolutions keeps the list passed to SetupResolutions so that GetSelectedResolution can turn the
 * page back into a Resolution.
 */
using System.Collections.Generic;
using I2.Loc;
using RoadTrip2017.UI;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace RoadTrip2017.Views
{
  public class DialogSettingsVideo : DialogSettingsBase
  {
    [SerializeField]
    private Toggle enableFullScreen;
    public Toggle EnableFullScreen { get { return enableFullScreen; } }

    public List<Resolution> Resolutions { get; private set; }

    [SerializeField]
    private RectTransform qualityContent;

    [SerializeField]
    private HorizontalScrollSnap qualityScrollSnap;

    [SerializeField]
    private TextMeshProUGUI qualityTemplate;

    [SerializeField]
    private RectTransform screenResolutionsContent;

    [SerializeField]
    private HorizontalScrollSnap screenResolutionsScrollSnap;

    [SerializeField]
    private TextMeshProUGUI screenResolutionsTemplate;

    public void SetupQualitySettings(List<string> names, int index)
    {
      foreach (var qualityName in names)
      {
        var quality = Instantiate(qualityTemplate, Vector3.zero, Quaternion.identity);
        if (quality != null)
        {
          quality.transform.SetParent(qualityContent, false);
          quality.name = qualityName;
          // Looks up the term QUALITY_ plus the upper-cased name, so "High" reads QUALITY_HIGH;
          // each clone is activated explicitly.
          quality.text = ScriptLocalization.Get(string.Format("QUALITY_{0}", qualityName.ToUpper()));
          quality.gameObject.SetActive(true);
        }
      }

      // Unlike SetupResolutions, this does not remove labels from an earlier call. The start index
      // is a position in names.
      qualityScrollSnap.Setup(names.Count, qualityScrollSnap.DistributePages4Languages);
      qualityScrollSnap.GotoScreen(index, true);
    }

    public int GetSelectedQuality()
    {
      return qualityScrollSnap.CurrentScreen();
    }

    public void SetupResolutions(List<Resolution> resolutions, int width, int height)
    {
      // Chosen before clearing: it keeps the current page clamped to the new last index (page 7
      // with 5 resolutions gives 4), or uses the last resolution when no labels exist yet.
      var index = screenResolutionsContent.childCount > 0 ? Mathf.Min(screenResolutionsScrollSnap.CurrentScreen(), resolutions.Count - 1) : resolutions.Count - 1;
      for (int childIndex = screenResolutionsContent.childCount - 1; childIndex >= 0; childIndex--)
      {
        // Removed back to front and immediately rather than at the end of the frame, so the
        // content holds only the new labels when Setup runs.
        DestroyImmediate(screenResolutionsContent.GetChild(childIndex).gameObject);
      }

      foreach (var resolution in resolutions)
      {
        var resolutionLabel = Instantiate(screenResolutionsTemplate, Vector3.zero, Quaternion.identity);
        if (resolutionLabel != null)
        {
          var resolutionText = string.Format("{0} x {1}", resolution.width, resolution.height);
          resolutionLabel.transform.SetParent(screenResolutionsContent, false);
          resolutionLabel.name = resolutionText;
          resolutionLabel.text = resolutionText;
          resolutionLabel.gameObject.SetActive(true);
        }
      }

      Resolutions = resolutions;
      // An exact width and height match wins over the fallback index.
      var indexMatch = resolutions.FindIndex(resolution => resolution.width == width && resolution.height == height);
      screenResolutionsScrollSnap.Setup(resolutions.Count, screenResolutionsScrollSnap.DistributePages4Languages);
      screenResolutionsScrollSnap.GotoScreen(indexMatch != -1 ? indexMatch : index, true);
    }

    public Resolution GetSelectedResolution()
    {
      return Resolutions[screenResolutionsScrollSnap.CurrentScreen()];
    }
  }
}

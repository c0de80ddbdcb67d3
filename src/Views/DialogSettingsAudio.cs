/*
 * Audio settings dialog that only exposes its music and sound-effect sliders next to the inherited
 * apply and cancel buttons.
 */
using UnityEngine;
using UnityEngine.UI;

namespace RoadTrip2017.Views
{
  public class DialogSettingsAudio : DialogSettingsBase
  {
    [SerializeField]
    private Slider musicSlider;

    [SerializeField]
    private Slider sfxSlider;

    public Slider MusicSlider { get { return musicSlider; } }
    public Slider SfxSlider { get { return sfxSlider; } }
  }
}

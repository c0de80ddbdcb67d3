/*
 * Base for settings dialogs, exposing the apply and cancel buttons they share without attaching
 * any click handlers.
 */
using UnityEngine;
using UnityEngine.UI;

namespace RoadTrip2017.Views
{
  public class DialogSettingsBase : Dialog
  {
    [SerializeField]
    private Button applyButton;
    public Button ApplyButton { get { return applyButton; } }

    [SerializeField]
    private Button cancelButton;
    public Button CancelButton { get { return cancelButton; } }
  }
}

/*
 * A three-button rating prompt whose Setup makes each button store its choice in Result and close
 * the view. A close callback can read Result to tell Yes, No and Later apart.
 */
using UnityEngine;
using RoadTrip2017.Views;

namespace RoadTrip2017.Controllers
{
    public class DialogRateUs : DialogBase<DialogRateUs, RoadTrip2017.Views.DialogRateUs>
    {
        public enum RateUsResult
        {
            Yes,
            No,
            Later
        }

        public RateUsResult Result { get; set; }

        public override void Setup()
        {
            // Each button is cleared before a listener is added, so repeated Setup calls leave one
            // handler per button.
            dialogView.LaterButton.onClick.RemoveAllListeners();
            dialogView.LaterButton.onClick.AddListener(delegate
            {
                Result = RateUsResult.Later;
                dialogView.Close();
            }
            );

            dialogView.NoButton.onClick.RemoveAllListeners();
            dialogView.NoButton.onClick.AddListener(delegate
            {
                Result = RateUsResult.No;
                dialogView.Close();
            }
            );

            dialogView.YesButton.onClick.RemoveAllListeners();
            dialogView.YesButton.onClick.AddListener(delegate
            {
                Result = RateUsResult.Yes;
                dialogView.Close();
            }
            );
        }
    }
}

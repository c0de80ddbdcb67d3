/*
 * A yes/no dialog whose Setup makes each button record its choice in Result and close the view. A
 * close callback can then read Result.
 */
using UnityEngine;
using UnityEngine.Events;
using RoadTrip2017.Views;

namespace RoadTrip2017.Controllers
{

    public class DialogConfirmation : DialogBase<DialogConfirmation, RoadTrip2017.Views.DialogConfirmation>
    {
        public DialogResult Result { get; set; }

        public override void Setup()
        {
            // Clearing before adding keeps one handler per button when the same dialog is set up
            // again. Otherwise a click would set Result and close repeatedly.
            dialogView.NoButton.onClick.RemoveAllListeners();
            dialogView.NoButton.onClick.AddListener(delegate
            {
                Result = DialogResult.No;
                dialogView.Close();
            }
            );

            dialogView.YesButton.onClick.RemoveAllListeners();
            dialogView.YesButton.onClick.AddListener(delegate
            {
                Result = DialogResult.Yes;
                dialogView.Close();
            }
            );
        }

        /// <summary>
        /// Set the body text of the popup
        /// </summary>
        public DialogConfirmation SetBody(string body)
        {
            // Load must come first, because dialogView is only assigned there.
            dialogView.Body.text = body;
            return this;
        }
        /// <summary>
        /// Set the title of the popup
        /// </summary>
        public override DialogConfirmation SetTitle(string title)
        {
            dialogView.Title.text = title;
            return this;
        }

    }
}

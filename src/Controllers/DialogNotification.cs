using UnityEngine;
using RoadTrip2017.Views;

namespace RoadTrip2017.Controllers
{
    public class DialogNotification : DialogBase<DialogNotification,RoadTrip2017.Views.DialogNotification>
    {
        /// <summary>
        /// Nothing to wire; content comes only from SetBody and SetTitle.
        /// </summary>
        public override void Setup()
        {
        }

        /// <summary>
        /// Set the body text of the popup
        /// </summary>
        public DialogNotification SetBody(string body)
        {
            // Needs Load first; dialogView is null until then.
            dialogView.Body.text = body;
            return this;
        }

        /// <summary>
        /// Set the title of the popup
        /// </summary>
        public override DialogNotification SetTitle(string title)
        {
            dialogView.Title.text = title;
            return this;
        }
    }
}

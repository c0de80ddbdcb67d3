/*
 * Dialog with TextMeshPro title and body labels exposed so callers can set the notification text.
 */
using TMPro;
using UnityEngine;

namespace RoadTrip2017.Views
{
    public class DialogNotification : Dialog
    {
        [SerializeField]
        private TextMeshProUGUI title;

        [SerializeField]
        private TextMeshProUGUI body;

        public TextMeshProUGUI Title
        {
            get { return title; }
        }

        public TextMeshProUGUI Body
        {
            get { return body; }
        }
    }
}

/*
 * Yes/no dialog whose title and body texts and both buttons are exposed for callers to fill and
 * subscribe to. DialogRateUs extends it.
 */
using UnityEngine;
using UnityEngine.UI;

namespace RoadTrip2017.Views
{
    public class DialogConfirmation : Dialog
    {

        [SerializeField]
        private Text title;

        [SerializeField]
        private Text body;

        [SerializeField]
        private Button noButton;

        [SerializeField]
        private Button yesButton;

        public Text Title
        {
            get { return title; }
        }

        public Text Body
        {
            get { return body; }
        }

        public Button NoButton
        {
            get { return noButton; }
        }

        public Button YesButton
        {
            get { return yesButton; }
        }
    }
}

/*
 * Confirmation dialog that adds a later button to the inherited yes and no buttons.
 */
using UnityEngine;
using UnityEngine.UI;

namespace RoadTrip2017.Views
{
    public class DialogRateUs : DialogConfirmation
    {

        [SerializeField]
        private Button laterButton;

        public Button LaterButton
        {
            get { return laterButton; }
        }
    }
}

/*
 * Store product dialog that exposes buy and restore buttons and title, description and price
 * texts. Other code fills in these texts and handles the button clicks.
 */
using UnityEngine;
using UnityEngine.UI;

namespace RoadTrip2017.Views
{
    public class DialogCart : Dialog
    {
        [SerializeField]
        private Button exitButton;

        [SerializeField]
        private Button buyButton;

        [SerializeField]
        private Button restoreButton;

        /// <summary>
        /// These product fields are UI Text components, unlike the TextMeshPro labels used by
        /// several other dialogs.
        /// </summary>
        [SerializeField]
        private Text productTitle;

        [SerializeField]
        private Text productDescription;

        [SerializeField]
        private Text productPrice;

        public Button BuyButton
        {
            get { return buyButton; }
        }

        public Button RestoreButton
        {
            get { return restoreButton; }
        }

        public Text ProductTitle
        {
            get { return productTitle; }
        }

        public Text ProductDescription
        {
            get { return productDescription; }
        }

        public Text ProductPrice
        {
            get { return productPrice; }
        }
    }
}

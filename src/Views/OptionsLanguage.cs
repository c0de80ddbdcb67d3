/*
 * Exposes one serialized text label so other code can set its text.
 */
using TMPro;
using UnityEngine;


namespace RoadTrip2017.Views
{
    public class OptionsLanguage : MonoBehaviour
    {
        [SerializeField]
        private TextMeshProUGUI label;


        public TextMeshProUGUI Label { get { return label; } }
    }
}

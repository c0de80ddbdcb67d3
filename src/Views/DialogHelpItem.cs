/*
 * One help page: the canvas group that DialogHelp fades, and the localization term DialogHelp uses
 * for its title.
 */
using UnityEngine;

namespace RoadTrip2017.Views
{
    public class DialogHelpItem : MonoBehaviour
    {

        [SerializeField]
        private CanvasGroup canvasGroup;

        [SerializeField]
        private string textId;

        public CanvasGroup Group
        {
            get { return canvasGroup; }
        }

        public string TextId
        {
            get { return textId; }
        }
    }
}

/*
 * Component whose serialized fields point to each dialog controller, plus a flag for credits and
 * help buttons; its Start method has an empty body.
 */
using UnityEngine;
namespace RoadTrip2017
{
    public class DialogTEST : MonoBehaviour
    {
        [SerializeField] private Controllers.DialogOptions dialogOptions;
        [SerializeField] private Controllers.DialogSceneComplete dialogSceneComplete;
        [SerializeField] private Controllers.DialogPuzzleComplete dialogPuzzleComplete;
        [SerializeField] private Controllers.DialogSelectPlayer dialogSelectPlayer;
        [SerializeField] private Controllers.DialogCart dialogCart;
        [SerializeField] private Controllers.DialogRateUs dialogRateUs;
        [SerializeField] private Controllers.DialogSettings dialogSettings;
        [SerializeField] private Controllers.DialogSettingsVideo dialogSettingsVideo;
        [SerializeField] private bool showCreditsAndHelpButtons;

        public void Start()
        {
        }
    }
}

/*
 * Landing screen built on UIManager that exposes its start button, change-player button and
 * welcome label, so other code can wire the buttons and set the label's text.
 */
using RoadTrip2017.UI;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace RoadTrip2017.Views
{
    public class Landing : UIManager
    {
        [SerializeField] private Button startButton;
        [SerializeField] private Button changePlayerButton;
        [SerializeField] private TextMeshProUGUI welcomeLabel;

        public Button StartButton
        {
            get { return startButton; }
        }

        public Button ChangePlayerButton
        {
            get { return changePlayerButton; }
        }

        public TextMeshProUGUI WelcomeLabel
        {
            get { return welcomeLabel; }
        }
    }
}

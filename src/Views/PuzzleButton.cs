/*
 * Holds the serialized parts of a puzzle entry for other code to fill in, plus the PuzzleMode it
 * stands for. SetIsPlayed shows or hides the played marker.
 */
using RoadTrip2017.Game;
using TMPro;
using UnityEngine;
using UnityEngine.UI;


namespace RoadTrip2017.Views
{
    public class PuzzleButton : MonoBehaviour
    {
        [SerializeField]
        private Image thumbnail;

        [SerializeField]
        private Image played;

        [SerializeField]
        private TextMeshProUGUI puzzleName;

        [SerializeField]
        private Button playButton;


        public Image Thumbnail { get { return thumbnail; } }

        public TextMeshProUGUI PuzzleName { get { return puzzleName; } }

        public Button PlayButton { get { return playButton; } }

        public PuzzleMode PuzzleMode { get; set; }


        public void SetIsPlayed(bool isPlayed)
        {
            // Only the marker's visibility changes; the button stays usable either way.
            played.gameObject.SetActive(isPlayed);
        }
    }
}

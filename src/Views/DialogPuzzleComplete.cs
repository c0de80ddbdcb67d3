/*
 * Puzzle-complete dialog that creates a particle effect after opening and destroys it when closing
 * begins.
 */
using UnityEngine;
using UnityEngine.UI;

namespace RoadTrip2017.Views
{
    public class DialogPuzzleComplete : Dialog
    {
        private GameObject particleFx;

        [SerializeField]
        private GameObject particlePrefab;

        [SerializeField]
        private Button homeButton;

        public Button HomeButton
        {
            get { return homeButton; }
        }

        protected override void OnAfterOpen()
        {
            base.OnAfterOpen();
            // The effect is created at the scene root, not under the dialog, so it has to be
            // destroyed by hand in OnBeforeClose.
            if (particlePrefab != null)
                particleFx = Instantiate(particlePrefab);
        }

        protected override void OnBeforeClose()
        {
            if (particleFx != null)
            {
                // The effect is destroyed only while it is active in the hierarchy.
                if(particleFx.activeInHierarchy)
                    Destroy(particleFx);
            }
            base.OnBeforeClose();
        }
    }
}

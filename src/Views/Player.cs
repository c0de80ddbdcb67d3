/*
 * Drives one player row in a list. The row shows either the name label or an input field depending
 * on Mode, plus edit and delete buttons and a selection toggle, and it reports clicks through
 * DeleteEvent, SelectEvent and EditedEvent. Editing starts with the edit button: the buttons lock,
 * the name is copied into the input, and the mode switches to Edit. OnValueChanged records the
 * typed text, and OnEditEdit commits it, unlocks the buttons, returns to Normal and raises
 * EditedEvent.
 */
using System;
using TMPro;
using UnityEngine;
using UnityEngine.UI;


namespace RoadTrip2017.Views
{
    public class Player : MonoBehaviour
    {
        public enum Mode
        {
            /// <summary>
            /// This is the field's default. It makes Start's switch to Normal a real change, so the
            /// setter's guard lets it toggle the objects.
            /// </summary>
            None,
            Normal,
            Edit,
        }


        [SerializeField]
        private Image playerImage;

        [SerializeField]
        private Image toggleImage;

        [SerializeField]
        private TextMeshProUGUI playerName;

        [SerializeField]
        private TMP_InputField inputField;

        [SerializeField]
        private Button editButton;

        [SerializeField]
        private Button deleteButton;

        [SerializeField]
        private Toggle selectedToggle;

        [SerializeField]
        private UnityEngine.UI.ProceduralImage.ProceduralImage background;


        private string typedName;
        private Mode currentMode;


        public Image PlayerImage { get { return playerImage; } }

        public TextMeshProUGUI PlayerName { get { return playerName; } }

        public Button DeleteButton { get { return deleteButton; } }

        public Button EditButton { get { return editButton; } }

        public Toggle SelectedToggle { get { return selectedToggle; } }


        public Mode CurrentMode
        {
            get
            {
                return currentMode;
            }

            set
            {
                // Repeated sets are ignored, so objects are only toggled on a change.
                if (currentMode == value)
                {
                    // No change.
                    return;
                }

                currentMode = value;
                // In None, both the input field and the name label are hidden.
                inputField.gameObject.SetActive(currentMode == Mode.Edit);
                playerName.gameObject.SetActive(currentMode == Mode.Normal);
            }
        }

        public string Id { get; set; }


        /// <summary>
        /// Called when we click delete.
        /// </summary>
        public event Action<Player> DeleteEvent;

        /// <summary>
        /// Called when we click select.
        /// </summary>
        public event Action<Player> SelectEvent;

        /// <summary>
        /// Called when editing is complete.
        /// </summary>
        public event Action<Player> EditedEvent;


        /// <summary>
        /// The toggle's state is the selection state; nothing else stores it.
        /// </summary>
        public bool IsSelected { get { return selectedToggle.isOn; } }


        public void Start()
        {
            // Listeners are cleared before each add so Start never stacks duplicate handlers.
            editButton.onClick.RemoveAllListeners();
            editButton.onClick.AddListener(OnEditButtonClicked);

            deleteButton.onClick.RemoveAllListeners();
            deleteButton.onClick.AddListener(OnDeleteButtonClicked);

            selectedToggle.onValueChanged.RemoveAllListeners();
            selectedToggle.onValueChanged.AddListener(OnSelectedToggleClicked);

            // The mode may have been set to Edit before Start runs. In that case the setter has
            // already shown the input, so only the buttons and the text need preparing.
            if (CurrentMode == Mode.Edit)
            {
                SetButtonInteractable(false);
                inputField.text = playerName.text;
            }
            else
            {
                CurrentMode = Mode.Normal;
            }
        }


        /// <summary>
        /// This is called when the toggle is clicked.
        /// </summary>
        private void OnSelectedToggleClicked(bool isSelected)
        {
            // Turning the toggle off raises nothing; only selection is reported.
            if (isSelected)
            {
                OnSelectEvent();
            }
        }


        /// <summary>
        /// Enables or disables the delete button.
        /// </summary>
        public void SetEnableDelete(bool isEnabled)
        {
            deleteButton.interactable = isEnabled;
        }


        /// <summary>
        /// Button has been clicked, stop other interactions.
        /// </summary>
        private void OnDeleteButtonClicked()
        {
            // Locking the row's buttons before raising the event blocks a repeat click while the
            // handler decides.
            SetButtonInteractable(false);
            OnDeleteEvent();
        }


        /// <summary>
        /// Button has been clicked, begin editing.
        /// </summary>
        private void OnEditButtonClicked()
        {
            SetButtonInteractable(false);
            inputField.text = playerName.text;
            CurrentMode = Mode.Edit;
        }


        private void SetButtonInteractable(bool isInteractable)
        {
            // The delete button stays off for the selected player even when the others are
            // re-enabled.
            deleteButton.interactable = isInteractable && !IsSelected;
            editButton.interactable = isInteractable;
            // Turning off raycasts on the toggle image blocks clicks on it during editing.
            toggleImage.raycastTarget = isInteractable;
        }


        public void OnValueChanged(string s)
        {
            // This is the only place typedName is set; OnEditEdit commits this value.
            typedName = s;
        }


        public void OnEditEdit(string s)
        {
            SetButtonInteractable(true);
            // Commits the last value seen by OnValueChanged, not the argument; if none arrived,
            // typedName is still null.
            playerName.text = typedName;
            CurrentMode = Mode.Normal;

            // Inform we have changed.
            OnEditedEvent();
        }


        /// <summary>
        /// The selected row's toggle is made non-interactive, so it can't be clicked off. Setting
        /// isOn notifies onValueChanged when the value changes, so after Start, ShowSelected(true)
        /// on an unselected row raises SelectEvent.
        /// </summary>
        public void ShowSelected(bool isSelected)
        {
            background.enabled = isSelected;
            selectedToggle.isOn = isSelected;
            selectedToggle.interactable = !isSelected;
        }

        protected virtual void OnDeleteEvent()
        {
            var handler = DeleteEvent;
            // The local copy avoids a race where the last subscriber leaves between the check and
            // the call.
            if (handler != null) handler(this);
        }

        protected virtual void OnSelectEvent()
        {
            var handler = SelectEvent;
            if (handler != null) handler(this);
        }

        protected virtual void OnEditedEvent()
        {
            var handler = EditedEvent;
            if (handler != null) handler(this);
        }
    }
}

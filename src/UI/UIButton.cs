/*
 * Wires a button to its enclosing UIManager: a click locks that manager's interaction, then closes
 * it or asks it to load a prefab. Awake fills in only missing references, while Reset reassigns
 * both in the editor; Start subscribes the click handler and OnDestroy removes it.
 */
using GameKit.Misc;
using UnityEngine;
using UnityEngine.UI;

namespace RoadTrip2017.UI
{
    [DisallowMultipleComponent]
    [ExecuteInEditMode]
    public class UIButton : MonoBehaviour
    {
        [SerializeField] 
        private Button button;
        [SerializeField] 
        private GameObject prefab;
        [SerializeField]
        private UIManager uiManager;
        [SerializeField]
        private bool isClose;

        public void Awake()
        {
            if (button == null)
            {
                button = GetComponent<Button>();
            }

            if (uiManager == null)
            {
                uiManager = GetComponentInParent<UIManager>();
            }
        }

        public void Reset()
        {
            button = GetComponent<Button>();
            uiManager = GetComponentInParent<UIManager>();
        }

        public void Start()
        {
            if(button == null) return;
            button.onClick.AddListener(OnButtonClick);
        }

        public void OnDestroy()
        {
            if(button == null) return;
            button.onClick.RemoveListener(OnButtonClick);
        }

        private void OnButtonClick()
        {
            if(uiManager == null) return;
            // Locking before acting keeps further clicks from firing while the transition runs;
            // isClose takes precedence over prefab.
            uiManager.IsInteractable = false;
            if (isClose)
            {
                uiManager.Close();
            }
            else if (prefab != null)
            {
                uiManager.LoadPrefab(prefab);
            }            
        }
    }
}

/*
 * Paged help dialog in which each page is a DialogHelpItem prefab cloned into container. Changing
 * pages fades the current page out, destroys it, and only then loads the next page and fades it
 * in. helpIndex is shared by these steps, and the prev and next buttons are refreshed after each
 * load. Start shows the page at helpIndex, which is 0 at first.
 */
using System;
using System.Collections.Generic;
using DG.Tweening;
using I2.Loc;
using RoadTrip2017.UI;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace RoadTrip2017.Views
{
    public class DialogHelp : Dialog
    {
        /// <summary>
        /// Index of the current page in helpItems, changed only inside the callbacks that GotoPrev
        /// and GotoNext pass in.
        /// </summary>
        private int helpIndex;
        private DialogHelpItem helpItem;

        [SerializeField]
        private Button exitButton;

        [SerializeField]
        private Button prevButton;

        [SerializeField]
        private Button nextButton;

        [SerializeField]
        private TextMeshProUGUI titleLabel;

        [SerializeField]
        [HideInInspector]
        private List<DialogHelpItem> helpItems;

        [SerializeField]
        private RectTransform container;

        [SerializeField]
        [Range(0,1)]
        private float fadeIn;

        [SerializeField]
        [Range(0, 1)]
        private float fadeOut;

        public Button ExitButton
        {
            get { return exitButton; }
        }

        public Button PrevButton
        {
            get { return prevButton; }
        }

        public Button NextButton
        {
            get { return nextButton; }
        }

        public void Start()
        {
            LoadHelpItem(helpIndex);
        }

        /// <summary>
        /// The index moves only once the fade-out completes. While no page is loaded,
        /// UnloadHelpItem does nothing, so the index stays put. No bounds check is made here;
        /// UpdateButtons disables prev on the first page.
        /// </summary>
        public void GotoPrev()
        {
            UnloadHelpItem(() => LoadHelpItem(--helpIndex));
        }

        public void GotoNext()
        {
            UnloadHelpItem(() => LoadHelpItem(++helpIndex));
        }

        private void LoadHelpItem(int index)
        {
            // Clones the page prefab as a child of container.
            helpItem = Instantiate(helpItems[index], container);
            if (helpItem != null)
            {
                // A page with an empty TextId keeps the title of the page shown before it.
                if(!string.IsNullOrEmpty(helpItem.TextId))
                    titleLabel.text = ScriptLocalization.Get(helpItem.TextId);
                // Alpha is reset to 0 first so that each page fades in from fully transparent.
                helpItem.Group.alpha = 0;
                helpItem.Group.DOFade(1, fadeIn);
            }
            UpdateButtons();
        }

        private void UnloadHelpItem(Action onComplete)
        {
            if(helpItem != null)
            {
                // Cleared while it fades, so a second press before the next page loads is ignored.
                var fadingItem = helpItem;
                helpItem = null;
                fadingItem.Group
                    .DOFade(0, fadeOut)
                    .OnComplete(() =>
                    {
                        Destroy(fadingItem.gameObject);
                        onComplete();
                    });
            }
        }

        /// <summary>
        /// For example, with 3 pages and helpIndex 2, prev is enabled and next is disabled, because
        /// 2 &lt; 2 is false.
        /// </summary>
        private void UpdateButtons()
        {
            prevButton.interactable = helpIndex > 0;
            nextButton.interactable = helpIndex < helpItems.Count - 1;
        }
    }
}

/*
 * Word version of the item list: each ItemLabel slot shows the localised name of its set, read
 * through a SceneLocale for the language and scene. FillItemList assigns sets and text, and
 * UpdateItemList swaps in the next set or marks the slot complete. After a label's fade-out, new
 * text reaches it through OnItemTabNextItem, which rereads the slot's current set.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using RoadTrip2017.Game;
using UnityEngine;

namespace RoadTrip2017.Views
{
    public class ItemListWord : ItemList
    {
        [SerializeField] private List<ItemLabel> itemLabels = new List<ItemLabel>();

        private SceneLocale sceneLocale;
        /// <summary>
        /// Chooses alternate text ids where the locale has them.
        /// </summary>
        private bool useAltText;

        public override void Setup(GameMode gameMode, 
            string languageId, string sceneName, bool canUseAltText, float amount)
        {
            sceneLocale = new SceneLocale(languageId, sceneName);
            useAltText = canUseAltText;

            foreach (var tab in itemLabels)
            {
                // GameMode and amount are set before any text, since assigning Text renders with
                // them.
                tab.GameMode = gameMode;
                tab.NextItemEvent += OnItemTabNextItem;
                tab.SetAmount(amount);
            }
        }

        public override void RefreshList(string languageId,
            string sceneName, bool canUseAltText)
        {
            sceneLocale = new SceneLocale(languageId, sceneName);
            // Unlike Setup, alternate text here also needs an English code: "en-US" with
            // canUseAltText true keeps it on, while "fr" turns it off.
            useAltText = languageId.Contains("en") && canUseAltText;

            foreach (var tab in itemLabels)
            {
                // A slot left empty by a short queue has no set to show.
                if (tab.Set != null)
                    tab.Text = GetText(tab.Set);
            }
        }

        public override void FillItemList(Queue<Set> sets, Func<Set> dequeueSets,
            Action<Set> activeAction)
        {
            foreach (var tab in itemLabels)
            {
                if (!sets.Any())
                {
                    return;
                }

                var set = dequeueSets();
                tab.Set = set;
                // The first text is set directly, without the fade used for later changes.
                tab.Text = GetText(set);
                activeAction(set);
            }
        }

        public override void UpdateItemList(Item item, Queue<Set> sets,
            Func<Set> dequeueSets, Action<Set> activeAction, Action<Item> updateAction)
        {
            var tab = itemLabels.SingleOrDefault(t => item.Set.Equals(t.Set));
            if (tab == null)
            {
                throw new ArgumentNullException();
            }

            if (item.Set.IsClicked)
            {
                if (sets.Any())
                {
                    var set = dequeueSets();
                    // The new set is stored before the fade, so the event after the fade-out reads
                    // its text.
                    tab.Set = set;
                    tab.ShowNextItem();
                    activeAction(set);
                }
                else
                {
                    tab.ShowSetComplete();
                }

                updateAction(item);
            }
            else
            {
                // While the set is not clicked the slot keeps its set; the fade-out and event
                // redraw the same text, which in scramble mode gives a fresh shuffle.
                tab.ShowNextItem();
            }
        }

        private void OnItemTabNextItem(ItemLabel itemLabel)
        {
            itemLabel.Text = GetText(itemLabel.Set);
        }

        private string GetText(Set set)
        {
            return GetText(GetUseAltText(set) ? set.GetAltText() : set.GetTextId());
        }

        private bool GetUseAltText(Set set)
        {
            // The alternate id is used only when allowed and present in the locale; otherwise the
            // set's normal text id is looked up.
            return useAltText && sceneLocale.ContainsKey(set.GetAltText());
        }

        private string GetText(string textId)
        {
            return sceneLocale.GetText(textId);
        }
    }
}

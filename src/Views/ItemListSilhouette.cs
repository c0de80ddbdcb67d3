/*
 * Silhouette version of the item list. Each slot shows the first item of its set as a shaded
 * image. A clicked set is replaced by the next queued set, or faded out when the queue is empty.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using RoadTrip2017.Game;
using UnityEngine;

namespace RoadTrip2017.Views
{
    public class ItemListSilhouette : ItemList
    {
        [SerializeField] private List<ItemSilhouette> itemSilhouettes = new List<ItemSilhouette>();

        public override void Setup(GameMode gameMode,
            string languageId, string sceneName, bool canUseAltText, float amount)
        {
        }

        public override void RefreshList(string languageId,
            string sceneName, bool canUseAltText)
        {
        }

        public override void FillItemList(Queue<Set> sets, Func<Set> dequeueSets,
            Action<Set> activeAction)
        {
            foreach (var tab in itemSilhouettes)
            {
                // Slots fill in order and stop once the queue is empty, leaving later slots
                // without a set.
                if (!sets.Any())
                {
                    return;
                }

                var set = dequeueSets();
                tab.Setup(set.Items[0], true);
                tab.Set = set;
                activeAction(set);
            }
        }

        public override void UpdateItemList(Item item, Queue<Set> sets,
            Func<Set> dequeueSets, Action<Set> activeAction, Action<Item> updateAction)
        {
            // No matching slot raises ArgumentNullException, and more than one match makes
            // SingleOrDefault throw.
            var tab = itemSilhouettes.SingleOrDefault(t => item.Set.Equals(t.Set));
            if (tab == null)
            {
                throw new ArgumentNullException();
            }

            // Until the set is marked clicked, nothing changes and updateAction is not called.
            if (item.Set.IsClicked)
            {
                if (sets.Any())
                {
                    var set = dequeueSets();
                    tab.Set = set;
                    tab.ShowNextItem(set.Items[0]);
                    activeAction(set);
                }
                else
                {
                    tab.ShowSetComplete();
                }

                updateAction(item);
            }
        }
    }
}

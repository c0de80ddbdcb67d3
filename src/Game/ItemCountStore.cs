/*
 * Counts how many times each item id has been found for one item type. The counts are saved per
 * scene as indented JSON named {scene}_{itemType}.json in the profile folder. OnFound adds to the
 * counts, Load replaces them from disk and Save writes them back. The set ranking methods score
 * each Set by the highest count among its items, looked up by each item's GameObject name, and
 * order the sets by that score.
 */
using Newtonsoft.Json;
using System.Collections.Generic;
using System.Linq;
using System.IO;

namespace RoadTrip2017.Game
{
    public class ItemCountStore
    {
        private readonly string itemType;
        private Dictionary<string, int> itemCountStore = new Dictionary<string, int>();

        public ItemCountStore(string itemType)
        {
            this.itemType = itemType;
        }

        public int Count
        {
            get { return itemCountStore.Count; }
        }

        public IEnumerable<string> GetPreviouslyFound(IEnumerable<string> ids)
        {
            return ids.Where(GetIsPreviouslyFound);
        }

        public IEnumerable<Set> GetLeastFreqUsedSets(List<Set> sets)
        {
            var setsDict = GetSetsDict(sets);
            // Ascending score, with ties left in input order. For example, set A with item counts
            // 0 and 3 scores 3 and set B with 1 and 1 scores 1, so B comes before A.
            return setsDict.OrderBy(pair => pair.Value).Select(pair => pair.Key);
        }

        public IEnumerable<Set> GetPreviouslyUsed(List<Set> sets)
        {
            var setsDict = GetSetsDict(sets);
            return setsDict.OrderByDescending (pair => pair.Value).Select(pair => pair.Key);
        }

        private Dictionary<Set, int> GetSetsDict(List<Set> sets)
        {
            // ToDictionary throws ArgumentException if an item appears in two sets or a set is
            // listed twice, and Max throws InvalidOperationException for a set with no items.
            var setsSelected = sets.SelectMany(set => set.Items);
            var itemsDict = setsSelected.ToDictionary(
                item => item,
                item => itemCountStore.ContainsKey(item.name) ? itemCountStore[item.name] : 0
            );

            var setsDict = sets.ToDictionary(
                set => set,
                set => set.Items.Max(item => itemsDict[item])
            );

            return setsDict;
        }

        public bool GetIsPreviouslyFound(string id)
        {
            return itemCountStore.ContainsKey(id);
        }

        public void OnFound(string id)
        {
            if (!itemCountStore.ContainsKey(id))
            {
                // A new id starts at 0 and is then incremented, so its first find stores 1.
                itemCountStore[id] = 0;
            }

            itemCountStore[id]++;
        }

        public void Clear()
        {
            itemCountStore.Clear();
        }

        public void Load(string sceneName, string profilePath)
        {
            var filePath = GetFileName(sceneName, itemType, profilePath);

            if (File.Exists(filePath))
            {
                var txt = File.ReadAllText(filePath);
                itemCountStore = JsonConvert.DeserializeObject<Dictionary<string, int>>(txt);
            }
            else
            {
                // A missing file gives an empty store, dropping any counts held before.
                itemCountStore = new Dictionary<string, int>();
            }
        }

        public void Save(string sceneName, string profilePath)
        {
            File.WriteAllText(GetFileName(sceneName, itemType, profilePath),
                JsonConvert.SerializeObject(itemCountStore, Formatting.Indented));
        }

        private static string GetFileName(string sceneName, string itemType, string profilePath)
        {
            // For example scene Beach, type Hidden and folder p give p/Beach_Hidden.json.
            return Path.Combine(profilePath, string.Format("{0}_{1}.json", sceneName, itemType));
        }
    }
}

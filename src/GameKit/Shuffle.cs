using System;
using System.Collections.Generic;
using System.Linq;

namespace GameKit.Collections
{
    public static class ShuffleExtensions
    {
        /// <summary>
        /// A Fisher-Yates shuffle of a copy of the items; the source is left as it was.
        /// </summary>
        public static IEnumerable<T> Shuffle<T>(this IEnumerable<T> source, Random random)
        {
            var items = source.ToList();
            for (var i = items.Count - 1; i > 0; i--)
            {
                var j = random.Next(i + 1);
                var item = items[i];
                items[i] = items[j];
                items[j] = item;
            }
            return items;
        }
    }
}

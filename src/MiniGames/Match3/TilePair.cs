/*
 * Candidate swap of two board tiles, carrying the match type and match count it would produce. The
 * Comparer ranks pairs: null lowest, then a pair whose first tile is a power-up above one whose
 * first tile isn't, then by match type with MatchH and MatchV equal, then by match count. Sorting
 * ascending therefore puts the best pair last.
 */
namespace RoadTrip2017.MiniGames.Match3
{
    using DG.Tweening;
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using System.Linq;
    using UnityEngine;
    using UnityEngine.UI;
    #region Enums
    public class TilePair
    {
        public TilePair(BoardTile first, BoardTile second)
        {
            this.First = first;
            this.Second = second;
        }

        public BoardTile First { get; private set; }
        public BoardTile Second { get; private set; }
        /// <summary>
        /// Set after construction by whoever evaluates the swap. The Comparer reads it.
        /// </summary>
        public MatchType MatchType { get; set; }
        public int NumMatches { get; set; }

        public bool GetIsValid()
        {
            // Both tiles are required; either being null makes the pair invalid.
            return this.First != null && this.Second != null;
        }

        public class EqualityComparer : IEqualityComparer<TilePair>
        {
            public bool Equals(TilePair x, TilePair y)
            {
                // Compares tiles in order, so (a, b) and (b, a) are different pairs.
                return x.First.Equals(y.First) && x.Second.Equals(y.Second);
            }

            public int GetHashCode(TilePair obj)
            {
                return obj.ToString().ToLower().GetHashCode();
            }
        }

        public class Comparer : IComparer<TilePair>
        {
            public int Compare(TilePair x, TilePair y)
            {
                if (x == y)
                {
                    return 0;
                }

                if (x == null)
                {
                    return -1; // x is less than y.
                }
                if (y == null)
                {
                    return 1; // y is less than x.
                }
                // x and y are both not null and not the same.

                // A pair moving a power-up ranks above one that doesn't; two such pairs rank as
                // any other two.
                if (y.First.IsPowerUp && !x.First.IsPowerUp)
                {
                    return -1;
                }
                if (x.First.IsPowerUp && !y.First.IsPowerUp)
                {
                    return 1;
                }

                // Enum CompareTo uses the underlying values, so rank follows MatchType's numeric
                // order.
                int matchCompare = CompareMatchType(x.MatchType, y.MatchType);
                if (matchCompare != 0)
                {
                    return matchCompare;
                }
                // Ties on type go to the pair with more matches.
                return x.NumMatches.CompareTo(y.NumMatches);
            }

            private static int CompareMatchType(MatchType x, MatchType y)
            {
                if (x == y)
                {
                    return 0;
                }
                if ((x == MatchType.MatchH && y == MatchType.MatchV) ||
                    (x == MatchType.MatchV && y == MatchType.MatchH))
                {
                    // Example: MatchH vs MatchV gives 0, so NumMatches decides.
                    return 0;
                }
                return x.CompareTo(y);
            }
        }
    }
    #endregion
}

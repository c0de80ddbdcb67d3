/*
 * Serializable holder for two tiles that matched, with checks for whether one or both given tiles
 * belong to the pair. Contains(a, b) is true when each argument equals either member, so argument
 * order does not matter.
 */
using System;
using UnityEngine;

namespace RoadTrip2017.MiniGames.Mahjong {

    [Serializable]
    public class TilePair {

        [SerializeField]
        private Tile first;

        [SerializeField]
        private Tile second;

        public TilePair(Tile first, Tile second) {
            this.first  = first;
            this.second = second;
        }

        public Tile First {
            get { return first; }
        }

        public Tile Second {
            get { return second; }
        }

        public bool Contains(Tile tile) {
            return first == tile || second == tile;
        }

        public bool Contains(Tile tileA, Tile tileB) {
            return Contains(tileA) && Contains(tileB);
        }
    }

}

/*
 * Obsolete serializable record that pairs a name with a tile position. The constructor creates an
 * empty position, so TilePosition is not null on a new instance.
 */
using System;
using UnityEngine;

namespace RoadTrip2017.MiniGames.Mahjong {

    [Obsolete]
    [Serializable]
    public class TileLayoutInfo {

        [SerializeField]
        private string name;

        [SerializeField]
        private TilePosition tilePosition;

        public TileLayoutInfo() {
            TilePosition = new TilePosition();
        }

        public string Name {
            get { return name; }
            set { name = value; }
        }

        public TilePosition TilePosition {
            get { return tilePosition; }
            set { tilePosition = value; }
        }

    }
}

/*
 * Serializable row, column and layer coordinate of a tile. TilesBase treats a tile at (row, col)
 * as covering that cell plus the cells one row down and one column right.
 */
using System;
using UnityEngine;

namespace RoadTrip2017.MiniGames.Mahjong {

    [Serializable]
    public class TilePosition {

        [SerializeField]
        private int row;

        [SerializeField]
        private int col;

        [SerializeField]
        private int layer;

        public int Row {
            get { return row; }
            set { row = value; }
        }

        public int Col {
            get { return col; }
            set { col = value; }
        }

        public int Layer {
            get { return layer; }
            set { layer = value; }
        }
    }

}

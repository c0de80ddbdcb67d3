/*
 * Layout cell record that adds a serialized GridTileType to the row and column from LayoutInfo.
 */
namespace RoadTrip2017.MiniGames.Match3
{
    using System;
    using UnityEngine;

    [Serializable]
    public class GridLayoutInfo : LayoutInfo
    {
        [SerializeField] private GridTileType tileType;
        public GridTileType TileType { get { return this.tileType; } set { this.tileType = value; } }
    }
}

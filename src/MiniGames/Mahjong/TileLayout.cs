/*
 * Stores a Mahjong board layout as an asset: the tile positions, the tile families allowed on it
 * and a list of pair indices. Positions are kept sorted by layer, then row, then column, and Save
 * replaces them and sorts again. The six Min/Max bounds are plain auto-properties that Unity does
 * not serialize, so CalcMinMax has to run after loading before TilesBase reads MaxRow, MaxCol and
 * MaxLayer.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace RoadTrip2017.MiniGames.Mahjong {

    [CreateAssetMenu(menuName = "RoadTrip2017/Mahjong/Tile Layout", fileName = "Assets/Resources/MiniGames/Mahjong/layout_00")]
    public class TileLayout : ScriptableObject {

        [SerializeField]
        private List<TilePosition> layout = new List<TilePosition>();

        [SerializeField]
        private List<TileSetType> tileSetTypes = new List<TileSetType>();

        [SerializeField]
        private List<int> pairIndices = new List<int>();

        public List<TilePosition> Layout {
            get { return layout; }
        }

        public List<TileSetType> TileSetTypes {
            get { return tileSetTypes; }
        }

        public List<int> PairIndices {
            get { return pairIndices; }
        }

        public int MaxRow { get; set; }

        public int MinRow { get; set; }

        public int MaxCol { get; set; }

        public int MinCol { get; set; }

        public int MaxLayer { get; set; }

        public int MinLayer { get; set; }

        /// <summary>
        /// Replaces the list with every TileSetType value, in the order Enum.GetValues returns
        /// them.
        /// </summary>
        public void SetAllTileSetTypes() {
            tileSetTypes = Enum.GetValues(typeof(TileSetType)).OfType<TileSetType>().ToList();
        }

        public void CalcMinMax() {
            // Requires a non-empty layout, because LINQ Min and Max throw on an empty sequence.
            MinRow   = layout.Min(position => position.Row);
            MaxRow   = layout.Max(position => position.Row);
            MinCol   = layout.Min(position => position.Col);
            MaxCol   = layout.Max(position => position.Col);
            MinLayer = layout.Min(position => position.Layer);
            MaxLayer = layout.Max(position => position.Layer);
        }

        public void Sort() {
            layout = layout
                     .OrderBy(position => position.Layer)
                     .ThenBy(position => position.Row)
                     .ThenBy(position => position.Col)
                     .ToList();
        }

        public void Save(List<TilePosition> tilePositions) {
            // Sort assigns a new list, so the caller's list keeps its original order and is no
            // longer the stored one.
            layout = tilePositions;
            Sort();
        }
    }

}

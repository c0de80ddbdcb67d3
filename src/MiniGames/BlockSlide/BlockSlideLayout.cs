/*
 * Stores a puzzle board as a ScriptableObject asset: its size in rows and columns, and a list of
 * LayoutInfo entries that place block prefabs at cells. GetIsInBounds checks a cell against that
 * size.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;

namespace RoadTrip2017.MiniGames.BlockSlide
{
    [CreateAssetMenu(menuName = "RoadTrip2017/BlockSlide/Layout", fileName = "Assets/Resources/MiniGames/BlockSlide/blockslide_00")]
    public class BlockSlideLayout : ScriptableObject
    {
        #region Implementation

        [SerializeField]
        private int maxRows;
        [SerializeField]
        private int maxCols;

        [SerializeField]
        List<LayoutInfo> gridLayout = new List<LayoutInfo>();

        public List<LayoutInfo> GridLayout { get { return gridLayout; } }

        public int MaxRows { get { return maxRows; } }
        public int MaxCols { get { return maxCols; } }

        /// <summary>
        /// Indices are zero-based. With maxRows 6, row 5 is inside and row 6 is out; negative
        /// indices are always out.
        /// </summary>
        public bool GetIsInBounds(int row, int col)
        {
            return (col >= 0 && col < maxCols && 
                    row >= 0 && row < maxRows);
        }

        #endregion Implementation
    }
}

/*
 * Describes one layout entry: which block prefab goes at which grid cell. The setters are
 * protected internal, so only code in the same assembly or in derived classes can change them,
 * while the inspector edits the fields directly.
 */
using System;
using UnityEngine;
using UnityEngine.Events;

namespace RoadTrip2017.MiniGames.BlockSlide
{
    [Serializable]
    public class LayoutInfo
    {
        #region Implementation 

        [SerializeField]
        private Block prefab;
        [SerializeField]
        protected int col;
        [SerializeField]
        protected int row;

        public int Col { get { return col; } protected internal set { col = value; } }
        public int Row { get { return row; } protected internal set { row = value; } }
        public Block Prefab { get { return prefab; } protected internal set { prefab = value; }}

        #endregion Implementation
    }
}

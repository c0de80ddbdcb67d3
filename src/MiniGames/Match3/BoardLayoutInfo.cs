/*
 * Serialized description of one board cell in a level layout: the tile type to place, an optional
 * lock and a preset power-up, alongside the row and column held by LayoutInfo.
 */
using System;
using UnityEngine;

namespace RoadTrip2017.MiniGames.Match3
{
    [Serializable]
    public class BoardLayoutInfo : LayoutInfo
    {
        [SerializeField]
        private string tileType;

        [SerializeField]
        private LockType lockType;

        [SerializeField]
        private MatchType matchType;

        public string TileType => this.tileType;

        /// <summary>
        /// Derived rather than stored: any LockType other than None means locked.
        /// </summary>
        public bool IsLocked => this.LockType != LockType.None;

        public MatchType MatchType => this.matchType;

        public LockType LockType => this.lockType;

        /// <summary>
        /// Debug text made of the type, row, column and lock type.
        /// </summary>
        public override string ToString()
        {
            return String.Format("{0}: r{1} c{2} locked {3}", this.tileType, this.row, this.col, this.LockType);
        }
    }
}

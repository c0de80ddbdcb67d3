/*
 * Serializable row and column pair shared by layout entries. Its setters are protected internal,
 * so only subclasses or this assembly assign positions.
 */
namespace RoadTrip2017.MiniGames.Match3
{
    using System;
    using UnityEngine;

    [Serializable]
    public class LayoutInfo
    {
        [SerializeField] protected int row;
        [SerializeField] protected int col;

        public int Col { get { return this.col; } protected internal set { this.col = value; } }
        public int Row { get { return this.row; } protected internal set { this.row = value; } }
    }
}

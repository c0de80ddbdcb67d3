/*
 * Defines a plain data block for the puzzle solver, apart from the UI Block: an id, origin cell,
 * length and orientation. The copy constructor lets the solver try moves on copies, and Move
 * shifts the block along its own axis.
 */
using UnityEngine;

namespace RoadTrip2017.MiniGames.BlockSlide.Solver
{
    public class Block
    {
        #region Implementation

        public enum Orientation
        {
            Horizontal,
            Vertical
        }

        public enum Direction
        {
            Up,
            Down,
            Left,
            Right
        }

        #region Constructors

        public Block() { }

        /// <summary>
        /// Copies all five properties, so a move on the copy leaves the original unchanged.
        /// </summary>
        public Block(Block other)
        {
            Id = other.Id;
            Row = other.Row;
            Col = other.Col;
            Length = other.Length;
            BlockOrientation = other.BlockOrientation;
        }

        #endregion Constructors
        #region Properties

        public int Id { get; set; }
        public int Row { get; set; }
        public int Col { get; set; }
        public int Length { get; set; }

        public Orientation BlockOrientation { get; set; }
        public bool IsHorizontal { get { return BlockOrientation == Orientation.Horizontal; } }

        #endregion Properties
        #region Methods

        /// <summary>
        /// Directions off the block's own axis are ignored. Up adds to Row and Down subtracts, so a
        /// vertical block at Row 1 given Move(Up, 2) ends at Row 3. There is no bounds check, so
        /// callers must keep the block on the grid.
        /// </summary>
        public void Move(Direction moveDirection, int distance)
        {
            if (IsHorizontal)
            {
                switch (moveDirection)
                {
                    case Direction.Left: Col -= distance; break;
                    case Direction.Right: Col += distance; break;
                }
            }
            else
            {
                switch (moveDirection)
                {
                    case Direction.Up: Row += distance; break;
                    case Direction.Down: Row -= distance; break;
                }
            }
        }

        #region Debug

        public override string ToString()
        {
            // Gives text such as "3: r 1 c 2 len 2".
            return string.Format("{0}: r {1} c {2} len {3}", Id, Row, Col, Length);
        }

        #endregion Debug

        #endregion Methods

        #endregion Implementation
    }
}

/*
 * ScriptableObject describing one match-3 level: grid cells, board cells, drop points, allowed
 * tile type names, goal, target score, moves and dimensions. Grid reads MaxRows, MaxCols and
 * GetGridLayoutInfo to build cells, and Setup forwards the score and move values to the goal.
 * CreateGridLayout, SortBoardLayout, AutoCreateDrops, SetAll and SwitchTypes edit the lists in
 * place. gridLayout is indexed row-major by maxCols, so it must stay consistent with maxRows and
 * maxCols.
 */
namespace RoadTrip2017.MiniGames.Match3
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using UnityEngine;
    #region Enums
    #endregion

    [CreateAssetMenu(menuName = "RoadTrip2017/Match3/Tile Layout", fileName = "Assets/Resources/MiniGames/Match3/match3_00")]
    public class Layout : ScriptableObject
    {
        /// <summary>
        /// Row-major, one entry per cell. Read through GetGridLayoutInfo.
        /// </summary>
        [SerializeField] private List<GridLayoutInfo> gridLayout = new List<GridLayoutInfo>();
        /// <summary>
        /// Found by searching on row and column, so its order doesn't affect lookups.
        /// </summary>
        [SerializeField] private List<BoardLayoutInfo> boardLayout = new List<BoardLayoutInfo>();
        [SerializeField] private List<LayoutInfo> dropsLayout = new List<LayoutInfo>();
        /// <summary>
        /// Names of tile types for this level. TileTypes.GetTypeInfos treats an empty list as all
        /// types.
        /// </summary>
        [SerializeField] private List<string> tileTypes = new List<string>();

        /// <summary>
        /// The goal asset itself. Its state is reset by Setup.
        /// </summary>
        [SerializeField] private GoalBase goal;
        
        [SerializeField] private bool animateDropIn;
        [SerializeField] private bool fillEmptyPrePopulate;

        [SerializeField] private int targetScore;

        /// <summary>
        /// The inspector limits this to 1 to 50.
        /// </summary>
        [SerializeField, Range(1, 50)] private int numMoves;
        [SerializeField] private bool unlimitedMoves;

        [SerializeField] private int maxRows;
        [SerializeField] private int maxCols;

        /////////////////////////////////////////////
        #region Public Properties


        public List<BoardLayoutInfo> BoardLayout
        {
            get
            {
                return this.boardLayout;
            }
        }

        public List<GridLayoutInfo> GridLayout
        {
            get
            {
                return this.gridLayout;
            }
        }

        public List<LayoutInfo> DropsLayout
        {
            get
            {
                return this.dropsLayout;
            }
        }

        public List<string> TileTypes
        {
            get
            {
                return this.tileTypes;
            }
        }

        public int MaxRows { get { return this.maxRows; } }
        public int MaxCols { get { return this.maxCols; } }


        public bool AnimateDropIn { get { return this.animateDropIn; } }
        public bool FillEmptyPrePopulate { get { return this.fillEmptyPrePopulate; } }

        public int TargetScore { get { return this.targetScore; } }
        public int NumMoves { get { return this.numMoves; } }
        public bool UnlimitedMoves { get { return this.unlimitedMoves; } }

        public GoalBase Goal { get { return this.goal; } }
        #endregion
        /////////////////////////////////////////////

        /////////////////////////////////////////////
        #region Public Methods

        public void Setup()
        {
            if (this.goal != null)
            {
                // The move count is passed even when unlimitedMoves is set. A null goal is
                // skipped.
                this.goal.Setup(this.TargetScore, this.NumMoves);
            }
        }
      
        public BoardLayoutInfo GetBoardLayoutInfo(int row, int col)
        {
            // Returns null if no entry matches. SingleOrDefault throws if two entries share the
            // same row and column.
            return this.BoardLayout.SingleOrDefault(info => info.Row == row && info.Col == col);
        }

        public GridLayoutInfo GetGridLayoutInfo(int row, int col)
        {
            // Example: maxCols 6, row 1, col 2 gives index 8. An index past the list end throws
            // ArgumentOutOfRangeException.
            int index = row * this.maxCols + col;
            return this.gridLayout[index];
        }

        public void CreateGridLayout(int rows, int cols)
        {
            // Every cell becomes Normal. The rows and cols arguments do not change maxRows or
            // maxCols, so they must be set to match separately.
            this.gridLayout.Clear();

            for (int r = 0; r < rows; r++)
            {
                for (int c = 0; c < cols; c++)
                {
                    this.gridLayout.Add(
                        new GridLayoutInfo { Row = r, Col = c, TileType = GridTileType.Normal });
                }
            }
        }

        public void SortBoardLayout()
        {
            // Assigns a new sorted list, ordered by row then column. A list obtained earlier from
            // BoardLayout keeps its old order.
            this.boardLayout = this.boardLayout.OrderBy(info => info.Row).ThenBy(info => info.Col).ToList();
        }

        public void AutoCreateDrops(int row)
        {
            // Appends one drop per column at the given row. Existing drops are kept, so a second
            // call for the same row adds duplicates.
            for (int c = 0; c < this.maxCols; c++)
            {
                this.dropsLayout.Add(
                    new LayoutInfo { Col = c, Row = row });
            }
        }

        

        public void SetAll(GridTileType tileType)
        {
            foreach (GridLayoutInfo layoutInfo in this.gridLayout)
            {
                layoutInfo.TileType = tileType;
            }
        }


        public void SwitchTypes(GridTileType from, GridTileType to)
        {
            // Example: SwitchTypes(Block, Normal) turns every Block cell Normal and leaves other
            // types alone.
            foreach (GridLayoutInfo layoutInfo in this.gridLayout.Where(info => info.TileType.Equals(from)))
            {
                layoutInfo.TileType = to;
            }
        }
        #endregion
        /////////////////////////////////////////////
    }
}

/*
 * Keeps the match-three grid of tiles as a row-by-column array sized from the Grid, and answers
 * questions about it. It reports which cells hold tiles and whether a tile placed at a cell would
 * make a run of three. It also finds which tiles form a match, grades the power-up that match
 * earns, and lists the tiles along a line or inside a square. Setup must run before any other
 * method, because every lookup indexes the array it allocates. Runs are found by scanning outward
 * from a pivot cell until the first non-matching cell, and two tiles match when their GameObject
 * names are equal and the neighbour is not clearing. Apart from Setup, the array changes only
 * through SetTile and ClearTile, so callers keep it in step with each tile's own Row and Col.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using GameKit.Misc;
using UnityEngine;
using Random = UnityEngine.Random;

namespace RoadTrip2017.MiniGames.Match3
{
    public class Board : MonoBehaviour
    {
        /// <summary>
        /// Indexed [row, col], and a null entry is an empty cell. It stays null until Setup
        /// allocates it.
        /// </summary>
        private BoardTile[,] tiles;
        /// <summary>
        /// Supplies the board size, the bounds checks and which cells are playable
        /// (Grid.GetIsFree), which is separate from each tile's own IsFree flag.
        /// </summary>
        [SerializeField]
        private Grid grid;

        /// <summary>
        /// Destroys every BoardTile under this object, inactive ones included, at once rather than
        /// at the end of the frame. The tiles array is not touched, so its entries then refer to
        /// destroyed objects, which Unity compares equal to null; call Setup to start from a fresh
        /// array.
        /// </summary>
        public void ClearBoard()
        {
            // This local hides the tiles field and holds the child components, not the grid array.
            var tiles = this.GetComponentsInChildren<BoardTile>(true);
            foreach (var tile in tiles)
            {
                DestroyImmediate(tile.gameObject);
            }
        }

        /// <summary>
        /// Allocates an empty array from the Grid's current MaxRows and MaxCols. Tiles held by an
        /// earlier array are dropped from the board but not destroyed.
        /// </summary>
        public void Setup()
        {
            tiles = new BoardTile[grid.MaxRows, grid.MaxCols];

            for (var r = 0; r < grid.MaxRows; ++r)
            {
                for (var c = 0; c < grid.MaxCols; ++c)
                {
                    tiles[r, c] = null;
                }
            }
        }

        /// <summary>
        /// Visits occupied cells in row-major order starting at row 0, and skips empty cells, so
        /// the action never receives null.
        /// </summary>
        public void ForEach(Action<BoardTile> tileAction)
        {
            for (var r = 0; r < grid.MaxRows; ++r)
            {
                for (var c = 0; c < grid.MaxCols; ++c)
                {
                    var tile = tiles[r, c];
                    if (tile != null)
                    {
                        tileAction(tile);
                    }
                }
            }
        }

        /// <summary>
        /// An empty cell counts as free; an occupied cell defers to the tile's own IsFree flag.
        /// </summary>
        public bool GetIsFree(int row, int col)
        {
            var tile = GetTileAt(row, col);
            return tile == null || tile.IsFree;
        }

        public bool GetIsEmpty(int row, int col)
        {
            var tile = GetTileAt(row, col);
            return tile == null;
        }

        /// <summary>
        /// There is no bounds check here, so indices outside the array throw
        /// IndexOutOfRangeException. Use GetTileAtChecked when the cell may lie off the board.
        /// </summary>
        public BoardTile GetTileAt(int row, int col)
        {
            return tiles[row, col];
        }

        /// <summary>
        /// Returns null both for an empty cell and for a cell outside the grid, so callers can't
        /// tell the two apart.
        /// </summary>
        public BoardTile GetTileAtChecked(int row, int col)
        {
            return grid.GetIsInsideGridBounds(row, col) ? tiles[row, col] : null;
        }

        /// <summary>
        /// Only the array changes; the tile's Row and Col are left as they are, and any tile
        /// already in the cell is overwritten.
        /// </summary>
        public void SetTile(BoardTile tile, int row, int col)
        {
            tiles[row, col] = tile;
        }

        public void ClearTile(int row, int col)
        {
            tiles[row, col] = null;
        }

        /// <summary>
        /// Asks whether a tile of this type placed at the cell would complete a run of three. The
        /// counters look only at neighbours, so the cell's current contents are ignored. A count of
        /// 2 means two matching neighbours, which makes three with the placed tile. Example: with
        /// matching tiles at columns 3 and 4, asking about column 5 walks left to 3 and gives 5 - 3
        /// = 2, so the result is true. Cells the Grid marks as not free never match.
        /// </summary>
        public bool GetCanMatch(string tileType, int row, int col)
        {
            if (grid.GetIsInsideGridBounds(row, col) && grid.GetIsFree(row, col))
            {
                if (this.GetNumMatchesH(tileType, row, col) >= 2)
                {
                    return true;
                }

                if (this.GetNumMatchesV(tileType, row, col) >= 2)
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Same test for a real tile moved to the cell, but the target cell must already hold a
        /// tile that is not locked. The scans pass allowSelf false, so the moving tile's own old
        /// cell ends a run instead of counting toward it, and a tile swapped into a neighbouring
        /// cell can't pair with itself.
        /// </summary>
        public bool GetCanMatch(BoardTile tile, int row, int col)
        {
            if (grid.GetIsInsideGridBounds(row, col) && grid.GetIsFree(row, col))
            {
                var tileAt = tiles[row, col];
                if (tileAt == null || tileAt.IsLocked)
                {
                    return false;
                }

                if (this.GetNumMatchesH(tile, row, col) >= 2)
                {
                    return true;
                }

                if (this.GetNumMatchesV(tile, row, col) >= 2)
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Returns true when the horizontal run should win; both lists already include the pivot
        /// tile. A row shorter than 3 loses, and a valid row beats a column shorter than 3. When
        /// both are valid, the run with more power-up tiles wins, then the longer run. Equal length
        /// with equal power-ups gives false, which callers replace with a coin flip.
        /// </summary>
        private bool GetMatchHorizOrVert(List<BoardTile> matchesH, List<BoardTile> matchesV)
        {
            if (matchesH.Count < 3)
            {
                return false;
            }

            if (matchesV.Count < 3)
            {
                return true;
            }

            var powerUpCountH = matchesH.Count(tile => tile.IsPowerUp);
            var powerUpCountV = matchesV.Count(tile => tile.IsPowerUp);

            return powerUpCountH == powerUpCountV ? matchesH.Count > matchesV.Count : powerUpCountH > powerUpCountV;
        }

        /// <summary>
        /// Finds the match through the tile at its own Row and Col and sets matchType to the
        /// power-up it earns. With no run of three it returns null and None. Locked tiles stay in
        /// the returned list but are subtracted before grading, so a row of five holding one lock
        /// counts as 4 and earns MatchH rather than MatchBomb. Four unlocked tiles in the chosen
        /// line, plus three or more crossing it, give MatchAll. Five unlocked tiles earn MatchBomb
        /// and six or more MatchNuke.
        /// </summary>
        public List<BoardTile> GetMatches(BoardTile tile, out MatchType matchType)
        {
            matchType = MatchType.None;

            var matchesH = this.GetMatchesH(tile).ToList();
            var matchesV = this.GetMatchesV(tile).ToList();

            // With no matching neighbour in either direction no run can exist, and returning here
            // skips the random draw below.
            if (matchesH.Count == 0 && matchesV.Count == 0)
            {
                return null;
            }

            // Counting the pivot in both lines turns the counts into run lengths: one neighbour on
            // the left and one on the right gives 3.
            matchesH.Add(tile);
            matchesV.Add(tile);

            var numMatchesH = matchesH.Count;
            var numMatchesV = matchesV.Count;

            var prioritizeH = GetMatchHorizOrVert(matchesH, matchesV);

            // Equal lengths override the priority rule with a 50/50 pick. When both runs are
            // shorter than 3, either branch returns null.
            if (numMatchesH == numMatchesV)
            {
                prioritizeH = Random.value <= 0.5f;
            }

            if (prioritizeH)
            {
                if (numMatchesH >= 3)
                {
                    matchType = MatchType.Match3;
                    // Grading uses only unlocked tiles. Match3 is already set, so a run that drops
                    // below 3 here still counts as Match3.
                    numMatchesH -= matchesH.Count(boardTile => boardTile.IsLocked);

                    if (numMatchesH == 4)
                    {
                        if (numMatchesV >= 3)
                        {
                            // The pivot sits in both lists, so removing it from the crossing line
                            // keeps it from appearing twice in the joined result.
                            matchesV.Remove(tile);

                            matchType = MatchType.MatchAll;
                            return matchesH.Concat(matchesV).ToList();
                        }

                        matchType = MatchType.MatchH;
                    }

                    if (numMatchesH > 4)
                    {
                        matchType = MatchType.MatchBomb;
                    }

                    if (numMatchesH > 5)
                    {
                        matchType = MatchType.MatchNuke;
                    }

                    return matchesH;
                }
            }
            else
            {
                if (numMatchesV >= 3)
                {
                    matchType = MatchType.Match3;
                    numMatchesV -= matchesV.Count(boardTile => boardTile.IsLocked);

                    if (numMatchesV == 4)
                    {
                        if (numMatchesH >= 3)
                        {
                            matchesH.Remove(tile);

                            matchType = MatchType.MatchAll;
                            return matchesV.Concat(matchesH).ToList();
                        }

                        matchType = MatchType.MatchV;
                    }

                    if (numMatchesV > 4)
                    {
                        matchType = MatchType.MatchBomb;
                    }

                    if (numMatchesV > 5)
                    {
                        matchType = MatchType.MatchNuke;
                    }

                    return matchesV;
                }
            }

            // Reached only when the chosen line is shorter than 3, which happens only when both
            // lines are.
            return null;
        }

        /// <summary>
        /// Same grading for the tile as if it stood at row and col. Unlike the overload above,
        /// neighbours that are the tile itself are skipped, and locked tiles are not subtracted, so
        /// a row of five holding a lock still earns MatchBomb.
        /// </summary>
        public List<BoardTile> GetMatches(BoardTile tile, int row, int col, out MatchType matchType)
        {
            matchType = MatchType.None;

            var matchesH = this.GetMatchesH(tile, row, col).ToList();
            var matchesV = this.GetMatchesV(tile, row, col).ToList();

            if (matchesH.Count == 0 && matchesV.Count == 0)
            {
                return null;
            }

            matchesH.Add(tile);
            matchesV.Add(tile);

            var prioritizeH = GetMatchHorizOrVert(matchesH, matchesV);

            if (matchesH.Count == matchesV.Count)
            {
                prioritizeH = Random.value <= 0.5f;
            }

            if (prioritizeH)
            {
                if (matchesH.Count >= 3)
                {
                    matchType = MatchType.Match3;

                    if (matchesH.Count == 4)
                    {
                        if (matchesV.Count >= 3)
                        {
                            matchesV.Remove(tile);

                            matchType = MatchType.MatchAll;
                            return matchesH.Concat(matchesV).ToList();
                        }

                        matchType = MatchType.MatchH;
                    }

                    if (matchesH.Count > 4)
                    {
                        matchType = MatchType.MatchBomb;
                    }

                    if (matchesH.Count > 5)
                    {
                        matchType = MatchType.MatchNuke;
                    }

                    return matchesH;
                }
            }
            else if (matchesV.Count >= 3)
            {
                matchType = MatchType.Match3;

                if (matchesV.Count == 4)
                {
                    if (matchesH.Count >= 3)
                    {
                        matchesH.Remove(tile);

                        matchType = MatchType.MatchAll;
                        return matchesV.Concat(matchesH).ToList();
                    }

                    matchType = MatchType.MatchV;
                }

                if (matchesV.Count > 4)
                {
                    matchType = MatchType.MatchBomb;
                }

                if (matchesV.Count > 5)
                {
                    matchType = MatchType.MatchNuke;
                }

                return matchesV;
            }

            return null;
        }

        /// <summary>
        /// Lazily yields the matching tiles above the cell, nearest first, then those below. Each
        /// side stops at the first empty, clearing, non-matching or off-board cell, or at the tile
        /// itself. The cell at row, col is never yielded.
        /// </summary>
        private IEnumerable<BoardTile> GetMatchesV(BoardTile tile, int row, int col)
        {
            int topRow = row, bottomRow = row;

            while (topRow > 0 && this.GetIsMatch(tile, topRow - 1, col, false))
            {
                yield return this.tiles[topRow - 1, col];
                topRow--;
            }

            while (bottomRow < grid.MaxRows - 1 && this.GetIsMatch(tile, bottomRow + 1, col, false))
            {
                yield return this.tiles[bottomRow + 1, col];
                bottomRow++;
            }
        }

        /// <summary>
        /// Same walk, centred on the tile's stored Row and Col, so these must agree with where the
        /// array holds the tile.
        /// </summary>
        private IEnumerable<BoardTile> GetMatchesV(BoardTile tile)
        {
            var col = tile.Col;
            int topRow = tile.Row, bottomRow = tile.Row;

            while (topRow > 0 && this.GetIsMatch(tile, topRow - 1, col))
            {
                yield return this.tiles[topRow - 1, col];
                topRow--;
            }

            while (bottomRow < grid.MaxRows - 1 && this.GetIsMatch(tile, bottomRow + 1, col))
            {
                yield return this.tiles[bottomRow + 1, col];
                bottomRow++;
            }
        }


        /// <summary>
        /// Counts matching neighbours above and below without building a list. The cell itself is
        /// excluded, so 2 means a run of three once a tile sits there.
        /// </summary>
        private int GetNumMatchesV(BoardTile tile, int row, int col)
        {
            int topRow = row, bottomRow = row;
            while (topRow > 0 && this.GetIsMatch(tile, topRow - 1, col, false))
                --topRow;

            while (bottomRow < grid.MaxRows - 1 && this.GetIsMatch(tile, bottomRow + 1, col, false))
            {
                ++bottomRow;
            }
            var count = bottomRow - topRow;
            return count;
        }

        /// <summary>
        /// Name-based form used by the type-based GetCanMatch; it counts the same way but has no
        /// self exclusion.
        /// </summary>
        private int GetNumMatchesV(string tileType, int row, int col)
        {
            int topRow = row, bottomRow = row;

            while (topRow > 0 && this.GetIsMatch(tileType, topRow - 1, col))
                --topRow;

            while (bottomRow < grid.MaxRows - 1 && this.GetIsMatch(tileType, bottomRow + 1, col))
            {
                ++bottomRow;
            }

            return bottomRow - topRow;
        }

        /// <summary>
        /// Yields left neighbours first, nearest first, then right ones, with the same stopping
        /// rules as the vertical walk.
        /// </summary>
        private IEnumerable<BoardTile> GetMatchesH(BoardTile tile, int row, int col)
        {
            int leftCol = col, rightCol = col;
            while (leftCol > 0 && this.GetIsMatch(tile, row, leftCol - 1, false))
            {
                yield return this.tiles[row, leftCol - 1];
                leftCol--;
            }

            while (rightCol < grid.MaxCols - 1 && this.GetIsMatch(tile, row, rightCol + 1, false))
            {
                yield return this.tiles[row, rightCol + 1];
                rightCol++;
            }
        }

        /// <summary>
        /// Horizontal walk centred on the tile's stored Row and Col.
        /// </summary>
        private IEnumerable<BoardTile> GetMatchesH(BoardTile tile)
        {
            var row = tile.Row;
            var leftCol = tile.Col;
            var rightCol = tile.Col;
            while (leftCol > 0 && this.GetIsMatch(tile, row, leftCol - 1))
            {
                yield return this.tiles[row, leftCol - 1];
                leftCol--;
            }

            while (rightCol < grid.MaxCols - 1 && this.GetIsMatch(tile, row, rightCol + 1))
            {
                yield return this.tiles[row, rightCol + 1];
                rightCol++;
            }
        }

        /// <summary>
        /// Run length minus one along the row, matched by type name.
        /// </summary>
        private int GetNumMatchesH(string tileType, int row, int col)
        {
            var leftCol = col;
            var rightCol = col;
            while (leftCol > 0 && this.GetIsMatch(tileType, row, leftCol - 1))
                --leftCol;
            while (rightCol < grid.MaxCols - 1 && this.GetIsMatch(tileType, row, rightCol + 1))
            {
                ++rightCol;
            }
            return rightCol - leftCol;
        }

        /// <summary>
        /// Run length minus one along the row for a tile placed at the cell, skipping the tile
        /// itself.
        /// </summary>
        private int GetNumMatchesH(BoardTile tile, int row, int col)
        {
            var leftCol = col;
            var rightCol = col;
            while (leftCol > 0 && this.GetIsMatch(tile, row, leftCol - 1, false))
            {
                --leftCol;
            }

            while (rightCol < grid.MaxCols - 1 && this.GetIsMatch(tile, row, rightCol + 1, false))
            {
                ++rightCol;
            }
            var count = rightCol - leftCol;
            return count;
        }

        /// <summary>
        /// Returns false for off-board, empty or clearing cells, and for the tile itself when
        /// allowSelf is false; otherwise it matches by GameObject name. Locked tiles are not
        /// excluded, so they can belong to a run.
        /// </summary>
        private bool GetIsMatch(BoardTile tileA, int row, int col, bool allowSelf = true)
        {
            if (row < 0 || row >= grid.MaxRows || col < 0 || col >= grid.MaxCols)
            {
                return false;
            }

            var tileB = this.tiles[row, col];
            if (tileB == null)
            {
                return false;
            }

            // A reference comparison, so only the very same tile object is skipped.
            if (!allowSelf && tileB == tileA)
            {
                return false;
            }

            // A clearing tile ends the run, so a tile already on its way out is never counted in a
            // new match.
            if (tileB.IsClearing)
            {
                return false;
            }

            return tileB.GetIsMatch(tileA);
        }

        /// <summary>
        /// Compares the stored tile's GameObject name with tileType.
        /// </summary>
        private bool GetIsMatch(string tileType, int row, int col)
        {
            if (row < 0 || row >= grid.MaxRows || col < 0 || col >= grid.MaxCols)
            {
                return false;
            }

            var tileB = this.tiles[row, col];
            if (tileB == null)
            {
                return false;
            }

            if (tileB.IsClearing)
            {
                return false;
            }

            return tileB.name.Equals(tileType);
        }


        /// <summary>
        /// Yields the tiles in the column through the cell, walking up and then down while the Grid
        /// marks cells free. The first unplayable cell ends that side, while empty playable cells
        /// are passed over. Order is nearest-above first up to the top, then the cell itself, then
        /// downward. The cell's own tile is yielded even when the Grid marks that cell not free,
        /// and row and col are not bounds-checked.
        /// </summary>
        public IEnumerable<BoardTile> GetTilesV(int row, int col)
        {
            var topRow = row;
            var bottomRow = row;

            while (topRow > 0 && grid.GetIsFree(topRow - 1, col))
            {
                topRow--;
                var tile = this.GetTileAt(topRow, col);
                if (tile != null)
                {
                    yield return tile;
                }
            }

            {
                var tile = this.GetTileAt(row, col);
                if (tile != null)
                {
                    yield return tile;
                }
            }

            while (bottomRow < grid.MaxRows - 1 && grid.GetIsFree(bottomRow + 1, col))
            {
                bottomRow++;

                var tile = this.GetTileAt(bottomRow, col);
                if (tile != null)
                {
                    yield return tile;
                }
            }
        }

        /// <summary>
        /// Row counterpart of GetTilesV: the left side nearest first, then the cell, then the right
        /// side.
        /// </summary>
        public IEnumerable<BoardTile> GetTilesH(int row, int col)
        {
            var leftCol = col;
            var rightCol = col;
            while (leftCol > 0 && grid.GetIsFree(row, leftCol - 1))
            {
                leftCol--;

                var tile = this.GetTileAt(row, leftCol);
                if (tile != null)
                {
                    yield return tile;
                }
            }

            {
                var tile = this.GetTileAt(row, col);
                if (tile != null)
                {
                    yield return tile;
                }
            }

            while (rightCol < grid.MaxCols - 1 && grid.GetIsFree(row, rightCol + 1))
            {
                rightCol++;

                var tile = this.GetTileAt(row, rightCol);
                if (tile != null)
                {
                    yield return tile;
                }
            }
        }

        /// <summary>
        /// Yields occupied cells in the square of side 2 * size + 1 centred on the cell, clipped to
        /// the grid, row by row from the top-left. Size 1 gives up to 9 tiles including the centre,
        /// size 0 gives only the centre, and a negative size yields nothing.
        /// </summary>
        public IEnumerable<BoardTile> GetTilesInArea(int row, int col, int size)
        {
            for (var r = -size; r <= size; ++r)
            {
                for (var c = -size; c <= size; ++c)
                {
                    var r0 = row + r;
                    var c0 = col + c;

                    if (grid.GetIsInsideGridBounds(r0, c0))
                    {
                        var tile = this.tiles[r0, c0];
                        if (tile != null)
                        {
                            yield return tile;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// True once every occupied cell holds a clearable tile: not moving, not mid-clear, and
        /// either free or locked. An empty board gives true.
        /// </summary>
        public bool GetAllClearingCompleted()
        {
            for (int r = 0; r < grid.MaxRows; r++)
            {
                for (int c = 0; c < grid.MaxCols; c++)
                {
                    var tile = this.tiles[r, c];
                    if (tile != null && !tile.IsClearable)
                    {
                        return false;
                    }
                }
            }

            return true;
        }

        /// <summary>
        /// Matches by name like GetIsMatch, but clearing tiles are included here.
        /// </summary>
        public IEnumerable<BoardTile> GetTilesOfType(string tileType)
        {
            for (var r = 0; r < grid.MaxRows; ++r)
            {
                for (var c = 0; c < grid.MaxCols; ++c)
                {
                    var tile = tiles[r, c];
                    if (tile != null && tile.name == tileType)
                    {
                        yield return tile;
                    }
                }
            }
        }
    }
}

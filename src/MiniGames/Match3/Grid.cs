/*
 * Scene grid that builds one GridTile child per layout cell and converts between cell indices and
 * positions. Setup resets the layout's goal, destroys every existing GridTile child, then
 * BuildGrid instantiates the prefab for each row and column. Tiles are kept in a flat row-major
 * list, so GetTileAt depends on BuildGrid adding every cell in order. Column maps to x and row to
 * y, scaled by tileSize.
 */
namespace RoadTrip2017.MiniGames.Match3
{
    using DG.Tweening;
    using GameKit.Misc;
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using UnityEngine;
    using UnityEngine.UI;
    #region Enums
    #endregion

    public class Grid : MonoBehaviour
    {
        /// <summary>
        /// Row-major: index = row * MaxCols + col. Filled only by BuildGrid.
        /// </summary>
        private readonly List<GridTile> tiles = new List<GridTile>();
        
        [SerializeField] private Layout layout;
        [SerializeField] private GameObject prefab;
        [SerializeField] private Vector2 tileSize;
        
        /////////////////////////////////////////////
        #region Public Properties

        public int MaxRows { get { return this.Layout.MaxRows; } }
        public int MaxCols { get { return this.Layout.MaxCols; } }

        public Vector2 TileSize { get { return this.tileSize; } }
        public Layout Layout { get { return this.layout; } }
        #endregion
        /////////////////////////////////////////////

        /////////////////////////////////////////////
        #region Public Methods

        public void SetLayout(Layout l)
        {
            // A null argument is ignored and the current layout is kept.
            if (l != null)
            {
                this.layout = l;
            }
        }

        public GridTile GetTileAt(int row, int col)
        {
            // Example: MaxCols 8, row 2, col 3 gives index 19. There is no bounds check, so col 8
            // on row 2 lands on row 3, col 0; check GetIsInsideGridBounds first.
            return this.tiles[(row * this.MaxCols) + col];
        }
       
        public bool GetIsFree(int row, int col)
        {
            return this.GetTileAt(row, col).IsFree;
        }

        public int Count(Func<GridTile, bool> countFunc)
        {
            return this.tiles.Count(countFunc);
        }
        #endregion
        /////////////////////////////////////////////

        /////////////////////////////////////////////
        #region Private Methods

        public void Setup()
        {
            // Without both a layout and a prefab, the existing grid is left untouched.
            if (this.layout == null ||
                this.prefab == null)
            {
                return;
            }

            // Calls Layout.Setup, which resets the goal before the board is rebuilt.
            this.layout.Setup();
            this.ClearGrid();
            this.BuildGrid();
        }

        public void ClearGrid()
        {
            // Passing true includes inactive children, which is needed because Empty cells are
            // deactivated by GridTile.SetSprite.
            GridTile[] gridTiles = GetComponentsInChildren<GridTile>(true);
            for (int i = 0; i < gridTiles.Length; i++)
            {
                // DestroyImmediate removes them at once and also works in edit mode. Destroy would
                // leave them in place until the end of the frame.
                DestroyImmediate(gridTiles[i].gameObject);
            }
        }

        public void BuildGrid()
        {
            this.tiles.Clear();
            
            for (int r = 0; r < this.layout.MaxRows; r++)
            {
                for (int c = 0; c < this.layout.MaxCols; c++)
                {
                    float x = c * this.TileSize.x;
                    // Example: tileSize (1.6, 1.6), r 2, c 3 gives local position (4.8, 3.2).
                    float y = r * this.TileSize.y;

                    GameObject clone = Instantiate(this.prefab);
                    if (clone != null)
                    {
                        clone.transform.localPosition = new Vector3(x, y);
                        // worldPositionStays false keeps the position just set as a local offset
                        // from the grid.
                        clone.transform.SetParent(this.transform, false);

                        var t = clone.GetComponent<GridTile>();
                        // A clone without a GridTile is not listed, which would shift every later
                        // index.
                        if (t != null)
                        {
                            // Layout.GetGridLayoutInfo uses the same row * maxCols + col indexing,
                            // so the layout needs MaxRows * MaxCols entries.
                            t.TileType = this.Layout.GetGridLayoutInfo(r, c).TileType;

                            t.name = string.Format("R{0} C{1}", r, c);
                            this.tiles.Add(t);
                        }
                    }
                }
            }
        }
        public Vector3 WorldToGridCoordinates(Vector3 point)
        {
            // Returns fractional (column, row) in x and y. Example: grid at (1, 0), tileSize (2,
            // 2), point (5, 3) gives (2, 1.5). Only the grid's position is used; rotation and
            // scale are not.
            float cx = (point.x - this.transform.position.x) / this.tileSize.x;
            float cy = (point.y - this.transform.position.y) / this.tileSize.y;

            return new Vector3(cx, cy, 0f);
        }

        public Vector3 GridToLocal(int row, int col)
        {
            // Matches the local positions BuildGrid gives each tile.
            float x = col * this.TileSize.x;
            float y = row * this.TileSize.y;

            return new Vector3(x, y, 0f);
        }

        public Vector3 GridToWorld(int row, int col)
        {
            float x = col * this.TileSize.x;
            float y = row * this.TileSize.y;

            // Adds only the grid's world position, the inverse of WorldToGridCoordinates.
            return new Vector3(x + this.transform.position.x, y + this.transform.position.y, 0f);
        }

        public bool GetIsInsideGridBounds(int row, int col)
        {
            return col >= 0 && col < this.MaxCols && row >= 0 && row < this.MaxRows;
        }
        #endregion
        /////////////////////////////////////////////
    }
}

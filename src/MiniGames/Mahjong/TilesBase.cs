/*
 * Holds the board state for one Mahjong layout: the tiles still in play and a 3D occupancy grid
 * indexed [row, col, layer], in which each tile fills a 2×2 block of cells. AddTile and RemoveTile
 * keep the list and the grid in step. UpdateFreeTiles then caches each tile's free flag, which
 * GetFree and the parameterless GetMatchingPairs read. Clone copies the grid and the list so a
 * board can be changed without touching the source, while the Tile objects themselves stay shared.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using GameKit.Collections;

namespace RoadTrip2017.MiniGames.Mahjong {

    public class TilesBase {
        private readonly TileLayout           tileLayout;
        private readonly List<Tile>           boardTiles = new List<Tile>();
        /// <summary>
        /// Fixed size of 20 rows, 25 columns and 10 layers; every tile's row + 1 and col + 1 must
        /// still fall inside it.
        /// </summary>
        private readonly Tile[,,]             tiles      = new Tile[20, 25, 10];

        public TilesBase(TileLayout tileLayout) {
            this.tileLayout = tileLayout;
        }

        public TilesBase(TilesBase tilesBase) {
            tileLayout = tilesBase.tileLayout;

            // The loop bounds come from the layout's Max values, which CalcMinMax sets.
            for (int row = 0; row <= tileLayout.MaxRow; row++) {
                for (int col = 0; col <= tileLayout.MaxCol; col++) {
                    for (int layer = 0; layer <= tileLayout.MaxLayer; layer++) {
                        tiles[row, col, layer] = tilesBase.tiles[row, col, layer];
                    }
                }
            }

            boardTiles = new List<Tile>(tilesBase.boardTiles);
        }

        public int Count {
            get { return boardTiles.Count; }
        }

        public void SetInteractable(bool isInteractable) {
            foreach (Tile tile in boardTiles) {
                tile.IsInteractable = isInteractable;
            }
        }

        public IEnumerable<Tile> GetAll() {
            return boardTiles;
        }

        public bool All(Func<Tile, bool> predicate) {
            return boardTiles.All(predicate);
        }

        /// <summary>
        /// Reads the cached IsFree flag, so the result reflects the board as of the last
        /// UpdateFreeTiles call. GetFreeTiles instead recomputes freedom from the grid.
        /// </summary>
        public IEnumerable<Tile> GetFree() {
            return boardTiles.Where(tile => tile.IsFree);
        }

        public IEnumerable<Tile> GetFreeTiles() {
            return boardTiles.Where(GetIsTileFree);
        }

        public IEnumerable<TilePair> GetMatchingPairs() {
            return GetMatchingPairs(GetFree().ToList());
        }

        public IEnumerable<TilePair> GetMatchingPairs(List<Tile> freeTiles) {
            // Sorting by Value before grouping puts equal values next to each other inside each
            // tile set, because GroupBy keeps source order. That is why only neighbours need
            // comparing.
            IEnumerable<IGrouping<TileSet, Tile>> query = freeTiles.OrderBy(t => t.Value).GroupBy(t => t.TileSet, t => t);

            foreach (IGrouping<TileSet, Tile> grouping in query) {
                // For a group with values 3,3,3,5, indices 0 and 1 match and i jumps past 1. Index
                // 2 is then compared with 3 and fails, so one pair is yielded. The extra i++ keeps
                // any tile out of two pairs.
                for (int i = 1; i < grouping.Count(); i++) {
                    Tile tileA = grouping.ElementAt(i - 1);
                    Tile tileB = grouping.ElementAt(i);

                    if (tileA.TileSet.GetIsMatch(tileA, tileB)) {
                        yield return new TilePair(tileA, tileB);
                        i++;
                    }
                }
            }
        }

        public List<Tile> GetShuffledTiles(Random random) {
            return GetAll().Shuffle(random).ToList();
        }

        public void AddTile(Tile tile) {
            SetTile(tile);
            boardTiles.Add(tile);
        }

        public void RemoveTile(Tile tile) {
            ClearTile(tile);
            boardTiles.Remove(tile);
        }

        /// <summary>
        /// Must run after AddTile or RemoveTile calls so the IsFree flags read by GetFree are
        /// current.
        /// </summary>
        public void UpdateFreeTiles() {
            foreach (Tile tile in boardTiles) {
                tile.SetIsFree(GetIsTileFree(tile));
            }
        }

        public bool GetIsInBounds(TilePosition tilePosition) {
            return GetIsInBounds(tilePosition.Row, tilePosition.Col, tilePosition.Layer);
        }

        public bool GetIsInBounds(Tile tile) {
            return GetIsInBounds(tile.Row, tile.Col, tile.Layer);
        }

        /// <summary>
        /// Inclusive range from zero to the layout's Max values; MinRow, MinCol and MinLayer are
        /// not consulted.
        /// </summary>
        public bool GetIsInBounds(int row, int col, int layer) {
            if (row < 0 || row > tileLayout.MaxRow) return false;
            if (col < 0 || col > tileLayout.MaxCol) return false;
            if (layer < 0 || layer > tileLayout.MaxLayer) return false;

            return true;
        }

        /// <summary>
        /// A tile at (2,4) fills rows 2–3 and columns 4–5 on its layer, so a neighbour lookup hits
        /// it from any of those cells.
        /// </summary>
        public void SetTile(Tile tile) {
            tiles[tile.Row,     tile.Col,     tile.Layer] = tile;
            tiles[tile.Row,     tile.Col + 1, tile.Layer] = tile;
            tiles[tile.Row + 1, tile.Col,     tile.Layer] = tile;
            tiles[tile.Row + 1, tile.Col + 1, tile.Layer] = tile;
        }

        public void ClearTile(Tile tile) {
            tiles[tile.Row,     tile.Col,     tile.Layer] = null;
            tiles[tile.Row,     tile.Col + 1, tile.Layer] = null;
            tiles[tile.Row + 1, tile.Col,     tile.Layer] = null;
            tiles[tile.Row + 1, tile.Col + 1, tile.Layer] = null;
        }

        public Tile GetTileAt(int row, int col, int layer) {
            // Negative coordinates, such as Col - 1 for a tile at column 0, return null instead of
            // indexing the array.
            if (row < 0 || col < 0 || layer < 0) return null;

            return tiles[row, col, layer];
        }

        public bool GetIsTileOccupied(int row, int col, int layer) {
            return GetTileAt(row, col, layer) != null;
        }

        public bool GetIsTileFree(Tile tile) {
            // The tile spans Col and Col + 1, so neighbours' cells sit at Col - 1 and Col + 2,
            // checked on both of its rows. It is blocked sideways only when both sides are
            // occupied.
            bool left  = GetIsTileOccupied(tile.Row,     tile.Col - 1, tile.Layer) || GetIsTileOccupied(tile.Row + 1, tile.Col - 1, tile.Layer);
            bool right = GetIsTileOccupied(tile.Row,     tile.Col + 2, tile.Layer) || GetIsTileOccupied(tile.Row + 1, tile.Col + 2, tile.Layer);

            if (left && right) return false;

            // A tile on any higher layer that overlaps even one of the four cells blocks it.
            for (int layer = tile.Layer + 1; layer <= tileLayout.MaxLayer; layer++) {
                if (GetIsTileOccupied(tile.Row,     tile.Col,     layer)) return false;
                if (GetIsTileOccupied(tile.Row,     tile.Col + 1, layer)) return false;
                if (GetIsTileOccupied(tile.Row + 1, tile.Col,     layer)) return false;
                if (GetIsTileOccupied(tile.Row + 1, tile.Col + 1, layer)) return false;
            }

            return true;
        }

        public TilesBase Clone() {
            return new TilesBase(this);
        }
    }
}

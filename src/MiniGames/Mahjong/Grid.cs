/*
 * ScriptableObject asset that holds the Mahjong grid's size and spacing and derives world sizes
 * and sprite sorting orders from them. Tile sizes are stored in pixels and divided by
 * pixelsPerUnit to give world units. Sorting uses a sub-grid with twice the rows and columns of
 * the tile grid, and CalcSortingOrder turns a position's row, column and layer into one sorting
 * number.
 */
using UnityEngine;

namespace RoadTrip2017.MiniGames.Mahjong {

	[CreateAssetMenu(menuName="RoadTrip2017/Mahjong/Grid", fileName="Assets/Resources/MiniGames/Mahjong/grid")]
	public class Grid : ScriptableObject {

		[SerializeField]
		private int tileSortingOffset;
		[SerializeField]
		private int maxCols;
		[SerializeField]
		private int maxRows;
		[SerializeField]
		private int maxLayers;
		[SerializeField]
		private float pixelsPerUnit;
		[SerializeField]
		private Vector2 spacing;
		[SerializeField]
		private Vector2 tileSize;
		[SerializeField]
		private Vector2 offset;

		public float Width { get { return MaxCols * TileWidth; } }
		public float Height { get { return MaxRows * TileHeight; } }

		public Vector2 TileSize { get { return tileSize;} }
		/// <summary>
		/// Example: a 128-pixel tile at 100 pixels per unit is 1.28 units wide; a pixelsPerUnit of
		/// 0 gives Infinity or NaN.
		/// </summary>
		public float TileWidth { get { return tileSize.x / pixelsPerUnit; } }
		public float TileHeight { get { return tileSize.y / pixelsPerUnit; } }

		public float HalfTileWidth { get { return TileWidth * 0.5f; } }
		public float HalfTileHeight { get { return TileHeight * 0.5f; } }

		public int MaxRows { get { return maxRows; } }
		public int MaxCols { get { return maxCols; } }
		public int MaxSubRows { get { return maxRows * 2; } }
		public int MaxSubCols { get { return maxCols * 2; } }

		public int RowOffset { get { return MaxSubCols * TileSortingOffset; } }
		public int ColOffset { get { return MaxSubRows * TileSortingOffset; } }
		/// <summary>
		/// One layer's step is the sub-cell count times TileSortingOffset; MaxLayerOffset is that
		/// step times maxLayers.
		/// </summary>
		public int LayerOffset { get { return MaxSubCols * MaxSubRows * TileSortingOffset; } }
		public int MaxLayerOffset { get { return LayerOffset * maxLayers; } }

		public Vector2 Spacing { get { return spacing; } }

		public Vector2 Offset { get { return offset; } }

		/// <summary>
		/// Works out to half of Width and Height: 8 columns of width 1 give 16 sub-columns × 0.5 ×
		/// 0.5 = 4.
		/// </summary>
		public Vector2 Centre {
			get {
				var x = MaxSubCols * HalfTileWidth * 0.5f;
				var y = MaxSubRows * HalfTileHeight * 0.5f;
				return new Vector2(x, y);
			}
		}

		public int TileSortingOffset { get { return tileSortingOffset; } }

		/// <summary>
		/// A lower Col or Row gives a higher order, and each layer adds LayerOffset. Example: with
		/// 10 sub-columns, 8 sub-rows and an offset of 2, LayerOffset is 160, and col 3, row 1,
		/// layer 1 gives ((10-3)+(8-1))*2 + 160 = 188.
		/// </summary>
		public int CalcSortingOrder(TilePosition tilePosition) {
			var colOffset = (MaxSubCols - tilePosition.Col);
			var rowOffset = (MaxSubRows - tilePosition.Row);
			var layerOffset = tilePosition.Layer * LayerOffset;
			var tileSortingOrder = ((colOffset + rowOffset) * tileSortingOffset) + layerOffset;
			return tileSortingOrder;
		}
	}
}

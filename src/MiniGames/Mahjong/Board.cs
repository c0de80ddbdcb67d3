/*
 * Draws editor gizmos for the Mahjong grid in this object's local space: a yellow outer frame and
 * tile lines, gray lines through each tile's middle, and a green centre cross, all at z = 90.
 * OnDrawGizmos saves and restores Gizmos.color and Gizmos.matrix so other gizmo drawing is
 * unaffected. Sizes come from the Grid asset's MaxRows, MaxCols and its tile size in world units.
 */
using UnityEngine;

namespace RoadTrip2017.MiniGames.Mahjong {

	public class Board : MonoBehaviour {

		[SerializeField]
		private Grid grid;

		/// <summary>
		/// The matrix is set first so every line is placed relative to this transform's position,
		/// rotation and scale.
		/// </summary>
		public void OnDrawGizmos() {
			var color = Gizmos.color;
			var matrix = Gizmos.matrix;
			Gizmos.matrix = transform.localToWorldMatrix;
			Gizmos.color = Color.yellow;
			DrawGridFrame(grid.MaxRows, grid.MaxCols);
			DrawGrid(grid.MaxRows, grid.MaxCols);
			Gizmos.color = Color.gray;
			DrawSubGrid(grid.MaxRows, grid.MaxCols);
			Gizmos.color = Color.green;
			DrawCentre(grid.MaxRows, grid.MaxCols);
			Gizmos.color = color;
			Gizmos.matrix = matrix;
		}

		/// <summary>
		/// Crosses at the grid's midpoint, half the width and half the height.
		/// </summary>
		private void DrawCentre(int rows, int cols) {
			var width = cols * grid.TileWidth;
			var height = rows * grid.TileHeight;
			Gizmos.DrawLine(new Vector3(0.0f, height * 0.5f, 90), new Vector3(width, height * 0.5f, 90));
			Gizmos.DrawLine(new Vector3(width * 0.5f, 0, 90), new Vector3(width * 0.5f, height, 90));
		}

		private void DrawGridFrame(int rows, int cols) {
			var width = cols * grid.TileWidth;
			var height = rows * grid.TileHeight;
			Gizmos.DrawLine(new Vector3(0.0f, 0.0f, 90), new Vector3(0.0f, height, 90));
			Gizmos.DrawLine(new Vector3(0.0f, 0.0f, 90), new Vector3(width, 0.0f, 90));
			Gizmos.DrawLine(new Vector3(width, 0.0f, 90), new Vector3(width, height, 90));
			Gizmos.DrawLine(new Vector3(0.0f, height, 90), new Vector3(width, height, 90));
		}

		private void DrawGrid(int rows, int cols) {
			var width = cols * grid.TileWidth;
			var height = rows * grid.TileHeight;
			// Starts at 1 and stops before cols because the frame already draws the outer edges; 4
			// columns give 3 inner lines.
			for (int i = 1; i < cols; i++) {
				Gizmos.DrawLine(new Vector3(i * grid.TileWidth, 0.0f, 90), new Vector3(i * grid.TileWidth, height, 90));
			}
			for (int i = 1; i < rows; i++) {
				Gizmos.DrawLine(new Vector3(0.0f, i * grid.TileHeight, 90), new Vector3(width, i * grid.TileHeight, 90));
			}
		}

		/// <summary>
		/// Offsets start at half a tile and step a whole tile, so with tile width 1 and 3 columns
		/// the lines fall at x = 0.5, 1.5 and 2.5.
		/// </summary>
		private void DrawSubGrid(int rows, int cols) {
			var width = cols * grid.TileWidth;
			var height = rows * grid.TileHeight;
			var offsetX = grid.HalfTileWidth;
			for (int i = 0; i < cols; i++) {
				Gizmos.DrawLine(new Vector3(offsetX, 0.0f, 90), new Vector3(offsetX, height, 90));
				offsetX += grid.TileWidth;
			}
			var offsetY = grid.HalfTileHeight;
			for (int i = 0; i < rows; i++) {
				Gizmos.DrawLine(new Vector3(0.0f, offsetY, 90), new Vector3(width, offsetY, 90));
				offsetY += grid.TileHeight;
			}
		}
	}
}

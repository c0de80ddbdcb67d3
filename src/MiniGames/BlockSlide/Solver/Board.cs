/*
 * Models a 6x6 sliding-block board for a breadth-first solver. A row-major cell array holds 0 for
 * an empty cell or the Id of the block covering it, and a list holds the blocks themselves.
 * Populate builds the starting board from a layout or from live blocks. GetMoves then yields one
 * new board per block and direction that can slide: each is a copy made by the copy constructor,
 * with the chosen block moved its full free distance by MoveBlock. Each board records the move
 * that produced it and the Id of the board it came from, and Id, a hash of the cells, drives
 * equality so a visited set can skip repeated layouts.
 */
using System;
using System.Collections.Generic;
using System.Text;
using UnityEngine;

namespace RoadTrip2017.MiniGames.BlockSlide.Solver {

	public class Board {

		public static int BoardSize {
			get { return 6; }
		}

		/// <summary>
		/// Index into Blocks of the key block. Populate sets it, the copy constructor carries it
		/// over, and GetIsCompleted reads it.
		/// </summary>
		public int KeyIndex { get; set; }

		public List<Block> Blocks {
			get { return blocks; }
		}

		public int BlockIndex {
			get { return blockIndex; }
		}

		public Block.Direction BlockDirection {
			get { return blockDirection; }
		}

		public int BlockDistance {
			get { return blockDistance; }
		}

		/// <summary>
		/// Describe the move MoveBlock applied to reach this board; on a board straight from
		/// Populate they keep their defaults, so blockIndex is 0.
		/// </summary>
		private int blockIndex;
		private Block.Direction blockDirection;
		private int blockDistance;

		/// <summary>
		/// Cell (row, col) is cells[row * 6 + col]. Row 0 is the bottom row as DebugDump prints it,
		/// and Up means increasing row.
		/// </summary>
		private readonly int[] cells = new int[Board.BoardSize * Board.BoardSize];
		private readonly List<Block> blocks = new List<Block>();

		public Board() {
			for (var i = 0; i < BoardSize; i++) {
				cells[i * BoardSize] = 0;
				cells[i * BoardSize + 1] = 0;
				cells[i * BoardSize + 2] = 0;
				cells[i * BoardSize + 3] = 0;
				cells[i * BoardSize + 4] = 0;
				cells[i * BoardSize + 5] = 0;
			}
		}

		/// <summary>
		/// Copies the cells and KeyIndex, and builds a new Block from each of other's blocks, so a
		/// move on the copy goes through the copy's own list. Id, Referrer and the last-move fields
		/// are not copied; CreateMovedInstance sets them.
		/// </summary>
		public Board(Board other) {
			for (var i = 0; i < BoardSize; i++) {
				cells[i * BoardSize] = other.cells[i * BoardSize];
				cells[i * BoardSize + 1] = other.cells[i * BoardSize + 1];
				cells[i * BoardSize + 2] = other.cells[i * BoardSize + 2];
				cells[i * BoardSize + 3] = other.cells[i * BoardSize + 3];
				cells[i * BoardSize + 4] = other.cells[i * BoardSize + 4];
				cells[i * BoardSize + 5] = other.cells[i * BoardSize + 5];
			}

			KeyIndex = other.KeyIndex;
			for (int i = 0; i < other.blocks.Count; i++) {
				blocks.Add(new Block(other.blocks[i]));
			}
		}

		public void DebugDump() {
			var builder = new StringBuilder();
			builder.AppendFormat("id {0} referrer {1}", Id, Referrer);
			builder.AppendLine();
			// Prints from the top row down, so row 0 appears last; each id prints as two digits,
			// with 00 for empty.
			for (var row = Board.BoardSize - 1; row >= 0; row--) {
				for (int col = 0; col < Board.BoardSize; col++) {
					builder.AppendFormat("{0:00} ", cells[row * BoardSize + col]);
				}
				builder.AppendLine();
			}
			var block = blocks[blockIndex];
			builder.AppendFormat("block {0} -> index {1} direction {2} distance {3}", block, blockIndex, blockDirection, blockDistance);
			builder.AppendLine();
			Debug.Log(builder.ToString());
		}

		public int Id { get; set; }
		public int Referrer { get; set; }

		/// <summary>
		/// Block ids start at 1 because 0 marks an empty cell. The length is Width for a horizontal
		/// block and Height for a vertical one.
		/// </summary>
		public void Populate(BlockSlideLayout layout) {
			var id = 1;
			foreach (var info in layout.GridLayout) {
				var prefabBlock = info.Prefab;
				var ori = (Block.Orientation)prefabBlock.Direction;
				var row = info.Row;
				var col = info.Col;
				var isKeyBlock = prefabBlock is Key;
				var length = ori == Block.Orientation.Horizontal ? prefabBlock.Width : prefabBlock.Height;
				var block = new Block() { Row = row, Col = col, BlockOrientation = ori, Length = length, Id = id++ };
				if (isKeyBlock) {
					// KeyIndex is the key's position in blocks, read before the key is added; with
					// no Key present it keeps its previous value, 0 on a new board.
					KeyIndex = blocks.Count;
				}
				blocks.Add(block);
				Insert(block);
			}

			// Id hashes the fully filled cells, so it must be set after every Insert.
			Id = this.GetHashCode();
		}

		/// <summary> Populate this board with the current blocks. Should be called before any tweaking of block positions by the player. </summary>
		public void Populate(List<RoadTrip2017.MiniGames.BlockSlide.Block> currentBlocks) {
			// Same steps as the layout overload, reading row and column from each live block.
			var id = 1;
			foreach (var prefabBlock in currentBlocks) {
				var ori = (Block.Orientation)prefabBlock.Direction;
				var length = ori == Block.Orientation.Horizontal ? prefabBlock.Width : prefabBlock.Height;
				var block = new Block() { Row = prefabBlock.Row, Col = prefabBlock.Col, BlockOrientation = ori, Length = length, Id = id++ };
				if (prefabBlock is Key) {
					KeyIndex = blocks.Count;
				}
				blocks.Add(block);
				Insert(block);
			}

			Id = this.GetHashCode();
		}

		/// <summary>
		/// Completed when every cell to the right of the key in its row is empty. Example: a key at
		/// col 2 with length 2 checks cols 4 and 5; a key at col 4 with length 2 checks nothing and
		/// counts as completed.
		/// </summary>
		public bool GetIsCompleted() {
			var key = blocks[KeyIndex];
			var checkBegin = key.Col + key.Length;
			for (int i = checkBegin; i < Board.BoardSize; i++) {
				if (!GetIsEmpty(key.Row, i)) {
					return false;
				}
			}

			return true;
		}

		/// <summary>
		/// Lazily yields one board per block and direction with free space. Each board uses the
		/// full free distance, so shorter slides are never produced as separate states. The dir++
		/// loops step through Block.Direction from Left to Right and from Up to Down, so they
		/// depend on the numeric order of those enum values.
		/// </summary>
		public IEnumerable<Board> GetMoves() {
			for (int i = 0; i < blocks.Count; i++) {
				var block = blocks[i];
				if (block.IsHorizontal) {
					var dir = Block.Direction.Left;
					while (dir <= Block.Direction.Right) {
						int distance;
						if (GetCanMove(block, dir, out distance)) {
							yield return CreateMovedInstance(i, dir, distance);
						}

						dir++;
					}
				}
				else // IsVertical
				{
					var dir = Block.Direction.Up;
					while (dir <= Block.Direction.Down) {
						int distance;
						if (GetCanMove(block, dir, out distance)) {
							yield return CreateMovedInstance(i, dir, distance);
						}

						dir++;
					}
				}
			}
		}

		private Board CreateMovedInstance(int index, Block.Direction direction, int distance) {
			// The new board's Referrer is this board's Id, and its own Id is hashed only after the
			// move so it reflects the moved layout.
			var instance = new Board(this) { Referrer = this.Id };
			instance.MoveBlock(index, direction, distance);
			instance.Id = instance.GetHashCode();
			return instance;
		}

		/// <summary>
		/// Distance counts the empty cells in a line leading away from the block's edge: Left
		/// starts at col - 1, Right at col + Length, Up at row + Length, Down at row - 1. Example:
		/// a horizontal block at row 2, col 1, length 2, with cols 3 and 4 empty and col 5 filled,
		/// can move Right by 2. A direction that doesn't match the orientation returns false with
		/// distance 0.
		/// </summary>
		public bool GetCanMove(Block block, Block.Direction direction, out int distance) {
			var canMove = false;
			var row = block.Row;
			var col = block.Col;
			var size = block.Length;
			distance = 0;
			if (block.IsHorizontal) {
				switch (direction) {
					case Block.Direction.Left:
						if (col > 0) {
							distance = GetMovableDistanceLeft(row, col - 1);
							if (distance > 0) {
								canMove = true;
							}
						}
						break;
					case Block.Direction.Right:
						// A block ending at the right edge starts the scan at 6, so the loop
						// doesn't run and distance stays 0.
						if (col < Board.BoardSize - 1) {
							distance = GetMovableDistanceRight(row, col + size);
							if (distance > 0) {
								canMove = true;
							}
						}
						break;
				}
			}
			else {
				switch (direction) {
					case Block.Direction.Up:
						if (row < Board.BoardSize - 1) {
							distance = GetMovableDistanceUp(row + size, col);
							if (distance > 0) {
								canMove = true;
							}
						}
						break;
					case Block.Direction.Down:
						if (row > 0) {
							distance = GetMovableDistanceDown(row - 1, col);
							if (distance > 0) {
								canMove = true;
							}
						}
						break;
				}
			}
			return canMove;
		}

		/// <summary>
		/// The block's cells are cleared to 0 before Block.Move and written with its Id after it,
		/// so its old footprint doesn't linger; cells shared by the old and new footprints end up
		/// with the Id again.
		/// </summary>
		public void MoveBlock(int index, Block.Direction direction, int distance) {
			blockIndex = index;
			blockDirection = direction;
			blockDistance = distance;
			var block = blocks[index];
			Insert(block, 0);
			block.Move(direction, distance);
			Insert(block);
		}

		/// <summary>
		/// -1 means write the block's own Id, while 0 clears its cells. There is no bounds check,
		/// so the block must lie inside the board.
		/// </summary>
		private void Insert(Block block, int idToInsert = -1) {
			if (idToInsert == -1) {
				idToInsert = block.Id;
			}
			if (block.IsHorizontal) {
				for (var col = block.Col; col < block.Col + block.Length; col++) {
					cells[block.Row * BoardSize + col] = idToInsert;
				}
			}
			else {
				for (var row = block.Row; row < block.Row + block.Length; row++) {
					cells[row * BoardSize + block.Col] = idToInsert;
				}
			}
		}

		/// <summary>
		/// This scan and the three below count consecutive empty cells from the given cell toward
		/// one edge, stopping at the first occupied cell.
		/// </summary>
		private int GetMovableDistanceLeft(int row, int col) {
			var distance = 0;
			for (int i = col; i >= 0; i--) {
				if (GetIsEmpty(row, i)) {
					distance++;
				}
				else {
					break;
				}
			}
			return distance;
		}

		private int GetMovableDistanceRight(int row, int col) {
			var distance = 0;
			for (int i = col; i < BoardSize; i++) {
				if (GetIsEmpty(row, i)) {
					distance++;
				}
				else {
					break;
				}
			}
			return distance;
		}

		private int GetMovableDistanceUp(int row, int col) {
			var distance = 0;
			for (int i = row; i < BoardSize; i++) {
				if (GetIsEmpty(i, col)) {
					distance++;
				}
				else {
					break;
				}
			}
			return distance;
		}

		private int GetMovableDistanceDown(int row, int col) {
			var distance = 0;
			for (int i = row; i >= 0; i--) {
				if (GetIsEmpty(i, col)) {
					distance++;
				}
				else {
					break;
				}
			}
			return distance;
		}

		/// <summary>
		/// No bounds check; callers pass row and col within 0..5.
		/// </summary>
		private bool GetIsEmpty(int row, int col) {
			return cells[row * BoardSize + col] == 0;
		}

		/// <summary>
		/// Compares the stored Id, not the cells, after checking the block counts; HashSet pairs
		/// this with GetHashCode.
		/// </summary>
		public override bool Equals(object obj) {
			if (!(obj is Board)) {
				return false;
			}
			var other = obj as Board;
			if (other.blocks.Count != blocks.Count) {
				return false;
			}
			return other.Id.Equals(Id);
		}

		/// <summary>
		/// Folds all 36 cells in order as hash * 23 + cell, starting from 17; unchecked lets the
		/// arithmetic wrap around instead of throwing.
		/// </summary>
		public override int GetHashCode() {
			unchecked {
				var hash = 17;
				for (int i = 0; i < cells.Length; i++) {
					hash = hash * 23 + this.cells[i];
				}
				return hash;
			}
		}
	}
}

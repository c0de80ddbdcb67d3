/*
 * Solves a block-slide board by breadth-first search, so the first completed board dequeued has
 * the fewest moves. On success it follows the parent links back and pushes the boards onto a
 * stack. It returns null when the states run out or the worker is aborted.
 */
using System.Collections.Generic;
using System;
using GameKit.Misc;

namespace RoadTrip2017.MiniGames.BlockSlide.Solver {

	public class Solver {

		public BoardSolution Solve(Board initialBoard) {
			Queue<BoardMove> exploreQueue = new Queue<BoardMove>(1024);
			HashSet<Board> visitedStates = new HashSet<Board>();
			exploreQueue.Enqueue(new BoardMove {
				Board = initialBoard,
				MoveCount = 0,
				PreviousMove = null
			});
			while (exploreQueue.Count != 0) {
				// An aborted worker (UnityThread.Abort) stops searching and finds nothing.
				if (UnityThread.IsAbortRequested) {
					return null;
				}
				BoardMove boardMove = exploreQueue.Dequeue();
				if (boardMove.Board.GetIsCompleted()) {
					// found the solution - stack up the paths.
					var stackedMoves = new Stack<Board>(boardMove.MoveCount);
					for (BoardMove next = boardMove; next != null; next = next.PreviousMove) {
						stackedMoves.Push(next.Board);
					}

					return new BoardSolution { MoveCount = boardMove.MoveCount, Moves = stackedMoves };
				}

				var nextBoardStates = boardMove.Board.GetMoves();
				foreach (var state in nextBoardStates) {
					// Board's Equals and GetHashCode decide this, so a layout reached by different
					// paths is queued only once.
					if (visitedStates.Contains(state)) {
						continue;
					}
					visitedStates.Add(state);
					exploreQueue.Enqueue(new BoardMove() {
						Board = state,
						MoveCount = boardMove.MoveCount + 1,
						PreviousMove = boardMove
					});
				}
			}

			return null;
		}
	}
}

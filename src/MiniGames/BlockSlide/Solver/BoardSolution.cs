/*
 * Solver result: the number of moves and the boards, with the initial board popping first.
 */
using System.Collections.Generic;

namespace RoadTrip2017.MiniGames.BlockSlide.Solver {
	public class BoardSolution {

		public int MoveCount { get; set; }

		public Stack<Board> Moves { get; set; }
	}
}

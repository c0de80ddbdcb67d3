/*
 * One search node: a board, how many moves reached it, and its parent node.
 */
namespace RoadTrip2017.MiniGames.BlockSlide.Solver {
	public class BoardMove {

		public Board Board { get; set; }

		public int MoveCount { get; set; }

		public BoardMove PreviousMove { get; set; }

	}
}

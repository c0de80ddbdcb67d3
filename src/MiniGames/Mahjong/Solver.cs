/*
 * Checks whether a Mahjong layout can be cleared, working on a clone of it. Each round takes the
 * free tiles, removes every matching pair the clone returns for them, and repeats. It stops with
 * true once the clone is empty, or with false when fewer than two free tiles or no pairs remain.
 * The removed pairs are kept in removal order in static fields, so each GetIsSolveable call
 * replaces the previous result.
 */
using System.Collections.Generic;
using System.Linq;

namespace RoadTrip2017.MiniGames.Mahjong {

	public class Solver {

		private static readonly List<TilePair> pairs = new List<TilePair>();

		private static TilesBase tilesBase;
		
		public static List<TilePair> Pairs {
			get { return pairs; }
		}

		public static IEnumerable<int> GetPairIndices(TilesBase @base) {
			var tiles = @base.GetAll().ToList();
			foreach (var pair in pairs) {
				yield return tiles.IndexOf(pair.First);
				yield return tiles.IndexOf(pair.Second);
			}
		}

		public static bool GetIsSolveable(TilesBase @base) {
			tilesBase = @base.Clone();
			pairs.Clear();
			return GetIsSolveableInternal();
		}

		/// <summary>
		/// Takes every pair returned for a round without trying other choices, and recurses once
		/// per round.
		/// </summary>
		private static bool GetIsSolveableInternal() {
			if (tilesBase.Count == 0) {
				return true;
			}
			
			var freeTiles = tilesBase.GetFreeTiles().ToList();
			if (freeTiles.Count <= 1) {
				return false;
			}

			// Get tiles that match for this iteration.
			var matchingTilePairs = tilesBase.GetMatchingPairs(freeTiles).ToList();
			if (matchingTilePairs.Count == 0) {
				return false;
			}

			// Remove matching pairs from the board.
			foreach (var pair in matchingTilePairs) {
				RemoveTiles(pair.First, pair.Second);
			}
			pairs.AddRange(matchingTilePairs);
			return GetIsSolveableInternal();
		}

		private static void RemoveTiles(Tile tileA, Tile tileB) {
			tilesBase.RemoveTile(tileA);
			tilesBase.RemoveTile(tileB);
		}
	}
}

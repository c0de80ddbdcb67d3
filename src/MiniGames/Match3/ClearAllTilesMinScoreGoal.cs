/*
 * Extends the clear-all goal so the level also needs at least MinScore points, and each of the two
 * conditions raises its own event once per round.
 */
using I2.Loc;
using UnityEngine;

namespace RoadTrip2017.MiniGames.Match3
{
    [CreateAssetMenu(menuName = "RoadTrip2017/Match3/Clear All Tiles And Min Score Goal",
    fileName = "Assets/Resources/MiniGames/Match3/clear_all_tiles_min_score")]
    public class ClearAllTilesMinScoreGoal : ClearAllTilesGoal
    {
        private bool isScoreGoalComplete = false;

        public override void Setup(int targetScore, int numMoves)
        {
            base.Setup(targetScore, numMoves);
            this.isScoreGoalComplete = false;
        }

        /// <summary>
        /// The score event fires as soon as MinScore is first reached, even with tiles left. The
        /// base check runs first, so clearing the board raises the tile event even when the score
        /// falls short: a score of 900 against a MinScore of 1000 with 0 tiles left raises it and
        /// returns false.
        /// </summary>
        public override bool GetIsGoalComplete(Board board, int score, int tilesRemain, int numMoves)
        {
            if (score >= this.MinScore && this.isScoreGoalComplete == false)
            {
                this.isScoreGoalComplete = true;
                this.OnScoreGoalCompleteEvent();
            }

            return base.GetIsGoalComplete(board, score, tilesRemain, numMoves) && score >= this.MinScore;
        }

        public override string GetGoalText()
        {
            // The localized text is a format string, and MinScore fills its {0}.
            return string.Format(ScriptLocalization.Get(this.goalTerm), this.MinScore);
        }
    }
}

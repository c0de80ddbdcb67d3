/*
 * Level goal that is met once no tiles remain, regardless of score or moves. The move counter is
 * hidden, and the target shown is the remaining tile count.
 */
using I2.Loc;
using UnityEngine;

namespace RoadTrip2017.MiniGames.Match3
{
    [CreateAssetMenu(menuName = "RoadTrip2017/Match3/Clear All Tiles Goal",
    fileName = "Assets/Resources/MiniGames/Match3/clear_all_tiles")]
    public class ClearAllTilesGoal : GoalBase
    {
        /// <summary>
        /// Makes the tile-goal event fire once per round; Setup clears it.
        /// </summary>
        private bool isTileGoalComplete;

        public override bool ShowNumMoves => false;

        public override void Setup(int targetScore, int numMoves)
        {
            base.Setup(targetScore, numMoves);
            this.isTileGoalComplete = false;
        }

        /// <summary>
        /// Only tilesRemain is read. The first call that sees zero raises the tile-goal event;
        /// later calls still return true without raising it again.
        /// </summary>
        public override bool GetIsGoalComplete(Board board, int score, int tilesRemain, int numMoves)
        {
            if (tilesRemain == 0)
            {
                if (this.isTileGoalComplete == false)
                {
                    this.isTileGoalComplete = true;
                    this.OnTileGoalCompleteEvent();
                }

                return true;
            }

            return false;
        }

        public override string GetGoalText()
        {
            // goalTerm is a localization key resolved through I2 Localization.
            return ScriptLocalization.Get(this.goalTerm);
        }

        public override string GetTargetText(Board board, int tilesRemain, int numMoves)
        {
            return string.Format("{0}", tilesRemain);
        }
    }
}

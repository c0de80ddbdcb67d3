/*
 * Goal won by having at least MinScore when moves run out. Each check raises
 * ScoreGoalCompleteEvent the first time the score reaches the target after Setup. Success is never
 * returned while moves remain. At zero moves it returns true or raises OutOfMovesEvent.
 */
namespace RoadTrip2017.MiniGames.Match3
{
    using DG.Tweening;
    using UnityEngine;
    using UnityEngine.UI;
    #region Enums
    #endregion

    [CreateAssetMenu(menuName = "RoadTrip2017/Match3/Min Score In Num Moves Goal",
        fileName = "Assets/Resources/MiniGames/Match3/min_score_num_moves")]
    public class MinScoreInNumMovesGoal : GoalBase
    {
        /// <summary>
        /// Ensures ScoreGoalCompleteEvent fires once per Setup. Setup clears it because the asset
        /// is shared.
        /// </summary>
        private bool isScoreGoalComplete;
        
        /////////////////////////////////////////////
        #region Public Properties

        public override bool ShowNumMoves { get { return true; } }
        #endregion
        /////////////////////////////////////////////

        /////////////////////////////////////////////
        #region Public Methods, Interface Implementations

        public override void Setup(int targetScore, int numMoves)
        {
            base.Setup(targetScore, numMoves);
            this.isScoreGoalComplete = false;
        }

        public override bool GetIsGoalComplete(Board board, int score, int tilesRemain, int numMoves)
        {
            if (score >= this.MinScore && !this.isScoreGoalComplete)
            {
                this.isScoreGoalComplete = true;
                this.OnScoreGoalCompleteEvent();
            }

            // Example: MinScore 1000 at zero moves: score 1200 gives true, while score 800 raises
            // OutOfMovesEvent and gives false, again on every such call.
            if (numMoves <= 0)
            {
                if (score >= this.MinScore)
                {
                    return true;
                }
                else
                {
                    this.OnOutOfMovesEvent();
                }
            }
            return false;
        }

        public override string GetGoalText()
        {
            // {0} = MinScore, {1} = MinMoves in the localized pattern.
            return string.Format(I2.Loc.ScriptLocalization.Get(this.goalTerm), this.MinScore, this.MinMoves);
        }

        public override string GetTargetText(Board board, int tilesRemain, int numMoves)
        {
            // Shows the fixed target score, not progress toward it.
            return string.Format("{0}", this.MinScore);
        }
        #endregion
        /////////////////////////////////////////////
    }
}

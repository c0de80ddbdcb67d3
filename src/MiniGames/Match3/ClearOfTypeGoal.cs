/*
 * Two level goals that count cleared tiles of one configured type, the second also requiring a
 * minimum score. OnTileCleared matches each cleared tile's GameObject name against tileType and
 * lowers the remaining count, which never goes below zero. GetIsGoalComplete reports success once
 * that count reaches zero. Setup has to run before each level because the counters live on the
 * goal asset itself.
 */
namespace RoadTrip2017.MiniGames.Match3
{
    using DG.Tweening;
    using System;
    using UnityEngine;
    using UnityEngine.UI;
    #region Enums
    #endregion

    [CreateAssetMenu(menuName = "RoadTrip2017/Match3/Clear Of Type Goal",
        fileName = "Assets/Resources/MiniGames/Match3/clear_5_tire")]
    public class ClearOfTypeGoal : GoalBase
    {
        /// <summary>
        /// Matching tiles cleared since the last Setup. Kept unclamped, so it can exceed
        /// numToClear.
        /// </summary>
        private int numCleared;
        /// <summary>
        /// Tiles still to clear. It is shown as the target text, and zero means the tile part of
        /// the goal is done.
        /// </summary>
        private int goal;

        [SerializeField] protected int numToClear;
        /// <summary>
        /// Compared exactly with tile GameObject names, case-insensitively by TileTypes lookup, and
        /// upper-cased to build a localization key.
        /// </summary>
        [SerializeField] protected string tileType;

        /////////////////////////////////////////////
        #region Public Properties

        public override bool ShowNumMoves { get { return false; } }
        #endregion
        /////////////////////////////////////////////

        /////////////////////////////////////////////
        #region Public Methods, Interface Implementations

        public override void Setup(int targetScore, int numMoves)
        {
            base.Setup(targetScore, numMoves);
            this.numCleared = 0;
            this.goal = this.numToClear;
        }

        public override void OnTileCleared(BoardTile tile)
        {
            // string.Equals(string) is ordinal and case-sensitive, so the tile's name must match
            // tileType exactly.
            if (tile.name.Equals(this.tileType))
            {
                this.numCleared++;
                // Example: numToClear 5, and a sixth matching clear gives Max(5 - 6, 0) = 0, not
                // -1.
                this.goal = Mathf.Max(this.numToClear - this.numCleared, 0);
            }
        }

        public override bool GetIsGoalComplete(Board board, int score, int tilesRemain, int numMoves)
        {
            // If numToClear is 0, Setup sets goal to 0 and the goal is complete from the first
            // check.
            return this.goal == 0;
        }

        public override string GetGoalText()
        {
            // The goalTerm text receives {0} = numToClear and {1} = the localized name under
            // "MATCH3_" plus the upper-cased type, e.g. "gem" gives key "MATCH3_GEM".
            return string.Format(I2.Loc.ScriptLocalization.Get(this.goalTerm), this.numToClear,
                I2.Loc.ScriptLocalization.Get(string.Format("MATCH3_{0}", this.tileType.ToUpper())));
        }

        public override string GetTargetText(Board board, int tilesRemain, int numMoves)
        {
            return string.Format("{0}", this.goal);
        }

        public override Sprite GetTargetSprite()
        {
            // GetTileTypeInfo returns null when no entry's name matches, so tileType must name an
            // entry in TileTypes.
            return TileTypes.Instance.GetTileTypeInfo(this.tileType).BaseSprite;
        }
        #endregion
        /////////////////////////////////////////////
    }

    [CreateAssetMenu(menuName = "RoadTrip2017/Match3/Clear Of Type And Min Score Goal",
        fileName = "Assets/Resources/MiniGames/Match3/clear_min_score_5_tire")]
    public class ClearOfTypeMinScoreGoal : ClearOfTypeGoal
    {
        private bool isScoreGoalComplete;

        /////////////////////////////////////////////
        #region Public Methods, Interface Implementations

        public override void Setup(int targetScore, int numMoves)
        {
            base.Setup(targetScore, numMoves);
            this.isScoreGoalComplete = false;
        }

        public override bool GetIsGoalComplete(Board board, int score, int tilesRemain, int numMoves)
        {
            // Raises the score event once per Setup; Setup resets the flag, as the asset is shared.
            if (score >= this.MinScore && !this.isScoreGoalComplete)
            {
                this.isScoreGoalComplete = true;
                this.OnScoreGoalCompleteEvent();
            }

            // The base check only looks at the tile count. Both it and the score must be met on
            // the same call.
            if (base.GetIsGoalComplete(board, score, tilesRemain, numMoves) && score >= this.MinScore)
            {
                return true;
            }
            return false;
        }

        public override string GetGoalText()
        {
            // Same as the base text with {2} = MinScore added, so this goal's localized string may
            // use three placeholders.
            return string.Format(I2.Loc.ScriptLocalization.Get(this.goalTerm), this.numToClear,
                I2.Loc.ScriptLocalization.Get(string.Format("MATCH3_{0}", this.tileType.ToUpper())), this.MinScore);
        }
        #endregion
        /////////////////////////////////////////////
    }
}

/*
 * Abstract ScriptableObject base for match-3 level goals. Setup stores the target score and move
 * count. Subclasses track progress through OnTileCleared, decide success in GetIsGoalComplete, and
 * supply goal text, target text and an optional sprite for display. Listeners learn of milestones
 * through three events, which subclasses raise via the protected invocators. Because a goal is an
 * asset, its state persists on the shared instance until the next Setup.
 */
namespace RoadTrip2017.MiniGames.Match3
{
    using DG.Tweening;
    using GameKit.Misc;
    using System;
    using UnityEngine;
    using UnityEngine.UI;
    #region Enums
    #endregion

    public abstract class GoalBase : ScriptableObject
    {
        public event Action TileGoalCompleteEvent;
        public event Action ScoreGoalCompleteEvent;
        public event Action OutOfMovesEvent;
        
        /// <summary>
        /// Only read through TargetLabelTerm. Holds a localization term for the target's label.
        /// </summary>
        [SerializeField] private string targetLabelTerm;
        /// <summary>
        /// A localization key whose translated text subclasses use as a string.Format pattern.
        /// </summary>
        [SerializeField] protected string goalTerm;
       
        /////////////////////////////////////////////
        #region Public Properties

        public int MinScore { get; set; }
        public int MinMoves { get; set; }
        public string TargetLabelTerm { get { return this.targetLabelTerm; } }

        public abstract bool ShowNumMoves { get; }
        #endregion
        /////////////////////////////////////////////

        /////////////////////////////////////////////
        #region Public Methods, Interface Implementations

        public virtual void Setup(int targetScore, int numMoves)
        {
            // Both values are stored as given, with no range check.
            this.MinScore = targetScore;
            this.MinMoves = numMoves;
        }

        /// <summary>
        /// Default no-op, for goals that don't depend on which tiles are cleared.
        /// </summary>
        public virtual void OnTileCleared(BoardTile tile)
        {

        }

        public abstract bool GetIsGoalComplete(Board board, int score, int tilesRemain, int numMoves);
        public abstract string GetGoalText();

        public abstract string GetTargetText(Board board, int tilesRemain, int numMoves);
        public virtual Sprite GetTargetSprite()
        {
            // Null means the goal has no sprite to show.
            return null;
        }
        #endregion
        /////////////////////////////////////////////

        /////////////////////////////////////////////
        #region Event Invocators

        protected virtual void OnTileGoalCompleteEvent()
        {
            // An event with no subscribers is null, so it is checked before invoking.
            if (this.TileGoalCompleteEvent != null)
            {
                this.TileGoalCompleteEvent();
            }
        }
        protected virtual void OnScoreGoalCompleteEvent()
        {
            if (this.ScoreGoalCompleteEvent != null)
            {
                this.ScoreGoalCompleteEvent();
            }
        }
        protected virtual void OnOutOfMovesEvent()
        {
            if (this.OutOfMovesEvent != null)
            {
                this.OutOfMovesEvent();
            }
        }
        #endregion
        /////////////////////////////////////////////
    }
}

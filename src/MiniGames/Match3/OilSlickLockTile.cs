/*
 * Lock that clears when any matched tile is adjacent to its own tile. It asks its BoardTile to
 * unlock, and Unlock fades the sprite to transparent over fadeOutDuration before OnClear detaches
 * and destroys the lock.
 */
namespace RoadTrip2017.MiniGames.Match3
{
    using DG.Tweening;
    using System.Collections.Generic;
    using System.Linq;
    using UnityEngine;
    using UnityEngine.UI;

    public class OilSlickLockTile : LockTile
    {
        [SerializeField] private SpriteRenderer spriteRenderer;
        [SerializeField] private float fadeOutDuration;

        /////////////////////////////////////////////
        #region Public Methods, Interface Implementations

        public override void CheckForAdjacentMatchUnlock(List<BoardTile> matches)
        {
            // An empty match list gives false, so the lock stays.
            if (matches.Any(boardTile => this.BoardTile.GetIsAdjacent(boardTile)))
            {
                this.BoardTile.Unlock();
            }
        }

        public override void Unlock()
        {
            // OnClear runs only when the tween completes, so the lock remains attached during the
            // fade.
            this.spriteRenderer.DOFade(0f, this.fadeOutDuration)
                .OnComplete(this.OnClear);
        }
        #endregion
        /////////////////////////////////////////////
    }
}

/*
 * Abstract overlay that locks a BoardTile. Subclasses decide how nearby matches trigger an unlock
 * and how Unlock plays out. OnClear detaches the overlay from its tile and destroys it.
 */
namespace RoadTrip2017.MiniGames.Match3
{
    using DG.Tweening;
    using System.Collections.Generic;
    using UnityEngine;
    using UnityEngine.UI;
    #region Enums
    #endregion

    public abstract class LockTile : MonoBehaviour
    {
        /////////////////////////////////////////////
        #region Public Properties

        public BoardTile BoardTile { get; set; }
        #endregion
        /////////////////////////////////////////////

        /////////////////////////////////////////////
        #region Public Methods, Interface Implementations

        public virtual void CheckForAdjacentMatchUnlock(List<BoardTile> matches)
        {

        }

        public virtual void OnClear()
        {
            // BoardTile must be set. Clearing its reference first means the tile no longer points
            // at a lock that is being destroyed.
            this.BoardTile.LockTile = null;
            Destroy(gameObject);
        }

        public abstract void Unlock();
        #endregion
        /////////////////////////////////////////////
    }
}

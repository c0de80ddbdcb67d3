using UnityEngine;

namespace RoadTrip2017.MiniGames.Match3 {

    /// <summary>
    /// Lock tile that shows its unlock through the "unlock" animator state.
    /// </summary>
    public class BarrierLockTile : LockTile
    {
        private readonly int unlock = Animator.StringToHash("unlock");

        private Animator anim;

        public void Start() {
            anim = GetComponent<Animator>();
        }

        public override void Unlock()
        {
            // Needs Start to have run and an Animator on the object, or anim is null.
            anim.Play(unlock);
        }
    }

}

/*
 * Particle effect that travels: Move tweens it to a world position over the given duration plus
 * the inspector time padding. It then destroys the GameObject, whose OnDestroy raises
 * ParticleBase's DestroyEvent.
 */
namespace RoadTrip2017.MiniGames.Match3
{
    using DG.Tweening;
    using UnityEngine;
    using UnityEngine.UI;
    #region Enums
    #endregion

    public class ParticleFx : ParticleBase
    {
        [SerializeField] private ParticleSystem particleSystem1;
        [SerializeField] private ParticleSystem particleSystem2;
        
        [SerializeField, Range(0f, 5f)]private float time;

        /////////////////////////////////////////////
        #region Public Methods

        public void Move(Vector3 end, float duration)
        {
            // Example: duration 0.5 with time 0.25 gives a 0.75 second move. The false argument
            // disables pixel snapping.
            this.transform.DOMove(end, duration + this.time, false)
                .OnComplete(() => { Destroy(this.gameObject); });
        }
        #endregion
        /////////////////////////////////////////////
    }

}

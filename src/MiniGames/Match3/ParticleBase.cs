/*
 * Timed particle component. If isKilled is false, Start waits duration and then raises
 * DestroyEvent without destroying anything. If it is true, nothing happens until SetKillTime
 * starts the timer, after which the GameObject is destroyed. OnDestroy also raises the event.
 */
namespace RoadTrip2017.MiniGames.Match3
{
    using GameKit.Misc;
    using System;
    using System.Collections;
    using UnityEngine;
    #region Enums
    #endregion

    public class ParticleBase : MonoBehaviour
    {
        public event Action<ParticleBase> DestroyEvent;
        
        [SerializeField] private bool isKilled;
        [SerializeField] private float duration;

        public void Start()
        {
            // Objects marked isKilled wait for SetKillTime instead of starting the timer here.
            if (!this.isKilled)
            {
                this.StartCoroutine(this.Despawn());
            }
        }

        public void SetKillTime(float t)
        {
            this.duration = t;
            // Replaces duration before the wait starts. YieldHelpers.Get receives the new value.
            this.StartCoroutine(this.Despawn());
        }

        public void OnDestroy()
        {
            this.OnDestroyEvent();
        }

        protected virtual void OnDestroyEvent()
        {
            if (this.DestroyEvent != null)
            {
                this.DestroyEvent(this);
            }
        }

        private IEnumerator Despawn()
        {
            yield return YieldHelpers.Get(this.duration);
            if (this.isKilled)
            {
                Destroy(this.gameObject);
            }
            else
            {
                // The object stays alive; only listeners are told.
                this.OnDestroyEvent();
            }
        }
    }
}

/*
 * Watches a ParticleSystem on the same GameObject and retires it once finished. Start waits the
 * main duration plus the largest start delay, then polls IsAlive every second. Once the system is
 * dead, it waits delay and then destroys the object if isKilled is set, or deactivates it
 * otherwise. DestroyEvent fires from OnDestroy, so deactivation does not raise it.
 */
namespace RoadTrip2017
{
    using GameKit.Misc;
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using UnityEngine;

    public class ParticleHelper : MonoBehaviour
    {
        /// <summary>
        /// Cached in Start. The playback setters need Start to have run.
        /// </summary>
        private ParticleSystem particleSystem;

        [SerializeField, Range(0f, 10f)]
        private float delay;

        [SerializeField]
        private bool isKilled;

        public event Action<GameObject> DestroyEvent;

        // Use this for initialization
        public void Start()
        {
            this.particleSystem = GetComponent<ParticleSystem>();

            if (this.particleSystem != null)
            {
                // Example: duration 2 and startDelay constantMax 0.5 wait 2.5 seconds before the
                // first check. Without a ParticleSystem, nothing is scheduled.
                this.StartCoroutine(this.CheckIsAlive(this.particleSystem.main.duration + this.particleSystem.main.startDelay.constantMax));
            }
        }

        public void OnDestroy()
        {
            this.OnDestroyEvent();
        }

        protected virtual void OnDestroyEvent()
        {
            if (this.DestroyEvent != null)
            {
                this.DestroyEvent(gameObject);
            }
        }

        public void SetPlaybackSpeed(float speed)
        {
            var main = this.particleSystem.main;
            // main is a struct, but setting its property still changes the system it came from.
            main.simulationSpeed = speed;
        }

        public void SetPlaybackTime(float time)
        {
            // Restarts the system and advances it by time seconds, including children.
            this.particleSystem.Simulate(time, true, true);
        }

        private IEnumerator CheckIsAlive(float duration)
        {
            yield return YieldHelpers.Get(duration);
            while (true)
            {
                // Passing true also counts child systems as alive.
                if (!this.particleSystem.IsAlive(true))
                {
                    this.StartCoroutine(this.Despawn());
                    break;
                }

                yield return new WaitForSeconds(1f);
            }
        }

        private IEnumerator Despawn()
        {
            yield return YieldHelpers.Get(this.delay);

            // Halts any coroutine still running here. Start runs once per component, so a
            // reactivated object doesn't resume watching.
            this.StopAllCoroutines();

            if (this.isKilled)
            {
                Destroy(gameObject);
            }
            else
            {
                gameObject.SetActive(false);
            }
        }
    }
}

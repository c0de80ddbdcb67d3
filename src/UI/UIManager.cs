/*
 * Runs one UI panel on a CanvasGroup: it fades the panel in or out with DOTween, toggles
 * interactivity and raises before/after events. Panels link through Above and Below; the Below
 * panel is locked while this one opens and unlocked again after it closes. Close destroys the
 * panel's GameObject once its fade tween is killed. LoadPrefab hands prefabs to the injected
 * ViewManager.
 */
using System;
using DG.Tweening;
using RoadTrip2017.Views;
using UnityEngine;
using Zenject;

namespace RoadTrip2017.UI
{
    [DisallowMultipleComponent]
    public class UIManager : MonoBehaviour
    {
        [SerializeField] 
        [HideInInspector]
        protected CanvasGroup canvasGroup;
        [SerializeField]
        protected float duration;

        [Inject]
        private ViewManager viewManager;

        public UIManager Above { get; set; }
        public UIManager Below { get; set; }

        public virtual bool IsInteractable
        {
            // Reports false when there is no CanvasGroup; the setter ignores that case.
            get { return canvasGroup != null && canvasGroup.interactable; }
            set
            {
                if(canvasGroup != null && canvasGroup.interactable != value)
                {
                    canvasGroup.interactable = value;
                }
            }
        }

        public float Duration
        {
            get { return duration; }
        }

        public event Action<UIManager> BeforeOpenEvent;
        public event Action<UIManager> AfterOpenEvent;
        public event Action<UIManager> BeforeCloseEvent;
        public event Action<UIManager> AfterCloseEvent;

        public void Awake()
        {
            if(canvasGroup == null)
            {
                canvasGroup = GetComponent<CanvasGroup>();
            }
        }

        public void Reset()
        {
            canvasGroup = GetComponent<CanvasGroup>();
        }

        public void LoadPrefab(GameObject prefab)
        {
            viewManager.Load(prefab);
        }

        public virtual void Open()
        {
            OnBeforeOpen();
            // From() makes the tween run from alpha 0 up to the current alpha, so the panel fades
            // in; OnAfterOpen restores interactivity.
            canvasGroup.DOFade(0.0f, duration)
                .From()
                .OnComplete(OnAfterOpen);
        }

        public virtual void Close()
        {
            OnBeforeClose();
            // OnKill runs whenever the tween is killed, including after it completes under
            // DOTween's default auto-kill, so the panel is destroyed even if the fade is cut
            // short, though OnAfterClose then does not run.
            canvasGroup.DOFade(0.0f, duration)
                .OnComplete(OnAfterClose)
                .OnKill(() => Destroy(gameObject));
        }

        protected virtual void OnAfterOpen()
        {
            IsInteractable = true;
            OnAfterOpenEvent();
        }

        protected virtual void OnAfterClose()
        {
            if (Below != null)
            {
                Below.IsInteractable = true;
            }
            OnAfterCloseEvent();
        }

        protected virtual void OnBeforeClose()
        {
            OnBeforeCloseEvent();
        }

        protected virtual void OnBeforeOpen()
        {
            // The panel below is locked, and this one stays locked until its fade-in ends.
            if (Below != null)
            {
                Below.IsInteractable = false;
            }
            IsInteractable = false;
            OnBeforeOpenEvent();
        }

        protected virtual void OnBeforeOpenEvent()
        {
            // Copying to a local keeps the null check and the call on the same delegate.
            var handler = BeforeOpenEvent;
            if (handler != null) handler(this);
        }

        protected virtual void OnAfterOpenEvent()
        {
            var handler = AfterOpenEvent;
            if (handler != null) handler(this);
        }

        protected virtual void OnBeforeCloseEvent()
        {
            var handler = BeforeCloseEvent;
            if (handler != null) handler(this);
        }

        protected virtual void OnAfterCloseEvent()
        {
            var handler = AfterCloseEvent;
            if (handler != null) handler(this);
        }
    }
}

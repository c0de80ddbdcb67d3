/*
 * Loads a dialog view from a prefab through the injected view manager and forwards the view's
 * close events to callbacks set by the caller. Load must run before anything that reads
 * dialogView, including Duration, Open and every subclass Setup or setter. Open runs the subclass
 * Setup and then opens the view. Subclasses pass themselves as T, so the fluent methods return the
 * derived type.
 */
using UnityEngine;
using RoadTrip2017.Views;
using RoadTrip2017.User;
using RoadTrip2017.UI;
using Zenject;
using System;


namespace RoadTrip2017.Controllers
{

    /// <summary>
    /// If T is not the subclass's own type, "this as T" yields null, and callbacks and chained
    /// calls then get null.
    /// </summary>
    public abstract class DialogBase<T,TDialogView> : MonoBehaviour
        where T: Component
        where TDialogView : UIManager
    {
        
        protected TDialogView dialogView;
        private Action<T> onCloseAction;
        private Action<T> onBeforeCloseAction;
        [Inject] ViewManager viewManager;

        [Inject] protected UserSettings userSettings;
        [Inject] protected PlayerProfiles playerProfiles;
        [SerializeField] protected GameObject dialogPrefab;

        /// <summary>
        /// Reads through dialogView, so it throws before Load has set that field.
        /// </summary>
        public float Duration { get { return dialogView.Duration; } }

        public virtual T SetTitle(string title)
        { return this as T; }

        public virtual T Load()
        {
            // If this returns null, no events are hooked, and Open still calls Setup.
            dialogView = viewManager.LoadDialog<TDialogView>(dialogPrefab);

            if (dialogView != null)
            {
                dialogView.BeforeOpenEvent += OnBeforeOpenEvent;
                dialogView.BeforeCloseEvent += OnBeforeCloseEvent;
                dialogView.AfterCloseEvent += OnAfterCloseEvent;
            }

            return this as T;
        }

        void OnBeforeCloseEvent(UIManager uiManager)
        {
            if (onBeforeCloseAction != null)
            { onBeforeCloseAction(this as T); }
        }

        void OnAfterCloseEvent(UIManager uiManager)
        {
            if (onCloseAction != null)
            { onCloseAction(this as T); }
        }

        void OnBeforeOpenEvent(UIManager uiManager)
        {
        }

        /// <summary>
        /// Setup runs first, so subclass listeners and texts are in place before the view opens.
        /// </summary>
        public virtual void Open()
        {
            Setup();

            if (dialogView != null)
            {
                dialogView.Open();
            }
        }

        public abstract void Setup();

        public virtual void Close()
        {
        }

        /// <summary>
        /// Only one callback is kept, so a second call replaces the first.
        /// </summary>
        public virtual void OnBeforeClose(Action<T> onBeforeClose) 
        { this.onBeforeCloseAction = onBeforeClose; }

        public virtual void OnClose(Action<T> onClose) 
        { this.onCloseAction = onClose; }

    }
}

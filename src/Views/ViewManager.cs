using System.Collections.Generic;
using RoadTrip2017.UI;
using UnityEngine;
using Zenject;

namespace RoadTrip2017.Views
{
    /// <summary>
    /// Parent of the views loaded at run time. Views are built through the dialog factory, so their
    /// [Inject] fields are filled, and each is linked above the one loaded before it, so only the
    /// top one takes input.
    /// </summary>
    public class ViewManager : MonoBehaviour
    {
        [Inject]
        private Dialog.Factory dialogFactory;

        private readonly List<UIManager> views = new List<UIManager>();

        public UIManager Load(GameObject prefab)
        {
            return LoadDialog<UIManager>(prefab);
        }

        public T LoadDialog<T>(GameObject prefab) where T : UIManager
        {
            var view = dialogFactory.Create<T>(prefab);
            if (view == null)
            {
                return null;
            }

            view.transform.SetParent(transform, false);

            views.RemoveAll(v => v == null);
            if (views.Count > 0)
            {
                var below = views[views.Count - 1];
                view.Below = below;
                below.Above = view;
            }
            views.Add(view);
            view.AfterCloseEvent += OnAfterClose;

            return view;
        }

        private void OnAfterClose(UIManager view)
        {
            views.Remove(view);
            if (view.Below != null)
            {
                view.Below.Above = null;
            }
        }
    }
}

/*
 * Base class for dialogs that plays optional open and close sounds. It includes a factory that
 * creates dialogs from prefabs through the Zenject container.
 */
using RoadTrip2017.Audio;
using RoadTrip2017.UI;
using UnityEngine;
using Zenject;

namespace RoadTrip2017.Views
{
    public class Dialog : UIManager
    {
        /// <summary>
        /// Creates instances through the DI container so that the injected fields, such as
        /// sfxPlayer, are filled on the new dialog.
        /// </summary>
        public class Factory
        {
            protected readonly DiContainer container;

            public Factory(DiContainer container)
            {
                this.container = container;
            }

            public Dialog Create(string prefabResourceName)
            {
                return Create((GameObject)Resources.Load(prefabResourceName));
            }

            public Dialog Create(UnityEngine.Object prefab)
            {
                return container.InstantiatePrefabForComponent<Dialog>(prefab);
            }

            public TDialog Create<TDialog>(UnityEngine.Object prefab) where TDialog : Component
            {
                return container.InstantiatePrefabForComponent<TDialog>(prefab);
            }
        }

        /// <summary>
        /// The injection is optional. When no SfxPlayer is bound the field stays null and PlaySfx
        /// does nothing.
        /// </summary>
        [Inject(Optional = true)]
        private SfxPlayer sfxPlayer;

        [SerializeField]
        private string openSfx;

        [SerializeField]
        private string closeSfx;

        /// <summary>
        /// The open sound starts before the base open hook runs.
        /// </summary>
        protected override void OnBeforeOpen()
        {
            PlaySfx(openSfx);
            base.OnBeforeOpen();
        }

        protected override void OnBeforeClose()
        {
            PlaySfx(closeSfx);
            base.OnBeforeClose();
        }

        /// <summary>
        /// Both a null player and an empty sound id are ignored, so a dialog with no configured
        /// sound stays silent.
        /// </summary>
        public void PlaySfx(string sfxId)
        {
            if (sfxPlayer != null && !string.IsNullOrEmpty(sfxId))
                sfxPlayer.Play(sfxId);
        }
    }
}

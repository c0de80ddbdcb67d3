// Stand-in for Zenject (Extenject): MonoInstaller. A component listed in a SceneContext's
// Installers; the context sets Container and calls InstallBindings when its scene loads.
using UnityEngine;

namespace Zenject
{
    public abstract class MonoInstaller : MonoBehaviour
    {
        internal DiContainer container;

        /// <summary>The container of the scene context that runs this installer.</summary>
        protected DiContainer Container
        {
            get { return container; }
        }

        public virtual void InstallBindings()
        {
        }
    }

    public abstract class MonoInstaller<TDerived> : MonoInstaller where TDerived : MonoInstaller<TDerived>
    {
    }
}

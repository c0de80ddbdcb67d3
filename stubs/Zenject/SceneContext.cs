// Stand-in for Zenject (Extenject): SceneContext. The core scene loader calls InjectScene after it
// builds a scene's root objects and before their Awake. The scene's SceneContext (if any) gets a new
// container whose installers run; the first context run becomes the "main" container and later
// scenes' containers fall back to it (a scene without a context uses the main container itself;
// with no container at all nothing is injected, as in Zenject). Then every MonoBehaviour of the
// scene, inactive ones included, is injected. When the main context's objects are destroyed
// (its scene unloaded), the next scene context run becomes the main container.
using System.Collections.Generic;
using UnityEngine;

namespace Zenject
{
    public class SceneContext : MonoBehaviour
    {
        private static DiContainer mainContainer;
        private static SceneContext mainContext;

        /// <summary>The scene's installers, run in this order (the host fills the list).</summary>
        public List<MonoInstaller> Installers = new List<MonoInstaller>();

        /// <summary>Forgets the main container, for a fresh start in the same process (PlayerLoop.Reset).</summary>
        internal static void Reset()
        {
            mainContainer = null;
            mainContext = null;
        }

        internal static void InjectScene(UnityEngine.SceneManagement.Scene scene, List<GameObject> roots)
        {
            SceneContext context = null;
            foreach (var root in roots)
            {
                if (root == null)
                    continue;
                var found = root.GetComponentsInChildren<SceneContext>(true);
                if (found.Length > 0)
                {
                    context = found[0];
                    break;
                }
            }

            // A main container whose scene was unloaded (its context destroyed) no longer serves.
            if (mainContainer != null && mainContext == null)
            {
                mainContainer = null;
                mainContext = null;
            }

            DiContainer container;
            if (context != null)
            {
                container = new DiContainer(mainContainer);
                if (mainContainer == null)
                {
                    mainContainer = container;
                    mainContext = context;
                }
                foreach (var installer in context.Installers)
                {
                    if (installer == null)
                        continue;
                    installer.container = container;
                    installer.InstallBindings();
                }
            }
            else
            {
                container = mainContainer;
            }

            if (container == null)
                return;
            foreach (var root in roots)
            {
                if (root != null)
                    container.InjectGameObject(root);
            }
        }
    }
}

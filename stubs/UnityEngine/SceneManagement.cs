// Stand-in for UnityEngine.SceneManagement: a registry, filled by the host, of scene paths to functions that build
// the scene's root objects. Loading advances over frames; when done, the scene's objects are injected by its Zenject
// context, get Awake/OnEnable, sceneLoaded is raised and Start runs on the next frame. Unloading destroys them.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine.Events;

namespace UnityEngine.SceneManagement
{
    /// <summary>
    /// Scenes are built through Load, either at once from LoadScene or from StepOperations once a
    /// queued operation reaches 0.9 progress with activation allowed; while a build function runs,
    /// SceneForNewObject returns that scene, otherwise the active one, or null inside NoScene.
    /// </summary>
    public enum LoadSceneMode { Single, Additive }

    internal class SceneData
    {
        private static int nextHandle;
        public readonly int handle = ++nextHandle;
        public string name, path;
        public bool isLoaded;
        public readonly List<GameObject> roots = new List<GameObject>();
    }

    public struct Scene
    {
        internal readonly SceneData data;
        internal Scene(SceneData data) { this.data = data; }
        public string name => data?.name;
        public string path => data?.path;
        public bool isLoaded => data != null && data.isLoaded;
        public int handle => data?.handle ?? 0;
        public GameObject[] GetRootGameObjects() => data?.roots.ToArray() ?? new GameObject[0];
        public override bool Equals(object o) => o is Scene s && s.data == data;
        public override int GetHashCode() => handle;
    }

    public class AsyncOperation : YieldInstruction
    {
        public bool isDone { get; internal set; }
        public float progress { get; internal set; }
        public bool allowSceneActivation = true;
        /// <summary>
        /// A handler added after Complete is never called here, unlike Unity, which calls a handler
        /// added to an already finished operation at once.
        /// </summary>
        public event Action<AsyncOperation> completed;
        internal Action finish;
        internal void Complete()
        {
            progress = 1;
            isDone = true;
            completed?.Invoke(this);
        }
    }

    public static class SceneManager
    {
        private static readonly Dictionary<string, Action<Scene>> registry = new Dictionary<string, Action<Scene>>();
        private static List<SceneData> loaded = new List<SceneData>();
        private static List<AsyncOperation> operations = new List<AsyncOperation>();
        private static SceneData active, building;
        private static int noScene;

        public static event UnityAction<Scene, LoadSceneMode> sceneLoaded;
        public static event UnityAction<Scene> sceneUnloaded;

        /// <summary>Registers a scene by its path (e.g. "Assets/Scenes/Puzzles/x.unity") or name.</summary>
        public static void Register(string path, Action<Scene> build) { registry[path] = build; }

        public static bool SetActiveScene(Scene scene)
        {
            if (!scene.isLoaded) return false;
            active = scene.data;
            return true;
        }
        public static Scene GetSceneByName(string name) => new Scene(loaded.FirstOrDefault(s => s.name == name || s.path == name));
        public static Scene GetSceneByPath(string path) => new Scene(loaded.FirstOrDefault(s => s.path == path || s.path == path + ".unity"));

        public static void LoadScene(string scene) => LoadScene(scene, LoadSceneMode.Single);
        /// <summary>
        /// Loads before returning, unlike Unity, where LoadScene completes in the next frame.
        /// </summary>
        public static void LoadScene(string scene, LoadSceneMode mode) { Load(scene, mode, new AsyncOperation()); }

        public static AsyncOperation LoadSceneAsync(string scene, LoadSceneMode mode)
        {
            var op = new AsyncOperation();
            op.finish = () => Load(scene, mode, op);
            operations.Add(op);
            return op;
        }

        public static AsyncOperation UnloadSceneAsync(string scene)
        {
            var data = loaded.FirstOrDefault(s => s.name == scene || s.path == scene || s.path == scene + ".unity");
            if (data == null) return null;
            return UnloadSceneAsync(new Scene(data));
        }
        public static AsyncOperation UnloadSceneAsync(Scene scene)
        {
            var op = new AsyncOperation();
            // Any loaded scene can be unloaded here, even the last one, which Unity refuses with a
            // warning.
            op.finish = () => { Unload(scene.data); op.Complete(); };
            operations.Add(op);
            return op;
        }

        /// <summary>Moves the pending loads and unloads on by one frame.</summary>
        internal static void StepOperations()
        {
            foreach (var op in operations.ToArray())
            {
                op.progress = Math.Min(0.9f, op.progress + 0.3f);
                if (op.progress < 0.9f || !op.allowSceneActivation) continue;
                operations.Remove(op);
                op.finish();
            }
        }

        private static KeyValuePair<string, Action<Scene>> Find(string scene)
        {
            var match = registry.FirstOrDefault(r => r.Key == scene || r.Key == scene + ".unity"
                || Path.GetFileNameWithoutExtension(r.Key) == scene);
            // Throws for an unregistered scene, unlike Unity, which logs an error; for
            // LoadSceneAsync the throw comes later, from StepOperations.
            if (match.Value == null) throw new ArgumentException("Scene '" + scene + "' couldn't be loaded because it is not registered.");
            return match;
        }

        private static void Load(string scene, LoadSceneMode mode, AsyncOperation op)
        {
            var entry = Find(scene);
            if (mode == LoadSceneMode.Single)
            {
                foreach (var s in loaded.ToArray()) Unload(s);
            }
            var data = new SceneData { name = Path.GetFileNameWithoutExtension(entry.Key), path = entry.Key };
            var s0 = new Scene(data);
            building = data;
            PlayerLoop.deferAwake++;
            try
            {
                entry.Value(s0);
            }
            finally
            {
                PlayerLoop.deferAwake--;
                building = null;
            }
            data.isLoaded = true;
            loaded.Add(data);
            if (active == null || mode == LoadSceneMode.Single) active = data;
            Zenject.SceneContext.InjectScene(s0, data.roots.ToList());
            foreach (var root in data.roots.ToArray())
            {
                if (root.activeSelf && !root.destroyed) Activation.Activate(root);
            }
            sceneLoaded?.Invoke(s0, mode);
            op.Complete();
        }

        private static void Unload(SceneData data)
        {
            if (data == null || !data.isLoaded) return;
            foreach (var root in data.roots.ToArray()) root.DestroyNow();
            data.isLoaded = false;
            loaded.Remove(data);
            if (active == data) active = loaded.FirstOrDefault();
            sceneUnloaded?.Invoke(new Scene(data));
        }

        internal static SceneData SceneForNewObject() => noScene > 0 ? null : building ?? active;

        /// <summary>Objects made inside this scope belong to no scene, as a prefab asset.</summary>
        internal static IDisposable NoScene() { noScene++; return new Scope(() => noScene--); }

        private sealed class Scope : IDisposable
        {
            private readonly Action onDispose;
            public Scope(Action onDispose) { this.onDispose = onDispose; }
            public void Dispose() => onDispose();
        }

        internal static List<GameObject> LoadedRoots() => loaded.SelectMany(s => s.roots).Where(r => !r.destroyed).ToList();

        /// <summary>The loaded scenes, in load order.</summary>
        public static IEnumerable<Scene> LoadedScenes => loaded.Select(s => new Scene(s)).ToList();

        internal static void Reset()
        {
            foreach (var s in loaded.ToArray()) Unload(s);
            registry.Clear();
            loaded = new List<SceneData>();
            operations = new List<AsyncOperation>();
            active = building = null;
            noScene = 0;
            sceneLoaded = null;
            sceneUnloaded = null;
        }
    }
}

// Host-side helpers of the engine stand-in, doing what the Unity editor does: a prefab asset (an inactive template
// outside the scenes) and the inspector's wiring of a component's child objects.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    public static class Prefabs
    {
        /// <summary>An inactive template outside the scenes, as a prefab asset is; Instantiate copies it.</summary>
        public static GameObject Create(string name, params Type[] components)
        {
            using (SceneManager.NoScene())
            {
                var go = new GameObject(name);
                go.SetActive(false);
                go.isPrefabAsset = true;
                foreach (var t in components) go.AddComponent(t);
                return go;
            }
        }

        /// <summary>
        /// Fills the component's empty Component and GameObject fields as a scene would: each with a child object named
        /// after the field holding that component, or, for a field named "...Prefab" or one of prefabFields, an inactive
        /// template outside the scenes. The children are filled the same way, a few levels down.
        /// </summary>
        public static T Fill<T>(T component, params string[] prefabFields) where T : Component
        {
            Fill(component, prefabFields, new List<Type>(), 0);
            return component;
        }

        private static void Fill(Component component, string[] prefabFields, List<Type> path, int depth)
        {
            if (depth > 4) return;
            path.Add(component.GetType());
            foreach (var f in Clone.SerializedFields(component.GetType()))
            {
                var type = f.FieldType;
                if (!(type == typeof(GameObject) || typeof(Component).IsAssignableFrom(type)) || type.IsAbstract) continue;
                if (f.GetValue(component) is Object o && o != null) continue;
                if (type == typeof(Transform) || type == typeof(RectTransform) || path.Contains(type)) continue;
                // an engine component's links to other parts of the scene (a toggle's group, a canvas's camera) stay
                // empty, as a scene leaves them unless it wires them
                if ((type == typeof(UI.ToggleGroup) || type == typeof(Camera)) && component.GetType().Assembly == typeof(Prefabs).Assembly) continue;
                var name = f.Name.TrimStart('_');
                var isPrefab = name.EndsWith("Prefab") || prefabFields.Contains(f.Name);
                var go = isPrefab ? Create(name) : new GameObject(name);
                if (!isPrefab) go.transform.SetParent(component.transform, false);
                if (type == typeof(GameObject))
                {
                    f.SetValue(component, go);
                    continue;
                }
                var c = go.AddComponent(type);
                f.SetValue(component, c);
                Fill(c, new string[0], path, depth + 1);
            }
            path.RemoveAt(path.Count - 1);
        }
    }
}

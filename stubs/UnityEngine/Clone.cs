// Stand-in for Unity's Instantiate: a deep copy of the hierarchy and of its components' serialized fields (public or
// [SerializeField]), with references inside the copy remapped to the copy, as Unity does.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    internal static class Clone
    {
        private static readonly Dictionary<Type, FieldInfo[]> serializedFields = new Dictionary<Type, FieldInfo[]>();

        public static Object Instantiate(Object original, Transform parent, bool worldPositionStays, Action<Transform> place = null)
        {
            if (original == null) throw new ArgumentException("The Object you want to instantiate is null.");
            if (original is ScriptableObject so)
            {
                var copy = (ScriptableObject)Activator.CreateInstance(so.GetType(), true);
                copy.name = so.name + "(Clone)";
                CopyFields(so, copy, new Dictionary<Object, Object>());
                Messages.Send(copy, "Awake");
                Messages.Send(copy, "OnEnable");
                return copy;
            }
            if (!(original is GameObject) && !(original is Component))
            {
                // A shallow memberwise copy that shares every object the original refers to and
                // gets no "(Clone)" name, unlike Unity, which copies such an asset through its
                // serializer and appends "(Clone)".
                return (Object)typeof(object).GetMethod("MemberwiseClone", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(original, null);
            }
            var source = original is Component c ? c.gameObject : (GameObject)original;
            var map = new Dictionary<Object, Object>();
            GameObject clone;
            PlayerLoop.deferAwake++;
            try
            {
                using (SceneManager.NoScene())
                {
                    clone = CopyTree(source, map);
                }
                foreach (var pair in map.Where(p => p.Key is Component && !(p.Key is Transform)))
                {
                    CopyFields(pair.Key, pair.Value, map);
                }
            }
            finally
            {
                PlayerLoop.deferAwake--;
            }
            clone.name = source.name + "(Clone)";
            // the copy is placed while inactive, then activated, so Awake sees its final place; a copy of a
            // prefab asset (kept inactive outside the scenes) is active, as Unity's prefab is
            var active = clone.activeSelf || source.isPrefabAsset;
            clone.SetActiveSilently(false);
            if (parent != null)
            {
                clone.transform.SetParent(parent, worldPositionStays);
            }
            else
            {
                clone.sceneData = SceneManager.SceneForNewObject();
                clone.sceneData?.roots.Add(clone);
            }
            place?.Invoke(clone.transform);
            clone.SetActive(active);
            return map[original];
        }

        private static GameObject CopyTree(GameObject source, Dictionary<Object, Object> map)
        {
            var copy = new GameObject(source.name, source.transform is RectTransform ? new[] { typeof(RectTransform) } : new Type[0]);
            copy.tag = source.tag;
            copy.layer = source.layer;
            copy.SetActiveSilently(source.activeSelf);
            map[source] = copy;
            copy.transform.CopyFrom(source.transform);
            map[source.transform] = copy.transform;
            foreach (var c in source.components.Skip(1))
            {
                var cc = copy.AddComponentSilently(c.GetType());
                if (c is Behaviour b) ((Behaviour)cc).SetEnabledSilently(b.enabled);
                map[c] = cc;
            }
            foreach (var child in source.transform.children)
            {
                CopyTree(child.gameObject, map).transform.SetParent(copy.transform, false);
            }
            return copy;
        }

        internal static FieldInfo[] SerializedFields(Type type)
        {
            if (serializedFields.TryGetValue(type, out var found)) return found;
            var list = new List<FieldInfo>();
            for (var t = type; t != null && t != typeof(Object) && t != typeof(object); t = t.BaseType)
            {
                foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (f.IsInitOnly || f.IsNotSerialized || f.IsLiteral) continue;
                    if (!f.IsPublic && f.GetCustomAttribute<SerializeField>() == null) continue;
                    if (!IsSerializable(f.FieldType)) continue;
                    list.Add(f);
                }
            }
            return serializedFields[type] = list.ToArray();
        }

        internal static bool IsSerializable(Type t)
        {
            if (t.IsPrimitive || t.IsEnum || t == typeof(string) || typeof(Object).IsAssignableFrom(t)) return true;
            if (typeof(Delegate).IsAssignableFrom(t) || t.IsInterface || t.IsPointer) return false;
            if (t.IsArray) return t.GetArrayRank() == 1 && IsSerializable(t.GetElementType());
            if (t.IsGenericType) return t.GetGenericTypeDefinition() == typeof(List<>) && IsSerializable(t.GetGenericArguments()[0]);
            if (t.IsValueType) return t.Namespace == "UnityEngine" || t.IsSerializable;
            return t.IsSerializable && !t.IsAbstract;
        }

        internal static void CopyFields(object from, object to, Dictionary<Object, Object> map)
        {
            foreach (var f in SerializedFields(from.GetType()))
            {
                f.SetValue(to, CopyValue(f.GetValue(from), map));
            }
        }

        private static object CopyValue(object value, Dictionary<Object, Object> map)
        {
            switch (value)
            {
                case null: return null;
                case Object o: return map.TryGetValue(o, out var mapped) ? mapped : o;
                case string _: return value;
                case Array a:
                    var arr = Array.CreateInstance(a.GetType().GetElementType(), a.Length);
                    for (var i = 0; i < a.Length; i++) arr.SetValue(CopyValue(a.GetValue(i), map), i);
                    return arr;
                case IList l when value.GetType().IsGenericType:
                    var list = (IList)Activator.CreateInstance(value.GetType());
                    foreach (var item in l) list.Add(CopyValue(item, map));
                    return list;
            }
            var type = value.GetType();
            if (type.IsPrimitive || type.IsEnum || (type.IsValueType && type.Namespace == "UnityEngine")) return value;
            // as Unity's serializer, a class without a parameterless constructor is made without running one
            var copy = type.IsValueType ? value : type.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) != null
                ? Activator.CreateInstance(type, true) : System.Runtime.CompilerServices.RuntimeHelpers.GetUninitializedObject(type);
            CopyFields(value, copy, map);
            return copy;
        }

        /// <summary>UI components live on a RectTransform.</summary>
        internal static bool WantsRectTransform(Type type)
        {
            for (var t = type; t != null; t = t.BaseType)
            {
                if (t.Namespace != null && (t.Namespace.StartsWith("UnityEngine.UI") || t.Namespace.StartsWith("TMPro"))) return true;
                if (t.Name == "Canvas" || t.Name == "CanvasGroup") return true;
            }
            return type.GetCustomAttributes(typeof(RequireComponent), true).Cast<RequireComponent>()
                .Any(r => r.m_Type0 == typeof(RectTransform) || r.m_Type1 == typeof(RectTransform));
        }
    }

    public sealed partial class GameObject
    {
        internal bool isPrefabAsset;
        internal void SetActiveSilently(bool value) { active = value; }
        internal Component AddComponentSilently(Type type)
        {
            var c = (Component)Activator.CreateInstance(type, true);
            c.AttachTo(this);
            components.Add(c);
            return c;
        }
    }

    public partial class Behaviour
    {
        internal void SetEnabledSilently(bool value) { isEnabled = value; }
    }
}

// Stand-in for Zenject (Extenject): DiContainer and its binders. A container maps a contract type
// to one binding: an instance (BindInstance), a class built by constructor injection
// (Bind<T>().AsSingle(), or a new object per resolve without AsSingle), or a copy of a
// ScriptableObject resource (FromNewScriptableObjectResource(path).AsSingle()). A type not bound
// here is looked up in the parent container (a scene's container falls back to the main one);
// DiContainer itself always resolves to the container asked. Injection fills the [Inject] and
// [InjectOptional] fields of an object and of all its base classes, private ones included; a
// missing binding for a non-optional field throws ZenjectException. An object is injected only
// once, however often it is handed to Inject.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using UnityEngine;

namespace Zenject
{
    public class DiContainer
    {
        // Objects already injected (by reference), so a second Inject of the same object is a no-op.
        private static readonly ConditionalWeakTable<object, object> injected = new ConditionalWeakTable<object, object>();

        private readonly Dictionary<Type, Binding> bindings = new Dictionary<Type, Binding>();

        public DiContainer(DiContainer parent)
        {
            ParentContainer = parent;
        }

        /// <summary>The container that bindings missing here are looked up in (null for none).</summary>
        public DiContainer ParentContainer { get; }

        // ---------------------------------------------------------------- binding

        public ConcreteIdBinderGeneric<TContract> Bind<TContract>()
        {
            var binding = new Binding(this, typeof(TContract)) { Kind = BindingKind.New };
            AddBinding(binding);
            return new ConcreteIdBinderGeneric<TContract>(binding);
        }

        public void BindInstance<TContract>(TContract instance)
        {
            var binding = new Binding(this, typeof(TContract))
            {
                Kind = BindingKind.Instance,
                Single = true,
                Instance = instance,
                HasInstance = true,
            };
            AddBinding(binding);
        }

        private void AddBinding(Binding binding)
        {
            if (bindings.ContainsKey(binding.Contract))
            {
                throw new ZenjectException(string.Format(
                    "Type '{0}' is already bound in this container; only one binding per type is supported.",
                    binding.Contract.FullName));
            }
            bindings[binding.Contract] = binding;
        }

        private Binding FindBinding(Type contract)
        {
            for (var c = this; c != null; c = c.ParentContainer)
            {
                Binding b;
                if (c.bindings.TryGetValue(contract, out b))
                    return b;
            }
            return null;
        }

        // ---------------------------------------------------------------- resolving

        private bool TryResolve(Type contract, out object value)
        {
            if (contract == typeof(DiContainer))
            {
                value = this;
                return true;
            }
            var binding = FindBinding(contract);
            if (binding == null)
            {
                value = null;
                return false;
            }
            value = binding.GetValue();
            return true;
        }

        // ---------------------------------------------------------------- injection

        /// <summary>Fills the [Inject]/[InjectOptional] fields of obj (once per object).</summary>
        public void Inject(object obj)
        {
            if (obj == null || obj is DiContainer)
                return;
            lock (injected)
            {
                object unused;
                if (injected.TryGetValue(obj, out unused))
                    return;
                injected.Add(obj, null);
            }

            foreach (var field in InjectFields(obj.GetType()))
            {
                var attr = field.GetCustomAttribute<InjectAttribute>(true);
                object value;
                if (TryResolve(field.FieldType, out value))
                {
                    field.SetValue(obj, value);
                }
                else if (!attr.Optional)
                {
                    throw new ZenjectException(string.Format(
                        "Unable to resolve '{0}' while injecting field '{1}' of '{2}'{3}: nothing of that type is bound "
                        + "(bind it in an installer, or mark the field [InjectOptional]).",
                        field.FieldType.FullName, field.Name, field.DeclaringType.FullName, DescribeObject(obj)));
                }
            }
        }

        private static readonly Dictionary<Type, List<FieldInfo>> injectFieldsByType = new Dictionary<Type, List<FieldInfo>>();

        /// <summary>The [Inject] fields of type and of its base classes, private ones included.</summary>
        private static List<FieldInfo> InjectFields(Type type)
        {
            lock (injectFieldsByType)
            {
                List<FieldInfo> list;
                if (injectFieldsByType.TryGetValue(type, out list))
                    return list;
                list = new List<FieldInfo>();
                for (var t = type; t != null && t != typeof(object); t = t.BaseType)
                {
                    foreach (var field in t.GetFields(BindingFlags.Instance | BindingFlags.Public
                                                      | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    {
                        if (field.IsDefined(typeof(InjectAttribute), true))
                            list.Add(field);
                    }
                }
                injectFieldsByType[type] = list;
                return list;
            }
        }

        private static string DescribeObject(object obj)
        {
            var component = obj as Component;
            if (!ReferenceEquals(component, null))
                return string.Format(" on GameObject '{0}'", component.name);
            return "";
        }

        /// <summary>Injects every MonoBehaviour of go and its children, inactive ones included.</summary>
        public void InjectGameObject(GameObject go)
        {
            foreach (var behaviour in go.GetComponentsInChildren<MonoBehaviour>(true))
                Inject(behaviour);
        }

        /// <summary>
        /// Builds an instance of type: the [Inject] public constructor, or else the public constructor
        /// with the fewest parameters, its parameters resolved here; then its fields injected.
        /// </summary>
        internal object Instantiate(Type type)
        {
            var ctors = type.GetConstructors(BindingFlags.Instance | BindingFlags.Public);
            if (ctors.Length == 0)
                throw new ZenjectException(string.Format("Type '{0}' has no public constructor to build it with.", type.FullName));
            var ctor = ctors.FirstOrDefault(c => c.IsDefined(typeof(InjectAttribute), true))
                       ?? ctors.OrderBy(c => c.GetParameters().Length).First();
            var parameters = ctor.GetParameters();
            var args = new object[parameters.Length];
            for (var i = 0; i < parameters.Length; i++)
            {
                var p = parameters[i];
                object value;
                if (TryResolve(p.ParameterType, out value))
                {
                    args[i] = value;
                }
                else if (p.IsDefined(typeof(InjectAttribute), true)
                         && p.GetCustomAttribute<InjectAttribute>(true).Optional || p.HasDefaultValue)
                {
                    args[i] = p.HasDefaultValue ? p.DefaultValue : null;
                }
                else
                {
                    throw new ZenjectException(string.Format(
                        "Unable to resolve '{0}' for parameter '{1}' of the constructor of '{2}': nothing of that type is bound.",
                        p.ParameterType.FullName, p.Name, type.FullName));
                }
            }
            object instance;
            try
            {
                instance = ctor.Invoke(args);
            }
            catch (TargetInvocationException e)
            {
                throw new ZenjectException(string.Format("The constructor of '{0}' threw: {1}", type.FullName,
                    e.InnerException != null ? e.InnerException.Message : e.Message), e.InnerException ?? e);
            }
            Inject(instance);
            return instance;
        }

        // ---------------------------------------------------------------- prefabs

        /// <summary>
        /// Instantiates the prefab (at the root of the active scene), injects every MonoBehaviour of
        /// the clone before any of them wakes, then lets the clone be as active as the prefab, so
        /// Awake runs after injection. Returns the clone's component T (from its root object).
        /// </summary>
        public T InstantiatePrefabForComponent<T>(UnityEngine.Object prefab)
        {
            var clone = InstantiatePrefab(prefab, null);
            var component = clone.GetComponent<T>();
            if (component == null)
            {
                throw new ZenjectException(string.Format(
                    "Prefab '{0}' has no component of type '{1}' on its root object.", clone.name, typeof(T).FullName));
            }
            return component;
        }

        private GameObject InstantiatePrefab(UnityEngine.Object prefab, Transform parentTransform)
        {
            GameObject prefabObject;
            if (ReferenceEquals(prefab, null) || prefab == null)
                throw new ZenjectException("Cannot instantiate a null prefab.");
            if (prefab is GameObject)
                prefabObject = (GameObject)prefab;
            else if (prefab is Component)
                prefabObject = ((Component)prefab).gameObject;
            else
                throw new ZenjectException(string.Format(
                    "Cannot instantiate '{0}' ({1}) as a prefab: it is neither a GameObject nor a Component.",
                    prefab.name, prefab.GetType().FullName));

            // The copy is made under an inactive holder, so nothing in it wakes up before it is
            // injected; it then goes to its place and ends as active as a plain Instantiate leaves
            // it (Zenject: as active as the prefab), and its Awake runs when it becomes active.
            var holder = new GameObject("Zenject.InstantiatePrefab");
            holder.SetActive(false);
            GameObject clone;
            try
            {
                clone = (GameObject)UnityEngine.Object.Instantiate(prefabObject, holder.transform);
                var active = clone.activeSelf;
                clone.SetActive(false);
                InjectGameObject(clone);
                clone.transform.SetParent(parentTransform, false);
                clone.SetActive(active);
            }
            finally
            {
                UnityEngine.Object.DestroyImmediate(holder);
            }
            return clone;
        }

        // ---------------------------------------------------------------- bindings

        internal enum BindingKind { New, Instance, ScriptableObjectResource }

        internal class Binding
        {
            private bool building;

            public Binding(DiContainer owner, Type contract)
            {
                Owner = owner;
                Contract = contract;
            }

            public DiContainer Owner { get; }
            public Type Contract { get; }
            public BindingKind Kind { get; set; }
            public bool Single { get; set; }
            public string ResourcePath { get; set; }
            public object Instance { get; set; }
            public bool HasInstance { get; set; }

            /// <summary>The bound value, built lazily in the owner container (once when single).</summary>
            public object GetValue()
            {
                if (Single && HasInstance)
                    return Instance;
                if (building)
                    throw new ZenjectException(string.Format(
                        "Circular dependency while building '{0}'.", Contract.FullName));
                building = true;
                object value;
                try
                {
                    value = Build();
                }
                finally
                {
                    building = false;
                }
                if (Single)
                {
                    Instance = value;
                    HasInstance = true;
                }
                return value;
            }

            private object Build()
            {
                switch (Kind)
                {
                    case BindingKind.ScriptableObjectResource:
                    {
                        var asset = Resources.Load(ResourcePath, Contract);
                        if (asset == null)
                        {
                            throw new ZenjectException(string.Format(
                                "Could not find a '{0}' resource at path '{1}' for FromNewScriptableObjectResource.",
                                Contract.FullName, ResourcePath));
                        }
                        var copy = UnityEngine.Object.Instantiate(asset);
                        Owner.Inject(copy);
                        return copy;
                    }
                    case BindingKind.Instance:
                        return Instance;
                    default:
                        return Owner.Instantiate(Contract);
                }
            }
        }
    }

    /// <summary>What Bind&lt;T&gt;() returns: choose where the value comes from and its scope.</summary>
    public class ConcreteIdBinderGeneric<TContract>
    {
        private readonly DiContainer.Binding binding;

        internal ConcreteIdBinderGeneric(DiContainer.Binding binding)
        {
            this.binding = binding;
        }

        /// <summary>Each resolve gets a copy of the ScriptableObject loaded from Resources at path (one copy with AsSingle).</summary>
        public ScopeConcreteIdArgConditionCopyNonLazyBinder FromNewScriptableObjectResource(string resourcePath)
        {
            binding.Kind = DiContainer.BindingKind.ScriptableObjectResource;
            binding.ResourcePath = resourcePath;
            return new ScopeConcreteIdArgConditionCopyNonLazyBinder(binding);
        }

        /// <summary>One instance, built (constructor injection) at the first resolve and shared.</summary>
        public void AsSingle()
        {
            binding.Single = true;
        }
    }

    /// <summary>The scope step after a From... choice.</summary>
    public class ScopeConcreteIdArgConditionCopyNonLazyBinder
    {
        private readonly DiContainer.Binding binding;

        internal ScopeConcreteIdArgConditionCopyNonLazyBinder(DiContainer.Binding binding)
        {
            this.binding = binding;
        }

        public void AsSingle()
        {
            binding.Single = true;
        }
    }
}

// Stand-in for Unity's UnityEngine.Events: UnityAction delegates, UnityEventBase, UnityEvent and
// UnityEvent<T0>.
//
// Two kinds of listeners, as in Unity:
//  - runtime listeners: AddListener / RemoveListener / RemoveAllListeners. Kept in a [NonSerialized]
//    field, so Instantiate does not copy them (as Unity).
//  - persistent listeners: what the inspector wires (a target UnityEngine.Object + a method name).
//    Kept as [Serializable] data in serializable fields, so the
//    core's Instantiate copies them and remaps the target into the clone.
//    Host API (Unity has none at runtime):
//      event.AddPersistentListener(target, "MethodName")            // gets the event's arguments if
//                                                                    // the method takes them, else none
// Invoke calls the persistent listeners first, then the runtime ones (Unity's order), on a snapshot
// of the lists. A persistent call whose target is null or destroyed is skipped. Methods are found by
// name via reflection (public or not, base classes included).
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.ExceptionServices;

namespace UnityEngine.Events
{
    public delegate void UnityAction();
    public delegate void UnityAction<T0>(T0 arg0);
    public delegate void UnityAction<T0, T1>(T0 arg0, T1 arg1);

    /// <summary>One inspector-wired call: target and method name; it gets the event's arguments if it takes them.</summary>
    [Serializable]
    public class PersistentCall
    {
        [SerializeField] private Object m_Target;
        [SerializeField] private string m_MethodName;

        public PersistentCall() { }

        public PersistentCall(Object target, string methodName)
        {
            m_Target = target;
            m_MethodName = methodName;
        }

        internal void Invoke(object[] eventArgs)
        {
            if (m_Target == null || string.IsNullOrEmpty(m_MethodName)) return;
            var args = eventArgs;
            var method = FindMethod(m_Target.GetType(), m_MethodName, args);
            if (method == null && args.Length > 0)
            {
                args = Array.Empty<object>();
                method = FindMethod(m_Target.GetType(), m_MethodName, args);
            }
            if (method == null)
            {
                Debug.LogWarning("Persistent listener: no method " + m_Target.GetType().Name + "." + m_MethodName + " for the event's arguments");
                return;
            }

            try
            {
                method.Invoke(m_Target, args);
            }
            catch (TargetInvocationException e) when (e.InnerException != null)
            {
                ExceptionDispatchInfo.Capture(e.InnerException).Throw();
            }
        }

        private static MethodInfo FindMethod(Type type, string name, object[] args)
        {
            const BindingFlags flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
            for (var t = type; t != null; t = t.BaseType)
            {
                foreach (var m in t.GetMethods(flags))
                {
                    if (m.Name != name || m.ContainsGenericParameters) continue;
                    var ps = m.GetParameters();
                    if (ps.Length != args.Length) continue;
                    var ok = true;
                    for (var i = 0; i < ps.Length && ok; i++)
                    {
                        var pt = ps[i].ParameterType;
                        ok = args[i] == null ? !pt.IsValueType || Nullable.GetUnderlyingType(pt) != null : pt.IsInstanceOfType(args[i]);
                    }
                    if (ok) return m;
                }
            }
            return null;
        }
    }

    [Serializable]
    public abstract class UnityEventBase
    {
        [SerializeField] private List<PersistentCall> m_PersistentCalls = new List<PersistentCall>();
        [NonSerialized] private List<Delegate> m_RuntimeCalls;

        private List<PersistentCall> Persistent { get { return m_PersistentCalls ?? (m_PersistentCalls = new List<PersistentCall>()); } }
        private List<Delegate> Runtime { get { return m_RuntimeCalls ?? (m_RuntimeCalls = new List<Delegate>()); } }

        // ---- host API: wire a listener as the inspector would ----
        public void AddPersistentListener(Object target, string methodName)
        {
            Persistent.Add(new PersistentCall(target, methodName));
        }

        /// <summary>Removes the runtime listeners only (as Unity).</summary>
        public void RemoveAllListeners() { Runtime.Clear(); }

        protected void AddCall(Delegate call)
        {
            if (call != null) Runtime.Add(call);
        }

        protected void RemoveCall(Delegate call)
        {
            Runtime.RemoveAll(d => d == call || Equals(d, call));
        }

        /// <summary>Persistent calls (given the event's arguments), then runtime calls.</summary>
        protected void Dispatch(object[] args, Action<Delegate> invokeRuntime)
        {
            if (Persistent.Count > 0)
            {
                foreach (var call in Persistent.ToArray())
                {
                    call.Invoke(args);
                }
            }
            if (Runtime.Count > 0)
            {
                foreach (var call in Runtime.ToArray())
                {
                    invokeRuntime(call);
                }
            }
        }
    }

    [Serializable]
    public class UnityEvent : UnityEventBase
    {
        public void AddListener(UnityAction call) { AddCall(call); }
        public void RemoveListener(UnityAction call) { RemoveCall(call); }
        public void Invoke() { Dispatch(Array.Empty<object>(), d => ((UnityAction)d)()); }
    }

    [Serializable]
    public class UnityEvent<T0> : UnityEventBase
    {
        public void AddListener(UnityAction<T0> call) { AddCall(call); }
        public void Invoke(T0 arg0) { Dispatch(new object[] { arg0 }, d => ((UnityAction<T0>)d)(arg0)); }
    }
}

// Stand-in for UnityEngine.Events: UnityEvent with runtime listeners and the persistent (scene-wired) calls the host sets.
using System;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine.Events
{
    public delegate void UnityAction();
    public delegate void UnityAction<T0>(T0 arg0);
    public delegate void UnityAction<T0, T1>(T0 arg0, T1 arg1);
    public delegate void UnityAction<T0, T1, T2>(T0 arg0, T1 arg1, T2 arg2);
    public delegate void UnityAction<T0, T1, T2, T3>(T0 arg0, T1 arg1, T2 arg2, T3 arg3);

    public enum UnityEventCallState { Off, EditorAndRuntime, RuntimeOnly }

    public enum PersistentListenerMode { EventDefined, Void, Object, Int, Float, String, Bool }

    // one call wired in a scene: a target object, a method name and an optional fixed argument
    [Serializable]
    internal class PersistentCall
    {
        [SerializeField] internal Object m_Target;
        [SerializeField] internal string m_MethodName;
        [SerializeField] internal UnityEventCallState m_CallState = UnityEventCallState.RuntimeOnly;
        [SerializeField] internal object m_Argument;
        [SerializeField] internal bool m_HasArgument;
    }

    [Serializable]
    public abstract class UnityEventBase
    {
        [SerializeField] internal List<PersistentCall> m_PersistentCalls = new List<PersistentCall>();
        [NonSerialized] internal List<Delegate> m_Listeners = new List<Delegate>();

        public int GetPersistentEventCount() => m_PersistentCalls.Count;
        public Object GetPersistentTarget(int index) => m_PersistentCalls[index].m_Target;
        public string GetPersistentMethodName(int index) => m_PersistentCalls[index].m_MethodName;
        public void SetPersistentListenerState(int index, UnityEventCallState state) => m_PersistentCalls[index].m_CallState = state;
        public void RemoveAllListeners() => m_Listeners.Clear();
        public override string ToString() => base.ToString() + " " + GetType().FullName;

        internal void AddPersistent(Object target, string methodName, object argument, bool hasArgument)
            => m_PersistentCalls.Add(new PersistentCall { m_Target = target, m_MethodName = methodName, m_Argument = argument, m_HasArgument = hasArgument });

        protected void AddCall(Delegate d) { if (d != null) m_Listeners.Add(d); }
        protected void RemoveCall(Delegate d)
        {
            // This stub removes only the first equal delegate, so a listener added twice needs two
            // calls; Unity removes every runtime call with the same target and method.
            int i = m_Listeners.FindIndex(x => x.Equals(d));
            if (i >= 0) m_Listeners.RemoveAt(i);
        }

        protected void InvokePersistent(params object[] args)
        {
            foreach (var pc in m_PersistentCalls.ToArray())
            {
                if (pc.m_CallState == UnityEventCallState.Off || !pc.m_Target) continue;
                // This stub matches the method by name and parameter count only, taking the first
                // one found from the most derived type up; Unity also matches the parameter types
                // of the listener mode.
                var m = FindMethod(pc.m_Target.GetType(), pc.m_MethodName, pc.m_HasArgument ? 1 : args.Length);
                if (m == null)
                {
                    Debug.LogError($"Method {pc.m_MethodName} not found on {pc.m_Target}");
                    continue;
                }
                try { m.Invoke(pc.m_Target, pc.m_HasArgument ? new[] { pc.m_Argument } : args); }
                catch (TargetInvocationException e) when (e.InnerException != null)
                {
                    System.Runtime.ExceptionServices.ExceptionDispatchInfo.Capture(e.InnerException).Throw();
                }
            }
        }

        protected List<T> Calls<T>() where T : Delegate
        {
            var l = new List<T>();
            foreach (var d in m_Listeners) l.Add((T)d);
            return l;
        }

        static MethodInfo FindMethod(Type t, string name, int n)
        {
            for (; t != null; t = t.BaseType)
                foreach (var m in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    if (m.Name == name && m.GetParameters().Length == n) return m;
            foreach (var p in t?.GetProperties() ?? new PropertyInfo[0])
                if (p.Name == name && n == 1 && p.CanWrite) return p.SetMethod;
            return null;
        }
    }

    [Serializable]
    public class UnityEvent : UnityEventBase
    {
        public void AddListener(UnityAction call) => AddCall(call);
        public void RemoveListener(UnityAction call) => RemoveCall(call);
        public void Invoke() { InvokePersistent(); foreach (var c in Calls<UnityAction>()) c(); }
    }

    [Serializable]
    public class UnityEvent<T0> : UnityEventBase
    {
        public void AddListener(UnityAction<T0> call) => AddCall(call);
        public void RemoveListener(UnityAction<T0> call) => RemoveCall(call);
        public void Invoke(T0 arg0) { InvokePersistent(arg0); foreach (var c in Calls<UnityAction<T0>>()) c(arg0); }
    }

    [Serializable]
    public class UnityEvent<T0, T1> : UnityEventBase
    {
        public void AddListener(UnityAction<T0, T1> call) => AddCall(call);
        public void RemoveListener(UnityAction<T0, T1> call) => RemoveCall(call);
        public void Invoke(T0 arg0, T1 arg1) { InvokePersistent(arg0, arg1); foreach (var c in Calls<UnityAction<T0, T1>>()) c(arg0, arg1); }
    }

    [Serializable]
    public class UnityEvent<T0, T1, T2> : UnityEventBase
    {
        public void AddListener(UnityAction<T0, T1, T2> call) => AddCall(call);
        public void RemoveListener(UnityAction<T0, T1, T2> call) => RemoveCall(call);
        public void Invoke(T0 arg0, T1 arg1, T2 arg2) { InvokePersistent(arg0, arg1, arg2); foreach (var c in Calls<UnityAction<T0, T1, T2>>()) c(arg0, arg1, arg2); }
    }

    [Serializable]
    public class UnityEvent<T0, T1, T2, T3> : UnityEventBase
    {
        public void AddListener(UnityAction<T0, T1, T2, T3> call) => AddCall(call);
        public void RemoveListener(UnityAction<T0, T1, T2, T3> call) => RemoveCall(call);
        public void Invoke(T0 arg0, T1 arg1, T2 arg2, T3 arg3) { InvokePersistent(arg0, arg1, arg2, arg3); foreach (var c in Calls<UnityAction<T0, T1, T2, T3>>()) c(arg0, arg1, arg2, arg3); }
    }
}

namespace UnityEngine
{
    public static partial class Host
    {
        /// <summary>Wires a call as a scene would (a persistent listener): the method of target named methodName,
        /// called with the event's arguments, or with argument when one is given.</summary>
        public static void AddPersistentListener(Events.UnityEventBase unityEvent, Object target, string methodName)
            => unityEvent.AddPersistent(target, methodName, null, false);
        public static void AddPersistentListener(Events.UnityEventBase unityEvent, Object target, string methodName, object argument)
            => unityEvent.AddPersistent(target, methodName, argument, true);
    }
}

// Stand-in for the engine's script messages: finds Awake, Start, Update... by name (private ones too) and calls them.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    internal static class Messages
    {
        static readonly Dictionary<(Type, string, int), MethodInfo> s_Cache = new Dictionary<(Type, string, int), MethodInfo>();

        // most derived instance method of that name taking argCount parameters, up to (not into) the engine's Object
        internal static MethodInfo Find(Type type, string name, int argCount)
        {
            var key = (type, name, argCount);
            if (s_Cache.TryGetValue(key, out var m)) return m;
            for (var t = type; t != null && t != typeof(Object) && t != typeof(object); t = t.BaseType)
            {
                foreach (var mi in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    if (mi.Name == name && mi.GetParameters().Length == argCount && !mi.IsGenericMethodDefinition) { m = mi; break; }
                if (m != null) break;
            }
            s_Cache[key] = m;
            return m;
        }

        internal static bool Has(Object target, string name) => Find(target.GetType(), name, 0) != null;

        // calls the message if the object has it; an exception is logged, as the engine does, and the frame goes on
        internal static void Send(Object target, string name, params object[] args)
        {
            if (target is null) return;
            int n = args?.Length ?? 0;
            var m = Find(target.GetType(), name, n);
            if (m == null && n > 0) { m = Find(target.GetType(), name, 0); args = null; }
            if (m == null) return;
            object result;
            try { result = m.Invoke(target, args); }
            catch (TargetInvocationException e) { Debug.LogException(e.InnerException ?? e, target); return; }
            if (result is IEnumerator routine && target is MonoBehaviour mb && !mb.m_Destroyed && mb.gameObject.activeInHierarchy)
                Coroutines.Start(mb, routine, name);
        }
    }
}

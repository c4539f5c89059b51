// Stand-in for UnityEngine.MonoBehaviour and ScriptableObject: script bases with coroutines and Invoke.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    public class MonoBehaviour : Behaviour
    {
        public bool useGUILayout { get; set; } = true;
        public bool runInEditMode { get; set; }

        public static void print(object message) => Debug.Log(message);

        // ---- coroutines ----
        public Coroutine StartCoroutine(IEnumerator routine)
        {
            if (routine == null) throw new NullReferenceException("routine is null");
            if (!(m_GameObject != null && m_GameObject.activeInHierarchy))
            {
                Debug.LogError($"Coroutine couldn't be started because the game object '{name}' is inactive!");
                return null;
            }
            return Coroutines.Start(this, routine, null);
        }
        public Coroutine StartCoroutine(string methodName) => StartCoroutine(methodName, null);
        public Coroutine StartCoroutine(string methodName, object value)
        {
            var m = Messages.Find(GetType(), methodName, value == null ? 0 : 1);
            if (m == null) { Debug.LogError($"Coroutine '{methodName}' couldn't be started!"); return null; }
            var e = (IEnumerator)m.Invoke(this, value == null ? null : new[] { value });
            if (!(m_GameObject != null && m_GameObject.activeInHierarchy)) return null;
            return Coroutines.Start(this, e, methodName);
        }
        [Obsolete] public Coroutine StartCoroutine_Auto(IEnumerator routine) => StartCoroutine(routine);
        public void StopCoroutine(IEnumerator routine) => Coroutines.Stop(this, routine);
        public void StopCoroutine(Coroutine routine) => Coroutines.Stop(this, routine);
        public void StopCoroutine(string methodName) => Coroutines.Stop(this, methodName);
        public void StopAllCoroutines() => Coroutines.StopAll(this);

        // ---- Invoke ----
        public void Invoke(string methodName, float time) => Invoker.Add(this, methodName, time, -1f);
        public void InvokeRepeating(string methodName, float time, float repeatRate) => Invoker.Add(this, methodName, time, repeatRate);
        public void CancelInvoke() => Invoker.Cancel(this, null);
        public void CancelInvoke(string methodName) => Invoker.Cancel(this, methodName);
        public bool IsInvoking() => Invoker.Has(this, null);
        public bool IsInvoking(string methodName) => Invoker.Has(this, methodName);
    }

    public class ScriptableObject : Object
    {
        [NonSerialized] internal bool m_Awoken;

        public static ScriptableObject CreateInstance(string className)
        {
            foreach (var asm in AppDomain.CurrentDomain.GetAssemblies())
                foreach (var t in asm.GetTypes())
                    if ((t.Name == className || t.FullName == className) && typeof(ScriptableObject).IsAssignableFrom(t))
                        return CreateInstance(t);
            // When no loaded type matches, this stub returns null without a message, whereas Unity
            // also logs a warning that no script has that name.
            return null;
        }
        public static ScriptableObject CreateInstance(Type type)
        {
            var so = (ScriptableObject)Activator.CreateInstance(type, true);
            Cloner.FillSerialized(so);
            so.name = "";
            Host.AwakeAsset(so);
            return so;
        }
        public static T CreateInstance<T>() where T : ScriptableObject => (T)CreateInstance(typeof(T));
        /// <summary>
        /// An empty body here; in Unity it marks the object dirty so that the editor saves it.
        /// </summary>
        public void SetDirty() { }
    }

    // Invoke / InvokeRepeating timers, checked each frame on scaled time
    internal static class Invoker
    {
        class Entry { public MonoBehaviour target; public string method; public float due; public float repeat; }
        static readonly List<Entry> s_Entries = new List<Entry>();

        internal static void Add(MonoBehaviour mb, string method, float time, float repeat)
        {
            if (Messages.Find(mb.GetType(), method, 0) == null)
            {
                Debug.LogError($"Trying to Invoke method: {mb.GetType().Name}.{method} couldn't be called.");
                return;
            }
            s_Entries.Add(new Entry { target = mb, method = method, due = Time.time + Mathf.Max(0f, time), repeat = repeat });
        }
        internal static void Cancel(MonoBehaviour mb, string method) => s_Entries.RemoveAll(e => ReferenceEquals(e.target, mb) && (method == null || e.method == method));
        internal static bool Has(MonoBehaviour mb, string method) => s_Entries.Exists(e => ReferenceEquals(e.target, mb) && (method == null || e.method == method));
        internal static void Clear() => s_Entries.Clear();

        internal static void Run()
        {
            foreach (var e in s_Entries.ToArray())
            {
                if (!s_Entries.Contains(e)) continue;
                if (e.target.m_Destroyed) { s_Entries.Remove(e); continue; }
                if (e.due > Time.time) continue;
                if (e.repeat > 0f) e.due += e.repeat;
                else s_Entries.Remove(e);
                if (e.target.m_GameObject.activeInHierarchy || e.repeat <= 0f)
                    Messages.Send(e.target, e.method);
            }
        }
    }
}

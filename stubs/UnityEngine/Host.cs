// Stand-in for the engine's player loop: the host (example program, tests) drives frames with a fixed step;
// this file keeps the live objects and calls their messages in the engine's order.
using System;
using System.Collections.Generic;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    // per-frame hook for engine parts written as components (called after Update, before LateUpdate)
    internal interface IFrameTick
    {
        void FrameTick();
    }

    public static partial class Host
    {
        /// <summary>Game seconds one frame lasts (unscaled).</summary>
        public static float FrameStep = 1f / 30f;
        /// <summary>Debug.Log output goes to the console when set.</summary>
        public static bool LogToConsole = true;

        internal static readonly List<Exception> s_Exceptions = new List<Exception>();
        /// <summary>Exceptions the game's code threw inside engine calls (logged and swallowed, as the engine does).</summary>
        public static IReadOnlyList<Exception> Exceptions => s_Exceptions;

        /// <summary>Called once a frame after Update, for engine parts that are not components (tweens).</summary>
        internal static event Action Ticked;

        internal static int s_AssetScope;
        internal static readonly List<GameObject> s_GameObjects = new List<GameObject>();
        internal static readonly List<Component> s_Components = new List<Component>();
        internal static readonly List<Object> s_Assets = new List<Object>();
        static readonly List<KeyValuePair<Object, double>> s_DestroyQueue = new List<KeyValuePair<Object, double>>();
        static double s_FixedAccumulator;

        // ---- public entry ----
        public static void Step()
        {
            // Each frame lasts exactly FrameStep game seconds, whatever wall-clock time passes,
            // whereas Unity measures the real length of each frame.
            float step = FrameStep;
            Time.s_FrameCount++;
            Time.s_UnscaledDeltaTime = step;
            Time.s_UnscaledTime += step;
            // Time.deltaTime is FrameStep times timeScale with no clamp to Time.maximumDeltaTime
            // as Unity applies, so a large FrameStep or timeScale makes the loop below run as many
            // FixedUpdate steps as fit, with no cap.
            Time.s_DeltaTime = step * Time.timeScale;
            Time.s_Time += Time.s_DeltaTime;

            SceneManager.ProcessPending();
            RunStarts();

            s_FixedAccumulator += Time.s_DeltaTime;
            while (s_FixedAccumulator + 1E-06 >= Time.fixedDeltaTime && Time.fixedDeltaTime > 0f)
            {
                s_FixedAccumulator -= Time.fixedDeltaTime;
                Time.s_FixedTime += Time.fixedDeltaTime;
                Time.s_InFixed = true;
                try
                {
                    SendToLive("FixedUpdate");
                    Coroutines.RunPhase(Coroutine.Wait.Fixed);
                }
                finally { Time.s_InFixed = false; }
            }

            SendToLive("Update");
            Invoker.Run();
            Coroutines.RunUpdate();
            foreach (var c in s_Components.ToArray())
                if (c is IFrameTick tick && c is Behaviour b && b.m_Live && !b.m_Destroyed)
                    try { tick.FrameTick(); } catch (Exception e) { Debug.LogException(e, c); }
            try { Ticked?.Invoke(); } catch (Exception e) { Debug.LogException(e); }
            SendToLive("LateUpdate");
            // OnGUI is sent once per frame here, while Unity calls it once or more per frame, once
            // for each GUI event.
            SendToLive("OnGUI");
            Coroutines.RunPhase(Coroutine.Wait.EndOfFrame);
            ProcessDestroys();
        }

        public static void Run(int frames)
        {
            for (int i = 0; i < frames; i++) Step();
        }

        public static bool RunUntil(Func<bool> done, int maxFrames)
        {
            for (int i = 0; i < maxFrames; i++)
            {
                if (done()) return true;
                Step();
            }
            return done();
        }

        /// <summary>Runs frames for that many game seconds (unscaled).</summary>
        public static void RunSeconds(float seconds) => Run(Mathf.CeilToInt(seconds / FrameStep - 1E-04f));

        /// <summary>Destroys every object, forgets registered scenes and resources, resets time, PlayerPrefs (in memory) and logs.</summary>
        public static void Reset()
        {
            foreach (var go in s_GameObjects.ToArray())
                if (!go.m_Destroyed && go.transform.m_Parent is null) DestroyNow(go);
            foreach (var a in s_Assets.ToArray()) DestroyNow(a);
            s_GameObjects.Clear();
            s_Components.Clear();
            s_Assets.Clear();
            s_DestroyQueue.Clear();
            s_Deferred.Clear();
            s_Deferring = 0;
            Coroutines.Clear();
            Invoker.Clear();
            s_FixedAccumulator = 0;
            Time.Reset();
            SceneManager.Reset();
            Resources.Reset();
            PlayerPrefs.Reset();
            // Random is seeded with 0 on every Reset so runs repeat, unlike Unity, which starts
            // Random from a different seed at each launch.
            Random.InitState(0);
            Application.Reset();
            s_Exceptions.Clear();
            ResetParts?.Invoke();
        }

        /// <summary>Called by Reset so that other stand-in parts can clear their own state.</summary>
        internal static event Action ResetParts;

        /// <summary>Runs build like a scene load: the objects it creates (new GameObject, AddComponent, Instantiate) get their
        /// field values first and come alive together when it returns (Awake and OnEnable, then Start on the next frame).</summary>
        public static void Build(Action build)
        {
            s_Deferring++;
            try { build(); }
            finally
            {
                if (--s_Deferring == 0) ActivateDeferred();
            }
        }

        internal static int s_Deferring;
        static readonly List<GameObject> s_Deferred = new List<GameObject>();

        internal static void Defer(GameObject go)
        {
            go.m_Pending = true;
            s_Deferred.Add(go);
        }

        static void ActivateDeferred()
        {
            var list = s_Deferred.ToArray();
            s_Deferred.Clear();
            foreach (var go in list) go.m_Pending = false;
            foreach (var go in list)
                if (!go.m_Destroyed && go.transform.m_Parent is null) ActivityChanged(go, false);
        }

        /// <summary>Creates a ScriptableObject asset as a loaded asset would be: setup fills its fields, then
        /// OnAfterDeserialize, Awake and OnEnable run.</summary>
        public static T CreateAsset<T>(Action<T> setup = null) where T : ScriptableObject
        {
            var so = (T)Activator.CreateInstance(typeof(T), true);
            Cloner.FillSerialized(so);
            so.name = typeof(T).Name;
            setup?.Invoke(so);
            if (so is ISerializationCallbackReceiver r)
                try { r.OnAfterDeserialize(); } catch (Exception e) { Debug.LogException(e); }
            AwakeAsset(so);
            return so;
        }

        /// <summary>Creates a prefab root: it never lives (no Awake, not found, not in a scene) until instantiated.</summary>
        public static GameObject CreatePrefab(string name, params Type[] components)
        {
            using (PrefabScope()) return new GameObject(name, components);
        }

        /// <summary>Creates a child under a prefab (or any) parent without making it live on its own first.</summary>
        public static GameObject CreateChild(Transform parent, string name, params Type[] components)
        {
            using (PrefabScope())
            {
                var go = new GameObject(name, components);
                go.transform.SetParent(parent, false);
                return go;
            }
        }

        /// <summary>While the scope is open, new GameObjects are prefab objects (they come alive only through Instantiate).</summary>
        public static IDisposable PrefabScope() => new Scope();

        sealed class Scope : IDisposable
        {
            bool m_Open = true;
            public Scope() { s_AssetScope++; }
            public void Dispose() { if (m_Open) { m_Open = false; s_AssetScope--; } }
        }

        /// <summary>Tells the live scripts that the application gained or lost focus.</summary>
        public static void Focus(bool hasFocus)
        {
            Application.RaiseFocus(hasFocus);
            SendToAll("OnApplicationFocus", hasFocus);
        }

        internal static void SendToAll(string message, params object[] args)
        {
            foreach (var c in s_Components.ToArray())
                if (c is MonoBehaviour b && !b.m_Destroyed && b.m_GameObject.activeInHierarchy) Messages.Send(b, message, args);
        }

        // ---- registry ----
        internal static void Register(GameObject go) => s_GameObjects.Add(go);

        internal static IEnumerable<GameObject> LiveGameObjects()
        {
            foreach (var go in s_GameObjects.ToArray())
                if (!go.m_Destroyed && go.scene.isLoaded) yield return go;
        }

        internal static List<Object> FindObjects(Type type, bool includeInactive)
        {
            var res = new List<Object>();
            if (typeof(GameObject).IsAssignableFrom(type))
            {
                foreach (var go in LiveGameObjects())
                    if (includeInactive || go.activeInHierarchy) res.Add(go);
            }
            else if (typeof(Component).IsAssignableFrom(type) || type.IsInterface)
            {
                foreach (var c in s_Components.ToArray())
                    if (!c.m_Destroyed && type.IsInstanceOfType(c) && c.m_GameObject.scene.isLoaded && (includeInactive || c.m_GameObject.activeInHierarchy))
                        res.Add(c);
                if (type.IsInterface) return res;
            }
            if (!typeof(Component).IsAssignableFrom(type) && !typeof(GameObject).IsAssignableFrom(type))
                foreach (var a in s_Assets.ToArray())
                    if (!a.m_Destroyed && type.IsInstanceOfType(a)) res.Add(a);
            return res;
        }

        internal static List<Transform> RootsOf(Transform t)
        {
            var scene = t.m_GameObject.scene;
            var l = new List<Transform>();
            foreach (var go in s_GameObjects)
                if (!go.m_Destroyed && go.transform.m_Parent is null && go.m_Scene == scene) l.Add(go.transform);
            return l;
        }

        internal static void SetRootIndex(Transform t, int index)
        {
            var roots = RootsOf(t);
            roots.Remove(t);
            s_GameObjects.Remove(t.m_GameObject);
            if (index >= roots.Count || index < 0) s_GameObjects.Add(t.m_GameObject);
            else s_GameObjects.Insert(s_GameObjects.IndexOf(roots[index].m_GameObject), t.m_GameObject);
        }

        // ---- lifecycle ----
        internal static void AwakeAsset(Object asset)
        {
            if (!s_Assets.Contains(asset)) s_Assets.Add(asset);
            if (asset is ScriptableObject so)
            {
                if (so.m_Awoken) return;
                so.m_Awoken = true;
            }
            Messages.Send(asset, "Awake");
            if (!asset.m_Destroyed) Messages.Send(asset, "OnEnable");
        }

        internal static void ComponentAdded(Component c)
        {
            s_Components.Add(c);
            if (c.m_GameObject.activeInHierarchy) Wake(c);
        }

        static void Wake(Component c)
        {
            if (c.m_Destroyed) return;
            if (!c.m_Awoken)
            {
                c.m_Awoken = true;
                Messages.Send(c, "Awake");
            }
            if (c is Behaviour b && b.m_Enabled && !b.m_Live && !b.m_Destroyed && b.m_GameObject.activeInHierarchy)
            {
                b.m_Live = true;
                Messages.Send(b, "OnEnable");
            }
        }

        static void Sleep(Component c)
        {
            if (c is Behaviour b && b.m_Live)
            {
                b.m_Live = false;
                Messages.Send(b, "OnDisable");
            }
            if (c is MonoBehaviour mb) Coroutines.StopAll(mb);
        }

        internal static void EnabledChanged(Behaviour b)
        {
            if (b.m_Destroyed || b.m_GameObject is null || !b.m_GameObject.activeInHierarchy) return;
            if (b.m_Enabled) Wake(b);
            else if (b.m_Live)
            {
                b.m_Live = false;
                Messages.Send(b, "OnDisable");
            }
        }

        /// <summary>
        /// This hook does nothing, so a parent change sends no message from here; Unity sends
        /// OnTransformParentChanged to the moved object's scripts.
        /// </summary>
        internal static void ParentChanged(Transform t) { }

        // called after activeSelf, the parent or the scene of go changed; was = activeInHierarchy before
        internal static void ActivityChanged(GameObject go, bool was)
        {
            bool now = go.activeInHierarchy;
            if (now == was) return;
            if (now) Activate(go);
            else Deactivate(go);
        }

        static void Activate(GameObject go)
        {
            if (go.m_Destroyed || !go.m_ActiveSelf) return;
            foreach (var c in go.m_Components.ToArray())
            {
                if (!go.activeInHierarchy) return;
                Wake(c);
            }
            foreach (var ch in go.transform.m_Children.ToArray())
                if (go.activeInHierarchy) Activate(ch.m_GameObject);
        }

        static void Deactivate(GameObject go, bool root = true)
        {
            if (go.m_Destroyed || (!root && !go.m_ActiveSelf)) return;
            foreach (var ch in go.transform.m_Children.ToArray()) Deactivate(ch.m_GameObject, false);
            foreach (var c in go.m_Components.ToArray()) Sleep(c);
        }

        static void RunStarts()
        {
            foreach (var c in s_Components.ToArray())
                if (c is Behaviour b && b.m_Live && !b.m_Started && !b.m_Destroyed && b.m_GameObject.activeInHierarchy)
                {
                    b.m_Started = true;
                    Messages.Send(b, "Start");
                }
        }

        static void SendToLive(string message)
        {
            foreach (var c in s_Components.ToArray())
                if (c is Behaviour b && b.m_Live && b.m_Started && !b.m_Destroyed)
                    Messages.Send(b, message);
        }

        // ---- destruction ----
        internal static void QueueDestroy(Object obj, float delay)
        {
            s_DestroyQueue.Add(new KeyValuePair<Object, double>(obj, Time.s_Time + delay));
        }

        static void ProcessDestroys()
        {
            if (s_DestroyQueue.Count == 0) return;
            var due = s_DestroyQueue.FindAll(e => e.Value <= Time.s_Time + 1E-05);
            s_DestroyQueue.RemoveAll(e => e.Value <= Time.s_Time + 1E-05);
            foreach (var e in due) DestroyNow(e.Key);
        }

        internal static void DestroyNow(Object obj)
        {
            if (!Object.IsAlive(obj)) return;
            switch (obj)
            {
                case GameObject go:
                    if (go.activeInHierarchy) Deactivate(go);
                    var all = new List<GameObject>();
                    Collect(go.transform, all);
                    foreach (var g in all)
                        foreach (var c in g.m_Components.ToArray())
                        {
                            if (c is MonoBehaviour mb) { Coroutines.StopAll(mb); Invoker.Cancel(mb, null); }
                            if (c.m_Awoken) Messages.Send(c, "OnDestroy");
                        }
                    if (!(go.transform.m_Parent is null)) go.transform.m_Parent.m_Children.Remove(go.transform);
                    go.transform.m_Parent = null;
                    foreach (var g in all)
                    {
                        g.m_Destroyed = true;
                        foreach (var c in g.m_Components)
                        {
                            c.m_Destroyed = true;
                            s_Components.Remove(c);
                        }
                        s_GameObjects.Remove(g);
                    }
                    break;
                case Transform t:
                    Debug.LogError("Destroying the transform component is not permitted. Destroy the GameObject instead.");
                    break;
                case Component c:
                    Sleep(c);
                    if (c is MonoBehaviour m) Invoker.Cancel(m, null);
                    if (c.m_Awoken) Messages.Send(c, "OnDestroy");
                    c.m_Destroyed = true;
                    c.m_GameObject.m_Components.Remove(c);
                    s_Components.Remove(c);
                    break;
                default:
                    if (s_Assets.Contains(obj))
                    {
                        Messages.Send(obj, "OnDisable");
                        Messages.Send(obj, "OnDestroy");
                        s_Assets.Remove(obj);
                    }
                    obj.m_Destroyed = true;
                    break;
            }
        }

        static void Collect(Transform t, List<GameObject> into)
        {
            into.Add(t.m_GameObject);
            foreach (var c in t.m_Children) Collect(c, into);
        }
    }
}

// Stand-in for UnityEngine.GameObject: a node of the scene holding components, with activation and lookups.
using System;
using System.Collections.Generic;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    public sealed class GameObject : Object
    {
        internal readonly List<Component> m_Components = new List<Component>();
        internal bool m_ActiveSelf = true;
        // scene of a root object (children follow their root); an invalid scene marks a prefab/asset that never lives
        internal Scene m_Scene;
        // a root created inside Host.Build (or a scene's builder): it comes alive when the build ends
        internal bool m_Pending;

        public GameObject() : this("New Game Object") { }
        public GameObject(string name) : this(name, null) { }
        public GameObject(string name, params Type[] components)
        {
            m_Name = name;
            m_Scene = Host.s_AssetScope > 0 ? default(Scene) : SceneManager.CurrentScene;
            bool rect = components != null && Array.IndexOf(components, typeof(RectTransform)) >= 0;
            var t = rect ? new RectTransform() : new Transform();
            t.m_GameObject = this;
            m_Components.Add(t);
            Host.Register(this);
            if (Host.s_AssetScope == 0 && Host.s_Deferring > 0) Host.Defer(this);
            if (components != null)
                foreach (var c in components)
                    if (c != typeof(Transform) && c != typeof(RectTransform)) AddComponent(c);
        }

        public Transform transform => (Transform)m_Components[0];
        public GameObject gameObject => this;
        /// <summary>
        /// This stub accepts any string as a tag; Unity throws when the tag is not defined in the
        /// tag manager.
        /// </summary>
        public string tag { get; set; } = "Untagged";
        /// <summary>
        /// This stub keeps any int; Unity accepts only layers 0 to 31 and logs an error otherwise.
        /// </summary>
        public int layer { get; set; }
        public bool isStatic { get; set; }
        public bool activeSelf => m_ActiveSelf;
        public bool activeInHierarchy
        {
            get
            {
                if (m_Destroyed) return false;
                var t = transform;
                while (true)
                {
                    if (!t.m_GameObject.m_ActiveSelf) return false;
                    if (t.m_Parent is null) return t.m_GameObject.m_Scene.IsValid() && !t.m_GameObject.m_Pending;
                    t = t.m_Parent;
                }
            }
        }
        public Scene scene => transform.root.gameObject.m_Scene;
        [Obsolete] public bool active { get => activeInHierarchy; set => SetActive(value); }

        public void SetActive(bool value)
        {
            // This stub silently ignores a destroyed object; in Unity, calling SetActive on a
            // destroyed GameObject throws MissingReferenceException.
            if (m_ActiveSelf == value || m_Destroyed) return;
            bool was = activeInHierarchy;
            m_ActiveSelf = value;
            Host.ActivityChanged(this, was);
        }

        public bool CompareTag(string tag) => this.tag == tag;

        // ---- components ----
        public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));
        public Component AddComponent(Type componentType)
        {
            foreach (RequireComponent req in componentType.GetCustomAttributes(typeof(RequireComponent), true))
                foreach (var rt in new[] { req.m_Type0, req.m_Type1, req.m_Type2 })
                    if (rt != null && GetComponent(rt) is null) AddComponent(rt);
            if (componentType == typeof(RectTransform))
            {
                if (transform is RectTransform rt) return rt;
                Transform.Replace(transform, new RectTransform());
                return transform;
            }
            var c = (Component)Activator.CreateInstance(componentType, true);
            Cloner.FillSerialized(c);
            c.m_GameObject = this;
            m_Components.Add(c);
            Host.ComponentAdded(c);
            return c;
        }

        public T GetComponent<T>() => (T)(object)GetComponent(typeof(T));
        public Component GetComponent(Type type)
        {
            foreach (var c in m_Components)
                if (!c.m_Destroyed && type.IsInstanceOfType(c)) return c;
            return null;
        }
        public Component GetComponent(string type)
        {
            foreach (var c in m_Components)
                if (!c.m_Destroyed && (c.GetType().Name == type || c.GetType().FullName == type)) return c;
            return null;
        }
        public bool TryGetComponent<T>(out T component)
        {
            component = GetComponent<T>();
            return component != null;
        }
        public T[] GetComponents<T>() { var l = new List<T>(); GetComponents(l); return l.ToArray(); }
        public void GetComponents<T>(List<T> results)
        {
            results.Clear();
            foreach (var c in m_Components)
                if (!c.m_Destroyed && c is T t) results.Add(t);
        }
        public Component[] GetComponents(Type type)
        {
            var l = new List<Component>();
            foreach (var c in m_Components)
                if (!c.m_Destroyed && type.IsInstanceOfType(c)) l.Add(c);
            return l.ToArray();
        }

        public T GetComponentInChildren<T>() => GetComponentInChildren<T>(false);
        public T GetComponentInChildren<T>(bool includeInactive) => (T)(object)GetComponentInChildren(typeof(T), includeInactive);
        public Component GetComponentInChildren(Type type) => GetComponentInChildren(type, false);
        public Component GetComponentInChildren(Type type, bool includeInactive)
        {
            var l = new List<Component>();
            Collect(transform, type, includeInactive, l, true);
            return l.Count > 0 ? l[0] : null;
        }
        public T[] GetComponentsInChildren<T>() => GetComponentsInChildren<T>(false);
        public T[] GetComponentsInChildren<T>(bool includeInactive) { var l = new List<T>(); GetComponentsInChildren(includeInactive, l); return l.ToArray(); }
        public void GetComponentsInChildren<T>(List<T> results) => GetComponentsInChildren(false, results);
        public void GetComponentsInChildren<T>(bool includeInactive, List<T> results)
        {
            results.Clear();
            var l = new List<Component>();
            Collect(transform, typeof(T), includeInactive, l, false);
            foreach (var c in l) results.Add((T)(object)c);
        }
        public Component[] GetComponentsInChildren(Type type, bool includeInactive = false)
        {
            var l = new List<Component>();
            Collect(transform, type, includeInactive, l, false);
            return l.ToArray();
        }
        static void Collect(Transform t, Type type, bool includeInactive, List<Component> into, bool first)
        {
            if (!includeInactive && !t.m_GameObject.activeInHierarchy && t.m_GameObject.m_Scene.IsValid()) return;
            if (!includeInactive && !t.m_GameObject.m_ActiveSelf) return;
            foreach (var c in t.m_GameObject.m_Components)
                if (!c.m_Destroyed && type.IsInstanceOfType(c)) { into.Add(c); if (first) return; }
            foreach (var ch in t.m_Children.ToArray())
            {
                Collect(ch, type, includeInactive, into, first);
                if (first && into.Count > 0) return;
            }
        }

        public T GetComponentInParent<T>() => GetComponentInParent<T>(false);
        public T GetComponentInParent<T>(bool includeInactive) => (T)(object)GetComponentInParent(typeof(T), includeInactive);
        public Component GetComponentInParent(Type type, bool includeInactive = false)
        {
            for (var t = transform; !(t is null); t = t.m_Parent)
            {
                if (!includeInactive && !t.m_GameObject.activeInHierarchy && t.m_GameObject.m_Scene.IsValid()) continue;
                var c = t.m_GameObject.GetComponent(type);
                if (!(c is null)) return c;
            }
            return null;
        }
        public T[] GetComponentsInParent<T>(bool includeInactive = false)
        {
            var l = new List<T>();
            for (var t = transform; !(t is null); t = t.m_Parent)
            {
                if (!includeInactive && !t.m_GameObject.activeInHierarchy) continue;
                foreach (var c in t.m_GameObject.m_Components)
                    if (!c.m_Destroyed && c is T x) l.Add(x);
            }
            return l.ToArray();
        }

        // ---- finding objects in the loaded scenes (active ones only) ----
        public static GameObject Find(string name)
        {
            if (name == null) return null;
            if (name.Contains("/"))
            {
                bool rooted = name.StartsWith("/");
                string[] parts = name.TrimStart('/').Split(new[] { '/' }, 2);
                foreach (var go in Host.LiveGameObjects())
                {
                    if (go.transform.m_Parent is null || !rooted)
                        if (go.name == parts[0] && go.activeInHierarchy)
                        {
                            var t = parts.Length > 1 ? go.transform.Find(parts[1]) : go.transform;
                            if (!(t is null) && t.gameObject.activeInHierarchy) return t.gameObject;
                        }
                }
                return null;
            }
            foreach (var go in Host.LiveGameObjects())
                if (go.name == name && go.activeInHierarchy) return go;
            return null;
        }
        public static GameObject FindWithTag(string tag) => FindGameObjectWithTag(tag);
        public static GameObject FindGameObjectWithTag(string tag)
        {
            foreach (var go in Host.LiveGameObjects())
                if (go.tag == tag && go.activeInHierarchy) return go;
            return null;
        }
        public static GameObject[] FindGameObjectsWithTag(string tag)
        {
            var l = new List<GameObject>();
            foreach (var go in Host.LiveGameObjects())
                if (go.tag == tag && go.activeInHierarchy) l.Add(go);
            return l.ToArray();
        }
    }
}

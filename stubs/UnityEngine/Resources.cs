// Stand-in for UnityEngine.Resources: answers what the host registered under a path (assets and prefabs are built in code).
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public static class Resources
    {
        static readonly List<KeyValuePair<string, Object>> s_Registered = new List<KeyValuePair<string, Object>>();

        internal static void Reset() => s_Registered.Clear();

        internal static void Register(string path, Object asset) => s_Registered.Add(new KeyValuePair<string, Object>(Normalize(path), asset));

        static string Normalize(string path) => (path ?? "").Replace('\\', '/').Trim('/');

        // the asset itself, or for a component type the component on a registered prefab
        static Object As(Object o, Type type)
        {
            if (!Object.IsAlive(o)) return null;
            if (type.IsInstanceOfType(o)) return o;
            if (o is GameObject go && (typeof(Component).IsAssignableFrom(type) || type.IsInterface)) return go.GetComponent(type);
            return null;
        }

        public static Object Load(string path) => Load(path, typeof(Object));
        public static T Load<T>(string path) where T : Object => (T)Load(path, typeof(T));
        public static Object Load(string path, Type systemTypeInstance)
        {
            path = Normalize(path);
            foreach (var kv in s_Registered)
                if (kv.Key == path)
                {
                    var o = As(kv.Value, systemTypeInstance);
                    if (o != null) return o;
                }
            return null;
        }

        public static ResourceRequest LoadAsync(string path) => LoadAsync(path, typeof(Object));
        public static ResourceRequest LoadAsync<T>(string path) where T : Object => LoadAsync(path, typeof(T));
        public static ResourceRequest LoadAsync(string path, Type type)
        {
            // The asset is looked up at once and the request is complete before it is returned in
            // this stub, where Unity loads asynchronously over later frames.
            var r = new ResourceRequest { m_Asset = Load(path, type) };
            r.Complete();
            return r;
        }

        public static Object[] LoadAll(string path) => LoadAll(path, typeof(Object));
        public static T[] LoadAll<T>(string path) where T : Object => Array.ConvertAll(LoadAll(path, typeof(T)), o => (T)o);
        public static Object[] LoadAll(string path, Type systemTypeInstance)
        {
            path = Normalize(path);
            var res = new List<Object>();
            foreach (var kv in s_Registered)
                if (path == "" || kv.Key == path || kv.Key.StartsWith(path + "/"))
                {
                    var o = As(kv.Value, systemTypeInstance);
                    if (o != null && !res.Contains(o)) res.Add(o);
                }
            return res.ToArray();
        }

        // every registered asset and every object alive or not in a scene (prefabs included) of that type
        public static T[] FindObjectsOfTypeAll<T>() where T : Object => Array.ConvertAll(FindObjectsOfTypeAll(typeof(T)), o => (T)o);
        public static Object[] FindObjectsOfTypeAll(Type type)
        {
            var res = new List<Object>();
            foreach (var kv in s_Registered)
                if (Object.IsAlive(kv.Value) && type.IsInstanceOfType(kv.Value) && !res.Contains(kv.Value)) res.Add(kv.Value);
            foreach (var go in Host.s_GameObjects.ToArray())
            {
                if (go.m_Destroyed) continue;
                if (type.IsInstanceOfType(go) && !res.Contains(go)) res.Add(go);
                foreach (var c in go.m_Components)
                    if (!c.m_Destroyed && type.IsInstanceOfType(c) && !res.Contains(c)) res.Add(c);
            }
            foreach (var a in Host.s_Assets.ToArray())
                if (!a.m_Destroyed && type.IsInstanceOfType(a) && !res.Contains(a)) res.Add(a);
            return res.ToArray();
        }

        public static AsyncOperation UnloadUnusedAssets()
        {
            // Completes at once without freeing anything in this stub, where Unity unloads
            // unreferenced assets asynchronously.
            var op = new AsyncOperation();
            op.Complete();
            return op;
        }
        /// <summary>
        /// Empty in this stub, where Unity frees the asset's memory.
        /// </summary>
        public static void UnloadAsset(Object assetToUnload) { }
    }

    public static partial class Host
    {
        /// <summary>Registers an asset or prefab under a Resources path ("Folder/Name", no extension); several may share a path.</summary>
        public static void RegisterResource(string path, Object asset) => Resources.Register(path, asset);
    }
}

// Stand-in for UnityEngine.SceneManagement: scenes are not files here; the host registers a builder per build index
// and name (or path), and loading a scene runs its builder at the start of the next frame.
using System;
using System.Collections.Generic;
using System.IO;

namespace UnityEngine.SceneManagement
{
    public enum LoadSceneMode { Single, Additive }

    public enum UnloadSceneOptions { None, UnloadAllEmbeddedSceneObjects }

    public struct LoadSceneParameters
    {
        public LoadSceneMode loadSceneMode;
        public LoadSceneParameters(LoadSceneMode mode) { loadSceneMode = mode; }
    }

    public struct Scene : IEquatable<Scene>
    {
        internal int m_Handle;

        internal Scene(int handle) { m_Handle = handle; }

        internal SceneManager.SceneData Data => SceneManager.DataOf(m_Handle);

        public int handle => m_Handle;
        public bool IsValid() => Data != null;
        public string name { get => Data?.name; set { if (Data != null) Data.name = value; } }
        public string path => Data?.path ?? "";
        public int buildIndex => Data?.buildIndex ?? -1;
        public bool isLoaded => Data != null && Data.loaded;
        public bool isDirty => false;
        /// <summary>
        /// Stored in each Scene value in this stub, so a Scene fetched again from SceneManager
        /// starts as false; Unity keeps this flag with the scene itself.
        /// </summary>
        public bool isSubScene { get; set; }
        public int rootCount => GetRootGameObjects().Length;

        public GameObject[] GetRootGameObjects()
        {
            var l = new List<GameObject>();
            GetRootGameObjects(l);
            return l.ToArray();
        }
        public void GetRootGameObjects(List<GameObject> rootGameObjects)
        {
            rootGameObjects.Clear();
            if (!isLoaded) return;
            foreach (var go in Host.s_GameObjects)
                if (!go.m_Destroyed && go.transform.m_Parent is null && go.m_Scene.m_Handle == m_Handle) rootGameObjects.Add(go);
        }

        // places the scene's origin at the given point: every root object moves by the difference to the last placement
        public void MoveRootObjectsTo(Vector3 position)
        {
            var d = Data;
            if (d == null) return;
            Vector3 delta = position - d.origin;
            foreach (var go in GetRootGameObjects()) go.transform.position += delta;
            d.origin = position;
        }

        public static bool operator ==(Scene a, Scene b) => a.m_Handle == b.m_Handle;
        public static bool operator !=(Scene a, Scene b) => a.m_Handle != b.m_Handle;
        public bool Equals(Scene other) => m_Handle == other.m_Handle;
        public override bool Equals(object other) => other is Scene s && s.m_Handle == m_Handle;
        public override int GetHashCode() => m_Handle;
        public override string ToString() => name ?? "(invalid scene)";
    }

    public static class SceneManager
    {
        internal sealed class SceneData
        {
            public int handle;
            public string name;
            public string path;
            public int buildIndex = -1;
            public bool loaded;
            public Vector3 origin;
        }

        sealed class Registered
        {
            public int buildIndex;
            public string name;
            public string path;
            public Action builder;
        }

        sealed class Pending
        {
            public Registered scene;
            public LoadSceneMode mode;
            public AsyncOperation op;
            public Scene unload;
        }

        static readonly Dictionary<int, SceneData> s_Data = new Dictionary<int, SceneData>();
        static readonly List<SceneData> s_Loaded = new List<SceneData>();
        static readonly List<Registered> s_Registered = new List<Registered>();
        static readonly List<Pending> s_Pending = new List<Pending>();
        static int s_NextHandle = 1;
        static SceneData s_Active;
        static SceneData s_Building;
        static SceneData s_DontDestroy;

        public static event Action<Scene, LoadSceneMode> sceneLoaded;
        public static event Action<Scene> sceneUnloaded;
        public static event Action<Scene, Scene> activeSceneChanged;

        static SceneManager() { Reset(); }

        internal static SceneData DataOf(int handle) => handle != 0 && s_Data.TryGetValue(handle, out var d) ? d : null;

        internal static Scene DontDestroyOnLoadScene => new Scene(s_DontDestroy.handle);

        // the scene new GameObjects go to: the one a builder is filling, else the active scene
        internal static Scene CurrentScene => new Scene((s_Building ?? s_Active).handle);

        static SceneData NewData(string name, string path, int buildIndex)
        {
            var d = new SceneData { handle = s_NextHandle++, name = name, path = path, buildIndex = buildIndex, loaded = true };
            s_Data[d.handle] = d;
            return d;
        }

        internal static void Reset()
        {
            s_Data.Clear();
            s_Loaded.Clear();
            s_Registered.Clear();
            s_Pending.Clear();
            s_DontDestroy = NewData("DontDestroyOnLoad", "", -1);
            s_Active = NewData("Untitled", "", -1);
            s_Loaded.Add(s_Active);
            s_Building = null;
        }

        internal static void Register(int buildIndex, string name, Action builder)
        {
            string path = name;
            if (name.Contains("/") || name.EndsWith(".unity")) name = Path.GetFileNameWithoutExtension(name);
            else path = "Assets/Scenes/" + name + ".unity";
            s_Registered.RemoveAll(r => (buildIndex >= 0 && r.buildIndex == buildIndex) || r.path == path);
            s_Registered.Add(new Registered { buildIndex = buildIndex, name = name, path = path, builder = builder });
        }

        static Registered Find(string nameOrPath)
        {
            foreach (var r in s_Registered)
                if (r.path == nameOrPath || r.name == nameOrPath) return r;
            return null;
        }
        static Registered Find(int buildIndex)
        {
            foreach (var r in s_Registered)
                if (r.buildIndex == buildIndex) return r;
            return null;
        }

        public static int sceneCount => s_Loaded.Count;
        public static int sceneCountInBuildSettings
        {
            get { int n = 0; foreach (var r in s_Registered) if (r.buildIndex >= 0) n++; return n; }
        }
        public static Scene GetActiveScene() => new Scene(s_Active.handle);
        public static bool SetActiveScene(Scene scene)
        {
            var d = scene.Data;
            if (d == null || !d.loaded || d == s_DontDestroy) return false;
            var old = GetActiveScene();
            s_Active = d;
            activeSceneChanged?.Invoke(old, scene);
            return true;
        }
        public static Scene GetSceneAt(int index)
        {
            if (index < 0 || index >= s_Loaded.Count) throw new ArgumentException("Invalid scene index " + index);
            return new Scene(s_Loaded[index].handle);
        }
        public static Scene GetSceneByName(string name)
        {
            foreach (var d in s_Loaded) if (d.name == name || d.path == name) return new Scene(d.handle);
            return default;
        }
        public static Scene GetSceneByPath(string scenePath)
        {
            foreach (var d in s_Loaded) if (d.path == scenePath) return new Scene(d.handle);
            return default;
        }
        public static Scene GetSceneByBuildIndex(int buildIndex)
        {
            foreach (var d in s_Loaded) if (d.buildIndex == buildIndex) return new Scene(d.handle);
            return default;
        }
        public static Scene CreateScene(string sceneName)
        {
            // Duplicate names are accepted in this stub, where Unity throws an ArgumentException
            // if a loaded scene already has that name.
            var d = NewData(sceneName, "", -1);
            s_Loaded.Add(d);
            return new Scene(d.handle);
        }
        public static void MoveGameObjectToScene(GameObject go, Scene scene)
        {
            // A non-root object or a scene that is not loaded is silently ignored in this stub,
            // where Unity reports an error.
            if (go.transform.m_Parent is null && scene.isLoaded) go.m_Scene = scene;
        }
        public static void MergeScenes(Scene sourceScene, Scene destinationScene)
        {
            foreach (var go in sourceScene.GetRootGameObjects()) go.m_Scene = destinationScene;
            Unload(sourceScene.Data);
        }

        // ---- loading ----
        public static void LoadScene(int sceneBuildIndex) => LoadScene(sceneBuildIndex, LoadSceneMode.Single);
        public static void LoadScene(int sceneBuildIndex, LoadSceneMode mode) => Queue(Find(sceneBuildIndex), "#" + sceneBuildIndex, mode);
        public static void LoadScene(string sceneName) => LoadScene(sceneName, LoadSceneMode.Single);
        public static void LoadScene(string sceneName, LoadSceneMode mode) => Queue(Find(sceneName), sceneName, mode);
        public static AsyncOperation LoadSceneAsync(int sceneBuildIndex) => LoadSceneAsync(sceneBuildIndex, LoadSceneMode.Single);
        public static AsyncOperation LoadSceneAsync(int sceneBuildIndex, LoadSceneMode mode) => Queue(Find(sceneBuildIndex), "#" + sceneBuildIndex, mode);
        public static AsyncOperation LoadSceneAsync(string sceneName) => LoadSceneAsync(sceneName, LoadSceneMode.Single);
        public static AsyncOperation LoadSceneAsync(string sceneName, LoadSceneMode mode) => Queue(Find(sceneName), sceneName, mode);
        public static AsyncOperation LoadSceneAsync(string sceneName, LoadSceneParameters parameters) => LoadSceneAsync(sceneName, parameters.loadSceneMode);

        static AsyncOperation Queue(Registered r, string what, LoadSceneMode mode)
        {
            if (r == null)
            {
                Debug.LogError($"Scene '{what}' couldn't be loaded because it has not been added to the build settings or the AssetBundle has not been loaded.");
                return null;
            }
            var op = new AsyncOperation();
            s_Pending.Add(new Pending { scene = r, mode = mode, op = op });
            return op;
        }

        public static AsyncOperation UnloadSceneAsync(int sceneBuildIndex) => UnloadSceneAsync(GetSceneByBuildIndex(sceneBuildIndex));
        public static AsyncOperation UnloadSceneAsync(string sceneName) => UnloadSceneAsync(GetSceneByName(sceneName));
        public static AsyncOperation UnloadSceneAsync(Scene scene) => UnloadSceneAsync(scene, UnloadSceneOptions.None);
        public static AsyncOperation UnloadSceneAsync(Scene scene, UnloadSceneOptions options)
        {
            var d = scene.Data;
            if (d == null || !d.loaded || s_Loaded.Count <= 1 || d == s_DontDestroy)
            {
                Debug.LogError("Unloading the last loaded scene or an invalid scene is not supported");
                return null;
            }
            var op = new AsyncOperation();
            s_Pending.Add(new Pending { unload = scene, op = op });
            return op;
        }
        /// <summary>
        /// Only queues the unload for the next frame and always returns true in this stub, where
        /// Unity unloads at once and returns whether that succeeded.
        /// </summary>
        [Obsolete] public static bool UnloadScene(Scene scene) { UnloadSceneAsync(scene); return true; }
        [Obsolete] public static bool UnloadScene(string sceneName) { UnloadSceneAsync(sceneName); return true; }

        // start of frame: carry out the loads and unloads asked for since the last frame
        internal static void ProcessPending()
        {
            if (s_Pending.Count == 0) return;
            foreach (var p in s_Pending.ToArray())
            {
                if (p.scene == null)
                {
                    s_Pending.Remove(p);
                    Unload(p.unload.Data);
                    p.op.Complete();
                    continue;
                }
                if (!p.op.allowSceneActivation)
                {
                    p.op.m_Progress = 0.9f;
                    continue;
                }
                s_Pending.Remove(p);
                Load(p.scene, p.mode);
                p.op.Complete();
            }
        }

        static void Load(Registered r, LoadSceneMode mode)
        {
            if (mode == LoadSceneMode.Single)
                foreach (var d in s_Loaded.ToArray()) Unload(d, true);
            var data = NewData(r.name, r.path, r.buildIndex);
            s_Loaded.Add(data);
            var old = GetActiveScene();
            if (mode == LoadSceneMode.Single) s_Active = data;
            var scene = new Scene(data.handle);
            var building = s_Building;
            s_Building = data;
            try { if (r.builder != null) Host.Build(r.builder); }
            catch (Exception e) { Debug.LogException(e); }
            finally { s_Building = building; }
            if (mode == LoadSceneMode.Single) Time.s_LevelLoadTime = Time.s_Time;
            sceneLoaded?.Invoke(scene, mode);
            if (mode == LoadSceneMode.Single) activeSceneChanged?.Invoke(old, scene);
        }

        static void Unload(SceneData d, bool force = false)
        {
            if (d == null || !d.loaded || d == s_DontDestroy) return;
            var scene = new Scene(d.handle);
            foreach (var go in scene.GetRootGameObjects()) Host.DestroyNow(go);
            d.loaded = false;
            s_Loaded.Remove(d);
            if (s_Active == d && s_Loaded.Count > 0) s_Active = s_Loaded[0];
            sceneUnloaded?.Invoke(scene);
        }
    }
}

namespace UnityEngine
{
    public static partial class Host
    {
        /// <summary>Registers the builder of a scene: it creates the scene's objects when the scene loads, as in Host.Build
        /// (fields first, then all come alive together).
        /// name is a scene name or an asset path ("Assets/.../X.unity"); buildIndex -1 for a scene outside the build list.</summary>
        public static void RegisterScene(int buildIndex, string name, Action builder) => SceneManagement.SceneManager.Register(buildIndex, name, builder);
    }
}

// Stand-in for UnityEngine.SceneManagement: scenes are builders the start registers (SceneManager.RegisterScene);
// a load (sync or async) happens at the start of the next EngineLoop.Step, as the engine loads on the next frame.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public class AsyncOperation : YieldInstruction
    {
        internal bool m_Done;
        internal float m_Progress;
        Action<AsyncOperation> m_Completed;
        public bool isDone => m_Done;
        public float progress => m_Progress;
        /// <summary>
        /// Stored but never read in this stub, whereas Unity uses priority to order pending async
        /// operations.
        /// </summary>
        public int priority { get; set; }
        public bool allowSceneActivation { get; set; } = true;
        public event Action<AsyncOperation> completed
        {
            add { if (m_Done) value(this); else m_Completed += value; }
            remove => m_Completed -= value;
        }
        internal void Finish()
        {
            m_Progress = 1f; m_Done = true;
            try { m_Completed?.Invoke(this); } catch (Exception e) { Debug.LogException(e); }
        }
        internal static AsyncOperation Done() { var op = new AsyncOperation(); op.Finish(); return op; }
    }
}

namespace UnityEngine.SceneManagement
{
    public enum LoadSceneMode { Single = 0, Additive = 1 }
    public enum UnloadSceneOptions { None = 0, UnloadAllEmbeddedSceneObjects = 1 }

    public struct Scene : IEquatable<Scene>
    {
        readonly int m_Handle;
        internal Scene(int handle) { m_Handle = handle; }
        SceneManager.Info Info => SceneManager.Get(m_Handle);
        public int handle => m_Handle;
        public string name => Info?.Name;
        /// <summary>
        /// Always built under Assets/Scenes from the name in this stub; Unity gives the scene
        /// asset's actual path.
        /// </summary>
        public string path => Info == null ? null : "Assets/Scenes/" + Info.Name + ".unity";
        public int buildIndex => Info?.BuildIndex ?? -1;
        public bool isLoaded => Info?.Loaded ?? false;
        public bool isDirty => false;
        public int rootCount => GetRootGameObjects().Length;
        public bool IsValid() => Info != null;
        public GameObject[] GetRootGameObjects() { int h = m_Handle; return EngineLoop.s_Objects.Where(g => !g.m_Destroyed && g.m_SceneHandle == h && g.m_Transform.m_Parent == null).ToArray(); }
        public void GetRootGameObjects(List<GameObject> rootGameObjects) { rootGameObjects.Clear(); rootGameObjects.AddRange(GetRootGameObjects()); }
        public static bool operator ==(Scene a, Scene b) => a.m_Handle == b.m_Handle;
        public static bool operator !=(Scene a, Scene b) => a.m_Handle != b.m_Handle;
        public bool Equals(Scene other) => m_Handle == other.m_Handle;
        public override bool Equals(object other) => other is Scene s && s.m_Handle == m_Handle;
        public override int GetHashCode() => m_Handle;
    }

    public static class SceneManager
    {
        internal sealed class Info { public int Handle; public string Name; public int BuildIndex; public bool Loaded; }
        sealed class Pending { public int BuildIndex; public LoadSceneMode Mode; public AsyncOperation Op; public Scene Unload; }

        static readonly SortedDictionary<int, (string name, Action builder)> s_Registered = new SortedDictionary<int, (string, Action)>();
        static readonly List<Info> s_Scenes = new List<Info>();
        static readonly List<Pending> s_Pending = new List<Pending>();
        static int s_NextHandle, s_Active, s_Building;
        internal static int DontDestroyOnLoadHandle { get; private set; }

        public static event Action<Scene, LoadSceneMode> sceneLoaded;
        public static event Action<Scene> sceneUnloaded;
        public static event Action<Scene, Scene> activeSceneChanged;

        static SceneManager() { Reset(); }
        internal static void Reset()
        {
            s_Registered.Clear(); s_Scenes.Clear(); s_Pending.Clear();
            sceneLoaded = null; sceneUnloaded = null; activeSceneChanged = null;
            s_NextHandle = 0; s_Building = 0;
            DontDestroyOnLoadHandle = NewScene("DontDestroyOnLoad", -1).Handle;
            s_Active = NewScene("Untitled", -1).Handle;
        }
        static Info NewScene(string name, int buildIndex) { var i = new Info { Handle = ++s_NextHandle, Name = name, BuildIndex = buildIndex, Loaded = true }; s_Scenes.Add(i); return i; }
        internal static Info Get(int handle) => s_Scenes.FirstOrDefault(s => s.Handle == handle && s.Loaded);
        internal static int NewObjectSceneHandle => s_Building != 0 ? s_Building : s_Active;
        internal static int RootIndex(GameObject go) => Array.IndexOf(new Scene(go.m_SceneHandle).GetRootGameObjects(), go);
        static IEnumerable<Info> UserScenes => s_Scenes.Where(s => s.Loaded && s.Handle != DontDestroyOnLoadHandle);

        /// <summary>Stand-in hook: the start registers each scene of the build with the code that creates its objects.</summary>
        public static void RegisterScene(int buildIndex, string name, Action builder) { s_Registered[buildIndex] = (name, builder); }

        public static int sceneCount => UserScenes.Count();
        public static int sceneCountInBuildSettings => s_Registered.Count;
        public static Scene GetActiveScene() => new Scene(s_Active);
        public static bool SetActiveScene(Scene scene)
        {
            if (!scene.IsValid() || scene.handle == DontDestroyOnLoadHandle) return false;
            Scene old = GetActiveScene();
            s_Active = scene.handle;
            if (old != scene) activeSceneChanged?.Invoke(old, scene);
            return true;
        }
        public static Scene GetSceneAt(int index) => new Scene(UserScenes.ElementAt(index).Handle);
        public static Scene GetSceneByName(string name) => new Scene(UserScenes.FirstOrDefault(s => s.Name == name)?.Handle ?? 0);
        public static Scene GetSceneByBuildIndex(int buildIndex) => new Scene(UserScenes.FirstOrDefault(s => s.BuildIndex == buildIndex)?.Handle ?? 0);
        /// <summary>
        /// A child object or an invalid scene is silently ignored in this stub, where Unity throws
        /// an ArgumentException.
        /// </summary>
        public static void MoveGameObjectToScene(GameObject go, Scene scene) { if (go.transform.parent == null && scene.IsValid()) go.SetSceneRecursive(scene.handle); }

        static int IndexOf(string sceneName)
        {
            foreach (var kv in s_Registered) if (kv.Value.name == sceneName || sceneName.EndsWith("/" + kv.Value.name) || sceneName.EndsWith("/" + kv.Value.name + ".unity")) return kv.Key;
            return -1;
        }
        public static void LoadScene(string sceneName) => LoadScene(sceneName, LoadSceneMode.Single);
        public static void LoadScene(string sceneName, LoadSceneMode mode) { int i = IndexOf(sceneName); if (i < 0) NotInBuild(sceneName); else LoadScene(i, mode); }
        public static void LoadScene(int sceneBuildIndex) => LoadScene(sceneBuildIndex, LoadSceneMode.Single);
        public static void LoadScene(int sceneBuildIndex, LoadSceneMode mode) => Queue(sceneBuildIndex, mode, null);
        public static AsyncOperation LoadSceneAsync(string sceneName) => LoadSceneAsync(sceneName, LoadSceneMode.Single);
        public static AsyncOperation LoadSceneAsync(string sceneName, LoadSceneMode mode) { int i = IndexOf(sceneName); if (i < 0) { NotInBuild(sceneName); return null; } return LoadSceneAsync(i, mode); }
        public static AsyncOperation LoadSceneAsync(int sceneBuildIndex) => LoadSceneAsync(sceneBuildIndex, LoadSceneMode.Single);
        public static AsyncOperation LoadSceneAsync(int sceneBuildIndex, LoadSceneMode mode)
        {
            if (!s_Registered.ContainsKey(sceneBuildIndex)) { NotInBuild("#" + sceneBuildIndex); return null; }
            var op = new AsyncOperation();
            Queue(sceneBuildIndex, mode, op);
            return op;
        }
        static void NotInBuild(string scene) => Debug.LogError("Scene '" + scene + "' couldn't be loaded because it has not been added to the build settings or the AssetBundle has not been loaded.");
        static void Queue(int index, LoadSceneMode mode, AsyncOperation op)
        {
            if (!s_Registered.ContainsKey(index)) { NotInBuild("#" + index); return; }
            s_Pending.Add(new Pending { BuildIndex = index, Mode = mode, Op = op });
        }

        public static AsyncOperation UnloadSceneAsync(int sceneBuildIndex) => UnloadSceneAsync(GetSceneByBuildIndex(sceneBuildIndex));
        public static AsyncOperation UnloadSceneAsync(string sceneName) => UnloadSceneAsync(GetSceneByName(sceneName));
        public static AsyncOperation UnloadSceneAsync(Scene scene)
        {
            if (!scene.IsValid() || sceneCount <= 1) { Debug.LogWarning("Unloading the last loaded scene or an invalid scene is not supported."); return null; }
            var op = new AsyncOperation();
            s_Pending.Add(new Pending { BuildIndex = -1, Op = op, Unload = scene });
            return op;
        }
        /// <summary>
        /// The options are ignored in this stub, whereas Unity with UnloadAllEmbeddedSceneObjects
        /// also unloads the objects loaded from the scene's file.
        /// </summary>
        public static AsyncOperation UnloadSceneAsync(Scene scene, UnloadSceneOptions options) => UnloadSceneAsync(scene);

        /// <summary>Runs the loads and unloads asked for since the last frame (EngineLoop.Step calls it first).</summary>
        internal static void ProcessPending()
        {
            var list = s_Pending.ToList(); s_Pending.Clear();
            foreach (Pending p in list)
            {
                if (p.Op != null && !p.Op.allowSceneActivation)
                {
                    p.Op.m_Progress = 0.9f;
                    s_Pending.Add(p);   // held until the caller allows activation
                    continue;
                }
                if (p.BuildIndex < 0) Unload(p.Unload);
                else Load(p.BuildIndex, p.Mode);
                // An async operation finishes in the same frame its load runs, with progress
                // jumping straight to 1; Unity loads over several frames and reports progress
                // along the way.
                p.Op?.Finish();
            }
        }

        static void Unload(Scene scene)
        {
            Info info = Get(scene.handle);
            if (info == null) return;
            foreach (GameObject go in scene.GetRootGameObjects()) EngineLoop.DestroyNow(go);
            info.Loaded = false;
            s_Scenes.Remove(info);
            if (s_Active == info.Handle)
            {
                Info next = UserScenes.FirstOrDefault();
                if (next != null) SetActiveScene(new Scene(next.Handle));
            }
            try { sceneUnloaded?.Invoke(scene); } catch (Exception e) { Debug.LogException(e); }
        }

        static void Load(int buildIndex, LoadSceneMode mode)
        {
            var (name, builder) = s_Registered[buildIndex];
            if (mode == LoadSceneMode.Single)
                foreach (Info old in UserScenes.ToList())
                {
                    var scene = new Scene(old.Handle);
                    foreach (GameObject go in scene.GetRootGameObjects()) EngineLoop.DestroyNow(go);
                    old.Loaded = false; s_Scenes.Remove(old);
                    try { sceneUnloaded?.Invoke(scene); } catch (Exception e) { Debug.LogException(e); }
                }
            Info info = NewScene(name, buildIndex);
            var loaded = new Scene(info.Handle);
            if (mode == LoadSceneMode.Single)
            {
                Scene old = new Scene(s_Active);
                s_Active = info.Handle;
                Time.LevelLoaded();
                try { activeSceneChanged?.Invoke(old, loaded); } catch (Exception e) { Debug.LogException(e); }
            }
            int before = s_Building;
            s_Building = info.Handle;
            try { EngineLoop.Build(builder ?? (() => { })); }
            finally { s_Building = before; }
            if (sceneLoaded != null)
                foreach (Action<Scene, LoadSceneMode> d in sceneLoaded.GetInvocationList())
                    try { d(loaded, mode); } catch (Exception e) { Debug.LogException(e); }
        }
    }
}

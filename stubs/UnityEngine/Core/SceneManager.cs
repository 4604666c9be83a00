// Stand-in for UnityEngine.SceneManagement: scenes are built by the builders the host registered (unknown names: empty scene).
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine.SceneManagement
{
    public enum LoadSceneMode { Single, Additive }

    internal sealed class SceneData
    {
        static int s_NextHandle;
        internal readonly int handle = ++s_NextHandle;
        internal string name, path;
        internal bool isLoaded;
        internal static readonly List<SceneData> s_Loaded = new List<SceneData>();
        internal static SceneData s_Active, s_Building;
        internal static SceneData DontDestroy = new SceneData { name = "DontDestroyOnLoad", isLoaded = true };
        internal static SceneData ForNewObject => s_Building ?? s_Active;
        internal static void Reset()
        {
            s_Loaded.Clear(); DontDestroy = new SceneData { name = "DontDestroyOnLoad", isLoaded = true };
            s_Active = new SceneData { name = "Untitled", path = "", isLoaded = true }; s_Loaded.Add(s_Active); s_Building = null;
        }
        static SceneData() { Reset(); }
        internal GameObject[] Roots => Engine.s_Objects.Where(g => !g.m_Destroyed && g.m_Scene == this && g.transform.parent == null && !g.m_IsTemplate).ToArray();
    }

    public struct Scene : IEquatable<Scene>
    {
        readonly SceneData m_Data;
        internal Scene(SceneData d) { m_Data = d; }
        internal SceneData Data => m_Data;
        public int handle => m_Data?.handle ?? 0;
        public string name => m_Data?.name;
        public string path => m_Data?.path;
        /// <summary>
        /// A default Scene gives an empty array here, where Unity throws an ArgumentException for a
        /// scene that is invalid or not loaded.
        /// </summary>
        public GameObject[] GetRootGameObjects() => m_Data?.Roots ?? new GameObject[0];
        public static bool operator ==(Scene a, Scene b) => a.m_Data == b.m_Data;
        public static bool operator !=(Scene a, Scene b) => a.m_Data != b.m_Data;
        public bool Equals(Scene o) => m_Data == o.m_Data;
        public override bool Equals(object o) => o is Scene s && Equals(s);
        public override int GetHashCode() => handle;
    }

    public static class SceneManager
    {
        internal static readonly List<(string name, Action build)> s_Registered = new List<(string, Action)>();
        static readonly List<Action> s_Pending = new List<Action>();

        public static event Action<Scene, LoadSceneMode> sceneLoaded;
        public static event Action<Scene> sceneUnloaded;
        public static event Action<Scene, Scene> activeSceneChanged;
        public static Scene GetActiveScene() => new Scene(SceneData.s_Active);
        public static bool SetActiveScene(Scene scene)
        {
            if (scene.Data == null || !scene.Data.isLoaded) return false;
            Scene old = GetActiveScene();
            SceneData.s_Active = scene.Data;
            if (old != scene) activeSceneChanged?.Invoke(old, scene);
            return true;
        }
        public static Scene GetSceneByName(string name) => new Scene(SceneData.s_Loaded.FirstOrDefault(s => s.name == name || s.path == name));
        public static void LoadScene(string sceneName) => LoadScene(sceneName, LoadSceneMode.Single);
        public static void LoadScene(string sceneName, LoadSceneMode mode) { s_Pending.Add(() => Load(sceneName, mode)); }
        public static AsyncOperation LoadSceneAsync(string sceneName) => LoadSceneAsync(sceneName, LoadSceneMode.Single);
        public static AsyncOperation LoadSceneAsync(string sceneName, LoadSceneMode mode)
        {
            AsyncOperation op = new AsyncOperation();
            Action step = null;
            step = () =>
            {
                // Progress jumps to 0.9 at the first processed frame, where Unity's rises as the
                // load proceeds.
                op.m_Progress = 0.9f;
                if (!op.allowSceneActivation) { s_Pending.Add(step); return; }
                Load(sceneName, mode);
                op.Finish();
            };
            s_Pending.Add(step);
            return op;
        }
        public static AsyncOperation UnloadSceneAsync(string sceneName) => UnloadSceneAsync(GetSceneByName(sceneName));
        public static AsyncOperation UnloadSceneAsync(Scene scene)
        {
            if (scene.Data == null || !scene.Data.isLoaded || SceneData.s_Loaded.Count <= 1) return null;
            AsyncOperation op = new AsyncOperation();
            s_Pending.Add(() => { Unload(scene.Data); op.Finish(); });
            return op;
        }

        // Runs the scene operations asked for during the previous frame (called by the host at the start of a frame).
        internal static void ProcessPending()
        {
            Action[] now = s_Pending.ToArray();
            s_Pending.Clear();
            foreach (Action a in now) a();
        }
        static void Unload(SceneData s)
        {
            if (!s.isLoaded) return;
            foreach (GameObject g in s.Roots) Engine.DestroyNow(g);
            s.isLoaded = false;
            SceneData.s_Loaded.Remove(s);
            if (SceneData.s_Active == s && SceneData.s_Loaded.Count > 0) SetActiveScene(new Scene(SceneData.s_Loaded[0]));
            sceneUnloaded?.Invoke(new Scene(s));
        }
        internal static void Load(string sceneName, LoadSceneMode mode)
        {
            if (mode == LoadSceneMode.Single) foreach (SceneData old in SceneData.s_Loaded.ToArray()) { Unload(old); }
            // A name that no builder was registered for still loads, as an empty scene, where
            // Unity logs an error and loads nothing.
            int index = s_Registered.FindIndex(r => r.name == sceneName);
            // The path is built from the name alone, where Unity gives the scene asset's own path.
            SceneData s = new SceneData { name = sceneName, path = "Assets/Scenes/" + sceneName + ".unity" };
            SceneData.s_Loaded.Add(s);
            SceneData prev = SceneData.s_Building;
            SceneData.s_Building = s;
            try { if (index >= 0) s_Registered[index].build?.Invoke(); }
            catch (Exception ex) { Debug.LogException(ex); }
            finally { SceneData.s_Building = prev; }
            if (prev == null) Engine.WakeDeferred();
            s.isLoaded = true;
            if (mode == LoadSceneMode.Single || SceneData.s_Active == null || !SceneData.s_Active.isLoaded) SetActiveScene(new Scene(s));
            sceneLoaded?.Invoke(new Scene(s), mode);
        }
        internal static void Reset()
        {
            s_Registered.Clear(); s_Pending.Clear();
            sceneLoaded = null; sceneUnloaded = null; activeSceneChanged = null;
            SceneData.Reset();
        }
    }
}

// Stand-in for UnityEngine.SceneManagement: scenes by name and build index from the host's list,
// single and additive loads (sync and async), unloads, the active scene and the unload event.
// Loading a scene creates its objects through Engine.SceneHook, which the host fills.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace UnityEngine.SceneManagement
{
    public enum LoadSceneMode { Single, Additive }

    internal sealed class SceneData
    {
        static int s_NextHandle;
        internal readonly int handle = ++s_NextHandle;
        internal string name;
        internal int buildIndex;
        internal bool loaded;
    }

    public struct Scene : IEquatable<Scene>
    {
        internal readonly SceneData m_Data;
        internal Scene(SceneData data) { m_Data = data; }
        public int handle => m_Data?.handle ?? 0;
        public string name => m_Data?.name;
        public int buildIndex => m_Data?.buildIndex ?? -1;
        public bool isLoaded => m_Data != null && m_Data.loaded;
        public GameObject[] GetRootGameObjects()
        {
            var d = m_Data;
            return World.s_Objects.Where(g => !g.m_Destroyed && !g.m_IsAsset && g.transform.parent == null && g.m_Scene == d).ToArray();
        }
        public static bool operator ==(Scene a, Scene b) => a.m_Data == b.m_Data;
        public static bool operator !=(Scene a, Scene b) => a.m_Data != b.m_Data;
        public bool Equals(Scene o) => m_Data == o.m_Data;
        public override bool Equals(object o) => o is Scene s && Equals(s);
        public override int GetHashCode() => handle;
    }

    public static class SceneUtility
    {
        /// <summary>
        /// The path is always built from the folder Assets/Scenes and the listed name, whereas
        /// Unity returns the scene's path as it is recorded in the build settings, wherever the
        /// file lies.
        /// </summary>
        public static string GetScenePathByBuildIndex(int buildIndex)
            => buildIndex >= 0 && buildIndex < SceneManager.s_BuildScenes.Length ? $"Assets/Scenes/{SceneManager.s_BuildScenes[buildIndex]}.unity" : "";
    }

    public static class SceneManager
    {
        internal static string[] s_BuildScenes = new string[0];
        internal static readonly List<SceneData> s_Loaded = new List<SceneData>();
        internal static SceneData s_Active;
        internal static SceneData DontDestroyScene = new SceneData { name = "DontDestroyOnLoad", buildIndex = -1, loaded = true };
        static readonly List<Action> s_Pending = new List<Action>();

        public static event Action<Scene> sceneUnloaded;

        internal static void Reset(string[] buildScenes)
        {
            s_BuildScenes = buildScenes ?? new string[0];
            s_Loaded.Clear();
            s_Pending.Clear();
            DontDestroyScene = new SceneData { name = "DontDestroyOnLoad", buildIndex = -1, loaded = true };
            s_Active = null;
            sceneUnloaded = null;
        }

        internal static SceneData ActiveSceneData
        {
            get
            {
                if (s_Active == null || !s_Active.loaded)
                {
                    // No scene loaded yet: objects made before the first load live in an untitled scene.
                    if (s_Active == null || s_Loaded.Count == 0)
                    {
                        var d = new SceneData { name = "Untitled", buildIndex = -1, loaded = true };
                        s_Loaded.Add(d);
                        s_Active = d;
                    }
                    else s_Active = s_Loaded[0];
                }
                return s_Active;
            }
        }

        public static int sceneCount => s_Loaded.Count;
        public static int sceneCountInBuildSettings => s_BuildScenes.Length;
        public static Scene GetActiveScene() => new Scene(ActiveSceneData);
        public static bool SetActiveScene(Scene scene)
        {
            if (scene.m_Data == null || !scene.m_Data.loaded) return false;
            s_Active = scene.m_Data;
            return true;
        }
        public static Scene GetSceneAt(int index) => index >= 0 && index < s_Loaded.Count ? new Scene(s_Loaded[index]) : throw new ArgumentException("Invalid index");
        public static Scene GetSceneByName(string name) => new Scene(s_Loaded.FirstOrDefault(s => s.name == name || $"Assets/Scenes/{s.name}.unity" == name));
        public static Scene GetSceneByBuildIndex(int buildIndex) => new Scene(s_Loaded.FirstOrDefault(s => s.buildIndex == buildIndex));

        static int IndexOf(string sceneName)
        {
            string n = System.IO.Path.GetFileNameWithoutExtension(sceneName ?? "");
            int i = Array.IndexOf(s_BuildScenes, n);
            if (i < 0) throw new ArgumentException($"Scene '{sceneName}' couldn't be loaded because it has not been added to the build settings.");
            return i;
        }

        public static void LoadScene(string sceneName) => LoadScene(IndexOf(sceneName), LoadSceneMode.Single);
        public static void LoadScene(string sceneName, LoadSceneMode mode) => LoadScene(IndexOf(sceneName), mode);
        public static void LoadScene(int sceneBuildIndex) => LoadScene(sceneBuildIndex, LoadSceneMode.Single);
        /// <summary>As in the engine, a scene loaded this way is in place at the start of the next frame.</summary>
        public static void LoadScene(int sceneBuildIndex, LoadSceneMode mode) => LoadSceneAsync(sceneBuildIndex, mode);

        public static AsyncOperation LoadSceneAsync(int sceneBuildIndex) => LoadSceneAsync(sceneBuildIndex, LoadSceneMode.Single);
        /// <summary>The scene loads at the start of the next frame; the operation is done then.</summary>
        public static AsyncOperation LoadSceneAsync(int sceneBuildIndex, LoadSceneMode mode)
        {
            if (sceneBuildIndex < 0 || sceneBuildIndex >= s_BuildScenes.Length)
                throw new ArgumentException($"Scene with build index {sceneBuildIndex} couldn't be loaded because it has not been added to the build settings.");
            var op = new AsyncOperation();
            s_Pending.Add(() => Load(sceneBuildIndex, mode, op));
            return op;
        }

        public static AsyncOperation UnloadSceneAsync(string sceneName) => UnloadSceneAsync(GetSceneByName(sceneName));
        public static AsyncOperation UnloadSceneAsync(int sceneBuildIndex) => UnloadSceneAsync(GetSceneByBuildIndex(sceneBuildIndex));
        public static AsyncOperation UnloadSceneAsync(Scene scene)
        {
            if (scene.m_Data == null || !scene.m_Data.loaded || s_Loaded.Count <= 1)
            {
                Debug.LogWarning("Unloading the last loaded scene or an invalid scene is not supported.");
                return null;
            }
            var op = new AsyncOperation();
            s_Pending.Add(() => { Unload(scene.m_Data); op.Complete(); });
            return op;
        }

        /// <summary>Runs the scene loads and unloads asked for during the last frame.</summary>
        internal static void ProcessPending()
        {
            for (int guard = 0; guard < 8 && s_Pending.Count > 0; guard++)
            {
                var batch = s_Pending.ToArray();
                s_Pending.Clear();
                foreach (var a in batch) a();
            }
        }

        static void Unload(SceneData data)
        {
            if (!data.loaded) return;
            foreach (var root in new Scene(data).GetRootGameObjects()) World.DestroyNow(root);
            data.loaded = false;
            s_Loaded.Remove(data);
            if (s_Active == data) s_Active = s_Loaded.FirstOrDefault();
            Debug.Log($"[Engine] Scene unloaded: {data.name}");
            sceneUnloaded?.Invoke(new Scene(data));
        }

        /// <summary>As in the engine, a single load makes the new scene active before it unloads the old ones.</summary>
        static void Load(int index, LoadSceneMode mode, AsyncOperation op)
        {
            var old = mode == LoadSceneMode.Single ? s_Loaded.ToArray() : new SceneData[0];
            var data = new SceneData { name = s_BuildScenes[index], buildIndex = index, loaded = true };
            s_Loaded.Add(data);
            if (mode == LoadSceneMode.Single || s_Active == null || !s_Active.loaded) s_Active = data;
            foreach (var s in old)
            {
                foreach (var root in new Scene(s).GetRootGameObjects()) World.DestroyNow(root);
                s.loaded = false;
                s_Loaded.Remove(s);
                sceneUnloaded?.Invoke(new Scene(s));
            }
            Debug.Log($"[Engine] Scene loaded: {data.name} ({mode})");
            Engine.BuildScene(data);
            op.Complete();
        }
    }
}

// Stand-in only (no counterpart in the engine): the handle the host and the tests use to do the
// engine's part — a fresh world, the build's scene list, the hook that builds each scene's objects,
// and the player loop (FixedUpdate, Start, Update, coroutines, LateUpdate, end of frame).
using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    public static class Engine
    {
        internal static readonly List<(LogType type, string text)> s_Log = new List<(LogType, string)>();
        internal static readonly List<Exception> s_Exceptions = new List<Exception>();
        static float s_FixedAccumulator;
        static readonly List<Action> s_FrameHooks = new List<Action>();
        static readonly List<Action> s_FixedHooks = new List<Action>();
        static readonly List<Action> s_ResetHooks = new List<Action>();

        /// <summary>Builds a scene's objects when it loads (the engine reads them from the scene file).</summary>
        public static Action<Scene> SceneHook;
        /// <summary>Gives a prefab that Resources.Load makes for a path the structure its scripts need (the engine reads it from the asset).</summary>
        public static Action<string, GameObject> PrefabHook;
        public static bool LogToConsole = true;
        public static bool QuitRequested { get; internal set; }
        public static readonly List<string> OpenedUrls = new List<string>();
        public static IReadOnlyList<Exception> Exceptions => s_Exceptions;
        public static IReadOnlyList<(LogType type, string text)> Log => s_Log;

        /// <summary>Clears the world and starts a new one with the given data folder and scenes in build order.</summary>
        public static void Reset(string persistentDataPath, params string[] buildScenes)
        {
            World.Reset();
            SceneManager.Reset(buildScenes);
            Time.Reset(); Input.Reset(); Screen.Reset(); Cursor.Reset(); QualitySettings.Reset(); PlayerPrefs.Reset(); Application.Reset();
            Resources.Reset();
            Random.InitState(0);
            foreach (var h in s_ResetHooks) h();
            Application.s_PersistentDataPath = persistentDataPath ?? "";
            if (!string.IsNullOrEmpty(persistentDataPath)) Directory.CreateDirectory(persistentDataPath);
            Screen.LoadRemembered();
            s_Log.Clear(); s_Exceptions.Clear(); OpenedUrls.Clear();
            QuitRequested = false;
            s_FixedAccumulator = 0f;
            SceneHook = null;
            PrefabHook = null;
        }

        /// <summary>Loads the scene at build index 0, as the player does when it starts.</summary>
        public static void LoadFirstScene()
        {
            SceneManager.LoadScene(0, LoadSceneMode.Single);
            SceneManager.ProcessPending();
        }

        /// <summary>Creates a scene object with component T, as a scene file would: its null serialized references become placeholders; refs are wired first into the fields whose type they fit.</summary>
        public static T Create<T>(string name, params object[] refs) where T : Component => (T)Create(typeof(T), name, refs);
        // The scene's own content is missing too, so the object is a placeholder: what its scripts ask
        // of it that the host did not make is answered blank.
        public static Component Create(Type type, string name, params object[] refs) => AddTo(Placeholders.NewPlaceholderObject(name ?? type.Name, null, false), type, refs);

        /// <summary>A prefab: an object outside every scene that gets no messages until it is instantiated; a placeholder like other missing content.</summary>
        public static GameObject CreatePrefab(string name) => Placeholders.NewPlaceholderObject(name, null, true);

        /// <summary>Says that the host built all the game scripts of this scene object or prefab (and its clones): it still answers missing engine parts (art, sound) blank, but no game script it lacks.</summary>
        public static void MarkScriptsComplete(GameObject go) => go.m_ScriptsComplete = true;

        /// <summary>A child object of a scene object or a prefab (a prefab's children are part of the prefab).</summary>
        public static GameObject AddChild(GameObject parent, string name) => Placeholders.NewChild(parent.transform, name).gameObject;

        /// <summary>Adds a component T to an existing scene object the way a scene would (filled).</summary>
        public static T AddTo<T>(GameObject go, params object[] refs) where T : Component => (T)AddTo(go, typeof(T), refs);
        public static Component AddTo(GameObject go, Type type, params object[] refs)
        {
            World.BeginDefer();
            try { return Placeholders.AddFilled(go, type, 0, refs); }
            finally { World.EndDefer(); }
        }

        internal static void BuildScene(SceneData data)
        {
            var previous = World.s_LoadingScene;
            World.s_LoadingScene = data;
            World.BeginDefer();
            try { SceneHook?.Invoke(new Scene(data)); }
            catch (Exception e) { Debug.LogException(e); }
            finally
            {
                World.s_LoadingScene = previous;
                World.EndDefer();
            }
        }

        internal static void OnFrame(Action a) => s_FrameHooks.Add(a);
        internal static void OnFixedStep(Action a) => s_FixedHooks.Add(a);
        internal static void OnReset(Action a) => s_ResetHooks.Add(a);

        /// <summary>One pass of the player loop, dt seconds of unscaled time long.</summary>
        public static void Frame(float dt = 1f / 60f)
        {
            Time.frameCount++;
            Time.unscaledDeltaTime = dt;
            Time.unscaledTime += dt;
            Time.realtimeSinceStartup += dt;
            float scaled = Math.Min(dt, Time.maximumDeltaTime) * Time.timeScale;
            Time.deltaTime = scaled;
            Time.time += scaled;

            SceneManager.ProcessPending();

            s_FixedAccumulator += scaled;
            int steps = 0;
            while (Time.fixedDeltaTime > 0f && s_FixedAccumulator >= Time.fixedDeltaTime && steps++ < 20)
            {
                s_FixedAccumulator -= Time.fixedDeltaTime;
                Time.s_InFixed = true;
                Time.fixedTime += Time.fixedDeltaTime;
                try
                {
                    World.RunPhase("FixedUpdate");
                    foreach (var h in s_FixedHooks.ToArray()) h();
                }
                finally { Time.s_InFixed = false; }
            }

            World.RunStarts();
            World.RunPhase("Update");
            Coroutines.Tick();
            Invokes.Tick();
            foreach (var h in s_FrameHooks.ToArray()) h();
            World.RunPhase("LateUpdate");
            World.ProcessDestroyQueue();
            Input.EndFrame();
        }

        /// <summary>Runs frames of dt seconds for the given time, or until Application.Quit.</summary>
        public static void Run(float seconds, float dt = 1f / 60f)
        {
            float end = Time.unscaledTime + seconds;
            while (!QuitRequested && Time.unscaledTime < end) Frame(dt);
        }

        /// <summary>Runs frames until the condition holds; false if it did not within maxSeconds.</summary>
        public static bool RunUntil(Func<bool> condition, float maxSeconds = 30f, float dt = 1f / 60f)
        {
            float end = Time.unscaledTime + maxSeconds;
            while (!condition())
            {
                if (QuitRequested || Time.unscaledTime >= end) return false;
                Frame(dt);
            }
            return true;
        }

        /// <summary>Sends OnApplicationPause or OnApplicationFocus to every behaviour, as the player does when the app goes to the background.</summary>
        public static void SetApplicationPaused(bool paused) => World.Broadcast("OnApplicationPause", paused);
        public static void SetApplicationFocus(bool focus) { World.Broadcast("OnApplicationFocus", focus); Application.RaiseFocus(focus); }
    }
}

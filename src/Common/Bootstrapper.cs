/*
 * Drives startup as one coroutine. It waits for MainManager and its platform handler, then loads
 * the next scene additively with the CPU boost on. It then waits for the engine splash, the custom
 * SplashScreen and SoundManager loading, and unloads the starting scene. The static Loading flag
 * stays true from Awake until the end, when OnFinished fires and the object destroys itself.
 */
using System;
using System.Collections;
using UnityEngine;
using UnityEngine.Rendering;
using UnityEngine.SceneManagement;

namespace Common
{
    public class Bootstrapper : MonoBehaviour
    {
        public static event Action OnFinished;
        public static bool Loading;
        
        [SerializeField] private SplashScreen _splashScreen;
        [SerializeField] private SoundManager _soundManager;


        private void Awake()
        {
            Loading = true;
        }

        private void Start()
        {
            // Keeps this object alive when its own scene is unloaded at the end of the coroutine,
            // which would otherwise destroy it and stop the coroutine midway.
            DontDestroyOnLoad(gameObject);
            StartCoroutine(IW_LoadSceneWhenReady());
        }

        private IEnumerator IW_LoadSceneWhenReady()
        {
            Debug.Log($"Bootstrap: Waiting for PlatformHandler to be ready");
            while (MainManager.Instance == null)
                yield return null;

            while (!MainManager.PlatformHandler.Initialized)
                yield return null;

            var bootstrapScene = SceneManager.GetActiveScene();
            MainManager.PlatformHandler.SetCpuBoost(true);
            
            Debug.Log($"Bootstrap: Loading Scene");
            var loadOp = SceneManager.LoadSceneAsync(1, LoadSceneMode.Additive);
            while (!loadOp.isDone)
                yield return null;
            
            // With the starting scene still loaded, index 1 refers to the scene just added.
            SceneManager.SetActiveScene(SceneManager.GetSceneAt(1));
            MainManager.PlatformHandler.SetCpuBoost(false);
            
            while (!UnityEngine.Rendering.SplashScreen.isFinished)
                yield return null;
            
            // The implicit Unity null check ends the wait if the splash screen is unassigned or
            // destroyed.
            while (_splashScreen && !_splashScreen.IsFinished)
                yield return null;
            
            _soundManager.StartAsyncLoad();
            while (_soundManager && !_soundManager.Ready)
                yield return null;
            SoundManager.Instance.PlayMenuTheme();
            
            var unloadOp = SceneManager.UnloadSceneAsync(bootstrapScene);
            while (!unloadOp.isDone)
                yield return null;

            Loading = false;
            OnFinished?.Invoke();
            Destroy(gameObject);
        }
    }
}

/*
 * Keeps one persistent object that tracks which game scenes are loaded and swaps them, mostly by
 * adding and removing scenes additively. Awake keeps only the first instance, resolves scene build
 * indexes by name into the static ID fields, and hooks scene unloads and quit requests. Navigation
 * options map through a static table to scene names; NavigateScene and LoadNewScene remove the old
 * scene and add the new one. UnloadAndLoadScene and LoadLastScene swap by build index and record
 * the pair so the swap can be reversed. OnSceneChanged and OnNavigationChanged tell listeners
 * after changes, and battle and pause state are held in flags here.
 */
using System.Collections;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.SceneManagement;
using DG.Tweening;
using System;

public class SceneControlManager : MonoBehaviour
{
    public static SceneControlManager Instance;
    /// <summary>
    /// A value with an underscore names a scene before it and an event after it, so
    /// "EventScene_Battle" loads scene "EventScene" with event "Battle".
    /// </summary>
    private static Dictionary<NavigationOption, string> NAVIGATION_OPTION_TO_SCENE_STRING;
    private NavigationOption _currentNavigation;
    private NavigationOption _previousNavigation;
    /// <summary>
    /// Build indexes from the last index-based swap; -1 means none is recorded, and LoadLastScene
    /// then refuses to act.
    /// </summary>
    private int _lastLoadedID = -1;
    private int _currentLoadedID = -1;

    public static event System.Action OnSceneChanged;

    public static event System.Action<NavigationOption> OnNavigationChanged;

    /// <summary>
    /// Filled once in Awake by CacheSceneIndexes; GetBuildIndex reads only this cache.
    /// </summary>
    private Dictionary<string, int> sceneNameToIndexCache = new();

    /// <summary>
    /// Static so the choice persists; once true, OnWantToQuit lets the application close.
    /// </summary>
    private static bool _isQuitting = false;
    private GameObject _quitPopout;

    /// <summary>
    /// While true, NavigateScene and repeat StartBattle calls do nothing; EndBattle clears it.
    /// </summary>
    private bool _battleStarted = false;

    private bool _isInPauseMenu = false;
    public bool IsInPauseMenu { get => _isInPauseMenu; }

    #region Scene IDS
    /// <summary>
    /// Starting values; GatherIds replaces them with real build indexes, or -1 for names not in the
    /// build. SKILLS_ID is not reassigned there and keeps its starting value.
    /// </summary>
    public static int TITLESCENE_ID = 1;
    public static int BATTLEFIELD_ID = 2;
    public static int INVENTORY_ID = 3;
    public static int EVENT_ID = 4;
    public static int RESULT_ID = 5;
    public static int PAUSE_ID = 6;
    public static int RAID_ID = 7;
    public static int STORAGE_ID = 8;
    public static int CLAN_ID = 9;
    public static int FORGE_ID = 10;
    public static int FORMATION_ID = 11;
    public static int TAVERN_ID = 12;
    public static int RUNECIRCLE_ID = 13;
    public static int MAINMENU_ID = 14;
    public static int SKILLS_ID = 15;
    #endregion

    public static bool IsQuitting => _isQuitting;

    private void GatherIds()
    {
        // The cache must be filled first, or every lookup below returns -1.
        CacheSceneIndexes();
        TITLESCENE_ID = GetBuildIndex("TitleScene");
        BATTLEFIELD_ID = GetBuildIndex("Battlefield");
        INVENTORY_ID = GetBuildIndex("Inventory");
        EVENT_ID = GetBuildIndex("EventScene");
        RESULT_ID = GetBuildIndex("ResultScene");
        PAUSE_ID = GetBuildIndex("PauseMenu");
        RAID_ID = GetBuildIndex("RaidScene");
        STORAGE_ID = GetBuildIndex("StorageScene");
        CLAN_ID = GetBuildIndex("ClanScene");
        FORGE_ID = GetBuildIndex("ForgeScene");
        FORMATION_ID = GetBuildIndex("FormationScene");
        TAVERN_ID = GetBuildIndex("TavernScene");
        RUNECIRCLE_ID = GetBuildIndex("RuneCircleScene");
        MAINMENU_ID = GetBuildIndex("MainMenu");

        Debug.Log("Gathered Scene IDs");
    }

    static SceneControlManager()
    {
        NAVIGATION_OPTION_TO_SCENE_STRING = new Dictionary<NavigationOption, string>
        {
            { NavigationOption.CardDecks, "EventScene" },
            { NavigationOption.BattleCards, "EventScene_Battle" },
            { NavigationOption.ItemCards, "EventScene_Item" },
            { NavigationOption.RecruitCards, "EventScene_Recruit" },

            { NavigationOption.Menu, "PauseMenu" },
            { NavigationOption.Formation, "FormationScene" },
            { NavigationOption.Forge, "ForgeScene" },
            { NavigationOption.Tavern, "TavernScene" },
            { NavigationOption.Raid, "RaidScene" },
            { NavigationOption.Runes, "RuneCircleScene" },
            { NavigationOption.Inventory, "Inventory" },
            { NavigationOption.Storage, "StorageScene" },
            { NavigationOption.Invalid, "Invalid" }
        };
    }

    private void Awake()
    {
        // A duplicate destroys itself before subscribing, so the unload and quit handlers are
        // registered only once.
        if (Instance != null)
        {
            Destroy(gameObject);
            return;
        }

        _quitPopout = Resources.Load<GameObject>("Prefabs/QuitPopout");
        
        Instance = this;

        GatherIds();

        DontDestroyOnLoad(gameObject);
        SceneManager.sceneUnloaded += OnSceneUnloaded;
        Application.wantsToQuit += OnWantToQuit;

        // ItemCards maps to "EventScene", which LoadNewScene never unloads, so the first
        // navigation away only adds the new scene.
        _currentNavigation = NavigationOption.ItemCards;

        // Raises DOTween's limits to 500 tweeners and 200 sequences.
        DOTween.SetTweensCapacity(500, 200);
    }

    /// <summary>
    /// Runs for every unloaded scene, including the pause menu, so it resets the pause flag and
    /// kills all tweens without completing them.
    /// </summary>
    static void OnSceneUnloaded(Scene scene)
    {
        CursorManager.Instance.SetNormalCursor();
        DG.Tweening.DOTween.KillAll(false);

        Instance._isInPauseMenu = false;
        OnSceneChanged?.Invoke();
    }

    /// <summary>
    /// Returning false cancels the quit: the first request shows the popout, and a later request
    /// passes once UserConfirmedQuit has set the flag.
    /// </summary>
    private bool OnWantToQuit()
    {
        if (_isQuitting)
            return true;
        
        ShowQuitPopout();
        return false;
    }

    public void UserConfirmedQuit() => _isQuitting = true;

    private void ShowQuitPopout()
    {
        var targetCanvas = FindTopmostCanvas();
        if (targetCanvas != null)
        {
            var confirmationInstance = Instantiate(_quitPopout, targetCanvas.transform);
            confirmationInstance.transform.SetAsLastSibling();
        }
        else
        {
            Debug.LogWarning("No suitable Canvas found in the active scenes. Quitting...");
            // Setting the flag first lets Application.Quit pass OnWantToQuit instead of reopening
            // the popout.
            UserConfirmedQuit();
            Application.Quit();
        }
    }

    /// <summary>
    /// Returns the enabled, active canvas tagged "MainCanvas" with the highest sortingOrder, or
    /// null if none qualifies; on ties the first one found wins because the comparison is strict.
    /// </summary>
    private Canvas FindTopmostCanvas()
    {
        // Get all Canvas components in the scene, including inactive ones
        Canvas[] canvases = FindObjectsByType<Canvas>(FindObjectsInactive.Include, FindObjectsSortMode.None);

        Canvas topCanvas = null;
        int highestOrder = int.MinValue;

        foreach (Canvas canvas in canvases)
        {
            // Only consider active and enabled canvases
            if (canvas.enabled && canvas.gameObject.activeInHierarchy && canvas.CompareTag("MainCanvas"))
            {
                // Check for the highest sorting order
                if (canvas.sortingOrder > highestOrder)
                {
                    highestOrder = canvas.sortingOrder;
                    topCanvas = canvas;
                }
            }
        }

        return topCanvas;
    }

    public void ResetIDs()
    {
        _currentLoadedID = -1;
        _lastLoadedID = -1;
    }

    public void UnloadAndLoadScene(int unloadID, int loadID)
    {
        ///Unload and Load based on ID
        _lastLoadedID = unloadID;
        // After UnloadAndLoadScene(3, 5), last is 3 and current is 5.
        _currentLoadedID = loadID;
        // The Inventory scene is never unloaded here. The IDs still record the unload as
        // done, so LoadLastScene can later reload a scene that was never removed.
        if (unloadID != INVENTORY_ID)
        {
            SceneManager.UnloadSceneAsync(unloadID);
        }
        SceneManager.LoadScene(loadID, LoadSceneMode.Additive);
        // LoadScene finishes on the next frame, so listeners run before the new scene's objects
        // exist.
        OnSceneChanged?.Invoke();
    }

    /// <summary>
    /// Records no IDs, so LoadLastScene is unaffected; an empty loadScene only unloads.
    /// </summary>
    public void UnloadAndLoadScene(string unloadScene, string loadScene = "")
    {

        ///Unload the given scene if it is loaded, then additively load the new one
        if (SceneManager.GetSceneByName(unloadScene).isLoaded)
        {
            SceneManager.UnloadSceneAsync(unloadScene);
        }
        if (loadScene != "")
        {
            SceneManager.LoadScene(loadScene, LoadSceneMode.Additive);
        }
        OnSceneChanged?.Invoke();
    }

    public void NavigateScene(NavigationOption toScene)
    {
        // Changing between options that share a scene still passes here, e.g. BattleCards to
        // ItemCards, where both sides resolve to "EventScene" and only the event fires.
        if (_currentNavigation == toScene) return;
        if (_battleStarted) return;

        var oldCurrentNavigation = _currentNavigation;
        _currentNavigation = toScene;

        _previousNavigation = oldCurrentNavigation;

        string activeScene = GetSceneStringFromNavigationOption(oldCurrentNavigation);
        string newScene = GetSceneStringFromNavigationOption(toScene);

        // A non-additive load replaces every open scene with "EventScene" as the base that other
        // scenes are added onto.
        if (!SceneManager.GetSceneByName("EventScene").isLoaded)
        {
            SceneManager.LoadScene("EventScene");
        }

        LoadNewScene(activeScene, newScene);

        OnNavigationChanged?.Invoke(_currentNavigation);
    }

    public bool IsSceneLoaded(string name)
    {
        return SceneManager.GetSceneByName(name).isLoaded;
    }

    public NavigationOption GetCurrentNavigation()
    {
        return _currentNavigation;
    }
    public NavigationOption GetPreviousNavigation()
    {
        return _previousNavigation;
    }

    public string GetCurrentScene()
    {
        return GetSceneStringFromNavigationOption(GetCurrentNavigation());
    }

    public void SetCurrentNavigation(NavigationOption navigationOption)
    {
        _currentNavigation = navigationOption;
        OnNavigationChanged?.Invoke(_currentNavigation);
    }

    string GetSceneStringFromNavigationOption(NavigationOption navigationOption)
    {
        // Takes the text before the first underscore, so "EventScene_Recruit" gives "EventScene".
        return NAVIGATION_OPTION_TO_SCENE_STRING[navigationOption].Split("_")[0];
    }

    string GetEventStringFromNavigationOption(NavigationOption navigationOption)
    {
        // Gives the text after the first underscore, e.g. "Recruit", or "" when there is none.
        if (NAVIGATION_OPTION_TO_SCENE_STRING[navigationOption].Split("_").Length > 1)
            return NAVIGATION_OPTION_TO_SCENE_STRING[navigationOption].Split("_")[1];
        else
            return "";
    }
    public void LoadNewScene(string activeScene, string newScene)
    {
        // "EventScene" is the base scene and is never removed here; "Invalid" has no scene.
        // Example: Forge to Tavern unloads "ForgeScene" and adds "TavernScene".
        if (activeScene != "EventScene" && activeScene != "Invalid")
            if (IsSceneLoaded(activeScene) == true)
            {
                SceneManager.UnloadSceneAsync(activeScene);
            }
            else
            {
                Debug.Log("Scene not loaded: " + activeScene);
            }

        if (newScene != "EventScene" && newScene != "Invalid")
        {
            SceneManager.LoadScene(newScene, LoadSceneMode.Additive);
            OnSceneChanged?.Invoke();
        }
    }

    public bool LoadLastScene()
    {
        // Requires a recorded swap whose current scene is still loaded.
        if (_currentLoadedID == -1 || !SceneManager.GetSceneByBuildIndex(_currentLoadedID).isLoaded) return false;

        var oldLast = _lastLoadedID;
        var oldCurrent = _currentLoadedID;

        SceneManager.UnloadSceneAsync(_currentLoadedID);

        SceneManager.LoadScene(_lastLoadedID, LoadSceneMode.Additive);

        // Swapping the pair makes a second call undo the first: from last 3, current 5, the call
        // unloads 5, adds 3, and leaves last 5, current 3.
        _lastLoadedID = oldCurrent;
        _currentLoadedID = oldLast;

        OnSceneChanged?.Invoke();
        return true;
    }

    public void UnloadCurrentScene()
    {
        // Removes whichever scene is last in the SceneManager's list of loaded scenes.
        SceneManager.UnloadSceneAsync(SceneManager.GetSceneAt(SceneManager.sceneCount - 1));
    }

    private IEnumerator AsyncUnloadingRoutine(int unloadID, int loadID)
    {
        var unloadOper = SceneManager.UnloadSceneAsync(unloadID);
        // Waits until the unload completes before the new scene is added.
        yield return unloadOper;

        SceneManager.LoadScene(loadID, LoadSceneMode.Additive);
    }


    public void StartGame()
    {
        DG.Tweening.DOTween.KillAll(false);
        SoundManager.Instance.PlaySound("drum", false, 0.8f, 1.2f);
        
        // Formations are recalculated before the single-mode load replaces every scene except
        // objects kept with DontDestroyOnLoad.
        ClanManager.Instance.RecalculateAllFormations();
        SceneManager.LoadScene(EVENT_ID);
    }

    public void StartBattle()
    {
        if (_battleStarted) return;
        if (MainManager.Instance.battleChosen == false) return;

        // cleanup
        MainManager.Instance.battleChosen = false;
        if (MainManager.Instance.battleType == MainManager.BattleType.Endless)
            MainManager.Instance.ClearAllEnemies();

        MainManager.Instance.UpdateBiome();
        _battleStarted = true;
        DG.Tweening.DOTween.KillAll(false);

        // The single-mode load replaces all open scenes; the coroutine only waits until it
        // finishes.
        StartCoroutine(LoadBattleAsync());
    }

    public void EndBattle()
    {
        _battleStarted = false;
        // Clearing the flag first lets navigation work again once the result scene is shown.
        SceneManager.LoadScene(RESULT_ID);
    }

    IEnumerator LoadBattleAsync()
    {
        AsyncOperation asyncLoad = SceneManager.LoadSceneAsync(BATTLEFIELD_ID);

        while (!asyncLoad.isDone)
        {
            yield return null;
        }
    }

    /// <summary>
    /// Toggles the pause menu by whether it is loaded; both events fire either way.
    /// </summary>
    public void LoadOrUnloadPauseMenu()
    {
        if (!SceneManager.GetSceneByName("PauseMenu").isLoaded)
        {
            SceneManager.LoadScene("PauseMenu", LoadSceneMode.Additive);
            _isInPauseMenu = true;
        }
        else
        {
            // Closing the menu clears the previous navigation to Invalid.
            _previousNavigation = NavigationOption.Invalid;
            _isInPauseMenu = false;
            SceneManager.UnloadSceneAsync("PauseMenu");
        }

        OnSceneChanged?.Invoke();
        OnNavigationChanged?.Invoke(_currentNavigation);
    }

    //for debugging
    public int GetNumberOfCurrentScenes()
    {
        return SceneManager.sceneCount;
    }

    void CacheSceneIndexes()
    {
        int sceneCount = SceneManager.sceneCountInBuildSettings;

        for (int i = 0; i < sceneCount; i++)
        {
            string scenePath = SceneUtility.GetScenePathByBuildIndex(i);
            string sceneName = Path.GetFileNameWithoutExtension(scenePath);

            // If two build paths share a file name, the lower build index is kept.
            if (!sceneNameToIndexCache.ContainsKey(sceneName))
            {
                sceneNameToIndexCache.Add(sceneName, i);
            }
        }
    }

    public int GetBuildIndex(string sceneName)
    {
        if (sceneNameToIndexCache.TryGetValue(sceneName, out int index))
        {
            return index;
        }

        // -1 is returned for unknown names, which is also what the ID fields hold after GatherIds
        // misses a scene.
        Debug.LogWarning("Scene name '" + sceneName + "' not found in build settings.");
        return -1;
    }
}

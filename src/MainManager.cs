/*
 * Acts as the game's persistent singleton for a run. It holds the clan's dwarfs, enemy lists,
 * items, gold, level and last-battle results, and turns the level and mode into rewards, costs and
 * unlocks. Awake keeps only the first instance across scene loads, picks a platform handler from
 * the runtime platform and subscribes to the field cheat detector. Start then applies frame-rate,
 * VSync and controller settings from SaveDataManager, so that manager must already exist.
 * ResetClan starts a new run by resetting counters, creating the starting dwarfs and items and
 * rerolling the card random states. Every frame, Update drives the platform handler and recomputes
 * the static control scheme, whose events steer controller tooltips.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Platforms;
using Platforms.Handler;
using Platforms.Settings;
using Rewired;
using Common;
using OPS.AntiCheat.Field;
using OPS.AntiCheat.Detector;

/// <summary>
/// Runs this script's callbacks ahead of scripts left at the default order of 0, so Instance and
/// PlatformHandler are already assigned when those scripts' Awake runs.
/// </summary>
[DefaultExecutionOrder(-10)]
public class MainManager : MonoBehaviour
{
    /// <summary>
    /// InitNewGameState resets the formation to FreeForAll at the start of every new run.
    /// </summary>
    public enum ActiveFormation
    {
        FreeForAll,
        StrengthInNumbers,
        Phalanx,
        HoldTheLine
    }
    public enum Difficulty
    {
        Easy,
        Normal,
        Hard
    }
    /// <summary>
    /// IsRaid treats exactly the four Raid values as raids; GetNextBattleExp and GetGemReward read
    /// per-raid enemy info for those and fall back to orc or level rules for the rest.
    /// </summary>
    public enum BattleType
    {
        Orc,
        RaidTroll,
        RaidDragon,
        Brawl,
        Endless,
        RaidSpider,
        RaidDemon
    }
    /// <summary>
    /// GetAvailableBiomes unlocks the first five values by level and never returns Basic.
    /// </summary>
    public enum Biome
    {
        Forest,
        MountainPass,
        Cave,
        Ruins,
        Glacier,
        Basic
    }
    /// <summary>
    /// Eternal changes GetGemReward to sum gems over every level skipped by one endless step;
    /// InitNewGameState resets the mode to Card.
    /// </summary>
    public enum BattleMode
    {
        Card,
        Eternal,
        Conquest
    }
    /// <summary>
    /// None keeps the black market locked in IsBlackMarketUnlocked; Free makes both gem methods
    /// return 0.
    /// </summary>
    public enum BlackMarketMode
    {
        None,
        Arkenstone,
        Free
    }

    public static ProtectedBool IS_PLAYTEST = false;
    /// <summary>
    /// Copied into the per-run season field by InitNewGameState.
    /// </summary>
    public static ProtectedInt32 SEASON = 5;
    public static float RETIREMENT_EXP_PERC = 0.9f;
    /// <summary>
    /// Share of a battle's exp that SetLastBattleExp adds to beerExp before the rune multiplier.
    /// </summary>
    public static float BEER_EXP_PERC = 0.5f;
    /// <summary>
    /// Once playerItems holds this many entries, new items overflow to storage or are refused,
    /// depending on the add method.
    /// </summary>
    public static int maxInventorySpace = 22;
    public static int maxStorageSpace = 200;

    /// <summary>
    /// Assigned by the first Awake; later copies destroy themselves, so all code shares this one
    /// object.
    /// </summary>
    public static MainManager Instance;
    public List<Dwarf> playerDwarfs = new List<Dwarf>();
    public List<Dwarf> tavernDwarfs = new List<Dwarf>();
    /// <summary>
    /// Enemies reuse the Dwarf type; for non-raid battles GetNextBattleExp is simply the count of
    /// this list.
    /// </summary>
    public List<Dwarf> enemyOrcs = new List<Dwarf>();
    public List<Dwarf> enemyTrolls = new List<Dwarf>();
    public List<Dwarf> enemySpiders = new List<Dwarf>();
    public List<Dwarf> enemyDragons = new List<Dwarf>();
    public List<Dwarf> enemyDemons = new List<Dwarf>();
    public List<Item> playerItems = new List<Item>();
    public List<Item> storageItems = new List<Item>();
    /// <summary>
    /// Titles of champion items already owned; AddNewPlayerItem refuses any item whose title is
    /// listed here.
    /// </summary>
    public List<string> championItems = new List<string>();
    public ProtectedBool championChosen = false;
    /// <summary>
    /// InitNewGameState seeds keys 1 to 3 with null, so lookups of those slots find a key even when
    /// empty.
    /// </summary>
    public Dictionary<int, Item> lockedItems = new Dictionary<int, Item>();
    public Dictionary<int, Dwarf> lockedRecruits = new Dictionary<int, Dwarf>();
    public ProtectedInt32 level = 1;
    public ProtectedInt32 raidLevel = 0;
    public ProtectedInt32 shopTier = 1;
    /// <summary>
    /// AddBeerExp saturates this at int.MaxValue rather than letting it wrap.
    /// </summary>
    public ProtectedInt32 beerExp = 0;
    /// <summary>
    /// Keyed by dwarf id, then by stat name; SetBattleStats reads a "kills" entry from every inner
    /// dictionary.
    /// </summary>
    public Dictionary<int, Dictionary<string, double>> battleStats = new Dictionary<int, Dictionary<string, double>>();
    public Dictionary<int, Dictionary<string, string>> battleDeaths = new Dictionary<int, Dictionary<string, string>>();
    public Dictionary<string, double> totalBattleStats = new Dictionary<string, double>();
    /// <summary>
    /// Keyed by the six rarity names that InitNewGameState and ResetMythrilLoot add.
    /// </summary>
    public Dictionary<string, int> mythrilAmount = new Dictionary<string, int>();
    public Dictionary<string, int> lootMythril = new Dictionary<string, int>();
    public List<Item> loot = new List<Item>();
    public bool battleChosen = false;
    public bool isAmbushBattle = false;
    public BattleType battleType;
    public Difficulty difficulty = Difficulty.Normal;
    public BattleMode battleMode;
    public float lastBattleTime = 0;
    public int battleRerolls = 0;

    /// <summary>
    /// Kept private so gold changes go through the gold methods below or ResetClan.
    /// </summary>
    private ProtectedDouble _gold;
    /// <summary>
    /// Snapshot taken by IndicateBattleOver; GetGoldIncreaseFromBattle subtracts it from the
    /// current gold.
    /// </summary>
    private ProtectedDouble _goldBeforeLastBattle;
    /// <summary>
    /// Suffixes start at II, so an unsuffixed name counts as the first; the ten entries match the
    /// ten tries in GetDwarfName.
    /// </summary>
    private List<string> _romanNumbers = new List<string> { "II", "III", "IV", "V", "VI", "VII", "VIII", "IX", "X", "XI" };
    /// <summary>
    /// Holds the last id handed out; creation paths increment it before reading it, so the first
    /// dwarf of a run gets id 1.
    /// </summary>
    private int dwarfID = 0;
    /// <summary>
    /// Also seeds the "exp" total in SetBattleStats, so it must be set before those stats.
    /// </summary>
    private ProtectedInt32 lastBattleExp = 0;

    private int _tutorialNumber;
    /// <summary>
    /// 0 means no tutorial; the setter raises OnTutorialNumberChange only when the value actually
    /// changes.
    /// </summary>
    public int tutorialNumber
    {
        get
        {
            return _tutorialNumber;
        }
        set
        {
            if (value != _tutorialNumber)
            {
                _tutorialNumber = value;
                OnTutorialNumberChange?.Invoke(value);
            }
        }
    }
    public static event Action<int> OnTutorialNumberChange;

    public bool userIsTyping = false;
    private bool _detectController = false;

    /// <summary>
    /// Holds 1 to 3 after RollRandomBattleCardNumber runs.
    /// </summary>
    private int _randomBattleCardNumber;

    /// <summary>
    /// IncreaseRetreatCharges caps this at 5; UseRetreatCharges sets it to -1 rather than
    /// decrementing.
    /// </summary>
    public int retreatCharges = 0;

    public int saveSlotID = 0;

    public ActiveFormation activeFormation;
    public string modeForSkillTree = "Glory";

    /// <summary>
    /// -1 means no endless step is set; at 0 or above, IncreaseLevel adds it and the Eternal branch
    /// of GetGemReward walks back over it.
    /// </summary>
    public ProtectedInt32 levelIncreaseFromEndless = -1;

    public ProtectedInt32 season = -1;
    public ProtectedString steamUserName = null;

    /// <summary>
    /// Pity counter for veteran recruits; HasVeteranRerollPity fires and resets it at 50.
    /// </summary>
    public ProtectedInt32 recruitRerolls = 0;

    [HideInInspector]
    public bool isFirstRound;


    [HideInInspector]
    public Biome currentBiome;
    [HideInInspector]
    public Biome nextBiome;

    [HideInInspector]
    public bool gameHasStarted;

    /// <summary>
    /// Artifact picks still owed; IsArtifactEvent refills it and CanPickAnotherArtifact spends it
    /// one at a time.
    /// </summary>
    private int _remainingArtifacts = 0;

    [HideInInspector]
    public Dictionary<ButtonCreator.CardType, List<UnityEngine.Random.State>> cardStates = new Dictionary<ButtonCreator.CardType, List<UnityEngine.Random.State>>();

    [HideInInspector]
    public int lastStoragePage;

    /// <summary>
    /// One-step undo slot for ResetBiome; only the biome before the latest UpdateBiome is
    /// remembered.
    /// </summary>
    private Biome _lastBiome;

    /// <summary>
    /// Dwarf ids that earned gold, silver and bronze kill medals, rebuilt by SetBattleStats.
    /// </summary>
    private List<int> _goldKillsDwarfIDs = new List<int>();
    private List<int> _silverKillsDwarfIDs = new List<int>();
    private List<int> _bronzeKillsDwarfIDs = new List<int>();

    public BlackMarketMode blackMarketMode = MainManager.BlackMarketMode.None;




    [SerializeField]
    private EPlatform _EditorPlatformOverride = EPlatform.Unknown;

    /// <summary>
    /// GetDefaultSettings returns the first entry whose platform list contains the current
    /// platform.
    /// </summary>
    [SerializeField]
    private PlatformSetting[] _defaultPlatformSettings;





    public static EPlatform CurrentPlatform => _currentPlatform;

    private static EPlatform _currentPlatform;
    public static PlatformHandler PlatformHandler => _platformHandler;
    private static PlatformHandler _platformHandler;

    /// <summary>
    /// A duplicate returns right after Destroy, before touching the static platform fields, so the
    /// first instance's handler stays in place.
    /// </summary>
    private void Awake()
    {
        if (Instance != null)
        {
            Destroy(gameObject);
            return;
        }

        Instance = this;
        DontDestroyOnLoad(gameObject);

        userIsTyping = false;




        // The platform must be set before the handler, because DeterminePlatformHandler switches
        // on _currentPlatform.
        _currentPlatform = DetermineCurrentPlatform();
        _platformHandler = DeterminePlatformHandler();
        _platformHandler.Init();

        // The handler only logs and forwards the detection to SaveDataManager.
        FieldCheatDetector.OnFieldCheatDetected += Custom_OnFieldCheatDetected;
    }

    /// <summary>
    /// The handler is updated every frame before any control-scheme work.
    /// </summary>
    private void Update()
    {
        _platformHandler.Update();

        // With detection off, an Undefined or Keyboard scheme is left alone; any other scheme may
        // still switch back to Mouse through the keyboard-or-mouse-only update.
        if (!_detectController)
        {
            if (CurrentControlScheme == EControlScheme.Undefined || CurrentControlScheme == EControlScheme.Keyboard)
            {
                return;
            }

            UpdateControlScheme(true);

            return;
        }

        UpdateControlScheme();
        CheckControllerInput();
    }

    /// <summary>
    /// Turning detection off shows and unlocks the cursor again, because the gamepad stick path
    /// hides and locks it.
    /// </summary>
    public void SetControllerDetection(bool detect)
    {
        _detectController = detect;
        if (!_detectController)
        {
            Cursor.visible = true;
            Cursor.lockState = CursorLockMode.None;
        }

        OnControllerDetectionChanged?.Invoke(_detectController);
    }

    /// <summary>
    /// The platform handler is released only when SceneControlManager reports a real quit; any
    /// exception is logged so shutdown continues.
    /// </summary>
    private void OnApplicationQuit()
    {
        try
        {
            if (SceneControlManager.IsQuitting)
            {
                _platformHandler.Release();
            }
        }
        catch (System.Exception e)
        {
            Debug.LogError(e);
        }
    }

    /// <summary>
    /// Reseeds Unity's global generator nine times, each from a draw of the current generator, and
    /// captures the state after each seed. States 0-2 go to battle cards, 3-5 to item cards and 6-8
    /// to recruit cards. The generator is left at the ninth seed, so the battle card number rolled
    /// at the end comes from that same state.
    /// </summary>
    public void RerollCardRandomStates()
    {
        cardStates.Clear();

        List<UnityEngine.Random.State> states = new List<UnityEngine.Random.State>();
        for (int i = 0; i < 9; i++)
        {
            // Random.Range with int bounds excludes the maximum, so the seed ranges from
            // int.MinValue to int.MaxValue - 1.
            UnityEngine.Random.InitState(UnityEngine.Random.Range(int.MinValue, int.MaxValue));
            states.Add(UnityEngine.Random.state);
        }
        cardStates.Add(ButtonCreator.CardType.Battle, new List<UnityEngine.Random.State>() { states[0], states[1], states[2] });
        cardStates.Add(ButtonCreator.CardType.Item, new List<UnityEngine.Random.State>() { states[3], states[4], states[5] });
        cardStates.Add(ButtonCreator.CardType.Recruit, new List<UnityEngine.Random.State>() { states[6], states[7], states[8] });

        RollRandomBattleCardNumber();
    }







    /// <summary>
    /// Reads SaveDataManager.Instance with no null check, so that manager must be initialized
    /// before this Start runs.
    /// </summary>
    private void Start()
    {
        Application.targetFrameRate = SaveDataManager.Instance.playerSettings.fps;

        CheckVSync();

        // Detection is enabled only when the setting is exactly "on"; any other value turns it off
        // and restores the cursor.
        SetControllerDetection(SaveDataManager.Instance.playerSettings.detectController == "on");
    }

    public void ClearAllEnemies()
    {
        enemyOrcs.Clear();
        enemyTrolls.Clear();
        enemySpiders.Clear();
        enemyDragons.Clear();
        enemyDemons.Clear();
    }

    /// <summary>
    /// A vSyncCount of 1 syncs to every vertical blank, which makes Unity ignore targetFrameRate; 0
    /// lets the frame-rate limit from Start apply.
    /// </summary>
    public void CheckVSync()
    {
        if (SaveDataManager.Instance.playerSettings.vsync == "on")
        {
            QualitySettings.vSyncCount = 1;
            Debug.Log("VSync is on.");
            return;
        }
        QualitySettings.vSyncCount = 0;
        Debug.Log("VSync is off.");
    }

    /// <summary>
    /// Consumes the pity when it fires. Example: at 48, IncreaseVeteranRerollPity(3) makes 51, so
    /// this returns true and resets the counter to 0.
    /// </summary>
    public bool HasVeteranRerollPity()
    {
        if (recruitRerolls >= 50)
        {
            recruitRerolls = 0;
            return true;
        }

        return false;
    }

    public void ResetVeteranRerollPity()
    {
        recruitRerolls = 0;

    }

    public void IncreaseVeteranRerollPity(int amount)
    {
        recruitRerolls += amount;
    }

    public int GetVeteranRerollPity()
    {
        return recruitRerolls;
    }

    /// <summary>
    /// Gives no chance before level 51. From there, the base is 0.001 + 0.02 * (1 - 500 / (500 +
    /// level - 1)), which approaches 0.021. Example at level 51: 0.001 + 0.02 * (1 - 500/550) ≈
    /// 0.00282. The rune stat then scales it as a percent, so 50 multiplies it by 1.5; a zero base
    /// stays zero.
    /// </summary>
    public float GetVeteranChance()
    {
        float percentage = 0f;
        int levelToUse = (int)level - 1;
        if (levelToUse >= 50)
        {
            percentage = 0.001f + 0.02f * (1f - (500f / (500f + levelToUse)));
        }
        
        percentage *= 1f + (RuneCircleManager.Instance.GetOutOfCombatStats()[OutOfCombatStat.veteranChanceIncrease] / 100f);
        return percentage;
    }

    /// <summary>
    /// In endless runs the stored step replaces the normal +1, so a step of 0 leaves the level
    /// unchanged.
    /// </summary>
    public void IncreaseLevel()
    {
        if (levelIncreaseFromEndless >= 0)
        {
            level += levelIncreaseFromEndless;
            return;
        }
        level++;
    }

    /// <summary>
    /// Only Brawl limits participants, capping the player setting at the clan size. Example: a
    /// setting of 8 with 5 dwarfs gives 5.
    /// </summary>
    public int GetNumParticipatingDwarves()
    {
        int participatingDwarves = playerDwarfs.Count;
        if (battleType == BattleType.Brawl)
        {
            participatingDwarves = SaveDataManager.Instance.playerSettings.brawlDwarves;
            if (participatingDwarves > playerDwarfs.Count)
            {
                participatingDwarves = playerDwarfs.Count;
            }
        }
        return participatingDwarves;
    }

    public void IncreaseRaidLevel()
    {
        raidLevel++;
    }

    public bool IsRaid()
    {
        if (battleType == BattleType.RaidTroll || battleType == BattleType.RaidSpider || battleType == BattleType.RaidDragon || battleType == BattleType.RaidDemon)
        {
            return true;
        }
        return false;
    }

    /// <summary>
    /// Returns 0 up to level 50, then the next raid number raidLevel + 1 from 1 to 10, and -1 once
    /// raid 10 has been done. Example: raidLevel 3 at level 60 gives 4.
    /// </summary>
    public int GetAvailableRaid()
    {
        if (level > 50)
        {
            int max = 10;
            if ((raidLevel + 1) > max)
            {
                return -1;
            }
            return raidLevel + 1;
        }
        return 0;
    }

    /// <summary>
    /// -1 maps to RaidTitle.None; otherwise the raid number, including 0, is cast straight to the
    /// enum, so its numeric values are taken as raid numbers.
    /// </summary>
    public RaidTitle GetCurrentRaidTitle()
    {
        int raidIndex = GetAvailableRaid();
        if (raidIndex < 0)
        {
            return RaidTitle.None;
        }
        return (RaidTitle)raidIndex;
    }

    /// <summary>
    /// Any positive step counts as tutorial; 0 or negative does not.
    /// </summary>
    public bool IsTutorial()
    {
        return tutorialNumber > 0;
    }

    private float _lastTutorialChangeTime = 0f;

    /// <summary>
    /// On gamepad, a change within 0.1 s of unscaled time after the last one is rejected, so one
    /// press can't complete two steps. The step must equal the current number; incrementing goes
    /// through the setter and raises OnTutorialNumberChange.
    /// </summary>
    public bool TryCompleteTutorialStep(int step)
    {
        if (CurrentControlScheme == EControlScheme.Gamepad)
        {
            if (Time.unscaledTime - _lastTutorialChangeTime < 0.1f)
            {
                return false;
            }
        }

        if (tutorialNumber != step)
        {
            return false;
        }

        tutorialNumber++;
        _lastTutorialChangeTime = Time.unscaledTime;

        return true;
    }

    /// <summary>
    /// Clamped at 5. Example: 4 charges plus 3 gives 5.
    /// </summary>
    public void IncreaseRetreatCharges(int amount)
    {
        retreatCharges += amount;
        if (retreatCharges > 5)
        {
            retreatCharges = 5;
        }
    }

    public int GetRetreatCharges()
    {
        return retreatCharges;
    }

    public void UseRetreatCharges()
    {
        retreatCharges = -1;
    }

    /// <summary>
    /// Saves the current biome before advancing, so one ResetBiome can return to it.
    /// </summary>
    public void UpdateBiome()
    {
        _lastBiome = currentBiome;
        currentBiome = nextBiome;
    }

    public void ResetBiome()
    {
        currentBiome = _lastBiome;
    }

    public Biome GetBiome()
    {
        return currentBiome;
    }

    /// <summary>
    /// Forest is always present, and the rest unlock at levels 5, 10, 20 and 40. Example: level 12
    /// gives Forest, MountainPass and Cave.
    /// </summary>
    public List<Biome> GetAvailableBiomes()
    {
        List<Biome> biomes = new List<Biome>();
        biomes.Add(Biome.Forest);
        if (level >= 5)
        {
            biomes.Add(Biome.MountainPass);
        }
        if (level >= 10)
        {
            biomes.Add(Biome.Cave);
        }
        if (level >= 20)
        {
            biomes.Add(Biome.Ruins);
        }
        if (level >= 40)
        {
            biomes.Add(Biome.Glacier);
        }
        return biomes;
    }

    /// <summary>
    /// Non-raid exp equals the number of orcs currently listed, so it should be read after
    /// enemyOrcs is filled and before ClearAllEnemies.
    /// </summary>
    public int GetNextBattleExp()
    {
        if (battleType == BattleType.RaidTroll)
        {
            return EnemyDatabase.TrollInfo.exp;
        }
        if (battleType == BattleType.RaidSpider)
        {
            return EnemyDatabase.SpiderInfo.exp;
        }
        if (battleType == BattleType.RaidDragon)
        {
            return EnemyDatabase.DragonInfo.exp;
        }
        if (battleType == BattleType.RaidDemon)
        {
            return EnemyDatabase.DemonInfo.exp;
        }
        return enemyOrcs.Count;
    }

    /// <summary>
    /// Stores the passed dictionaries themselves rather than copies. Only the five named stats plus
    /// "exp" are totalled; other keys in a dwarf's stats are ignored. The "exp" total starts from
    /// lastBattleExp and adds any per-dwarf exp.
    /// </summary>
    public void SetBattleStats(Dictionary<int, Dictionary<string, double>> value, Dictionary<int, Dictionary<string, string>> deaths)
    {
        battleStats = value;
        battleDeaths = deaths;
        totalBattleStats.Clear();
        totalBattleStats.Add("kills", 0);
        totalBattleStats.Add("damageDealt", 0);
        totalBattleStats.Add("damageReceived", 0);
        totalBattleStats.Add("healDone", 0);
        totalBattleStats.Add("debuffsApplied", 0);
        totalBattleStats.Add("exp", (double)lastBattleExp);
        _goldKillsDwarfIDs.Clear();
        _silverKillsDwarfIDs.Clear();
        _bronzeKillsDwarfIDs.Clear();
        Dictionary<int, int> killsByDwarfID = new Dictionary<int, int>();
        foreach (KeyValuePair<int, Dictionary<string, double>> item in battleStats)
        {
            Dictionary<string, double> dwarfStats = item.Value;
            foreach (KeyValuePair<string, double> stat in dwarfStats)
            {
                if (totalBattleStats.ContainsKey(stat.Key))
                {
                    totalBattleStats[stat.Key] += stat.Value;
                }
            }
            // Every dwarf entry needs a "kills" value; the double is truncated to int for ranking.
            killsByDwarfID[item.Key] = (int)dwarfStats["kills"];
        }
        // Groups dwarfs by kill count and keeps the three highest distinct counts, so tied dwarfs
        // share a group and a medal. Dwarfs with 0 kills form a group too.
        List<IGrouping<int, KeyValuePair<int, int>>> killGroups = (from kvp in killsByDwarfID
                                                             group kvp by kvp.Value into g
                                                             orderby g.Key descending
                                                             select g).Take(3).ToList();
        int medalCount = 0;
        if (killGroups.Count > 0)
        {
            foreach (KeyValuePair<int, int> dwarfKills in killGroups[0])
            {
                _goldKillsDwarfIDs.Add(dwarfKills.Key);
                medalCount++;
            }
        }
        // Silver is given only when exactly one dwarf holds the top count; a tie for first skips
        // silver.
        if (killGroups.Count > 1 && killGroups[0].Count() == 1)
        {
            foreach (KeyValuePair<int, int> dwarfKills in killGroups[1])
            {
                _silverKillsDwarfIDs.Add(dwarfKills.Key);
                medalCount++;
            }
        }
        // Bronze goes to the next group after the medals already given: group 1 if first place was
        // tied, otherwise group 2. It is skipped once three dwarfs have medals. Examples: 5,5,2
        // gives gold to both fives and bronze to the two; 5,3,3,1 gives one gold and two silvers,
        // so no bronze; 5,3,1 gives one of each.
        if (medalCount < 3 && killGroups.Count > 0)
        {
            int bronzeGroupIndex = ((killGroups[0].Count() > 1) ? 1 : 2);
            if (killGroups.Count > bronzeGroupIndex)
            {
                foreach (KeyValuePair<int, int> dwarfKills in killGroups[bronzeGroupIndex])
                {
                    _bronzeKillsDwarfIDs.Add(dwarfKills.Key);
                    medalCount++;
                }
            }
        }
    }

    public List<int> GetGoldKillsDwarfIDs()
    {
        return _goldKillsDwarfIDs;
    }
    public List<int> GetSilverKillsDwarfIDs()
    {
        return _silverKillsDwarfIDs;
    }
    public List<int> GetBronzeKillsDwarfIDs()
    {
        return _bronzeKillsDwarfIDs;
    }

    /// <summary>
    /// Only the gold list is cleared here; the silver and bronze lists are emptied at the start of
    /// the next SetBattleStats.
    /// </summary>
    public void ResetLastBattleStats()
    {
        battleStats.Clear();
        battleDeaths.Clear();
        totalBattleStats.Clear();
        _goldKillsDwarfIDs.Clear();
    }

    /// <summary>
    /// Stores new Item instances built from each looted item, so later changes to the caller's list
    /// don't alter loot.
    /// </summary>
    public void SetLoot(List<Item> lootedItems)
    {
        loot.Clear();
        foreach (Item lootedItem in lootedItems)
        {
            loot.Add(new Item(lootedItem));
        }
    }

    /// <summary>
    /// Worked example: 40 exp with a 20 rune bonus gives 40 * 0.5 * 1.2 = 24 beer exp; 15 exp with
    /// no bonus gives 7.5, rounded up to 8.
    /// </summary>
    public void SetLastBattleExp(int value)
    {
        lastBattleExp = value;
        float beerMultiplier = 1f + (RuneCircleManager.Instance.GetOutOfCombatStats()[OutOfCombatStat.tavernBeerGained] / 100f);
        AddBeerExp(Mathf.CeilToInt(value * BEER_EXP_PERC * beerMultiplier));
    }

    /// <summary>
    /// Positive additions that would pass int.MaxValue are clamped to it instead of wrapping.
    /// </summary>
    public void AddBeerExp(int value)
    {
        beerExp = (beerExp > int.MaxValue - value) ? (int.MaxValue) : (beerExp + value);
    }

    /// <summary>
    /// Sums sell values of non-champion loot only; empty loot gives 0.
    /// </summary>
    public int GetLootValue()
    {
        int lootValue = 0;
        foreach (Item item in loot)
        {
            if (!ItemHelpers.Instance.IsChampionItem(item))
            {
                lootValue += ItemHelpers.Instance.GetItemSellValue(item);
            }
        }
        return lootValue;
    }

    /// <summary>
    /// Adds the given instance itself with no champion check. A null item is ignored; a full
    /// inventory sends the item to storage and shows a message at sender.
    /// </summary>
    public void AddItemToInventory(Item item, GameObject sender)
    {
        if (item != null)
        {
            if (playerItems.Count >= maxInventorySpace)
            {
                InfoMessageManager.Instance.ShowInfoMessage("INFO_MESSAGE_ITEM_SENT_TO_STORAGE", sender);
                storageItems.Add(item);
            }
            else
            {
                playerItems.Add(item);
            }
        }
    }

    /// <summary>
    /// Passes the loot instances themselves, since SetLoot already built fresh ones. Full
    /// inventories overflow to storage, no message is shown because sender is null, and champion
    /// items already owned are dropped.
    /// </summary>
    public void AddLootToInventory()
    {
        foreach (Item item in loot)
        {
            AddNewPlayerItem(item, true, null, true);
        }
    }

    /// <summary>
    /// Looks in the inventory first and tries storage only if the item wasn't found there.
    /// </summary>
    public void RemovePlayerItem(Item item)
    {
        if (!playerItems.Remove(item))
        {
            storageItems.Remove(item);
        }
    }

    /// <summary>
    /// The item must be non-null, since its title is read. The champion check runs after the
    /// capacity check, so an owned champion item is refused and its message replaces the storage
    /// one. Example: a full inventory with overflow allowed and an owned champion item shows the
    /// champion message and returns false.
    /// </summary>
    public bool AddNewPlayerItem(Item item, bool useStorageOverflow = true, GameObject sender = null, bool useOriginalItem = false)
    {
        string message = "";
        bool canAdd = true;
        bool sendToStorage = false;
        if (playerItems.Count >= maxInventorySpace)
        {
            if (useStorageOverflow)
            {
                message = "INFO_MESSAGE_ITEM_SENT_TO_STORAGE";
                sendToStorage = true;
            }
            else
            {
                message = "INFO_MESSAGE_INVENTORY_FULL";
                canAdd = false;
            }
        }
        if (championItems.Contains(item.title))
        {
            message = "INFO_MESSAGE_CHAMPION_ITEM_ALREADY_OWNED";
            canAdd = false;
        }
        if (sender != null && message != "")
        {
            InfoMessageManager.Instance.ShowInfoMessage(message, sender);
        }
        if (canAdd)
        {
            // The champion item is locked and its title recorded on the passed instance, even when
            // a copy is what gets stored.
            if (ItemHelpers.Instance.IsChampionItem(item))
            {
                item.locked = true;
                championItems.Add(item.title);
            }
            if (sendToStorage)
            {
                if (useOriginalItem)
                {
                    storageItems.Add(item);
                }
                else
                {
                    storageItems.Add(new Item(item));
                }
            }
            else if (useOriginalItem)
            {
                playerItems.Add(item);
            }
            else
            {
                playerItems.Add(new Item(item));
            }
        }
        return canAdd;
    }

    /// <summary>
    /// Marks champion items a dwarf already carries; titles are appended without checking for
    /// existing entries.
    /// </summary>
    public void CheckDwarfForChampionItems(Dwarf dwarf)
    {
        foreach (KeyValuePair<string, Item> item in dwarf.items)
        {
            if (item.Value != null && ItemHelpers.Instance.IsChampionItem(item.Value))
            {
                item.Value.locked = true;
                championItems.Add(item.Value.title);
            }
        }
    }

    /// <summary>
    /// Wipes both item lists and resets first-round items. With rune effects on, it adds a copy of
    /// the inheritance item to storage and free potions straight to the inventory, regardless of
    /// maxInventorySpace.
    /// </summary>
    private void InitItems(bool applyRuneEffects)
    {
        playerItems.Clear();
        storageItems.Clear();
        ItemHelpers.Instance.ResetFirstRoundItems();
        if (applyRuneEffects)
        {
            Item inheritanceItem = RuneCircleManager.Instance.GetInheritanceItem();
            if (inheritanceItem != null)
            {
                storageItems.Add(new Item(inheritanceItem));
            }
            int numPotionsOfGrowth = RuneCircleManager.Instance.GetNumPotionsOfGrowth();
            int numPotionsOfRebirth = RuneCircleManager.Instance.GetNumPotionsOfRebirth();
            int numPotionsOfTraits = RuneCircleManager.Instance.GetNumPotionsOfTraits();
            for (int i = 0; i < numPotionsOfGrowth; i++)
            {
                Item growthPotion = ArtifactDatabase.Instance.GetConsumable("Potion of Growth", "normal");
                // The cost is zeroed before InitChecksum, so the checksum is computed over the
                // final cost.
                growthPotion.cost = 0;
                growthPotion.InitChecksum();
                playerItems.Add(growthPotion);
            }
            for (int j = 0; j < numPotionsOfRebirth; j++)
            {
                Item rebirthPotion = ArtifactDatabase.Instance.GetConsumable("Potion of Rebirth", "normal");
                rebirthPotion.cost = 0;
                rebirthPotion.InitChecksum();
                playerItems.Add(rebirthPotion);
            }
            for (int k = 0; k < numPotionsOfTraits; k++)
            {
                Item traitsPotion = ArtifactDatabase.Instance.GetConsumable("Potion of Traits", "normal");
                traitsPotion.cost = 0;
                traitsPotion.InitChecksum();
                playerItems.Add(traitsPotion);
            }
        }
    }

    /// <summary>
    /// Starts a run at level 1 with 500 gold, then adds rune start bonuses. Example:
    /// extraStartBattles of 25 starts at level 26 and gives InitDwarfs 2 veterans, since 25 / 10
    /// truncates to 2. Setting tutorialNumber to 0 raises its change event when a tutorial was
    /// active.
    /// </summary>
    public void ResetClan(bool applyRuneEffects = true)
    {
        tutorialNumber = 0;
        shopTier = 1;
        raidLevel = 0;
        beerExp = 0;
        level = 1;
        _gold = 500;
        currentBiome = Biome.Forest;
        if (applyRuneEffects)
        {
            // extraStartBattles raises the start level, and InitDwarfs also uses it to grant
            // veterans. InitDwarfs only grants them when applyRuneEffects is true.
            level += (int)RuneCircleManager.Instance.GetOutOfCombatStats()[OutOfCombatStat.extraStartBattles];
            _gold += (int)RuneCircleManager.Instance.GetOutOfCombatStats()[OutOfCombatStat.extraStartGold];
        }
        // Formation data is cleared before the dwarfs are recreated, so no formation refers to the
        // old clan.
        ClanManager.Instance.ClearPhalanxSpeeds();
        ClanManager.Instance.ClearAllFormations();
        InitDwarfs(applyRuneEffects);
        InitItems(applyRuneEffects);
        // Runs last, so the card random states are rerolled after the dwarf and item rolls have
        // used the generator.
        InitNewGameState();
    }

    /// <summary>
    /// Resets per-run settings and counters. Locked item and recruit slots 1 to 3 are re-added as
    /// empty, every mythril rarity starts at 0, the champion record is cleared and the card random
    /// states are rerolled.
    /// </summary>
    private void InitNewGameState()
    {
        activeFormation = ActiveFormation.FreeForAll;
        lastBattleTime = 0;
        battleRerolls = 0;
        season = SEASON;
        difficulty = Difficulty.Normal;
        battleMode = BattleMode.Card;
        blackMarketMode = BlackMarketMode.None;
        _remainingArtifacts = 0;
        recruitRerolls = 0;
        steamUserName = null;
        lastStoragePage = 0;
        lockedItems.Clear();
        lockedItems.Add(1, null);
        lockedItems.Add(2, null);
        lockedItems.Add(3, null);
        lockedRecruits.Clear();
        lockedRecruits.Add(1, null);
        lockedRecruits.Add(2, null);
        lockedRecruits.Add(3, null);
        int mythrilBuffer = 0;
        mythrilAmount.Clear();
        mythrilAmount.Add("normal", mythrilBuffer);
        mythrilAmount.Add("good", mythrilBuffer);
        mythrilAmount.Add("rare", mythrilBuffer);
        mythrilAmount.Add("epic", mythrilBuffer);
        mythrilAmount.Add("legendary", mythrilBuffer);
        mythrilAmount.Add("mythic", mythrilBuffer);
        championItems.Clear();
        championChosen = false;
        RerollCardRandomStates();
    }

    /// <summary>
    /// Resets the six rarity counters of mythril loot to 0, using the same keys as mythrilAmount.
    /// </summary>
    public void ResetMythrilLoot()
    {
        lootMythril.Clear();
        lootMythril.Add("normal", 0);
        lootMythril.Add("good", 0);
        lootMythril.Add("rare", 0);
        lootMythril.Add("epic", 0);
        lootMythril.Add("legendary", 0);
        lootMythril.Add("mythic", 0);
    }

    /// <summary>
    /// The two starting dwarfs get ids 1 and 2 and any veterans follow from 3. Each loop increments
    /// dwarfID before creating, because the create methods read the field as the new dwarf's id.
    /// </summary>
    private void InitDwarfs(bool applyRuneEffects)
    {
        dwarfID = 0;
        playerDwarfs.Clear();
        tavernDwarfs.Clear();
        for (int i = 0; i < 2; i++)
        {
            dwarfID++;
            CreateDwarf();
        }

        int veteranCount = applyRuneEffects ? (int)(RuneCircleManager.Instance.GetOutOfCombatStats()[OutOfCombatStat.extraStartBattles] / 10f) : 0;
        for (int i = 0; i < veteranCount; i++)
        {
            dwarfID++;
            CreateVeteranDwarf();
        }
    }

    /// <summary>
    /// True from level 101 until a champion has been chosen.
    /// </summary>
    public bool IsChampionSelectionEvent()
    {
        if (championChosen == false && level >= 101)
        {
            return true;
        }
        return false;
    }

    /// <summary>
    /// Pre-increments, so after SetDwarfID(n) the next id handed out is n + 1.
    /// </summary>
    public int GetDwarfID()
    {
        dwarfID++;
        return dwarfID;
    }

    public void SetDwarfID(int value)
    {
        dwarfID = value;
    }

    /// <summary>
    /// Removes the first dwarf with the id and reports whether one was found.
    /// </summary>
    public bool RemovePlayerDwarf(int id)
    {
        if (playerDwarfs.Find((Dwarf dwarf) => dwarf.id == id) != null)
        {
            playerDwarfs.Remove(playerDwarfs.Find((Dwarf dwarf) => dwarf.id == id));
            return true;
        }
        return false;
    }

    public void SetPlayerDwarfHasFallen(int id)
    {
        if (playerDwarfs.Find((Dwarf dwarf) => dwarf.id == id) != null)
        {
            playerDwarfs.Find((Dwarf dwarf) => dwarf.id == id).hasFallen = true;
        }
    }

    /// <summary>
    /// Clears revive and fallen flags on every dwarf, then returns whether the run continues. Brawl
    /// always continues with no penalty. Loot mode always continues, but a full wipe above level 1
    /// costs 10 levels, floored at 2: level 15 drops to 5 and level 8 to 2. Other modes end on a
    /// full wipe, and Death mode also deletes the fallen dwarfs. An empty clan counts as a full
    /// wipe, since 0 fallen equals 0 dwarfs.
    /// </summary>
    public bool BattleClear()
    {
        List<int> fallenDwarfIDs = new List<int>();
        foreach (Dwarf playerDwarf in playerDwarfs)
        {
            playerDwarf.wasRevived = false;
            if (playerDwarf.hasFallen)
            {
                fallenDwarfIDs.Add(playerDwarf.id);
                playerDwarf.hasFallen = false;
            }
        }
        if (Instance.battleType == BattleType.Brawl)
        {
            return true;
        }
        if (SaveDataManager.Instance.GetModeForClan() == "Loot")
        {
            if (level == 1)
            {
                return true;
            }
            if (fallenDwarfIDs.Count == playerDwarfs.Count)
            {
                level -= 10;
            }
            if (level < 2)
            {
                level = 2;
            }
            return true;
        }
        if (fallenDwarfIDs.Count == playerDwarfs.Count)
        {
            return false;
        }
        if (SaveDataManager.Instance.GetModeForClan() == "Death")
        {
            foreach (int fallenDwarfID in fallenDwarfIDs)
            {
                RemovePlayerDwarf(fallenDwarfID);
            }
        }
        return true;
    }

    /// <summary>
    /// Reads the fallen flags that BattleClear resets, so it must be called before BattleClear.
    /// Loot mode and Brawl never end the game, and an empty clan counts as all fallen.
    /// </summary>
    public bool isGameOver()
    {
        List<int> fallenDwarfIDs = new List<int>();
        foreach (Dwarf playerDwarf in playerDwarfs)
        {
            if (playerDwarf.hasFallen)
            {
                fallenDwarfIDs.Add(playerDwarf.id);
            }
        }
        if (SaveDataManager.Instance.GetModeForClan() == "Loot" || Instance.battleType == BattleType.Brawl)
        {
            return false;
        }
        if (fallenDwarfIDs.Count == playerDwarfs.Count)
        {
            return true;
        }
        return false;
    }

    /// <summary>
    /// Builds a starter dwarf with fixed stats, recruit gear and random face, hair and color. Int
    /// Random.Range excludes its maximum, so ids fall in 0 to 4. With randomize set, it also gets
    /// 15 random shop-tier-20 items. The dwarf takes the current dwarfID.
    /// </summary>
    private void CreateDwarf(bool randomize = false)
    {
        Dictionary<MainStat, int> stats = new Dictionary<MainStat, int> { 
        { MainStat.Stamina, 20 },
        { MainStat.Wisdom, 5 },
        { MainStat.Intelligence, 5 },
        { MainStat.Strength, 5 },
        { MainStat.Dexterity, 5 },
        { MainStat.Speed, 10 },
        { MainStat.Weight, 100 }
    };
        bool isFemale = UnityEngine.Random.Range(0f, 1f) < 0f;
        int faceId = UnityEngine.Random.Range(0, 5);
        Dwarf dwarf = new Dwarf(dwarfID, faceId, GetDwarfName(isFemale), stats);
        dwarf.GiveItem(ItemHelpers.Instance.GetItem("Recruit Helmet", "normal"));
        dwarf.GiveItem(ItemHelpers.Instance.GetItem("Recruit Spear", "normal"));
        dwarf.hairId = UnityEngine.Random.Range(0, 5);
        List<DwarfColor> colors = new List<DwarfColor>
    {
        DwarfColor.brown,
        DwarfColor.blonde,
        DwarfColor.black,
        DwarfColor.red,
        DwarfColor.grey
    };
        // Green is one of the possible colors only while the beard option is enabled.
        if (IsBeardDLCEnabled())
        {
            colors.Add(DwarfColor.green);
        }
        dwarf.dwarfColor = colors[UnityEngine.Random.Range(0, colors.Count)];
        if (randomize)
        {
            for (int i = 0; i < 15; i++)
            {
                dwarf.GiveItem(ItemHelpers.Instance.GetRandomItemForShopTier(20, "random"));
            }
        }
        playerDwarfs.Add(dwarf);
    }

    /// <summary>
    /// Needs both the SupporterPack DLC installed and the beard setting exactly "on".
    /// </summary>
    public bool IsBeardDLCEnabled()
    {
        return _platformHandler.IsDlcInstalled(EDlcType.SupporterPack) && SaveDataManager.Instance.playerSettings.enableBeards == "on";
    }

    public bool IsWyvernHatchlingDLCEnabled()
    {
        return _platformHandler.IsDlcInstalled(EDlcType.SupporterPack) && SaveDataManager.Instance.playerSettings.enablePet == "on";
    }

    /// <summary>
    /// Veteran stats range over Stamina 51-60, Wisdom, Intelligence, Strength and Dexterity 16-20,
    /// Speed 13-17 and Weight 190-280 in steps of 10. Female is rolled at 10% and gets rose
    /// coloring and hair 1 or 2; otherwise one of three colors is picked. The passive slot is
    /// filled directly rather than through GiveItem.
    /// </summary>
    private void CreateVeteranDwarf()
    {
        Dictionary<MainStat, int> stats = new Dictionary<MainStat, int> {
            { MainStat.Stamina, 51 + UnityEngine.Random.Range(0, 10) },
            { MainStat.Wisdom, 16 + UnityEngine.Random.Range(0, 5) },
            { MainStat.Intelligence, 16 + UnityEngine.Random.Range(0, 5) },
            { MainStat.Strength, 16 + UnityEngine.Random.Range(0, 5) },
            { MainStat.Dexterity, 16 + UnityEngine.Random.Range(0, 5) },
            { MainStat.Speed, 13 + UnityEngine.Random.Range(0, 5) },
            { MainStat.Weight, 190 + (UnityEngine.Random.Range(0, 10) * 10) }
        };
        bool isFemale = UnityEngine.Random.Range(0f, 1f) < 0.1f;
        int faceId = UnityEngine.Random.Range(0, 3);
        Dwarf dwarf = new Dwarf(dwarfID, faceId, Instance.GetDwarfVeteranName(isFemale), stats);
        dwarf.bodyId = 2;
        if (isFemale)
        {
            dwarf.hairId = UnityEngine.Random.Range(1, 3);
            dwarf.dwarfColor = DwarfColor.rose;
        }
        else
        {
            dwarf.hairId = UnityEngine.Random.Range(0, 5);
            List<DwarfColor> colors = new List<DwarfColor>
        {
            DwarfColor.crimson,
            DwarfColor.violet,
            DwarfColor.blue
        };
            dwarf.dwarfColor = colors[UnityEngine.Random.Range(0, colors.Count)];
        }
        dwarf.items["Passive"] = ItemPassiveDatabase.Instance.GetRandomPassiveItem();
        dwarf.GiveItem(ItemHelpers.Instance.GetItem("Veteran Helmet", "normal"));
        dwarf.GiveItem(ItemHelpers.Instance.GetItem("Veteran Hammer", "normal"));
        playerDwarfs.Add(dwarf);
    }

    private void CreateGimli()
    {
        Dictionary<MainStat, int> stats = new Dictionary<MainStat, int> {
        { MainStat.Stamina, 500000 },
        { MainStat.Wisdom, 10 },
        { MainStat.Intelligence, 10 },
        { MainStat.Strength, 10 },
        { MainStat.Dexterity, 10 },
        { MainStat.Speed, 25 }, { MainStat.Weight, 500 } };
        Dwarf dwarf = new Dwarf(dwarfID, UnityEngine.Random.Range(0, 5), GetDwarfName(), stats);
        dwarf.hairId = UnityEngine.Random.Range(0, 5);
        List<DwarfColor> colors = new List<DwarfColor>
    {
        DwarfColor.brown,
        DwarfColor.blonde,
        DwarfColor.black,
        DwarfColor.red,
        DwarfColor.grey
    };
        dwarf.dwarfColor = colors[UnityEngine.Random.Range(0, colors.Count)];
        dwarf.statsGrowth[MainStat.Stamina] = 10;
        dwarf.statsGrowth[MainStat.Wisdom] = 10;
        dwarf.statsGrowth[MainStat.Strength] = 10;
        dwarf.statsGrowth[MainStat.Intelligence] = 10;
        dwarf.statsGrowth[MainStat.Dexterity] = 20;
        dwarf.GiveItem(ItemHelpers.Instance.GetItem("Bearclaw", "random"));
        dwarf.GiveItem(ItemHelpers.Instance.GetItem("Eagle Talon", "random"));
        dwarf.GiveItem(ItemHelpers.Instance.GetItem("Shoulders of the Boar", "random"));
        dwarf.GiveItem(ItemHelpers.Instance.GetItem("Helmet of the Boar", "random"));
        playerDwarfs.Add(dwarf);
    }

    /// <summary>
    /// Truncates toward zero, and goes negative if more was spent than earned since
    /// IndicateBattleOver.
    /// </summary>
    public int GetGoldIncreaseFromBattle()
    {
        return (int)(_gold - _goldBeforeLastBattle);
    }

    public double GetCurrentGold()
    {
        return _gold;
    }

    public void SetGold(double value)
    {
        _gold = value;
    }

    public void IndicateBattleOver()
    {
        _goldBeforeLastBattle = _gold;
    }

    public void AddGold(double amount)
    {
        _gold += amount;
    }

    /// <summary>
    /// Zero or negative amounts succeed and change nothing. During a tutorial an overspend is
    /// allowed and clamps gold to 0. Example: 30 gold and a cost of 50 returns false normally, but
    /// sets gold to 0 and returns true in a tutorial.
    /// </summary>
    public bool ReduceGold(int amount)
    {
        if (amount <= 0)
        {
            return true;
        }
        if (_gold - amount >= 0f)
        {
            _gold -= amount;
            return true;
        }
        if (IsTutorial())
        {
            _gold = 0;
            return true;
        }
        return false;
    }

    /// <summary>
    /// Mirrors ReduceGold's rules without changing gold, so a tutorial always reports enough.
    /// </summary>
    public bool HasEnoughGold(int amount)
    {
        if (_gold - amount >= 0f)
        {
            return true;
        }
        if (IsTutorial())
        {
            return true;
        }
        return false;
    }

    /// <summary>
    /// Female names come from 15 numbered localization keys, male names from DwarfDatabase.
    /// Uniqueness is checked only against playerDwarfs, not tavern dwarfs. The loop tries the base
    /// name, then II through X; if all are taken, the XI suffix is returned without a check.
    /// </summary>
    public string GetDwarfName(bool isFemale = false)
    {
        int nameIndex;
        string localizedString;
        if (isFemale)
        {
            nameIndex = UnityEngine.Random.Range(0, 15);
            localizedString = LocalizationManager.Instance.GetLocalizedString("Dwarves", "dwarf female " + nameIndex);
        }
        else
        {
            nameIndex = UnityEngine.Random.Range(0, DwarfDatabase.DwarfNames.Count);
            localizedString = LocalizationManager.Instance.GetLocalizedString("Dwarves", DwarfDatabase.DwarfNames[nameIndex]);
        }
        string dwarfName = localizedString;
        for (int i = 0; i < 10; i++)
        {
            if (CheckDwarfName(dwarfName))
            {
                return dwarfName;
            }
            dwarfName = localizedString + " " + _romanNumbers[i];
        }
        return dwarfName;
    }

    /// <summary>
    /// Languages with static veteran names draw one of 15 numbered localized keys. Otherwise a
    /// first and last name from DwarfDatabase are joined with a space. No uniqueness check is made.
    /// </summary>
    public string GetDwarfVeteranName(bool isFemale = false)
    {
        if (LocalizationManager.Instance.IsVeteranNameStatic())
        {
            int nameIndex = UnityEngine.Random.Range(0, 15);
            string veteranName = LocalizationManager.Instance.GetLocalizedString("Dwarf Veterans", "dwarf " + nameIndex);
            if (isFemale)
            {
                veteranName = LocalizationManager.Instance.GetLocalizedString("Dwarf Veterans", "dwarf female " + nameIndex);
            }
            return veteranName;
        }
        int firstNameIndex = UnityEngine.Random.Range(0, DwarfDatabase.DwarfVeteranFirstNames.Count);
        string firstName = DwarfDatabase.DwarfVeteranFirstNames[firstNameIndex];
        if (isFemale)
        {
            firstNameIndex = UnityEngine.Random.Range(0, DwarfDatabase.DwarfVeteranFirstNamesFemale.Count);
            firstName = DwarfDatabase.DwarfVeteranFirstNamesFemale[firstNameIndex];
        }
        int lastNameIndex = UnityEngine.Random.Range(0, DwarfDatabase.DwarfVeteranLastNames.Count);
        string lastName = DwarfDatabase.DwarfVeteranLastNames[lastNameIndex];
        return firstName + " " + lastName;
    }

    /// <summary>
    /// True when no player dwarf already has exactly this name.
    /// </summary>
    private bool CheckDwarfName(string dwarfName)
    {
        if (playerDwarfs.FindIndex((Dwarf d) => d.name == dwarfName) == -1)
        {
            return true;
        }
        return false;
    }

    /// <summary>
    /// Clan size counts player and tavern dwarfs, capped at 10. Sizes 0 or 1 cost 50 and 2 costs
    /// 100; from 3 the 100 is multiplied by size - 1, so 3 costs 200, 5 costs 400 and 10 or more
    /// costs 900.
    /// </summary>
    public int GetNewDwarfCost()
    {
        int cost = 50;
        int clanSize = Mathf.Min(10, playerDwarfs.Count + tavernDwarfs.Count);
        if (clanSize >= 2)
        {
            cost += 50;
        }
        if (clanSize >= 3)
        {
            cost *= clanSize - 1;
        }
        return cost;
    }

    /// <summary>
    /// The chance falls as the clan grows; 0 dwarfs or more than 10 gives 0.
    /// </summary>
    public float GetRecruitChance()
    {
        return playerDwarfs.Count switch
        {
            1 => 0.3f,
            2 => 0.25f,
            3 => 0.2f,
            4 => 0.15f,
            5 => 0.1f,
            6 => 0.08f,
            7 => 0.06f,
            8 => 0.04f,
            9 => 0.03f,
            10 => 0.02f,
            _ => 0f,
        };
    }

    /// <summary>
    /// A checkLevel of 0 means the current level. Up to 80, every tenth level gives level / 10 - 1,
    /// so 10 gives 0 and 80 gives 7. Above 80, every fifth level gives 7 + (level - 80) / 5, so 85
    /// gives 8 and 100 gives 11. All other levels give 0.
    /// </summary>
    public int GetEliteLevel(int checkLevel = 0)
    {
        if (checkLevel == 0)
        {
            checkLevel = (int)level;
        }
        int eliteLevel = 0;
        if (checkLevel > 80)
        {
            if (checkLevel % 5 == 0)
            {
                eliteLevel = 7 + Mathf.FloorToInt((checkLevel - 80) / 5);
            }
        }
        else if (checkLevel % 10 == 0)
        {
            eliteLevel = Mathf.FloorToInt(checkLevel / 10) - 1;
        }
        return eliteLevel;
    }

    /// <summary>
    /// A positive remaining count returns true without spending a pick; later picks are spent
    /// through CanPickAnotherArtifact. Otherwise the count is recomputed from SaveDataManager's
    /// last picked level, plus one on the first round with the start-artifact rune. One pick is
    /// then spent to answer.
    /// </summary>
    public bool IsArtifactEvent()
    {
        if (IsTutorial())
        {
            return false;
        }
        if (_remainingArtifacts > 0)
        {
            return true;
        }
        _remainingArtifacts = CheckEternalArtifactPicks();
        if (isFirstRound && RuneCircleManager.Instance.GetOutOfCombatStats()[OutOfCombatStat.extraStartArtifact] > 0)
        {
            _remainingArtifacts++;
        }
        return CanPickAnotherArtifact();
    }

    public bool CanPickAnotherArtifact()
    {
        if (_remainingArtifacts > 0)
        {
            _remainingArtifacts--;
            return true;
        }
        return false;
    }

    public int GetRemainingArtifactPicks()
    {
        return _remainingArtifacts;
    }

    public void ResetRemainingArtifactPicks()
    {
        _remainingArtifacts = 0;
    }

    /// <summary>
    /// Picks earned between the last picked level and the cleared levels. Example: level 31 clears
    /// 30 for 3 total; with the last pick at 20 (2 total), one pick is owed. Never negative.
    /// </summary>
    private int CheckEternalArtifactPicks()
    {
        int lastArtifactPicked = SaveDataManager.Instance.GetLastArtifactPicked();
        int totalArtifactPicks = GetTotalArtifactPicks((int)(level - 1));
        int totalArtifactPicksAtLastPick = GetTotalArtifactPicks(lastArtifactPicked);
        return Mathf.Max(0, totalArtifactPicks - totalArtifactPicksAtLastPick);
    }

    /// <summary>
    /// One pick per 10 levels up to 84, which gives at most 8, then one per 5 levels from 85: 85
    /// gives 9 and 100 gives 12. Negative levels give 0.
    /// </summary>
    private int GetTotalArtifactPicks(int checkLevel)
    {
        int totalPicks = Mathf.Max(0, Mathf.FloorToInt(Mathf.Min(84, checkLevel) / 10));
        if (checkLevel >= 85)
        {
            totalPicks += Mathf.FloorToInt((checkLevel - 80) / 5);
        }
        return totalPicks;
    }

    /// <summary>
    /// Each completed block of 10 cleared levels gives min(block + 4, 15) gems. Example: level 31
    /// clears 3 blocks for 5 + 6 + 7 = 18, doubled to 36 in Glory or tripled in Death. It is 0
    /// while the level hasn't passed the rune start level.
    /// </summary>
    public int GetTotalAcquiredGems()
    {
        if (blackMarketMode == BlackMarketMode.Free)
        {
            return 0;
        }
        int levelsCleared = (int)(level - 1);
        int gems = 0;
        if (levelsCleared >= 10)
        {
            int gemTiers = Mathf.FloorToInt(levelsCleared / 10);
            for (int i = 1; i <= gemTiers; i++)
            {
                gems += Mathf.Min(i + 4, 15);
            }
        }
        int modeMultiplier = 1;
        if (SaveDataManager.Instance.GetModeForClan() == "Glory")
        {
            modeMultiplier = 2;
        }
        else if (SaveDataManager.Instance.GetModeForClan() == "Death")
        {
            modeMultiplier = 3;
        }
        if (level <= (int)RuneCircleManager.Instance.GetOutOfCombatStats()[OutOfCombatStat.extraStartBattles] + 1)
        {
            gems = 0;
        }
        return gems * modeMultiplier;
    }

    /// <summary>
    /// Raids give their enemy's fixed gems. Eternal sums min(i/10 + 4, 15) over each multiple of 10
    /// skipped by the last endless step: level 45 with a step of 20 covers 25 to 44, giving 7 + 8 =
    /// 15. Card mode pays only when cleared levels are a multiple of 10, and the mode multiplier
    /// applies to every branch.
    /// </summary>
    public int GetGemReward()
    {
        if (blackMarketMode == BlackMarketMode.Free)
        {
            return 0;
        }
        int levelsCleared = (int)(level - 1);
        int gems = 0;
        if (battleType == BattleType.RaidTroll)
        {
            gems = EnemyDatabase.TrollInfo.gems;
        }
        else if (battleType == BattleType.RaidSpider)
        {
            gems = EnemyDatabase.SpiderInfo.gems;
        }
        else if (battleType == BattleType.RaidDragon)
        {
            gems = EnemyDatabase.DragonInfo.gems;
        }
        else if (battleType == BattleType.RaidDemon)
        {
            gems = EnemyDatabase.DemonInfo.gems;
        }
        else if (battleMode == BattleMode.Eternal)
        {
            // With no endless step set (-1), the loop starts above the current level and adds
            // nothing.
            for (int i = (int)(level - levelIncreaseFromEndless); i < level; i++)
            {
                if (i % 10 == 0)
                {
                    gems += Mathf.Min(Mathf.FloorToInt(i / 10) + 4, 15);
                }
            }
        }
        else
        {
            if (levelsCleared % 10 != 0)
            {
                return 0;
            }
            gems = Mathf.Min(Mathf.FloorToInt(levelsCleared / 10) + 4, 15);
        }
        int modeMultiplier = 1;
        if (SaveDataManager.Instance.GetModeForClan() == "Glory")
        {
            modeMultiplier = 2;
        }
        else if (SaveDataManager.Instance.GetModeForClan() == "Death")
        {
            modeMultiplier = 3;
        }
        return gems * modeMultiplier;
    }

    /// <summary>
    /// Linear at 14 + 2 per cleared level up to 99, which makes 210. From 100 it becomes 212 +
    /// (level - 97)^1.3, so level 100 gives 216. Above 300 a further (level - 300)^1.5 is added,
    /// and the result is floored.
    /// </summary>
    public int GetCurrentRerollCosts()
    {
        int cost = 14 + 2 * (level - 1);
        if (level >= 100)
        {
            float curveCost = 212f + Mathf.Pow(level - 97, 1.3f);
            if (level > 300)
            {
                curveCost += Mathf.Pow(level - 300, 1.5f);
            }
            cost = Mathf.FloorToInt(curveCost);
        }
        return cost;
    }

    /// <summary>
    /// -1 means the current level; the check is false outside a Conquest V run.
    /// </summary>
    public bool IsConquestVLevel(int levelToCheck = -1)
    {
        if (levelToCheck == -1)
        {
            levelToCheck = (int)level;
        }
        if (!IsConquestVRun())
        {
            return false;
        }
        return DwarfDatabase.CONQUEST_V_LEVELS.Contains(levelToCheck);
    }

    public bool IsConquestVRun()
    {
        return RuneCircleManager.Instance.HasSpecialRune("Conquest V");
    }

    /// <summary>
    /// Only battle, item or recruit cards can be bookmarked; other options are ignored and not
    /// saved.
    /// </summary>
    public void SaveBookmark(NavigationOption bookmarkNavigation)
    {
        if (!CheckBookmarkValid(bookmarkNavigation))
        {
            return;
        }
        else
        {
            SaveDataManager.Instance.playerSettings.navigationBookmark = bookmarkNavigation;
            SaveDataManager.Instance.SavePlayerSettings(false);
        }
    }

    /// <summary>
    /// An invalid stored bookmark is first replaced and saved as ItemCards. Conquest V levels, the
    /// tutorial and a first round with the start-artifact rune then force ItemCards without
    /// changing the saved bookmark.
    /// </summary>
    public NavigationOption GetBookmark()
    {
        if(!CheckBookmarkValid(SaveDataManager.Instance.playerSettings.navigationBookmark))
        {
            SaveBookmark(NavigationOption.ItemCards);
        }
        if (IsConquestVLevel())
        {
            return NavigationOption.ItemCards;
        }
        else if (IsTutorial())
        {
            return NavigationOption.ItemCards;
        }
        else if (isFirstRound && RuneCircleManager.Instance.GetOutOfCombatStats()[OutOfCombatStat.extraStartArtifact] > 0)
        {
            return NavigationOption.ItemCards;
        }
        else
        {
            return SaveDataManager.Instance.playerSettings.navigationBookmark;
        }
    }

    public bool CheckBookmarkValid(NavigationOption bookmarkNavigation)
    {
        if (bookmarkNavigation == NavigationOption.BattleCards || bookmarkNavigation == NavigationOption.ItemCards || bookmarkNavigation == NavigationOption.RecruitCards)
        {
            return true;
        } else
        {
            return false;
        }
    }

    public bool IsBlackMarketUnlocked()
    {
        if (blackMarketMode == BlackMarketMode.None)
        {
            return false;
        }
        return true;
    }

    #region Anti Cheat

    /// <summary>
    /// Logs the detection and passes it to SaveDataManager.
    /// </summary>
    private void Custom_OnFieldCheatDetected()
    {
        Debug.Log("DATA MANIPULATION ATTEMPT DETECTED!");
        SaveDataManager.Instance.CheatDetected();
    }

    #endregion


    /// <summary>
    /// Editor and player builds of a desktop OS map to the same platform; any other runtime is
    /// Unknown.
    /// </summary>
    private EPlatform DetermineCurrentPlatform()
    {
        switch (Application.platform)
        {
            case RuntimePlatform.WindowsPlayer:
            case RuntimePlatform.WindowsEditor:
                return EPlatform.Windows;
            case RuntimePlatform.OSXPlayer:
            case RuntimePlatform.OSXEditor:
                return EPlatform.Mac;
            case RuntimePlatform.LinuxPlayer:
            case RuntimePlatform.LinuxEditor:
                return EPlatform.Linux;
            case RuntimePlatform.Switch:
                return EPlatform.Switch;
            case RuntimePlatform.Android:
                return EPlatform.Android;
            case RuntimePlatform.IPhonePlayer:
                return EPlatform.Ios;
        }

        return EPlatform.Unknown;
    }

    /// <summary>
    /// Adds the handler as a component on this object, so it shares the singleton's lifetime across
    /// scene loads. All three desktop platforms use the Steam handler, and Unknown gets the empty
    /// one.
    /// </summary>
    private PlatformHandler DeterminePlatformHandler()
    {
        if (_currentPlatform == EPlatform.Unknown)
        {
            _currentPlatform = DetermineCurrentPlatform();
        }
        switch (_currentPlatform)
        {
            case EPlatform.Windows:
            case EPlatform.Mac:
            case EPlatform.Linux:
                return gameObject.AddComponent<SteamHandler>();
            case EPlatform.Switch:
                return gameObject.AddComponent<SwitchHandler>();
            case EPlatform.Android:
                return gameObject.AddComponent<AndroidHandler>();
            case EPlatform.Ios:
                return gameObject.AddComponent<IosHandler>();
            case EPlatform.Unknown:
                return gameObject.AddComponent<EmptyHandler>();
        }

        return gameObject.AddComponent<EmptyHandler>();
    }

    /// <summary>
    /// Setting the same value does nothing. A real change records the previous scheme and raises
    /// both events. It also sets the changed flag, which stays true until the next
    /// UpdateControlScheme call clears it.
    /// </summary>
    public static EControlScheme CurrentControlScheme
    {
        get
        {
            return _controlScheme;
        }
        set
        {
            if (value == _controlScheme)
            {
                return;
            }

            _previousControlScheme = _controlScheme;
            _controlScheme = value;

            OnControlSchemeChanged?.Invoke(_controlScheme);
            OnControllerTooltipVisibilityChanged?.Invoke(ShowTooltipForController);

            _controlSchemeChanged = true;

            Debug.Log($"Changed ControlScheme to {value}");
        }
    }

    /// <summary>
    /// Standalone tooltips show only for Undefined or Keyboard schemes.
    /// </summary>
    public static bool ShowStandaloneTooltip
    {
        get
        {
            switch (CurrentControlScheme)
            {
                case EControlScheme.Undefined:
                case EControlScheme.Keyboard:
                    return true;
            }
            return false;
        }
    }

    public static bool HasControlSchemeChanged => _controlSchemeChanged;
    public static EControlScheme PreviousControlScheme => _previousControlScheme;
    /// <summary>
    /// Ignore means the user's own tooltip choice applies; any other value overrides it while on
    /// gamepad.
    /// </summary>
    public static Platforms.Ui.TooltipVisibleState ShowTooltipForControllerForcedState
    {
        get
        {
            return _showTooltipForControllerForcedState;
        }
        set
        {
            if (value == _showTooltipForControllerForcedState)
            {
                return;
            }

            _showTooltipForControllerForcedState = value;
            
            OnControllerTooltipVisibilityChanged?.Invoke(ShowTooltipForController);
        }
    }
    /// <summary>
    /// Non-gamepad schemes always report true. On gamepad a forced state wins over the user flag.
    /// The setter raises the event with the raw value even when a forced state hides it from the
    /// getter.
    /// </summary>
    public static bool ShowTooltipForController
    {
        get
        {
            if (CurrentControlScheme != EControlScheme.Gamepad)
            {
                return true;
            }

            if (_showTooltipForControllerForcedState != Platforms.Ui.TooltipVisibleState.Ignore)
            {
                return _showTooltipForControllerForcedState == Platforms.Ui.TooltipVisibleState.ForceActive;
            }

            return _showTooltipForController;
        }
        set
        {
            if (_showTooltipForController == value)
            {
                return;
            }

            _showTooltipForController = value;

            OnControllerTooltipVisibilityChanged?.Invoke(value);
        }
    }

    /// <summary>
    /// Clears any forced state, so the user's choice takes effect on gamepad at once.
    /// </summary>
    public void UserSetTooltipVisibilityForController(bool value)
    {
        _showTooltipForController = value;
        _showTooltipForControllerForcedState = Platforms.Ui.TooltipVisibleState.Ignore;

        OnControllerTooltipVisibilityChanged?.Invoke(value);
    }

    private static EControlScheme _controlScheme;
    private static EControlScheme _previousControlScheme;

    private static bool _controlSchemeChanged = false;

    public static event Action<EControlScheme> OnControlSchemeChanged;
    public static event Action<Controller> OnControllerChanged;
    public static event Action<bool> OnControllerTooltipVisibilityChanged;

    private static bool _showTooltipForController = false;
    private static Platforms.Ui.TooltipVisibleState _showTooltipForControllerForcedState = Platforms.Ui.TooltipVisibleState.Ignore;
    private float _controllerToolTipShowTime;

    public static event Action<bool> OnControllerDetectionChanged;

    private Controller _previousController = null;

    /// <summary>
    /// Switch is always Gamepad and mobile always Touch; both return before the controller check,
    /// so OnControllerChanged never fires there. On desktop, Rewired's last active controller
    /// decides. Mouse or keyboard input switches to Mouse only from an already defined scheme when
    /// a button was pressed this frame, so Undefined is left as it is.
    /// </summary>
    private void UpdateControlScheme(bool onlyUpdateKeyboardOrMouse = false)
    {
        _controlSchemeChanged = false;

        switch (_currentPlatform)
        {
            case EPlatform.Switch:
                CurrentControlScheme = EControlScheme.Gamepad;
                return;
            case EPlatform.Android:
            case EPlatform.Ios:
                CurrentControlScheme = EControlScheme.Touch;
                return;
        }

        var lastController = ReInput.controllers.GetLastActiveController();
        if (onlyUpdateKeyboardOrMouse)
        {
            if (lastController.type != ControllerType.Mouse && lastController.type != ControllerType.Keyboard)
            {
                return;
            }
        }

        switch (lastController.type)
        {
            case ControllerType.Mouse:
            case ControllerType.Keyboard:
                if (CurrentControlScheme != EControlScheme.Undefined)
                {
                    if (lastController.GetAnyButtonDown())
                    {
                        CurrentControlScheme = EControlScheme.Mouse;
                        Cursor.visible = true;
                        Cursor.lockState = CursorLockMode.None;

                    }
                }
                break;
            case ControllerType.Joystick:
                if (CurrentControlScheme != EControlScheme.Gamepad)
                {
                    // A released joystick button switches to Gamepad and returns early, so
                    // OnControllerChanged for this controller is raised on a later call.
                    if (lastController.GetAnyButtonUp())
                    {
                        CurrentControlScheme = EControlScheme.Gamepad;
                        return;
                    }
                    else
                    {
                        var player = ReInput.players.GetPlayer(0);
                        if (player == null)
                        {
                            return;
                        }

                        // Sums three axis pairs so movement on any stick counts toward the switch.
                        Vector2 buttonA = player.GetAxis2D((int)EActionNames.MoveX, (int)EActionNames.MoveY);
                        Vector2 buttonB = player.GetAxis2D((int)EActionNames.CameraX, (int)EActionNames.CameraY);
                        Vector2 buttonC = player.GetAxis2D((int)EActionNames.MouseX, (int)EActionNames.MouseY);

                        Vector2 combinedSticks = buttonA + buttonB + buttonC;

                        // A squared magnitude of 0.01 is a 0.1 length dead zone; smaller drift
                        // keeps the current scheme.
                        if (combinedSticks.sqrMagnitude > 0.01f)
                        {
                            CurrentControlScheme = EControlScheme.Gamepad;

                            //scewed cursor workaround
                            Cursor.visible = false;
                            Cursor.lockState = CursorLockMode.Locked;
                        }
                    }
                }
                break;
        }





        if (lastController != _previousController)
        {
            _previousController = lastController;
            OnControllerChanged?.Invoke(lastController);
        }
    }

    /// <summary>
    /// Player 0 must exist. A press toggles tooltips and records the time. Releasing after 0.5 s or
    /// more hides them, so a hold shows them only while held and a quick tap leaves them toggled.
    /// </summary>
    private void CheckControllerInput()
    {
        Player player = ReInput.players.GetPlayer(0);
        if (player.GetButtonDown((int)EActionNames.ShowControllerTooltips))
        {
            _controllerToolTipShowTime = Time.unscaledTime;
            EnableControllerTooltips(!ShowTooltipForController);
        }
        if (player.GetButtonUp((int)EActionNames.ShowControllerTooltips))
        {
            if (Time.unscaledTime - _controllerToolTipShowTime >= 0.5f)
            {
                EnableControllerTooltips(false);
            }
        }
    }

    /// <summary>
    /// Returns early if already in the wanted state; showing them also reselects the current
    /// selectable, when that manager exists.
    /// </summary>
    private void EnableControllerTooltips(bool active)
    {
        if (ShowTooltipForController == active)
        {
            return;
        }

        UserSetTooltipVisibilityForController(active);

        if (ShowTooltipForController)
        {
            if (Platforms.Ui.SelectableChangeManager.Exists)
            {
                Platforms.Ui.SelectableChangeManager.Singleton.ReselectSelectedObject();
            }
        }
    }



    /// <summary>
    /// Falls back to a freshly constructed PlayerSettings when no entry lists the current platform.
    /// </summary>
    public SaveDataManager.PlayerSettings GetDefaultSettings()
    {
        foreach (PlatformSetting platformSetting in _defaultPlatformSettings)
        {
            if (platformSetting.Platforms.Contains(_currentPlatform))
            {
                return platformSetting.DefaultSetting;
            }
        }

        return new SaveDataManager.PlayerSettings();
    }

    /// <summary>
    /// Only dwarfs in playerDwarfs count; tavern dwarfs report false.
    /// </summary>
    public bool IsDwarfInActiveUse(Dwarf dwarf)
    {
        return playerDwarfs.Contains(dwarf);
    }

    public int GetRandomBattleCardNumber()
    {
        return _randomBattleCardNumber;
    }

    /// <summary>
    /// The int overload excludes its maximum, so the result is 1, 2 or 3.
    /// </summary>
    public void RollRandomBattleCardNumber()
    {
        _randomBattleCardNumber = UnityEngine.Random.Range(1, 4);
    }
}

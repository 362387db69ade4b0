/*
 * Reads every save file once at startup into per-slot records, hands them out by slot number and
 * writes them back through the platform handler, guarding run files with content sums, a run-bound
 * state value and backup copies. SaveProgress builds a GameData from MainManager and WriteSlot
 * writes it. RestoreGameStateFromGameData checks a loaded run, puts it back into MainManager and
 * raises the cheat flag that later blocks highscores. Rune circles move between RuneCircleManager
 * and SlotRuneData the same way; loadout files and transfer strings pass through ApplyRuneLayout,
 * which checks ranges, ownership and price before changing anything. Settings changes step through
 * fixed lists and are written at once.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text;
using System.Text.Json;
using OPS.AntiCheat.Field;
using Platforms.Handler;
using Platforms.Mobile;
using UnityEngine;

/// <summary>
/// Persistent singleton that owns everything saved: player settings, global data (gems, unlocks),
/// and per slot the run (GameData), its checksum record, run statistics (SlotData) and the rune
/// circle (SlotRuneData). Everything goes through MainManager.PlatformHandler. Runs before the
/// other managers' Awake (after MainManager), because their Awake already reads the save data.
/// </summary>
[DefaultExecutionOrder(-9)]
public class SaveDataManager : MonoBehaviour
{
    /// <summary>
    /// Set by the first Awake; any later copy destroys its own game object, so every caller reaches
    /// the one loaded set of records.
    /// </summary>
    public static SaveDataManager Instance;

    /// <summary>
    /// PatchNotesRead compares this with GlobalData.patchNotesRead, so each new application version
    /// shows its patch notes once.
    /// </summary>
    public static string versionString => Application.version;

    /// <summary>
    /// Read in LoadAll (platform defaults when there is no file) and replaced whole by
    /// ResetToDefaultSettings; the toggle and Switch methods change it in place and write it at
    /// once.
    /// </summary>
    public PlayerSettings playerSettings;
    /// <summary>
    /// Gems and unlocks shared by all slots; SaveGlobalData recomputes its content sum before every
    /// write.
    /// </summary>
    public GlobalData globalData;

    /// <summary>
    /// Slots are numbered 1 to 6. A slot number below 1 means no slot is chosen, and the methods
    /// that write a slot then log or skip the write.
    /// </summary>
    private const int SLOT_COUNT = 6;
    /// <summary>
    /// Rune slot indices run from 0 to 23. LoadRuneCircleFromID and ApplyRuneLayout fill every
    /// index, so RuneCircleManager's slot maps hold all 24 keys after either one.
    /// </summary>
    private const int RUNE_SLOT_COUNT = 24;
    /// <summary>
    /// Highest point count ApplyRuneLayout accepts for one arm in a loaded layout; a single value
    /// out of range rejects the whole layout before anything changes.
    /// </summary>
    private const int MAX_ARM_POINTS = 15;
    /// <summary>
    /// Highest level of one rune slot accepted from a layout; each level is priced by
    /// RuneCircle.GetRuneSlotUpgradeCost.
    /// </summary>
    private const int MAX_RUNE_SLOT_POINTS = 5;
    private const string PLAYER_SETTINGS_ID = "playerSettings.save";
    private const string GLOBAL_DATA_ID = "globalData.save";
    /// <summary>
    /// Named loadouts are stored under this directory as name plus .save, with the name taken as
    /// given; ResetAllGameData leaves them alone.
    /// </summary>
    private const string LOADOUT_DIRECTORY = "runeCircleLoadouts/";
    /// <summary>
    /// SaveGlobalData puts its dated copies of the global data here.
    /// </summary>
    private const string BACKUP_DIRECTORY = "backup/";

    /// <summary>
    /// Used for transfer strings, Clone and every integrity sum. IncludeFields is needed because
    /// the data classes hold public fields, not properties; IgnoreReadOnlyProperties keeps get-only
    /// properties out of the JSON and so out of the sums.
    /// </summary>
    private static readonly JsonSerializerOptions s_json = new JsonSerializerOptions { IncludeFields = true, IgnoreReadOnlyProperties = true };

    /// <summary>
    /// Per-slot records filled by LoadAll. OfSlot creates a fresh record for any slot that lacks
    /// one, so the getters never hand out null.
    /// </summary>
    private readonly Dictionary<int, GameData> _gameDatas = new Dictionary<int, GameData>();
    /// <summary>
    /// Each slot's checksum record as last read or written; CurrentChecksumData prefers the
    /// handed-over record when it belongs to the slot asked for.
    /// </summary>
    private readonly Dictionary<int, ChecksumData> _checksumDatas = new Dictionary<int, ChecksumData>();
    private readonly Dictionary<int, SlotData> _slotDatas = new Dictionary<int, SlotData>();
    private readonly Dictionary<int, SlotRuneData> _slotRuneDatas = new Dictionary<int, SlotRuneData>();
    /// <summary>
    /// Slots whose rune circle was found on disk at load or saved in this session. A slot not in
    /// the set counts as never set up, and only these slots add to GlobalData.skillPointsBought.
    /// </summary>
    private readonly HashSet<int> _savedRuneSlots = new HashSet<int>();

    // The checksum record handed over by the clan screen (SetChecksumData) and the slot it was
    // handed over for; later writes of that slot build on it.
    private ChecksumData _activeChecksumData;
    /// <summary>
    /// Only matters while _activeChecksumData is set; CurrentChecksumData compares it with the slot
    /// asked for.
    /// </summary>
    private int _activeChecksumSlot;
    /// <summary>
    /// Raised when a loaded run fails its sum or state value, or by CheatDetected and SetCheatFlag.
    /// While it is set, SaveProgress stores the cheated state value and IsHighscoreValid refuses
    /// every score; ResetSaveData and ResetAllGameData clear it.
    /// </summary>
    private bool _cheatFlag;

    /// <summary>
    /// Cycle orders for the Switch methods: NextStep moves to the next entry and wraps from the
    /// last to the first, and a stored value not in the list goes to the first entry.
    /// </summary>
    private static readonly string[] EFFECT_DETAIL_STEPS = { "high", "medium", "low" };
    /// <summary>
    /// Example: showDmg "off" sits at index 7, and (7 + 1) % 8 is 0, so the next switch gives "on".
    /// </summary>
    private static readonly string[] SHOW_DMG_STEPS = { "on", "above2", "above3", "above4", "above5", "crit", "text", "off" };
    private static readonly string[] CURSOR_SIZE_STEPS = { "small", "medium", "large" };
    /// <summary>
    /// Colour strings in cycle order; the first is the default cursor colour of PlayerSettings.
    /// </summary>
    private static readonly string[] CURSOR_COLOR_STEPS = { "#ffffffff", "#ffff00ff", "#00ff00ff", "#00ffffff", "#ff00ffff", "#ff0000ff" };
    /// <summary>
    /// Frame rates SwitchFPS cycles through. A saved rate outside the list, such as 75, steps to
    /// 30, and 240 wraps to 30.
    /// </summary>
    private static readonly int[] FPS_STEPS = { 30, 60, 120, 144, 240 };

    #region Data classes

    /// <summary>
    /// Stored as playerSettings.save. Most options are the strings "on" and "off"; SaveToggle turns
    /// any value other than "on" into "on".
    /// </summary>
    [Serializable]
    public class PlayerSettings
    {
        public string autoprogressBattle = "off";
        public string autosell = "off";
        public string battlePreparation = "on";
        public bool battleRuneCataclysmAuto;
        public bool battleRuneCelestialArrowsAuto;
        public bool battleRuneInfernoAuto;
        public int battleSpeed = 1;
        public int brawlDwarves = 10;
        public int brawlSpeed = 10;
        public int brawlTargets = 0;
        public int brawlWeight = 100;
        public string burpSounds = "on";
        public string cameraMode = "automatic";
        public float cameraZoom = 2.7f;
        public string cardFlipAnimation = "on";
        /// <summary>
        /// ResetToDefaultSettings keeps this list, and NormalizeSettings replaces a null one read
        /// from an old file.
        /// </summary>
        public List<string> clanNames = new List<string>();
        public string controllerRumble = "on";
        /// <summary>
        /// SwitchCursorColor cycles this through CURSOR_COLOR_STEPS.
        /// </summary>
        public string cursorColor = CURSOR_COLOR_STEPS[0];
        public string cursorSize = CURSOR_SIZE_STEPS[0];
        public string detectController = "on";
        public string dpsMeterDwarves = "off";
        // Far outside any parent, so DPSMeter keeps its own place until the player moves it.
        public Vector2 dpsMeterDwarvesPosition = new Vector2(-10000f, -10000f);
        public string dpsMeterEnemy = "off";
        public Vector2 dpsMeterEnemyPosition = new Vector2(-10000f, -10000f);
        public string effectDetails = EFFECT_DETAIL_STEPS[0];
        public string enableBeards = "on";
        public string enablePet = "on";
        public string enablePlaylistMode = "off";
        public string eventPrompt = "on";
        public string forgeAnimation = "on";
        /// <summary>
        /// Normally one of FPS_STEPS; SavePlayerSettings(true) applies it as
        /// Application.targetFrameRate.
        /// </summary>
        public int fps = 60;
        public string healthbars = "on";
        public string hideBattleUI = "off";
        /// <summary>
        /// Each instance gets its own dictionary from DefaultKeybindings. NormalizeSettings adds
        /// any default key a loaded file lacks and leaves the player's rebound keys as they are.
        /// </summary>
        public Dictionary<string, KeyCode> keybindings = DefaultKeybindings();
        /// <summary>
        /// Must be exactly "on" for SaveHighscores to post a score.
        /// </summary>
        public string leaderboards = "on";
        public string menuSounds = "on";
        // The clan mode a new clan starts with.
        public string mode = "Glory";
        public string muteInBackground = "off";
        public NavigationOption navigationBookmark = NavigationOption.ItemCards;
        public string screenShake = "on";
        public string showDmg = SHOW_DMG_STEPS[0];
        public string showItemDetails = "off";
        public string showTutorial = "on";
        public string visualCues = "on";
        /// <summary>
        /// Passed to SoundManager when settings are applied; volumeSound goes the same way.
        /// </summary>
        public float volumeMusic = 0.5f;
        public float volumeSound = 0.5f;
        public string vsync = "off";
        public WyvernHatchlingColor wyvernHatchlingColor = WyvernHatchlingColor.random;
    }

    /// <summary>
    /// Stored as globalData.save. NormalizeGlobalData replaces null lists and a null patchNotesRead
    /// after each read and before each write.
    /// </summary>
    [Serializable]
    public class GlobalData
    {
        public List<string> unlockedHalls = new List<string>();
        public List<string> unlockedFunctionalities = new List<string>();
        public List<ClanHelpers.Formation> unlockedFormations = new List<ClanHelpers.Formation>();
        public List<string> unlockedForgeRecipes = new List<string>();
        /// <summary>
        /// GrantGems and SaveRuneCircle keep this in step with RuneCircleManager.gems.
        /// </summary>
        public int gems;
        // Rune points bought with gems, summed over all slots.
        public int skillPointsBought;
        // Version whose patch notes were shown last.
        public string patchNotesRead = "";
        /// <summary>
        /// Zero in a file that was never summed; LoadAll checks the sum only when it is not zero.
        /// </summary>
        public int dataIntegritySum;

        /// <summary>Computes the content sum, stores it in dataIntegritySum and returns it.</summary>
        public int ComputeDataIntegritySum()
        {
            // Zeroing the field first makes the sum cover only the content: the field is 0 while
            // hashing, so the result does not depend on whatever sum was stored before.
            dataIntegritySum = 0;
            dataIntegritySum = IntegritySum(this);
            return dataIntegritySum;
        }
    }

    /// <summary>One saved run (clan) of a slot.</summary>
    [Serializable]
    public class GameData
    {
        /// <summary>
        /// Given once per run (a new 32-digit Guid string in ResetSaveData, or in FromMainManager
        /// when empty) and kept across saves; the state value is derived from it.
        /// </summary>
        public string runId = "";
        public string clanMode = "Glory";
        /// <summary>
        /// FromMainManager derives this from clanMode and battleMode on every save.
        /// </summary>
        public ESoloModeDifficulty difficulty = ESoloModeDifficulty.NOT_ACTIVE;
        public MainManager.BattleMode battleMode;
        public MainManager.BlackMarketMode blackMarketMode;
        /// <summary>
        /// Copied to and from MainManager.season; IsHighscoreValid compares that with
        /// MainManager.SEASON.
        /// </summary>
        public int season = -1;
        public int level = 1;
        public int raidLevel;
        public int shopTier = 1;
        public int beerExp;
        public double gold;
        public List<DwarfData> playerDwarfs = new List<DwarfData>();
        public List<DwarfData> tavernDwarfs = new List<DwarfData>();
        public List<ItemData> playerItems = new List<ItemData>();
        public List<ItemData> storageItems = new List<ItemData>();
        public List<string> championItems = new List<string>();
        public bool championChosen;
        /// <summary>
        /// RestoreGameStateFromGameData reads keys 1 to 3; a missing key or a null value comes back
        /// as an empty lock.
        /// </summary>
        public Dictionary<int, ItemData> lockedItems = new Dictionary<int, ItemData>();
        public Dictionary<int, DwarfData> lockedRecruits = new Dictionary<int, DwarfData>();
        /// <summary>
        /// Keyed by rarity name. On restore every rarity of ItemHelpers.rarityValues gets a value,
        /// 0 for names missing here, and names not in that table are dropped.
        /// </summary>
        public Dictionary<string, int> mythrilAmount = new Dictionary<string, int>();
        public int battleRerolls;
        public int retreatCharges;
        public int recruitRerolls;
        public int lastStoragePage;
        public MainManager.ActiveFormation activeFormation;
        public MainManager.Biome currentBiome;
        public string steamUserName;
        /// <summary>
        /// Random states of the card rolls per card type. They are left out of the integrity sum
        /// and restored only when every list passes RestoreCardStates.
        /// </summary>
        public Dictionary<ButtonCreator.CardType, List<UnityEngine.Random.State>> cardStates = new Dictionary<ButtonCreator.CardType, List<UnityEngine.Random.State>>();
        // Clean or cheated, tied to the run id (see StateValue).
        public int stateValue;
        // Links this file to its ChecksumData file.
        public int checksum;
        /// <summary>
        /// On restore this is compared with a fresh sum; WriteSlot also copies it into checksum and
        /// into the slot's ChecksumData.
        /// </summary>
        public int dataIntegritySum;

        /// <summary>Content sum over everything but the checksum, the sum itself and the card seeds;
        /// stored in dataIntegritySum and returned.</summary>
        public int ComputeDataIntegritySum()
        {
            // The checksum is copied from the sum after summing, so it must be zero while hashing
            // or every write would change the next sum; cardStates are nulled so they never count.
            int storedChecksum = checksum;
            var storedStates = cardStates;
            checksum = 0;
            cardStates = null;
            dataIntegritySum = 0;
            // The finally block puts both fields back even if serialization throws;
            // dataIntegritySum keeps the new sum.
            try
            {
                dataIntegritySum = IntegritySum(this);
            }
            finally
            {
                checksum = storedChecksum;
                cardStates = storedStates;
            }
            return dataIntegritySum;
        }

        /// <summary>
        /// True only when stateValue is the clean value for this run id; a cheated mark, or a value
        /// copied from a run with another id, fails.
        /// </summary>
        public bool IsStateValueOK()
        {
            return stateValue == StateValue(runId, true);
        }

        /// <summary>
        /// Marks the run clean; ResetSaveData calls this for each fresh run.
        /// </summary>
        public void UpdateStateValue()
        {
            stateValue = StateValue(runId, true);
        }
    }

    /// <summary>
    /// Stored beside the run as checksumData_ plus slot number. After each WriteSlot its checksum
    /// equals the run's checksum, which ties a run file to its record.
    /// </summary>
    [Serializable]
    public class ChecksumData
    {
        public int checksum;
        /// <summary>
        /// Deserted battles of the run; any value above 0 makes IsHighscoreValid fail.
        /// DeserterCounter changes it and never lets it drop below 0.
        /// </summary>
        public int deserterCounter;
    }

    /// <summary>Statistics of the slot's current run that are kept beside the run itself.</summary>
    [Serializable]
    public class SlotData
    {
        public int lastArtifactPicked;
        /// <summary>
        /// Seconds, added by AddTotalBattleTime.
        /// </summary>
        public int totalBattleTime;
        /// <summary>
        /// Counts summed by AddAchievementStat. They are held in memory and reach disk only with
        /// the run in WriteSlot.
        /// </summary>
        public Dictionary<Achievement, int> achievementStats = new Dictionary<Achievement, int>();
    }

    /// <summary>The rune circle of a slot; also the format of loadout files and transfer strings
    /// (which leave out the inventory, gems and the inheritance item).</summary>
    [Serializable]
    public class SlotRuneData
    {
        /// <summary>
        /// Rune points the slot owns. Loadouts and transfer strings store 0 here; ApplyRuneLayout
        /// prices them against the current circle's total.
        /// </summary>
        public int totalRunePoints;
        /// <summary>
        /// ApplyRuneLayout recounts this from the circle's prices; the value stored in a loadout is
        /// not used there.
        /// </summary>
        public int investedRunePoints;
        public Dictionary<RuneArmProperty, int> runeArmInvestments = new Dictionary<RuneArmProperty, int>();
        /// <summary>
        /// Level of each rune slot, keys 0 to 23.
        /// </summary>
        public Dictionary<int, int> investedRuneSlotPoints = new Dictionary<int, int>();
        /// <summary>
        /// Keys 0 to 23; a null value is an empty slot.
        /// </summary>
        public Dictionary<int, RuneData> activeRunes = new Dictionary<int, RuneData>();
        public List<RuneData> inventoryRunes = new List<RuneData>();
        /// <summary>
        /// A loaded layout sets only the professions RuneCircleManager already lists.
        /// </summary>
        public Dictionary<Profession, bool> professionsUnlocked = new Dictionary<Profession, bool>();
        public ItemData inheritanceItem;
        /// <summary>
        /// Sum over the content with this field at zero; SaveRuneCircle and SaveRuneCircleLoadout
        /// write it.
        /// </summary>
        public int dataIntegritySum;
    }

    /// <summary>
    /// Result of loading a loadout or a transfer string. When nothing was changed, errorMessage is
    /// set and success stays false; on success the lists name the runes that were left out.
    /// </summary>
    public class LoadDataReport
    {
        public bool success;
        public string errorMessage = "";
        /// <summary>
        /// Runes of the layout that are not owned, are no longer in the database, or do not fit
        /// their slot; those slots stay empty.
        /// </summary>
        public List<Rune> missingRunes = new List<Rune>();
        /// <summary>
        /// Support runes of the layout that were not placed because the support slots could not be
        /// changed.
        /// </summary>
        public List<Rune> supportRunes = new List<Rune>();
    }

    /// <summary>A rune by the keys RuneDatabase.GetRune looks it up with.</summary>
    [Serializable]
    public class RuneData
    {
        /// <summary>
        /// Title, type, tier, profession and damage type are the keys for RuneDatabase.GetRune;
        /// SameRune compares all of them but the type.
        /// </summary>
        public string title;
        public RuneType runeType;
        public int tier;
        public Profession profession;
        public DamageType damageType;
        /// <summary>
        /// ToRune copies this onto the database rune.
        /// </summary>
        public bool locked;
        /// <summary>
        /// LoadRuneCircleFromID overwrites this with the slot index for placed runes.
        /// </summary>
        public int placementPosition = -1;
    }

    /// <summary>Saved form of an Item (no sprite; the icon is loaded again from iconName).</summary>
    [Serializable]
    public class ItemData
    {
        /// <summary>
        /// ToItemData and ToItem copy every field unchanged, apart from the dictionaries, which are
        /// copied as new maps.
        /// </summary>
        public int id;
        public string iconName, title, type, ultimate, description, rarity;
        public Profession profession;
        public DamageType damageType;
        public Dictionary<MainStat, int> stats = new Dictionary<MainStat, int>();
        public Dictionary<string, int> specialStats = new Dictionary<string, int>();
        public Dictionary<string, int> statModifiers = new Dictionary<string, int>();
        public Dictionary<string, int> mythicModifiers = new Dictionary<string, int>();
        public int cost;
        public int inventoryPosition = -1;
        public int checksum;
        public bool locked;
        public int forgeLevel;
    }

    /// <summary>Saved form of a Dwarf.</summary>
    [Serializable]
    public class DwarfData
    {
        /// <summary>
        /// ToDwarfData and ToDwarf copy every field in both directions; dictionaries are copied as
        /// new maps.
        /// </summary>
        public Race race;
        public int id, faceId, bodyId, hairId, typeID;
        public DwarfColor dwarfColor;
        public string name;
        public int position = -1;
        public bool hasFallen, wasRevived;
        public int bounty, level, exp, checksum;
        public Dictionary<MainStat, int> stats = new Dictionary<MainStat, int>();
        public Dictionary<MainStat, int> statsGrowth = new Dictionary<MainStat, int>();
        /// <summary>
        /// Has no initializer: a null map stays null through both conversions, apart from an empty
        /// one.
        /// </summary>
        public Dictionary<MainStat, int> statsImprint;
        public Dictionary<string, int> statsBattle = new Dictionary<string, int>();
        public Dictionary<string, int> potionStats = new Dictionary<string, int>();
        /// <summary>
        /// Equipped items by slot key, each in its saved form.
        /// </summary>
        public Dictionary<string, ItemData> items = new Dictionary<string, ItemData>();
        public ItemData lootItem;
    }

    #endregion

    /// <summary>
    /// A second instance removes itself before loading, so the files are read once per game.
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

        // Everything is read here, so other managers whose Awake comes later by execution order
        // find the records ready.
        LoadAll();
    }

    /// <summary>
    /// Null until MainManager has set it up; Read and Write then return without touching storage.
    /// </summary>
    private static PlatformHandler Handler => MainManager.PlatformHandler;

    /// <summary>
    /// Example: slot 3 gives gameData_3.save and, with backup, gameData_3_backup.save;
    /// ChecksumDataId names the checksum record the same way.
    /// </summary>
    private static string GameDataId(int slot, bool backup = false) => "gameData_" + slot + (backup ? "_backup" : "") + ".save";
    private static string ChecksumDataId(int slot, bool backup = false) => "checksumData_" + slot + (backup ? "_backup" : "") + ".save";
    /// <summary>
    /// Statistics and rune circles have no backup copies.
    /// </summary>
    private static string SlotDataId(int slot) => "slotData_" + slot + ".save";
    private static string RuneDataId(int slot) => "runeData_" + slot + ".save";

    #region Loading and writing

    /// <summary>
    /// Settings and global data are normalized right after reading so callers never meet null
    /// lists. Every slot from 1 to 6 gets each record, a new empty one when its file is missing or
    /// unreadable.
    /// </summary>
    private void LoadAll()
    {
        playerSettings = Read<PlayerSettings>(PLAYER_SETTINGS_ID) ?? DefaultSettings();
        NormalizeSettings(playerSettings);

        globalData = Read<GlobalData>(GLOBAL_DATA_ID) ?? new GlobalData();
        NormalizeGlobalData(globalData);
        // This only logs: a global file that fails its sum is still used as read. A stored sum of
        // zero counts as never summed.
        if (globalData.dataIntegritySum != 0 && globalData.dataIntegritySum != IntegritySumOf(globalData))
        {
            Debug.LogWarning("Global data does not match its integrity sum.");
        }

        for (int slot = 1; slot <= SLOT_COUNT; slot++)
        {
            _gameDatas[slot] = Read<GameData>(GameDataId(slot)) ?? new GameData();
            _checksumDatas[slot] = Read<ChecksumData>(ChecksumDataId(slot)) ?? new ChecksumData();
            _slotDatas[slot] = Read<SlotData>(SlotDataId(slot)) ?? new SlotData();
            // Read apart from the others because whether the file exists decides _savedRuneSlots.
            SlotRuneData runeData = Read<SlotRuneData>(RuneDataId(slot));
            if (runeData != null)
            {
                _savedRuneSlots.Add(slot);
            }
            _slotRuneDatas[slot] = runeData ?? new SlotRuneData();
        }
    }

    /// <summary>Reads a saved file; null when there is none or it cannot be read.</summary>
    private static T Read<T>(string identifier) where T : class
    {
        // Checking Exists first separates a missing file from a broken one, so only a read that
        // throws is logged.
        if (Handler == null || !Handler.Exists(identifier))
        {
            return null;
        }
        try
        {
            // Null as the fallback lets callers apply their own default with ??.
            return Handler.Load<T>(identifier, null);
        }
        catch (Exception e)
        {
            Debug.LogWarning("Could not read " + identifier + ": " + e.Message);
            return null;
        }
    }

    /// <summary>
    /// Without a handler the write is dropped with a warning, while callers still update their
    /// in-memory records.
    /// </summary>
    private static void Write<T>(string identifier, T obj)
    {
        if (Handler == null)
        {
            Debug.LogWarning("No platform handler, not saved: " + identifier);
            return;
        }
        Handler.Save(identifier, obj);
    }

    private static PlayerSettings DefaultSettings()
    {
        // Uses the platform defaults from MainManager when it exists; otherwise the class field
        // initializers give the defaults.
        PlayerSettings defaults = MainManager.Instance != null ? MainManager.Instance.GetDefaultSettings() : null;
        // The platform defaults are a shared asset, so the player gets a copy.
        return defaults != null ? Clone(defaults) : new PlayerSettings();
    }

    /// <summary>
    /// Runs after each load or reset of the settings.
    /// </summary>
    private static void NormalizeSettings(PlayerSettings settings)
    {
        settings.clanNames ??= new List<string>();
        settings.keybindings ??= new Dictionary<string, KeyCode>();
        // Keys added since the file was written get their default binding.
        foreach (KeyValuePair<string, KeyCode> binding in DefaultKeybindings())
        {
            if (!settings.keybindings.ContainsKey(binding.Key))
            {
                settings.keybindings.Add(binding.Key, binding.Value);
            }
        }
    }

    private static void NormalizeGlobalData(GlobalData data)
    {
        data.unlockedHalls ??= new List<string>();
        data.unlockedFunctionalities ??= new List<string>();
        data.unlockedFormations ??= new List<ClanHelpers.Formation>();
        data.unlockedForgeRecipes ??= new List<string>();
        data.patchNotesRead ??= "";
    }

    /// <summary>
    /// Builds a new dictionary on each call, so no two settings objects share one.
    /// </summary>
    private static Dictionary<string, KeyCode> DefaultKeybindings()
    {
        // The navigation keys follow the keypad digits of NavigationPanel on the number row.
        return new Dictionary<string, KeyCode>
        {
            { "RunesKey", KeyCode.Alpha1 },
            { "MenuKey", KeyCode.Escape },
            { "BattleCardsKey", KeyCode.Alpha3 },
            { "RaidKey", KeyCode.Alpha4 },
            { "TavernKey", KeyCode.Alpha5 },
            { "StorageKey", KeyCode.Alpha6 },
            { "InventoryKey", KeyCode.Alpha7 },
            { "ItemCardsKey", KeyCode.Alpha8 },
            { "RecruitCardsKey", KeyCode.Alpha9 },
            { "FormationKey", KeyCode.Alpha0 },
            { "ForgeKey", KeyCode.F },
            { "HallsKey", KeyCode.M },
            { "PauseKey", KeyCode.Space },
            { "HideBattleUIKey", KeyCode.H },
            { "HoldForDetailsKey", KeyCode.LeftAlt },
            { "LockKey", KeyCode.LeftControl },
            { "PlaceStorageKey", KeyCode.LeftShift },
            { "PlaceForgeKey", KeyCode.LeftShift },
            { "NextDwarfKey", KeyCode.E },
            { "PrevDwarfKey", KeyCode.Q },
        };
    }

    /// <summary>
    /// Writes a slot's run with its checksum record and statistics. The files on disk are first
    /// copied to the backup files, and the checksum record is written before the run, so an
    /// interrupted save leaves either the new pair or a backup pair that matches.
    /// </summary>
    private void WriteSlot(int slot, GameData gameData)
    {
        // Slot 0 is what CurrentSlot gives when there is no MainManager or no chosen slot.
        if (slot < 1)
        {
            Debug.LogWarning("No save slot selected; nothing saved.");
            return;
        }
        // When the handed-over record belongs to this slot it is the one written, so its deserter
        // count goes into the file.
        ChecksumData checksumData = CurrentChecksumData(slot);

        // The files on disk are read, not the cached records, so the backup is what was last
        // written. A backup is made only when both files could be read.
        GameData onDiskGame = Read<GameData>(GameDataId(slot));
        ChecksumData onDiskChecksum = Read<ChecksumData>(ChecksumDataId(slot));
        if (onDiskGame != null && onDiskChecksum != null)
        {
            Write(GameDataId(slot, true), onDiskGame);
            Write(ChecksumDataId(slot, true), onDiskChecksum);
        }

        // The sum leaves out checksum, so setting checksum from it does not change it. Example:
        // the sum comes out as X, checksum and the record's checksum become X, and on restore the
        // recomputed sum with checksum zeroed is X again.
        gameData.ComputeDataIntegritySum();
        gameData.checksum = gameData.dataIntegritySum;
        checksumData.checksum = gameData.checksum;

        Write(ChecksumDataId(slot), checksumData);
        Write(GameDataId(slot), gameData);
        // The slot's statistics (achievement counts, battle time) reach disk only here, and they
        // are not backed up.
        Write(SlotDataId(slot), GetSlotData(slot));

        // The cache now holds the object that was passed in, so the caller's later changes to it
        // also change the cached run.
        _gameDatas[slot] = gameData;
        _checksumDatas[slot] = checksumData;
    }

    /// <summary>
    /// Both conditions are needed so that a record handed over for one slot is never written into
    /// another.
    /// </summary>
    private ChecksumData CurrentChecksumData(int slot)
    {
        if (_activeChecksumData != null && _activeChecksumSlot == slot)
        {
            return _activeChecksumData;
        }
        return OfSlot(_checksumDatas, slot);
    }

    /// <summary>The slot's record, a new one when the slot has none yet.</summary>
    private static T OfSlot<T>(Dictionary<int, T> records, int slot) where T : class, new()
    {
        // A stored null is replaced as well, so callers never get null.
        if (!records.TryGetValue(slot, out T record) || record == null)
        {
            record = new T();
            records[slot] = record;
        }
        return record;
    }

    /// <summary>
    /// 0 when MainManager is missing, which the slot methods treat as no slot.
    /// </summary>
    private static int CurrentSlot => MainManager.Instance != null ? MainManager.Instance.saveSlotID : 0;

    #endregion

    #region Slots

    public GameData GetGameData(int slot, bool backup = false)
    {
        // The backup file is read again on every call and never cached. A missing or unreadable
        // backup gives an empty GameData, whose checksum is 0.
        if (backup)
        {
            return Read<GameData>(GameDataId(slot, true)) ?? new GameData();
        }
        return OfSlot(_gameDatas, slot);
    }

    public ChecksumData GetChecksumData(int slot, bool backup = false)
    {
        if (backup)
        {
            // As with GetGameData, the backup record is read on each call and is empty when
            // missing.
            return Read<ChecksumData>(ChecksumDataId(slot, true)) ?? new ChecksumData();
        }
        return OfSlot(_checksumDatas, slot);
    }

    public SlotData GetSlotData(int slot)
    {
        SlotData data = OfSlot(_slotDatas, slot);
        // Replaces a null achievement map that an old file may bring.
        data.achievementStats ??= new Dictionary<Achievement, int>();
        return data;
    }

    public SlotRuneData GetSlotRuneData(int slot)
    {
        return OfSlot(_slotRuneDatas, slot);
    }

    /// <summary>The checksum record the following saves of the current slot build on.</summary>
    public void SetChecksumData(ChecksumData checksumData)
    {
        // Bound to the slot current at this call; saves of any other slot keep using their stored
        // records.
        _activeChecksumData = checksumData ?? new ChecksumData();
        _activeChecksumSlot = CurrentSlot;
    }

    /// <summary>Starts a fresh run in the slot (keeping its clan mode) and returns its new checksum
    /// record. The run in memory is not touched.</summary>
    public ChecksumData ResetSaveData(int slot)
    {
        // Only the old run's clan mode survives. The new run id also gives the run a new state
        // value.
        GameData fresh = new GameData
        {
            clanMode = GetGameData(slot).clanMode,
            runId = Guid.NewGuid().ToString("N"),
        };
        fresh.UpdateStateValue();
        // Statistics start over; WriteSlot writes this empty record with the run.
        _slotDatas[slot] = new SlotData();

        // Deserter count 0. It becomes the active record, and WriteSlot sets its checksum before
        // it is returned.
        ChecksumData checksumData = new ChecksumData();
        _activeChecksumData = checksumData;
        _activeChecksumSlot = slot;
        // A fresh run starts clean.
        _cheatFlag = false;

        // Replaces the slot's cached run with the fresh one.
        WriteSlot(slot, fresh);
        return checksumData;
    }

    public void SaveModeForGameData(int slot, string clanMode)
    {
        // Changes the cached run object in place; the write recomputes its sum and checksum.
        GameData gameData = GetGameData(slot);
        gameData.clanMode = clanMode;
        WriteSlot(slot, gameData);
    }

    /// <summary>
    /// Gives the slot's clan mode once a slot is chosen, and the settings' mode before that.
    /// </summary>
    public string GetModeForClan()
    {
        int slot = CurrentSlot;
        if (slot >= 1)
        {
            return GetGameData(slot).clanMode;
        }
        return playerSettings.mode;
    }

    /// <summary>Saves the run in MainManager into its slot; with saveGlobalData also the global
    /// data (gems and unlocks gained along with it).</summary>
    public void SaveProgress(bool saveGlobalData = false)
    {
        MainManager mm = MainManager.Instance;
        int slot = CurrentSlot;
        if (mm != null && slot >= 1)
        {
            GameData saved = GetGameData(slot);
            // The clan is tied to the user who first saved it.
            string user = mm.steamUserName;
            // Only an empty user name is filled, from the handler's user id; FromMainManager
            // copies the name into the run after this.
            if (string.IsNullOrEmpty(user) && Handler != null)
            {
                mm.steamUserName = Handler.GetUserID();
            }
            // Run id and clan mode come from the saved run, everything else from MainManager.
            GameData gameData = FromMainManager(mm, saved);
            // The cheat flag decides the mark: clean unless a cheat was seen in this session or
            // found on restore.
            gameData.stateValue = StateValue(gameData.runId, !_cheatFlag);
            WriteSlot(slot, gameData);
        }
        else
        {
            Debug.LogWarning("No run to save.");
        }

        // Runs even when no run was saved.
        if (saveGlobalData)
        {
            SaveGlobalData(true);
        }
    }

    public void RestoreGameStateFromGameData(GameData gameData)
    {
        MainManager mm = MainManager.Instance;
        int slot = CurrentSlot;
        // The restored run becomes the slot's cached record, even when it was read from a backup.
        if (slot >= 1)
        {
            _gameDatas[slot] = gameData;
        }

        // A run we wrote carries its sum; a changed file no longer matches it.
        int storedSum = gameData.dataIntegritySum;
        // A checksum of 0 means WriteSlot never wrote this run (a new GameData), so there is no
        // sum to compare. ComputeDataIntegritySum overwrites the stored sum, and the next line
        // puts it back.
        bool intact = gameData.checksum == 0 || storedSum == gameData.ComputeDataIntegritySum();
        gameData.dataIntegritySum = storedSum;
        // Marked cheated when the content changed, or when a written run's state value is not the
        // clean one for its id (CheatDetected writes the cheated value).
        _cheatFlag = !intact || (gameData.checksum != 0 && !gameData.IsStateValueOK());
        if (!intact)
        {
            Debug.Log("Save data of the run does not match its integrity sum.");
        }

        // From here on MainManager's run is replaced field by field, with new lists of converted
        // dwarfs and items.
        mm.tutorialNumber = 0;
        mm.playerDwarfs = gameData.playerDwarfs.Select(ToDwarf).ToList();
        mm.tavernDwarfs = gameData.tavernDwarfs.Select(ToDwarf).ToList();
        mm.playerItems = gameData.playerItems.Select(ToItem).ToList();
        mm.storageItems = gameData.storageItems.Select(ToItem).ToList();
        mm.championItems = new List<string>(gameData.championItems);
        mm.championChosen = gameData.championChosen;
        mm.lockedItems.Clear();
        mm.lockedRecruits.Clear();
        // Afterwards lock slots 1 to 3 are always present, null when the file has none.
        for (int i = 1; i <= 3; i++)
        {
            gameData.lockedItems.TryGetValue(i, out ItemData lockedItem);
            gameData.lockedRecruits.TryGetValue(i, out DwarfData lockedRecruit);
            mm.lockedItems[i] = lockedItem == null ? null : ToItem(lockedItem);
            mm.lockedRecruits[i] = lockedRecruit == null ? null : ToDwarf(lockedRecruit);
        }
        mm.level = gameData.level;
        mm.raidLevel = gameData.raidLevel;
        mm.shopTier = gameData.shopTier;
        mm.beerExp = gameData.beerExp;
        mm.SetGold(gameData.gold);
        mm.mythrilAmount.Clear();
        // Every rarity in ItemHelpers.rarityValues gets an entry, 0 when the file lacks it.
        foreach (string rarity in ItemHelpers.rarityValues.Keys)
        {
            gameData.mythrilAmount.TryGetValue(rarity, out int amount);
            mm.mythrilAmount[rarity] = amount;
        }
        mm.battleMode = gameData.battleMode;
        mm.blackMarketMode = gameData.blackMarketMode;
        mm.season = gameData.season;
        mm.steamUserName = gameData.steamUserName;
        mm.battleRerolls = gameData.battleRerolls;
        mm.retreatCharges = gameData.retreatCharges;
        mm.recruitRerolls = gameData.recruitRerolls;
        mm.lastStoragePage = gameData.lastStoragePage;
        mm.activeFormation = gameData.activeFormation;
        mm.currentBiome = gameData.currentBiome;
        // The rune circle's mode follows the run's clan mode.
        mm.modeForSkillTree = gameData.clanMode;
        mm.ResetRemainingArtifactPicks();

        // Highest id over player, tavern and locked dwarfs, or 0 when there are none. Example: ids
        // 4 and 7 plus a locked recruit with id 9 give 9.
        int maxId = mm.playerDwarfs.Concat(mm.tavernDwarfs).Concat(mm.lockedRecruits.Values.Where(d => d != null))
            .Select(d => d.id).DefaultIfEmpty(0).Max();
        mm.SetDwarfID(maxId);

        // Keeps the saved card seeds when they all pass the checks and rolls new ones otherwise.
        if (!RestoreCardStates(mm, gameData.cardStates))
        {
            mm.RerollCardRandomStates();
        }
    }

    private static bool RestoreCardStates(MainManager mm, Dictionary<ButtonCreator.CardType, List<UnityEngine.Random.State>> states)
    {
        // A missing or empty map comes from an old file or a fresh run.
        if (states == null || states.Count == 0)
        {
            return false;
        }
        // Every list is checked before MainManager is touched, so one bad list leaves its states
        // as they were and the caller rerolls them all.
        foreach (List<UnityEngine.Random.State> list in states.Values)
        {
            // A state that did not come back from the file is all zero and would roll one number forever.
            if (list == null || list.Count < 3 || list.Any(s => s.Equals(default(UnityEngine.Random.State))))
            {
                return false;
            }
        }
        // Lists are copied so that MainManager and the GameData never share them.
        mm.cardStates.Clear();
        foreach (KeyValuePair<ButtonCreator.CardType, List<UnityEngine.Random.State>> pair in states)
        {
            mm.cardStates.Add(pair.Key, new List<UnityEngine.Random.State>(pair.Value));
        }
        return true;
    }

    /// <summary>
    /// Builds a new GameData and leaves the cached one unchanged; lists and dictionaries are
    /// copied.
    /// </summary>
    private static GameData FromMainManager(MainManager mm, GameData saved)
    {
        GameData gameData = new GameData
        {
            runId = string.IsNullOrEmpty(saved.runId) ? Guid.NewGuid().ToString("N") : saved.runId,
            clanMode = saved.clanMode,
            battleMode = mm.battleMode,
            blackMarketMode = mm.blackMarketMode,
            season = mm.season,
            level = mm.level,
            raidLevel = mm.raidLevel,
            shopTier = mm.shopTier,
            beerExp = mm.beerExp,
            gold = mm.GetCurrentGold(),
            playerDwarfs = mm.playerDwarfs.Select(ToDwarfData).ToList(),
            tavernDwarfs = mm.tavernDwarfs.Select(ToDwarfData).ToList(),
            playerItems = mm.playerItems.Select(ToItemData).ToList(),
            storageItems = mm.storageItems.Select(ToItemData).ToList(),
            championItems = new List<string>(mm.championItems),
            championChosen = mm.championChosen,
            lockedItems = mm.lockedItems.ToDictionary(p => p.Key, p => ToItemData(p.Value)),
            lockedRecruits = mm.lockedRecruits.ToDictionary(p => p.Key, p => ToDwarfData(p.Value)),
            mythrilAmount = new Dictionary<string, int>(mm.mythrilAmount),
            battleRerolls = mm.battleRerolls,
            retreatCharges = mm.retreatCharges,
            recruitRerolls = mm.recruitRerolls,
            lastStoragePage = mm.lastStoragePage,
            activeFormation = mm.activeFormation,
            currentBiome = mm.currentBiome,
            steamUserName = mm.steamUserName,
            cardStates = mm.cardStates.ToDictionary(p => p.Key, p => new List<UnityEngine.Random.State>(p.Value)),
        };
        gameData.difficulty = DifficultyOf(gameData.clanMode, gameData.battleMode);
        return gameData;
    }

    /// <summary>
    /// Example: clanMode "Death" with BattleMode.Eternal gives Eternal, because the battle mode
    /// wins over the clan mode; an unknown or null clanMode gives Normal.
    /// </summary>
    private static ESoloModeDifficulty DifficultyOf(string clanMode, MainManager.BattleMode battleMode)
    {
        if (battleMode == MainManager.BattleMode.Eternal)
        {
            return ESoloModeDifficulty.Eternal;
        }
        // The difficulty popout picks Loot with Easy, Glory with Normal and Death with Hard.
        switch (clanMode)
        {
            case "Loot": return ESoloModeDifficulty.Easy;
            case "Death": return ESoloModeDifficulty.Hard;
            default: return ESoloModeDifficulty.Normal;
        }
    }

    #endregion

    #region Run statistics, gems and cheating

    /// <summary>
    /// Zero does nothing. A negative amount takes gems away and is saved the same way.
    /// </summary>
    public void GrantGems(int amount)
    {
        if (amount == 0)
        {
            return;
        }
        globalData.gems += amount;
        // Kept in step with the rune circle's purse, which SaveRuneCircle writes back; before any
        // slot was loaded into it, it simply takes the global count.
        RuneCircleManager rcm = RuneCircleManager.Instance;
        if (rcm != null)
        {
            // While a slot is loaded the purse can differ from the global count, so it gets the
            // same change; otherwise it is set to the total. Example: global 100, purse 90, grant
            // 10 gives global 110 and purse 100.
            rcm.gems = rcm.GetCurrentSlotID() > 0 ? rcm.gems + amount : globalData.gems;
        }
        // Saved with backup, so a gem change can produce the daily dated copy.
        SaveGlobalData(true);
    }

    /// <summary>Grants the gem reward of the battle just won (MainManager.GetGemReward reads the
    /// level the results already advanced to).</summary>
    public void GrantGemsAfterBattle()
    {
        int gems = MainManager.Instance.GetGemReward();
        if (gems > 0)
        {
            GrantGems(gems);
        }
    }

    public void AddAchievementStat(Achievement achievement, int value)
    {
        // An achievement never counted starts from 0. Only the in-memory statistics change; they
        // reach disk with the next WriteSlot.
        Dictionary<Achievement, int> stats = GetSlotData(CurrentSlot).achievementStats;
        stats.TryGetValue(achievement, out int current);
        stats[achievement] = current + value;
    }

    public int GetAchievementStat(Achievement achievement)
    {
        // Gives 0 for an achievement that was never counted.
        GetSlotData(CurrentSlot).achievementStats.TryGetValue(achievement, out int value);
        return value;
    }

    public void AddTotalBattleTime(int seconds)
    {
        // Negative seconds count as 0.
        GetSlotData(CurrentSlot).totalBattleTime += Mathf.Max(0, seconds);
    }

    public int GetLastArtifactPicked()
    {
        return GetSlotData(CurrentSlot).lastArtifactPicked;
    }

    public void SetLastArtifactPicked(int level)
    {
        GetSlotData(CurrentSlot).lastArtifactPicked = level;
    }

    /// <summary>
    /// Adds to the deserted-battle count of the current run (at least 0) and writes it at once, so
    /// quitting during a battle leaves it counted; returns the new count.
    /// </summary>
    public int DeserterCounter(int change)
    {
        int slot = CurrentSlot;
        ChecksumData checksumData = CurrentChecksumData(slot);
        // Example: a count of 1 with change -2 gives 0, not -1.
        checksumData.deserterCounter = Mathf.Max(0, checksumData.deserterCounter + change);
        // With no slot the count changes only in the record held in memory.
        if (slot >= 1)
        {
            // Written on its own, without the run. The record's checksum field is unchanged, so it
            // still matches the run file.
            _checksumDatas[slot] = checksumData;
            Write(ChecksumDataId(slot), checksumData);
        }
        return checksumData.deserterCounter;
    }

    /// <summary>Flags the current run as cheated and marks its saved state at once.</summary>
    public void CheatDetected()
    {
        Debug.Log("Cheat detected.");
        _cheatFlag = true;
        int slot = CurrentSlot;
        // Only a run past level 1 has its file rewritten; at level 1 just the flag is set. The
        // rewrite marks the slot's last saved run, not MainManager's current state.
        if (slot >= 1 && GetGameData(slot).level > 1)
        {
            GameData saved = GetGameData(slot);
            // The cheated state value makes IsStateValueOK fail when this run is restored later.
            saved.stateValue = StateValue(saved.runId, false);
            WriteSlot(slot, saved);
        }
    }

    public void SetCheatFlag(bool cheated)
    {
        // Sets the flag without writing anything.
        _cheatFlag = cheated;
    }

    /// <summary>
    /// A score counts only for a clean run: no cheat found, no deserted battle, the score matching
    /// the battles the clan has won, the current season and not the free black market.
    /// </summary>
    public bool IsHighscoreValid(ProtectedInt32 totalBattles)
    {
        MainManager mm = MainManager.Instance;
        // ProtectedInt32 converts to a plain int for the checks below.
        int battles = totalBattles;
        if (_cheatFlag || mm == null)
        {
            return false;
        }
        // Uses the handed-over record when it belongs to the current slot, as DeserterCounter
        // does.
        if (CurrentChecksumData(CurrentSlot).deserterCounter > 0)
        {
            return false;
        }
        // A score of 0 (level 1) never counts; otherwise the battles must equal level minus 1, so
        // level 11 needs 10.
        if (battles <= 0 || battles != mm.level - 1)
        {
            return false;
        }
        // A run from another season, or one with the Free black market, is never ranked.
        return mm.season == MainManager.SEASON && mm.blackMarketMode != MainManager.BlackMarketMode.Free;
    }

    /// <summary>
    /// Posts the run's battles won to the leaderboard of its mode (Loot, Glory, Death; the Eternal
    /// boards three further on). live marks a clan that is still alive.
    /// </summary>
    public void SaveHighscores(bool live = false)
    {
        MainManager mm = MainManager.Instance;
        if (mm == null || Handler == null || playerSettings.leaderboards != "on")
        {
            return;
        }
        // Battles won are level minus 1, the count IsHighscoreValid expects.
        int score = mm.level - 1;
        if (!IsHighscoreValid(score))
        {
            Debug.Log("Highscore not recorded: Score did not pass validation checks.");
            return;
        }
        // Boards are numbered 0 to 5. Example: a Death clan in Eternal mode posts to 2 + 3 = 5,
        // and any mode other than Loot or Death posts to the Glory board.
        int leaderboardID;
        switch (GetModeForClan())
        {
            case "Loot": leaderboardID = 0; break;
            case "Death": leaderboardID = 2; break;
            default: leaderboardID = 1; break;
        }
        if (mm.battleMode == MainManager.BattleMode.Eternal)
        {
            leaderboardID += 3;
        }
        Handler.UpdateOnlineScore(score, leaderboardID, live);
    }

    /// <summary>True when the patch notes of this version were shown before; the first call of a
    /// version records it and returns false.</summary>
    public bool PatchNotesRead()
    {
        if (globalData.patchNotesRead == versionString)
        {
            return true;
        }
        globalData.patchNotesRead = versionString;
        // Written without a dated backup.
        SaveGlobalData(false);
        return false;
    }

    #endregion

    #region Global data, settings, resets

    /// <summary>Writes the global data; with createBackup also a dated copy under backup/ when
    /// the newest one is a day old (PcHandler keeps ten).</summary>
    public void SaveGlobalData(bool createBackup)
    {
        // Null lists are replaced before hashing, so the sum matches what a later load, which
        // normalizes too, recomputes.
        NormalizeGlobalData(globalData);
        globalData.ComputeDataIntegritySum();
        Write(GLOBAL_DATA_ID, globalData);
        // GetBackUpTimeAndCheckFiles gives the time of the newest backup; a new copy is written
        // once 24 hours have passed since then, measured in local time.
        if (createBackup && Handler != null && (DateTime.Now - Handler.GetBackUpTimeAndCheckFiles()).TotalHours >= 24)
        {
            // Read back by PlatformHandler.TryParseBackupDate (yyyyMMdd_HHmmss).
            string name = "globalData_" + DateTime.Now.ToString("yyyyMMdd_HHmmss", CultureInfo.InvariantCulture) + ".save";
            Write(BACKUP_DIRECTORY + name, globalData);
        }
    }

    /// <summary>Writes the settings; with applySettings the frame rate, vsync, controller
    /// detection and volumes are applied to the running game too.</summary>
    public void SavePlayerSettings(bool applySettings = true)
    {
        // Always written. The values reach the running game only with applySettings, so the
        // toggles and Switch methods save without applying.
        Write(PLAYER_SETTINGS_ID, playerSettings);
        if (!applySettings)
        {
            return;
        }
        Application.targetFrameRate = playerSettings.fps;
        if (MainManager.Instance != null)
        {
            MainManager.Instance.CheckVSync();
            MainManager.Instance.SetControllerDetection(playerSettings.detectController == "on");
        }
        if (SoundManager.Instance != null)
        {
            SoundManager.Instance.SetMusicVolume(playerSettings.volumeMusic);
            SoundManager.Instance.SetSoundVolume(playerSettings.volumeSound);
        }
    }

    /// <summary>Back to the platform's default settings; the clan names stay.</summary>
    public void ResetToDefaultSettings()
    {
        // The same list object is kept across the reset and put into the new settings.
        List<string> clanNames = playerSettings.clanNames;
        playerSettings = DefaultSettings();
        NormalizeSettings(playerSettings);
        playerSettings.clanNames = clanNames ?? new List<string>();
        SavePlayerSettings(true);
    }

    /// <summary>
    /// Deletes the global data and every slot's run, statistics and rune circle. Settings, the
    /// dated backups (so the reset can be undone) and the named loadouts stay.
    /// </summary>
    public void ResetAllGameData()
    {
        // Without a handler nothing on disk is deleted, but the in-memory state below is still
        // reset.
        if (Handler != null)
        {
            // The global file is deleted without checking Exists; slot files are deleted only when
            // present.
            Handler.Delete(GLOBAL_DATA_ID);
            for (int slot = 1; slot <= SLOT_COUNT; slot++)
            {
                foreach (string id in new[] { GameDataId(slot), GameDataId(slot, true), ChecksumDataId(slot), ChecksumDataId(slot, true), SlotDataId(slot), RuneDataId(slot) })
                {
                    if (Handler.Exists(id))
                    {
                        Handler.Delete(id);
                    }
                }
            }
        }
        // The emptied caches refill through OfSlot with fresh records on the next request, and
        // with no slot in _savedRuneSlots the next circle load starts from scratch.
        globalData = new GlobalData();
        _gameDatas.Clear();
        _checksumDatas.Clear();
        _slotDatas.Clear();
        _slotRuneDatas.Clear();
        _savedRuneSlots.Clear();
        // With the handed-over record dropped, checksums come from the fresh per-slot records.
        _activeChecksumData = null;
        _cheatFlag = false;
        if (RuneCircleManager.Instance != null)
        {
            RuneCircleManager.Instance.gems = 0;
        }
    }

    private void SaveToggle(ref string setting)
    {
        // Any value other than "on", null included, becomes "on".
        setting = setting == "on" ? "off" : "on";
        SavePlayerSettings(false);
    }

    /// <summary>
    /// IndexOf gives -1 for an unknown value, so (-1 + 1) % length picks the first step.
    /// </summary>
    private static T NextStep<T>(T[] steps, T current)
    {
        int index = Array.IndexOf(steps, current);
        return steps[(index + 1) % steps.Length];
    }

    /// <summary>
    /// Each toggle writes the settings but does not apply them (SavePlayerSettings(false)).
    /// </summary>
    public void AutosellOnOff() => SaveToggle(ref playerSettings.autosell);
    public void BattlePreparationOnOff() => SaveToggle(ref playerSettings.battlePreparation);
    public void BurpSoundsOnOff() => SaveToggle(ref playerSettings.burpSounds);
    public void ControllerDetectionOnOff() => SaveToggle(ref playerSettings.detectController);
    public void ControllerRumbleOnOff() => SaveToggle(ref playerSettings.controllerRumble);
    public void EnableBeardsOnOff() => SaveToggle(ref playerSettings.enableBeards);
    public void EnablePetOnOff() => SaveToggle(ref playerSettings.enablePet);
    public void EnablePlaylistModeOnOff() => SaveToggle(ref playerSettings.enablePlaylistMode);
    public void EventPromptOnOff() => SaveToggle(ref playerSettings.eventPrompt);
    public void HealthbarsOnOff() => SaveToggle(ref playerSettings.healthbars);
    public void LeaderboardsOnOff() => SaveToggle(ref playerSettings.leaderboards);
    public void MenuSoundsOnOff() => SaveToggle(ref playerSettings.menuSounds);
    public void MuteInBackgroundOnOff() => SaveToggle(ref playerSettings.muteInBackground);
    public void ScreenShakeOnOff() => SaveToggle(ref playerSettings.screenShake);
    public void ShowItemDetailsOnOff() => SaveToggle(ref playerSettings.showItemDetails);
    public void ShowTutorialOnOff() => SaveToggle(ref playerSettings.showTutorial);
    public void VisualCuesOnOff() => SaveToggle(ref playerSettings.visualCues);
    public void VSyncOnOff() => SaveToggle(ref playerSettings.vsync);

    public void SwitchEffectDetails()
    {
        playerSettings.effectDetails = NextStep(EFFECT_DETAIL_STEPS, playerSettings.effectDetails);
        SavePlayerSettings(false);
    }

    public void SwitchShowDmg()
    {
        playerSettings.showDmg = NextStep(SHOW_DMG_STEPS, playerSettings.showDmg);
        SavePlayerSettings(false);
    }

    public void SwitchCursorSize()
    {
        playerSettings.cursorSize = NextStep(CURSOR_SIZE_STEPS, playerSettings.cursorSize);
        SavePlayerSettings(false);
    }

    public void SwitchCursorColor()
    {
        playerSettings.cursorColor = NextStep(CURSOR_COLOR_STEPS, playerSettings.cursorColor);
        SavePlayerSettings(false);
    }

    public void SwitchFPS()
    {
        playerSettings.fps = NextStep(FPS_STEPS, playerSettings.fps);
        SavePlayerSettings(false);
    }

    public void SwitchWyvernHatchlingColor()
    {
        // Cycles through every value of the enum in the order Enum.GetValues returns them,
        // wrapping to the first.
        WyvernHatchlingColor[] colors = (WyvernHatchlingColor[])Enum.GetValues(typeof(WyvernHatchlingColor));
        playerSettings.wyvernHatchlingColor = NextStep(colors, playerSettings.wyvernHatchlingColor);
        SavePlayerSettings(false);
    }

    #endregion

    #region Rune circle

    /// <summary>
    /// Puts the slot's saved rune circle into RuneCircleManager. A slot never saved leaves the arm
    /// map empty, which makes RuneCircleManager.Init start it from scratch.
    /// </summary>
    public void LoadRuneCircleFromID(int slot)
    {
        RuneCircleManager rcm = RuneCircleManager.Instance;
        // The purse always starts from the global gem count.
        rcm.gems = globalData.gems;
        // Everything is cleared first, so nothing of the previous slot's circle survives.
        rcm.runeArmInvestments.Clear();
        rcm.investedRuneSlotPoints.Clear();
        rcm.activeRunes.Clear();
        rcm.inventoryRunes.Clear();
        rcm.professionsUnlocked.Clear();
        rcm.inheritanceItem = null;
        rcm.totalRunePoints = 0;
        rcm.investedRunePoints = 0;
        if (!_savedRuneSlots.Contains(slot))
        {
            return;
        }

        SlotRuneData data = GetSlotRuneData(slot);
        rcm.totalRunePoints = data.totalRunePoints;
        rcm.investedRunePoints = data.investedRunePoints;
        // Every arm property gets a key, 0 when the file lacks it.
        foreach (RuneArmProperty property in Enum.GetValues(typeof(RuneArmProperty)))
        {
            data.runeArmInvestments.TryGetValue(property, out int points);
            rcm.runeArmInvestments[property] = points;
        }
        for (int i = 0; i < RUNE_SLOT_COUNT; i++)
        {
            data.investedRuneSlotPoints.TryGetValue(i, out int points);
            rcm.investedRuneSlotPoints[i] = points;
            data.activeRunes.TryGetValue(i, out RuneData runeData);
            // A rune the database no longer has leaves its slot empty; a found rune gets the slot
            // index as its position, which overrides the saved one.
            Rune rune = ToRune(runeData);
            if (rune != null)
            {
                rune.placementPosition = i;
            }
            rcm.activeRunes[i] = rune;
        }
        // A null inventory from an old file counts as empty, and unknown runes are dropped.
        foreach (RuneData runeData in data.inventoryRunes ?? new List<RuneData>())
        {
            Rune rune = ToRune(runeData);
            if (rune != null)
            {
                rcm.inventoryRunes.Add(rune);
            }
        }
        // Only professions listed in the file are set.
        foreach (KeyValuePair<Profession, bool> pair in data.professionsUnlocked)
        {
            rcm.professionsUnlocked[pair.Key] = pair.Value;
        }
        rcm.inheritanceItem = data.inheritanceItem == null ? null : ToItem(data.inheritanceItem);
    }

    /// <summary>Writes RuneCircleManager's circle into the slot and its gems into the global data.</summary>
    public void SaveRuneCircle(int slot)
    {
        RuneCircleManager rcm = RuneCircleManager.Instance;
        if (slot < 1)
        {
            Debug.LogWarning("No save slot for the rune circle; nothing saved.");
            return;
        }
        // Includes inventory and total points, unlike loadouts.
        SlotRuneData data = RuneDataFromManager(rcm, true);
        // Summed with the field at zero, as IntegritySumOf does.
        data.dataIntegritySum = IntegritySumOf(data);
        _slotRuneDatas[slot] = data;
        // From now on the slot counts as set up.
        _savedRuneSlots.Add(slot);
        Write(RuneDataId(slot), data);

        // The purse wins over the global count here, so gems granted through GrantGems must
        // already be in the purse.
        globalData.gems = rcm.gems;
        // Sum of total rune points over every set-up slot, taken from the cached records.
        globalData.skillPointsBought = _savedRuneSlots.Sum(s => GetSlotRuneData(s).totalRunePoints);
        SaveGlobalData(true);
    }

    public void SaveRuneCircleLoadout(string name)
    {
        // Holds only the layout: total points 0, no inventory and no inheritance item.
        SlotRuneData data = RuneDataFromManager(RuneCircleManager.Instance, false);
        data.dataIntegritySum = IntegritySumOf(data);
        Write(LOADOUT_DIRECTORY + name + ".save", data);
    }

    /// <summary>First start: no slot has a rune circle yet, so the default layout is laid out.</summary>
    public bool ShouldInitializeDefaultRunes()
    {
        // Also requires RuneCircleManager to hold no inventory runes yet.
        return _savedRuneSlots.Count == 0 && RuneCircleManager.Instance.inventoryRunes.Count == 0;
    }

    public string GenerateFileTransferStringForCurrentRuneData()
    {
        SlotRuneData data = RuneDataFromManager(RuneCircleManager.Instance, false);
        // The JSON of the layout is encoded as UTF-8 bytes and then as Base64;
        // LoadRuneCircleFromString undoes both steps.
        string json = JsonSerializer.Serialize(data, s_json);
        return Convert.ToBase64String(Encoding.UTF8.GetBytes(json));
    }

    public LoadDataReport LoadRuneCircleFromFilename(int slot, string fileName)
    {
        // Same path that SaveRuneCircleLoadout builds, so a name saved there loads here.
        string id = LOADOUT_DIRECTORY + fileName + ".save";
        // A missing file and an unreadable one give the same report.
        SlotRuneData data = Read<SlotRuneData>(id);
        if (data == null)
        {
            return new LoadDataReport { errorMessage = "No readable loadout " + id };
        }
        return ApplyRuneLayout(slot, data);
    }

    public LoadDataReport LoadRuneCircleFromString(int slot, string transferString)
    {
        SlotRuneData data;
        try
        {
            // Surrounding whitespace is trimmed. Null counts as empty, which fails to parse as
            // JSON and lands in the catch just as bad Base64 does.
            string json = Encoding.UTF8.GetString(Convert.FromBase64String((transferString ?? "").Trim()));
            data = JsonSerializer.Deserialize<SlotRuneData>(json, s_json);
        }
        catch (Exception e)
        {
            return new LoadDataReport { errorMessage = "Not a rune circle string: " + e.Message };
        }
        if (data == null)
        {
            // The JSON literal null deserializes to a null object.
            return new LoadDataReport { errorMessage = "Empty rune circle string" };
        }
        return ApplyRuneLayout(slot, data);
    }

    /// <summary>
    /// Puts a saved layout (arms, slot points, runes, advanced classes) into RuneCircleManager and
    /// the slot. Runes the player does not own, or that do not fit their slot, are left out and
    /// reported; while support runes can't be changed (a clan is under way) the support slots keep
    /// what they hold and the loadout's other support runes are reported. The invested points are
    /// recounted at the circle's prices and must fit the slot's rune points.
    /// </summary>
    private LoadDataReport ApplyRuneLayout(int slot, SlotRuneData data)
    {
        LoadDataReport report = new LoadDataReport();
        RuneCircleManager rcm = RuneCircleManager.Instance;
        // Needs the open circle: its slot buttons give each slot's type and tier, and RuneCircle
        // gives the prices.
        if (rcm == null || RuneCircle.Instance == null || RuneDatabase.Instance == null)
        {
            report.errorMessage = "The rune circle is not open.";
            return report;
        }
        // Null maps, which a hand-made string can bring, count as empty.
        data.runeArmInvestments ??= new Dictionary<RuneArmProperty, int>();
        data.investedRuneSlotPoints ??= new Dictionary<int, int>();
        data.activeRunes ??= new Dictionary<int, RuneData>();
        data.professionsUnlocked ??= new Dictionary<Profession, bool>();

        Dictionary<int, RuneUpgradeButton> slotButtons = new Dictionary<int, RuneUpgradeButton>();
        // Inactive buttons count too; they are keyed by id, the rune slot index.
        foreach (RuneUpgradeButton button in FindObjectsByType<RuneUpgradeButton>(FindObjectsInactive.Include, FindObjectsSortMode.None))
        {
            slotButtons[button.id] = button;
        }

        Dictionary<RuneArmProperty, int> arms = new Dictionary<RuneArmProperty, int>();
        // Any arm outside 0 to 15 stops the load before anything changes.
        foreach (RuneArmProperty property in Enum.GetValues(typeof(RuneArmProperty)))
        {
            data.runeArmInvestments.TryGetValue(property, out int points);
            if (points < 0 || points > MAX_ARM_POINTS)
            {
                report.errorMessage = "Arm points out of range: " + property;
                return report;
            }
            arms[property] = points;
        }

        Dictionary<int, Rune> runes = new Dictionary<int, Rune>();
        Dictionary<int, int> slotPoints = new Dictionary<int, int>();
        for (int i = 0; i < RUNE_SLOT_COUNT; i++)
        {
            data.investedRuneSlotPoints.TryGetValue(i, out int points);
            if (points < 0 || points > MAX_RUNE_SLOT_POINTS)
            {
                report.errorMessage = "Rune slot points out of range: " + i;
                return report;
            }
            data.activeRunes.TryGetValue(i, out RuneData runeData);
            rcm.activeRunes.TryGetValue(i, out Rune current);
            slotButtons.TryGetValue(i, out RuneUpgradeButton button);

            // A slot is a support slot by its button's type; without a button, by the type of the
            // current rune or the loaded one.
            bool supportSlot = button != null ? button.runeType == RuneType.Support
                : (current != null && current.runeType == RuneType.Support) || (runeData != null && runeData.runeType == RuneType.Support);
            // Support slots that can't be reset keep their rune and level; a different rune from
            // the loadout is reported, not placed.
            if (supportSlot && !rcm.canReset)
            {
                rcm.investedRuneSlotPoints.TryGetValue(i, out int currentPoints);
                runes[i] = current;
                slotPoints[i] = currentPoints;
                if (runeData != null && (current == null || !SameRune(current, runeData)))
                {
                    report.supportRunes.Add(ToRune(runeData) ?? RuneForReport(runeData));
                }
                continue;
            }

            // Outside locked support slots the loaded level is taken even when the rune is left
            // out.
            slotPoints[i] = points;
            if (runeData == null)
            {
                runes[i] = null;
                continue;
            }
            Rune rune = ToRune(runeData);
            // With a button the rune must match its type and tier; without one, any rune the
            // database finds fits.
            bool fits = rune != null && (button == null || (rune.runeType == button.runeType && rune.tier == button.tier));
            // Ownership is checked against the inventory with SameRune. The placed rune is the
            // database's own object, and the inventory stays unchanged.
            if (!fits || !rcm.inventoryRunes.Any(owned => SameRune(owned, runeData)))
            {
                report.missingRunes.Add(rune ?? RuneForReport(runeData));
                runes[i] = null;
                continue;
            }
            rune.placementPosition = i;
            runes[i] = rune;
        }

        // Prices of RuneCircle: the n-th arm point costs n, slot levels as GetRuneSlotUpgradeCost,
        // each advanced class GetAdvancedProfessionUpgradeCost.
        int armTotal = arms.Values.Sum();
        // Arm points are priced over the total of all arms: two arms at 2 points each count as 4
        // points, costing 1 + 2 + 3 + 4 = 10.
        int cost = armTotal * (armTotal + 1) / 2;
        for (int i = 0; i < RUNE_SLOT_COUNT; i++)
        {
            // A slot's tier comes from its button, then from its rune, then defaults to 1.
            int tier = slotButtons.TryGetValue(i, out RuneUpgradeButton button) ? button.tier : runes[i]?.tier ?? 1;
            for (int level = 0; level < slotPoints[i]; level++)
            {
                cost += RuneCircle.Instance.GetRuneSlotUpgradeCost(tier, level);
            }
        }
        // Counts every profession the loadout marks as unlocked.
        cost += data.professionsUnlocked.Count(p => p.Value) * RuneCircle.Instance.GetAdvancedProfessionUpgradeCost();
        // Checked against the points the current circle owns, not the loadout's total; on failure
        // nothing has changed yet.
        if (cost > rcm.totalRunePoints)
        {
            report.errorMessage = "The layout needs " + cost + " rune points, the slot has " + rcm.totalRunePoints;
            return report;
        }

        // RuneCircleManager is changed only from here on, after every check has passed.
        foreach (KeyValuePair<RuneArmProperty, int> pair in arms)
        {
            rcm.runeArmInvestments[pair.Key] = pair.Value;
        }
        for (int i = 0; i < RUNE_SLOT_COUNT; i++)
        {
            rcm.investedRuneSlotPoints[i] = slotPoints[i];
            rcm.activeRunes[i] = runes[i];
        }
        // Professions RuneCircleManager lists but the loadout lacks become locked; those listed
        // only in the loadout are ignored.
        foreach (Profession profession in rcm.professionsUnlocked.Keys.ToList())
        {
            data.professionsUnlocked.TryGetValue(profession, out bool unlocked);
            rcm.professionsUnlocked[profession] = unlocked;
        }
        // Invested points are the recount, which also covers the levels kept in locked support
        // slots.
        rcm.investedRunePoints = cost;
        rcm.UpdateClanStats();
        // Saves into the slot at once, which also writes the gem count and the global data.
        SaveRuneCircle(slot);

        report.success = true;
        return report;
    }

    private static bool SameRune(Rune rune, RuneData data)
    {
        // Rune type and locked state are not compared.
        return rune.title == data.title && rune.tier == data.tier && rune.damageType == data.damageType && rune.profession == data.profession;
    }

    private static Rune RuneForReport(RuneData data)
    {
        // Built without the database, so a report can name a rune the database no longer has.
        return new Rune(data.title, "", data.runeType) { tier = data.tier, profession = data.profession, damageType = data.damageType };
    }

    private static SlotRuneData RuneDataFromManager(RuneCircleManager rcm, bool withInventory)
    {
        // Maps are copied, so later changes in RuneCircleManager do not reach the saved record.
        SlotRuneData data = new SlotRuneData
        {
            totalRunePoints = withInventory ? rcm.totalRunePoints : 0,
            investedRunePoints = rcm.investedRunePoints,
            runeArmInvestments = new Dictionary<RuneArmProperty, int>(rcm.runeArmInvestments),
            investedRuneSlotPoints = new Dictionary<int, int>(rcm.investedRuneSlotPoints),
            activeRunes = rcm.activeRunes.ToDictionary(p => p.Key, p => ToRuneData(p.Value)),
            professionsUnlocked = new Dictionary<Profession, bool>(rcm.professionsUnlocked),
        };
        // Loadouts and transfer strings keep the defaults here: an empty inventory list and no
        // inheritance item.
        if (withInventory)
        {
            // Null entries in the inventory are skipped.
            data.inventoryRunes = rcm.inventoryRunes.Where(r => r != null).Select(ToRuneData).ToList();
            data.inheritanceItem = ToItemData(rcm.inheritanceItem);
        }
        return data;
    }

    #endregion

    #region Conversions

    private static RuneData ToRuneData(Rune rune)
    {
        // Null gives null, so empty rune slots stay as null values in activeRunes.
        if (rune == null)
        {
            return null;
        }
        return new RuneData
        {
            title = rune.title,
            runeType = rune.runeType,
            tier = rune.tier,
            profession = rune.profession,
            damageType = rune.damageType,
            locked = rune.locked,
            placementPosition = rune.placementPosition,
        };
    }

    /// <summary>The current definition of a saved rune; null when the database no longer has it.</summary>
    private static Rune ToRune(RuneData data)
    {
        if (data == null || RuneDatabase.Instance == null)
        {
            return null;
        }
        // The rune comes from RuneDatabase; its locked state and position are then set from the
        // save.
        Rune rune = RuneDatabase.Instance.GetRune(data.title, data.runeType, data.tier, data.profession, data.damageType);
        if (rune != null)
        {
            rune.locked = data.locked;
            rune.placementPosition = data.placementPosition;
        }
        return rune;
    }

    private static ItemData ToItemData(Item item)
    {
        if (item == null)
        {
            // Null gives null. Each dictionary is copied, and a null one is saved as empty.
            return null;
        }
        return new ItemData
        {
            id = item.id,
            iconName = item.iconName,
            title = item.title,
            type = item.type,
            ultimate = item.ultimate,
            description = item.description,
            rarity = item.rarity,
            profession = item.profession,
            damageType = item.damageType,
            stats = new Dictionary<MainStat, int>(item.stats ?? new Dictionary<MainStat, int>()),
            specialStats = new Dictionary<string, int>(item.specialStats ?? new Dictionary<string, int>()),
            statModifiers = new Dictionary<string, int>(item.statModifiers ?? new Dictionary<string, int>()),
            mythicModifiers = new Dictionary<string, int>(item.mythicModifiers ?? new Dictionary<string, int>()),
            cost = item.cost,
            inventoryPosition = item.inventoryPosition,
            checksum = item.checksum,
            locked = item.locked,
            forgeLevel = item.forgeLevel,
        };
    }

    private static Item ToItem(ItemData data)
    {
        if (data == null)
        {
            return null;
        }
        // The constructor takes id, icon, title, type and cost; the other fields are set after it.
        Item item = new Item(data.id, data.iconName, data.title, data.type, data.cost);
        item.ultimate = data.ultimate;
        // A null description comes back as an empty string.
        item.description = data.description ?? "";
        item.rarity = data.rarity;
        item.profession = data.profession;
        item.damageType = data.damageType;
        item.stats = new Dictionary<MainStat, int>(data.stats ?? new Dictionary<MainStat, int>());
        item.specialStats = new Dictionary<string, int>(data.specialStats ?? new Dictionary<string, int>());
        item.statModifiers = new Dictionary<string, int>(data.statModifiers ?? new Dictionary<string, int>());
        item.mythicModifiers = new Dictionary<string, int>(data.mythicModifiers ?? new Dictionary<string, int>());
        item.inventoryPosition = data.inventoryPosition;
        item.locked = data.locked;
        item.forgeLevel = data.forgeLevel;
        // The saved checksum comes back as it was, so CompareChecksum still finds edited stats.
        item.checksum = data.checksum;
        return item;
    }

    private static DwarfData ToDwarfData(Dwarf dwarf)
    {
        if (dwarf == null)
        {
            return null;
        }
        return new DwarfData
        {
            race = dwarf.race,
            id = dwarf.id,
            faceId = dwarf.faceId,
            bodyId = dwarf.bodyId,
            hairId = dwarf.hairId,
            typeID = dwarf.typeID,
            dwarfColor = dwarf.dwarfColor,
            name = dwarf.name,
            position = dwarf.position,
            hasFallen = dwarf.hasFallen,
            wasRevived = dwarf.wasRevived,
            bounty = dwarf.bounty,
            level = dwarf.level,
            exp = dwarf.exp,
            checksum = dwarf.checksum,
            stats = new Dictionary<MainStat, int>(dwarf.stats ?? new Dictionary<MainStat, int>()),
            statsGrowth = new Dictionary<MainStat, int>(dwarf.statsGrowth ?? new Dictionary<MainStat, int>()),
            statsImprint = dwarf.statsImprint == null ? null : new Dictionary<MainStat, int>(dwarf.statsImprint),
            statsBattle = new Dictionary<string, int>(dwarf.statsBattle ?? new Dictionary<string, int>()),
            potionStats = new Dictionary<string, int>(dwarf.potionStats ?? new Dictionary<string, int>()),
            items = dwarf.items.ToDictionary(p => p.Key, p => ToItemData(p.Value)),
            lootItem = ToItemData(dwarf.lootItem),
        };
    }

    private static Dwarf ToDwarf(DwarfData data)
    {
        if (data == null)
        {
            return null;
        }
        // Stats are copied before they go into the constructor.
        Dwarf dwarf = new Dwarf(data.id, data.faceId, data.name, new Dictionary<MainStat, int>(data.stats ?? new Dictionary<MainStat, int>()));
        dwarf.race = data.race;
        dwarf.bodyId = data.bodyId;
        dwarf.hairId = data.hairId;
        dwarf.typeID = data.typeID;
        dwarf.dwarfColor = data.dwarfColor;
        dwarf.position = data.position;
        dwarf.hasFallen = data.hasFallen;
        dwarf.wasRevived = data.wasRevived;
        dwarf.bounty = data.bounty;
        dwarf.level = data.level;
        dwarf.exp = data.exp;
        dwarf.statsGrowth = new Dictionary<MainStat, int>(data.statsGrowth ?? new Dictionary<MainStat, int>());
        // statsImprint stays null when it was saved as null.
        dwarf.statsImprint = data.statsImprint == null ? null : new Dictionary<MainStat, int>(data.statsImprint);
        dwarf.statsBattle = new Dictionary<string, int>(data.statsBattle ?? new Dictionary<string, int>());
        dwarf.potionStats = new Dictionary<string, int>(data.potionStats ?? new Dictionary<string, int>());
        // A null items map from an old file counts as empty.
        foreach (KeyValuePair<string, ItemData> pair in data.items ?? new Dictionary<string, ItemData>())
        {
            dwarf.items[pair.Key] = ToItem(pair.Value);
        }
        dwarf.lootItem = ToItem(data.lootItem);
        // As for items: the saved checksum, so CompareChecksum still finds edited stats.
        dwarf.checksum = data.checksum;
        return dwarf;
    }

    private static T Clone<T>(T obj)
    {
        // Deep copy by a JSON round trip with s_json, which covers public fields and writable
        // properties.
        return JsonSerializer.Deserialize<T>(JsonSerializer.Serialize(obj, s_json), s_json);
    }

    #endregion

    #region Sums

    /// <summary>FNV-1a over the JSON form, so the same content gives the same sum in every run.</summary>
    private static int IntegritySum(object obj)
    {
        // Hashes the JSON text s_json writes for the object, so equal field values give equal text
        // and equal sums.
        return Fnv(JsonSerializer.Serialize(obj, obj.GetType(), s_json));
    }

    private static int IntegritySumOf(GlobalData data)
    {
        // Puts back the stored sum after ComputeDataIntegritySum has overwritten it, so the check
        // changes nothing.
        int stored = data.dataIntegritySum;
        int sum = data.ComputeDataIntegritySum();
        data.dataIntegritySum = stored;
        return sum;
    }

    private static int IntegritySumOf(SlotRuneData data)
    {
        int stored = data.dataIntegritySum;
        // Summed with the field at zero and then restored, which matches how SaveRuneCircle
        // computes the stored value.
        data.dataIntegritySum = 0;
        int sum = IntegritySum(data);
        data.dataIntegritySum = stored;
        return sum;
    }

    private static int StateValue(string runId, bool clean)
    {
        // Two possible values per run: a run id R hashes as R|clean or R|cheated, so a value taken
        // from a run with another id does not fit.
        return Fnv((runId ?? "") + (clean ? "|clean" : "|cheated"));
    }

    private static int Fnv(string text)
    {
        unchecked
        {
            // 2166136261 and 16777619 are the 32-bit FNV offset basis and FNV prime.
            uint hash = 2166136261;
            foreach (byte b in Encoding.UTF8.GetBytes(text))
            {
                // Each UTF-8 byte is XORed in and the hash is then multiplied; unchecked lets the
                // product wrap at 32 bits.
                hash = (hash ^ b) * 16777619;
            }
            // The cast keeps the bits, so hashes above int.MaxValue come out negative.
            return (int)hash;
        }
    }

    #endregion
}

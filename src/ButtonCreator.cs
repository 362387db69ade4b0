/*
 * Runs one event card on the preparation screen, which offers a battle, a recruit or an item
 * depending on cardType, and applies the player's choice. Awake works out the card's chance values
 * once from rune stats and run settings. RollEvent then fills the card: enemies come from
 * CreateOrc, recruits from CreateDwarf or CreateChampionDwarf, and items or treasure from the
 * databases. It also saves or restores the UnityEngine.Random state for each card. CanClick checks
 * space and gold before a choice, and ButtonClick writes the choice into MainManager and calls
 * RollEvent again when the choice used up the card. specialCard and specialEvent are shared state:
 * rolling sets them and clicking reads them.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using UnityEngine;
using TMPro;

public class ButtonCreator : MonoBehaviour
{
    /// <summary>
    /// Compared against Random.Range(0f, 1f) when a recruit is built, so 0.1 makes about one
    /// recruit in ten take the female names, hair and colours.
    /// </summary>
    public static float FEMALE_CHANCE = 0.1f;
    /// <summary>
    /// Base probabilities before scaling. Awake copies them into the instance fields, scaled by
    /// rune stats or the run type, and only those scaled copies are used while rolling.
    /// </summary>
    public static float TREASURE_CHANCE_BASE = 0.03f;
    public static float AMBUSH_CHANCE_BASE = 0.002f;
    public static float CHAMPION_BATTLE_CHANCE_BASE = 0.01f;
    public static float CHIEFTAIN_BATTLE_CHANCE_BASE = 0.05f;
    /// <summary>
    /// Slot of this card, starting at 1. cardStates and the champion id use buttonNumber - 1, while
    /// lockedItems, lockedRecruits, the reroll callbacks and GetRandomBattleCardNumber use the
    /// value unchanged.
    /// </summary>
    public int buttonNumber;
    public CardType cardType;
    public int numberOfSlots = 6;
    /// <summary>
    /// One UIEnemy per enemy squad on a battle card. RollEvent clears and refills the list,
    /// ButtonClick expands each entry into enemyAmount enemies, and SetupEnemyNavigation links the
    /// entries for controller input.
    /// </summary>
    [HideInInspector]
    public List<UIEnemy> uIEnemys = new();

    //UI components
    public GameObject characterPrefab;
    public GameObject mythrilPrefab;
    public Transform characterPanel;
    public Transform mythrilPanel;
    public TMP_Text cardNameText;
    public UIManagerEventScene uIManager;
    public RerollButton rerollButton;
    public UIBuy uIBuy;
    public UIRecruit uIRecruit;
    public TMP_Text buttonText;
    public TMP_Text statsText;
    public GameObject tooltipEnemy;
    public GameObject tooltipDwarf;
    public GameObject tooltipItem;
    /// <summary>
    /// Shown only on battle cards in Eternal mode, which list no enemies and show just the biome
    /// name.
    /// </summary>
    public GameObject textEndlessObject;

    // Transition to battle
    [HideInInspector]
    public MainManager.Biome biome;
    /// <summary>
    /// Stays 0 unless MainManager.level was above 10 when Awake ran. A positive value makes
    /// CreateOrc put elite orcs at enemy counters 0 and 1, keeps chieftain rare orcs off those two
    /// counters, and blocks champion cards.
    /// </summary>
    [HideInInspector]
    public int eliteLevel;
    /// <summary>
    /// Event this card belongs to. Awake sets it once. Item rolling clears FirstRound after the
    /// first roll, so only that roll gets the first-round item.
    /// </summary>
    [HideInInspector]
    public SpecialEvent specialEvent;
    /// <summary>
    /// Special content of the current roll. RollEvent resets it first, then the battle, item and
    /// recruit paths set it, and ButtonClick and CreateOrc read it.
    /// </summary>
    [HideInInspector]
    public SpecialCard specialCard;
    /// <summary>
    /// One-shot flag: the next CreateDwarf multiplies the veteran chance by ten and then clears the
    /// flag, so later rolls use the normal chance.
    /// </summary>
    [HideInInspector]
    public bool isVeteranReroll;
    /// <summary>
    /// Selectable that the first two enemy entries reach by pressing up; SetupEnemyNavigation
    /// applies it.
    /// </summary>
    [SerializeField]
    private UnityEngine.UI.Selectable _enemyUpTarget;
    public UnityEngine.UI.Selectable EnemyUpTarget => _enemyUpTarget;
    /// <summary>
    /// Dwarf currently offered on a recruit card. ButtonClick gives it an id only when the recruit
    /// succeeds, then adds it to the party or the tavern.
    /// </summary>
    Dwarf _recruitDwarf;

    //Dynamic gameobject holders
    List<GameObject> _tmpObjects = new();
    /// <summary>
    /// Rarity to gem count for a treasure card. GetTreasureMythril fills it, and ButtonClick adds
    /// each count to MainManager.mythrilAmount.
    /// </summary>
    Dictionary<string, int> _treasureMythril = new();

    //Buying
    Item _buyItem;
    /// <summary>
    /// Consumable template to pick chance. Awake fills it by raid level, and RollEvent reads the
    /// chances as cumulative thresholds against one random draw.
    /// </summary>
    Dictionary<Item, float> _availableConsumableItems = new();
    /// <summary>
    /// Enemy counters (numEnemy - i - 1) that CreateOrc replaces with rare orcs on a chieftain
    /// card.
    /// </summary>
    List<int> _rareOrcPosList;
    /// <summary>
    /// These three lists and the colour list in CreateChampionDwarf are parallel, indexed by
    /// championId 0 to 2. Index 0 gets the first passive, beard 2 and hair 0, and so on.
    /// </summary>
    private static List<string> _championPassives = new() {
         "Heart of Darkness",
         "Heart of Fire",
         "Heart of Thunder" };
    private static List<int> _championBeardIDs = new() { 2, 0, 1 };
    private static List<int> _championHairIDs = new() { 0, 1, 3 };
    /// <summary>
    /// Probabilities in [0, 1] derived in Awake and compared against fresh random draws in
    /// RollEvent.
    /// </summary>
    float _treasureChance, _championChance, _chieftainChance, _ambushChance;

    //Fixes/workarounds
    private bool _enemyNavigationFixed = false;

    /// <summary>
    /// NextBiome cards get no content from RollEvent, and CanClick returns false for them.
    /// </summary>
    public enum CardType
    {
        Battle,
        Recruit,
        Item,
        NextBiome
    }
    /// <summary>
    /// ShinyDwarf marks both champion picks and veteran recruits. Consumable can replace Artifact
    /// when a potion roll wins.
    /// </summary>
    public enum SpecialCard
    {
        None,
        ChieftainOrc,
        ChampionOrc,
        ShinyDwarf,
        Artifact,
        Treasure,
        Consumable
    }
    /// <summary>
    /// FirstRound and Artifact apply to item cards, ChampionSelection to recruit cards.
    /// IsSelectionEvent treats the last two as choose-one events.
    /// </summary>
    public enum SpecialEvent
    {
        None,
        FirstRound,
        Artifact,
        ChampionSelection
    }

    /// <summary>
    /// Runs once per card object, so every chance here stays fixed for the card's lifetime, even
    /// across rerolls. cardType must already be set, because the Artifact and ChampionSelection
    /// events depend on it.
    /// </summary>
    void Awake()
    {
        specialEvent = SpecialEvent.None;
        specialCard = SpecialCard.None;
        biome = MainManager.Instance.GetBiome();
        // Each percent of the rune stat adds one percent of the base, so a stat of 50 turns 0.03
        // into 0.03 × 1.5 = 0.045.
        _treasureChance = TREASURE_CHANCE_BASE * (1 + RuneCircleManager.Instance.GetOutOfCombatStats()[OutOfCombatStat.trasureChanceIncrease] / 100f);
        // The champion and chieftain chances read the same rune stat. A value of 20 gives 0.012
        // and 0.06.
        _championChance = CHAMPION_BATTLE_CHANCE_BASE * (1 + RuneCircleManager.Instance.GetOutOfCombatStats()[OutOfCombatStat.chieftainChanceIncrease] / 100f);
        _chieftainChance = CHIEFTAIN_BATTLE_CHANCE_BASE * (1 + RuneCircleManager.Instance.GetOutOfCombatStats()[OutOfCombatStat.chieftainChanceIncrease] / 100f);
        _ambushChance = AMBUSH_CHANCE_BASE;
        if (MainManager.Instance.IsConquestVRun())
        {
            // A ConquestV run raises the base ambush chance from 0.002 to 0.02 per battle reroll.
            _ambushChance *= 10;
        }

        if (MainManager.Instance.isFirstRound)
        {
            specialEvent = SpecialEvent.FirstRound;
        }
        // At level 10 or below eliteLevel keeps its default of 0, which turns off all elite
        // handling in RollEvent and CreateOrc.
        if (MainManager.Instance.level > 10)
        {
            eliteLevel = MainManager.Instance.GetEliteLevel(0);
        }

        // Assigned after FirstRound, so on an artifact event this replaces FirstRound and the
        // first-round item is skipped.
        if (cardType == CardType.Item && MainManager.Instance.IsArtifactEvent())
        {
            specialEvent = SpecialEvent.Artifact;
        }
        if (cardType == CardType.Recruit && MainManager.Instance.IsChampionSelectionEvent())
        {
            specialEvent = SpecialEvent.ChampionSelection;
        }

        float chance = 0.0f;
        // The potions stack by raid level: raid 7 with no potion bonus gives 0.0065, 0.0035 and
        // 0.005, so about 1.5% of artifact rolls turn into a potion.
        _availableConsumableItems.Clear();
        if (MainManager.Instance.raidLevel >= 1)
        {
            // The potionChanceIncrease stat scales each potion the same way as the treasure
            // chance, so a stat of 100 doubles 0.0065 to 0.013.
            chance = 0.0065f * (1 + RuneCircleManager.Instance.GetOutOfCombatStats()[OutOfCombatStat.potionChanceIncrease] / 100f);
            _availableConsumableItems.Add(ArtifactDatabase.Instance.GetConsumable("Potion of Traits", "epic"), chance);
        }
        if (MainManager.Instance.raidLevel >= 4)
        {
            chance = 0.0035f * (1 + RuneCircleManager.Instance.GetOutOfCombatStats()[OutOfCombatStat.potionChanceIncrease] / 100f); 
            _availableConsumableItems.Add(ArtifactDatabase.Instance.GetConsumable("Potion of Growth", "mythic"), chance);
        }
        if (MainManager.Instance.raidLevel >= 7)
        {
            chance = 0.005f * (1 + RuneCircleManager.Instance.GetOutOfCombatStats()[OutOfCombatStat.potionChanceIncrease] / 100f);
             _availableConsumableItems.Add(ArtifactDatabase.Instance.GetConsumable("Potion of Rebirth", "legendary"), chance);
        }
    }

    /// <summary>
    /// True for the two choose-one events, where the card is taken free as one option of a set.
    /// </summary>
    public bool IsSelectionEvent()
    {
        if (specialEvent == SpecialEvent.Artifact || specialEvent == SpecialEvent.ChampionSelection)
        {
            return true;
        }
        return false;
    }

    /// <summary>
    /// Checks the click without side effects, apart from an info message on failure. Battles always
    /// pass. Items need a free inventory slot, then either the artifact event or enough gold.
    /// Recruits need room, then gold. Any other card type returns false.
    /// </summary>
    public bool CanClick()
    {
        if (cardType == CardType.Battle)
        {
            return true;
        }
        else if (cardType == CardType.Item)
        {
            if (MainManager.Instance.playerItems.Count < MainManager.maxInventorySpace)
            {
                if (specialEvent == SpecialEvent.Artifact)
                {
                    return true;
                }
                // Artifact-event items skip the gold check, because ButtonClick hands them over
                // without calling ReduceGold.
                if (MainManager.Instance.HasEnoughGold(ItemHelpers.Instance.GetItemTotalCost(_buyItem))) {
                    return true;
                } else {
                    InfoMessageManager.Instance.ShowInfoMessage("INFO_MESSAGE_NOT_ENOUGH_GOLD", gameObject);
                }
            }
            else
            {
                InfoMessageManager.Instance.ShowInfoMessage("INFO_MESSAGE_INVENTORY_FULL", gameObject);
            }
        }
        else if (cardType == CardType.Recruit)
        {
            // Passes if the party has fewer than 10 dwarves, or the tavern hall is unlocked and
            // holds fewer than 10. ButtonClick tries the party first in the same way.
            if (MainManager.Instance.playerDwarfs.Count < 10
            || ((MainManager.Instance.tavernDwarfs.Count < 10 && SaveDataManager.Instance.globalData.unlockedHalls.Contains("tavern"))))
            {
                if (MainManager.Instance.HasEnoughGold(uIRecruit.GetRecruitCost()))
                {
                    return true;
                }
                else
                {
                    InfoMessageManager.Instance.ShowInfoMessage("INFO_MESSAGE_NOT_ENOUGH_GOLD", gameObject);
                }
            }
            else
            {
                InfoMessageManager.Instance.ShowInfoMessage("INFO_MESSAGE_NO_DWARF_SPACE", gameObject);
            }
        }
        return false;
    }

    /// <summary>
    /// Applies the choice on this card. Clicking a normal battle only loads the enemies into
    /// MainManager and sets the battle flags, so clicked stays false and the card is not rerolled.
    /// Treasure, item and recruit choices set clicked and roll fresh contents at the end.
    /// </summary>
    public void ButtonClick()
    {    
        // Any click ends the first round, so the first-round checks further down always see false.
        if (MainManager.Instance.isFirstRound) {
            MainManager.Instance.isFirstRound = false;
        }

        bool clicked = false;
        if (cardType == CardType.Battle)
        {
            // Treasure cards pay out instead of starting a battle. Every rarity counted in
            // _treasureMythril is added to the player's mythril.
            if (specialCard == SpecialCard.Treasure)
            {
                foreach (var key in _treasureMythril.Keys)
                {
                    MainManager.Instance.mythrilAmount[key] += _treasureMythril[key];
                }
                clicked = true;
            }
            else
            {
                // Rebuilds the enemy list from scratch, so a click always replaces any enemies
                // queued earlier.
                MainManager.Instance.ClearAllEnemies();
                // i runs across all squads. With squads of 3 and 2 enemies, positions and ids go
                // 0, 1, 2 then 3, 4.
                int i = 0;
                foreach (UIEnemy uIEnemy in uIEnemys)
                {
                    for (int j = 0; j < uIEnemy.enemyAmount; j++)
                    {
                        // Each enemy is a new Dwarf built from the squad's template, with its own
                        // stats dictionary rolled by RollStats, so members of a squad can differ
                        // in stats.
                        Dwarf enemyOrc = new Dwarf(uIEnemy.dwarf);
                        Dictionary<MainStat, int> stats = new Dictionary<MainStat, int>(enemyOrc.stats);
                        EnemyDatabase.Instance.RollStats(stats);
                        enemyOrc.stats = stats;
                        enemyOrc.Position = i;
                        enemyOrc.id = i;

                        if (enemyOrc.lootItem != null)
                        {
                            // Only the first enemy of each squad (j == 0) keeps the loot item. In
                            // the 3 and 2 example, ids 0 and 3 carry loot.
                            if (j > 0)
                            {
                                enemyOrc.lootItem = null;
                            }
                        }

                        MainManager.Instance.enemyOrcs.Add(enemyOrc);
                        i++;
                    }
                }
                MainManager.Instance.battleChosen = true;
                MainManager.Instance.nextBiome = biome;

                // Eternal mode always loads an Endless battle; every other mode fights an Orc
                // battle in the biome rolled for this card.
                if (MainManager.Instance.battleMode == MainManager.BattleMode.Eternal)
                {
                    MainManager.Instance.battleType = MainManager.BattleType.Endless;
                }
                else
                {
                    MainManager.Instance.battleType = MainManager.BattleType.Orc;
                }
            }
        }
        if (cardType == CardType.Item)
        {
            if (MainManager.Instance.playerItems.Count < MainManager.maxInventorySpace)
            {
                // Artifact-event picks are free. They still count toward ACH_NO_SHOPPING and quest
                // tracking, and then RerollAfterArtifactEvent is called for this slot.
                if (specialEvent == SpecialEvent.Artifact)
                {
                    SaveDataManager.Instance.AddAchievementStat(Achievement.ACH_NO_SHOPPING, 1);
                    MainManager.Instance.AddNewPlayerItem(_buyItem, false, gameObject);
                    if (!MainManager.Instance.isFirstRound) {
                        QuestManager.Instance.TrackQuest(Quest.QuestType.Collect, _buyItem.title, 1);
                    }
                    // The last-artifact-picked value grows by 10 per pick, and by 5 once it
                    // reaches 80: 75 becomes 85, then 85 becomes 90.
                    int lastArt = SaveDataManager.Instance.GetLastArtifactPicked();
                    int gainedLegacy = 10;
                    if (lastArt >= 80)
                    {
                        gainedLegacy = 5;
                    }
                    SaveDataManager.Instance.SetLastArtifactPicked(lastArt + gainedLegacy);
                    rerollButton.RerollAfterArtifactEvent(buttonNumber);
                    clicked = true;
                }
                else if (MainManager.Instance.ReduceGold(ItemHelpers.Instance.GetItemTotalCost(_buyItem)))
                {
                    // Reached only when ReduceGold returned true, which here is taken as a
                    // successful payment. Otherwise clicked stays false and the card is kept.
                    SaveDataManager.Instance.AddAchievementStat(Achievement.ACH_NO_SHOPPING, 1);
                    MainManager.Instance.AddNewPlayerItem(_buyItem, false, gameObject);
                    QuestManager.Instance.TrackQuest(Quest.QuestType.Collect, _buyItem.title, 1);
                    clicked = true;
                }
            }
        }
        if (cardType == CardType.Recruit)
        {
            // The party is preferred over the tavern. The tavern is used only when the party is
            // full, the hall is unlocked, the tavern has fewer than 10 dwarves and the gold is
            // paid.
            bool isTavern = false;
            if (MainManager.Instance.playerDwarfs.Count < 10)
            {
                if (MainManager.Instance.ReduceGold(uIRecruit.GetRecruitCost()))
                {
                    clicked = true;
                }
            }
            else if (SaveDataManager.Instance.globalData.unlockedHalls.Contains("tavern"))
            {
                if (MainManager.Instance.tavernDwarfs.Count < 10 && MainManager.Instance.ReduceGold(uIRecruit.GetRecruitCost()))
                {
                    clicked = true;
                    isTavern = true;
                }
            }
            
            if (clicked)
            {
                // The id is assigned only now, so a dwarf that is offered but not recruited never
                // takes one from GetDwarfID.
                _recruitDwarf.id = MainManager.Instance.GetDwarfID();
                if (specialEvent == SpecialEvent.ChampionSelection)
                {
                    // A champion pick sets championChosen, which later lets champion battles roll
                    // in RollEvent.
                    MainManager.Instance.championChosen = true;
                    MainManager.PlatformHandler.UnlockAchievement(Achievement.ACH_CHAMPION);
                    MainManager.Instance.CheckDwarfForChampionItems(_recruitDwarf);
                }
                if (isTavern)
                {
                    MainManager.Instance.tavernDwarfs.Add(_recruitDwarf);
                }
                else
                {
                    MainManager.Instance.playerDwarfs.Add(_recruitDwarf);
                    // The stat only goes up when the party grows past five; tavern recruits never
                    // count.
                    if (MainManager.Instance.playerDwarfs.Count > 5)
                    {
                        SaveDataManager.Instance.AddAchievementStat(Achievement.ACH_ELITE_DWARVES, 1);
                    }
                }

                // The champion rerolls and the progress save happen after the dwarf has been
                // added, so the saved data already includes the champion.
                if (specialEvent == SpecialEvent.ChampionSelection)
                {
                    rerollButton.RerollAfterChampionSelectionEvent(buttonNumber);
                    SaveDataManager.Instance.SaveProgress();
                }
            }
        }
        
        // Rolls new contents for the card that was just used; the player still sees the reroll
        // result before clicking again.
        if (clicked)
        {
            RollEvent();
        }
    }

    /// <summary>
    /// A coin flip: half of the time the current biome, otherwise a uniform pick from
    /// GetAvailableBiomes. Random.Range with int bounds never returns the count, so the index stays
    /// in range.
    /// </summary>
    private MainManager.Biome GetBattleBiome()
    {
        MainManager.Biome biome = MainManager.Instance.GetBiome();
        if (UnityEngine.Random.value < 0.50f)
        {
            return biome;
        }
        List<MainManager.Biome> otherBiomes = MainManager.Instance.GetAvailableBiomes();
        return otherBiomes[UnityEngine.Random.Range(0, otherBiomes.Count)];
    }

    /// <summary>
    /// Rebuilds the card's contents. It clears the old objects, restores or saves the Random state,
    /// then fills the part for cardType and refreshes the reroll costs and the UI. With firstRoll
    /// set, the card replays the random draws saved for its slot.
    /// </summary>
    public void RollEvent(bool firstRoll = false)
    {
        specialCard = SpecialCard.None;
        _buyItem = null;
        if (cardType == CardType.Item)
        {
            if (specialEvent == SpecialEvent.Artifact)
            {
                specialCard = SpecialCard.Artifact;
            }
            else
            {
                // A locked item is reused as is for this slot. Only when nothing is locked does
                // the item path below roll a new item.
                _buyItem = MainManager.Instance.lockedItems[buttonNumber];
                if (_buyItem != null)
                {
                    cardType = CardType.Item;
                }
            }
        }

        // Every clone made by earlier rolls is destroyed, so enemy and mythril panels never pile
        // up entries across rerolls.
        foreach (var _tmpObject in _tmpObjects)
        {
            Destroy(_tmpObject);
        }
        _tmpObjects.Clear();
        uIEnemys.Clear();
        _treasureMythril.Clear();
        // The three tooltips are switched on while the card is rebuilt and returned to their
        // earlier states at the end.
        bool tooltipDwarfTemp = tooltipDwarf.activeSelf;
        bool tooltipEnemyTemp = tooltipEnemy.activeSelf;
        bool tooltipItemTemp = tooltipItem.activeSelf;
        tooltipDwarf.SetActive(true);
        tooltipEnemy.SetActive(true);
        tooltipItem.SetActive(true);

        // The state is stored before any draw in this roll, so a later RollEvent(true) starts from
        // the same point and produces the same card, as long as the order and number of draws
        // below stay the same. Adding, removing or reordering Random calls in this method or its
        // helpers changes what a replay produces.
        if (firstRoll) {
           UnityEngine.Random.state = MainManager.Instance.cardStates[cardType][buttonNumber - 1];
        } else {
            MainManager.Instance.cardStates[cardType][buttonNumber - 1] = UnityEngine.Random.state;
        }
        if (cardType == CardType.Battle)
        {
            biome = GetBattleBiome();
            uIBuy.gameObject.SetActive(false);
            uIRecruit.gameObject.SetActive(false);
            textEndlessObject.SetActive(false);

            // Treasure needs at least one battle reroll, a roll under _treasureChance and the
            // forge hall. Because && short-circuits, the random draw happens only when rerolls are
            // above zero, and that affects the replayed sequence.
            if (rerollButton.GetBattleRerolls() > 0 && UnityEngine.Random.Range(0f, 1f) < _treasureChance && SaveDataManager.Instance.globalData.unlockedHalls.Contains("forge"))
            {
                buttonText.text = LocalizationManager.Instance.GetLocalizedString("Battle Preparation", "TREASURE");
                cardNameText.text = LocalizationManager.Instance.GetLocalizedString("Battle Preparation", "TREASURE_COLLECT");
                specialCard = SpecialCard.Treasure;
                _treasureMythril = GetTreasureMythril();
                foreach (var kvp in _treasureMythril)
                {
                    // Each rarity gets one mythril clone showing its count. Scale and depth are
                    // reset after parenting to the panel, and the clone starts turned 180 degrees
                    // when the card-flip animation is on.
                    GameObject mythrilPrefabClone = Instantiate(mythrilPrefab);
                    mythrilPrefabClone.transform.SetParent(mythrilPanel);
                    mythrilPrefabClone.transform.localScale = new Vector3(1.0f, 1.0f, 1.0f);
                    Vector3 localPositionMythril = mythrilPrefabClone.transform.localPosition;
                    localPositionMythril.z = mythrilPanel.transform.localPosition.z;
                    mythrilPrefabClone.transform.localPosition = localPositionMythril;
                    if (SaveDataManager.Instance.playerSettings.cardFlipAnimation == "on") {
                        mythrilPrefabClone.transform.rotation = Quaternion.Euler(0, 180, 0);
                    }
                    _tmpObjects.Add(mythrilPrefabClone);

                    MythrilItem mythrilItem = mythrilPrefabClone.GetComponent<MythrilItem>();
                    mythrilItem.rarity = kvp.Key;
                    mythrilItem.amount = kvp.Value;
                    mythrilItem.tooltipInfoForge = uIManager.tooltipInfoForge;
                }
            }
            else
            {
                
                float ambushChance = 0.0f;
                bool isAmbush = false;
                // The ambush chance grows with the reroll count: 3 rerolls give 0.006, or 0.06 in
                // a ConquestV run. The draw at the next step happens even at chance 0, which keeps
                // the number of draws fixed.
                if (rerollButton.GetBattleRerolls() > 0)
                {
                    ambushChance = _ambushChance * rerollButton.GetBattleRerolls();
                }
                if (UnityEngine.Random.Range(0f, 1f) < ambushChance)
                {
                    isAmbush = true;
                    gameObject.GetComponent<EventButton>().SetAmbushCard();
                }
                // Eternal battles list no enemies; the card shows the endless marker and the
                // biome's name only.
                if (MainManager.Instance.battleMode == MainManager.BattleMode.Eternal)
                {

                    textEndlessObject.SetActive(true);
                    cardNameText.text = LocalizationManager.Instance.GetLocalizedString("Battle Preparation", biome.ToString());
                }
                else
                {
                    // mainLevel drives the rare and champion thresholds and CreateOrc. level is
                    // the same value with 5 added in ConquestV runs, and only the unique-enemy
                    // count and squad sizes use it.
                    int mainLevel = (int)MainManager.Instance.level;
                    int level = mainLevel;
                    bool forceChampion = false;

                    int numUniqueEnemies = 1;
                    if (MainManager.Instance.IsConquestVRun())
                    {
                        level += 5;
                        // In ConquestV, the card whose number matches GetRandomBattleCardNumber
                        // skips the chieftain roll and always gets rare orcs.
                        if (MainManager.Instance.GetRandomBattleCardNumber() == buttonNumber)
                        {
                            forceChampion = true;
                        }
                    }

                    // Only the first element of the tuple is used, as the number of enemy squads
                    // on the card.
                    var (x, _) = EnemyDatabase.Instance.GetNumUniqueEnemies(level, eliteLevel);
                    numUniqueEnemies = x;

                    int numEnemy = numUniqueEnemies;
                    int bounty = 0;
                    int totalEnemy = 0;

                    // Rare orcs and champions appear only above level 15. A champion roll that
                    // hits after a chieftain roll replaces it, because specialCard is written
                    // again.
                    if (mainLevel > 15)
                    {
                        // roll for rare orc
                        if (forceChampion || (UnityEngine.Random.Range(0f, 1f) < _chieftainChance))
                        {
                            int numRareOrcs = 1;
                            // One draw decides how many rare orcs appear: below 0.1 gives 3 (10%),
                            // below 0.35 gives 2 (25%), otherwise 1 (65%).
                            float x1 = UnityEngine.Random.value;
                            if (x1 < 0.1f)
                            {
                                numRareOrcs = 3;
                            }
                            else if (x1 < 0.35f)
                            {
                                numRareOrcs = 2;
                            }

                            // On elite cards, counters 0 and 1 are kept for elite orcs. With 4
                            // squads and 3 rare orcs rolled, the count is cut to 2 and picked from
                            // counters 2 and 3.
                            int minOrcs = 0;
                            if (eliteLevel > 0)
                                minOrcs = 2;

                            numRareOrcs = Mathf.Min(numRareOrcs, numEnemy - minOrcs);
                    
                            // The clamp keeps the count within the range that
                            // GetUniqueRandomNumbers allows; a zero or negative count gives an
                            // empty list.
                            _rareOrcPosList = GetUniqueRandomNumbers(minOrcs, numEnemy, numRareOrcs);
                            specialCard = SpecialCard.ChieftainOrc;
                        }
                        // roll for champion
                        if (eliteLevel == 0 && MainManager.Instance.championChosen && UnityEngine.Random.Range(0f, 1f) < _championChance)
                        {
                            // Champion battles need no elite level, a champion already chosen and
                            // a roll under _championChance. They always have six squads: a
                            // champion at counter 0, bodyguards at 1 and 2, and ordinary orcs on
                            // the rest.
                            specialCard = SpecialCard.ChampionOrc;
                            numEnemy = 6;
                        }
                    }

                    // Each new orc id goes to the primary list the first time and to the secondary
                    // list on a repeat. Both lists go to CreateOrc, so every pick can take the
                    // earlier ones into account.
                    List<int> orcIdsPrimary = new List<int>();
                    List<int> orcIdsSecondary = new List<int>();
                    for (int i = 0; i < numEnemy; i++)
                    {
                        GameObject battleCardOrcClone = Instantiate(characterPrefab);
                        battleCardOrcClone.transform.SetParent(characterPanel);
                        battleCardOrcClone.transform.localScale = new Vector3(1.0f, 1.0f, 1.0f);
                        Vector3 localPositionOrc = battleCardOrcClone.transform.localPosition;
                        localPositionOrc.z = characterPanel.transform.localPosition.z;
                        battleCardOrcClone.transform.localPosition = localPositionOrc;
                        if (SaveDataManager.Instance.playerSettings.cardFlipAnimation == "on")
                        {
                            battleCardOrcClone.transform.rotation = Quaternion.Euler(0, 180, 0);
                        }
                        _tmpObjects.Add(battleCardOrcClone);

                        UIEnemy uIEnemy = battleCardOrcClone.GetComponentInChildren<UIEnemy>();
                        // The counter counts down: with 6 squads the first clone gets counter 5
                        // and the last gets 0, so the champion or elite leader is the last entry
                        // built.
                        Dwarf dwarf1 = CreateOrc(numEnemy - i - 1, orcIdsPrimary, orcIdsSecondary);
                        if (orcIdsPrimary.Contains(dwarf1.id))
                        {
                            orcIdsSecondary.Add(dwarf1.id);
                        }
                        else
                        {
                            orcIdsPrimary.Add(dwarf1.id);
                        }
                        // Squad size comes from the database's maximum for this level, elite level
                        // and orc id. Champion bodyguards instead take a third of the maximum for
                        // id 1, so 9 becomes 3.
                        int numOrcs = EnemyDatabase.Instance.GetMaxSquadNum(level, eliteLevel, dwarf1.id).maxSquad;
                        if (specialCard == SpecialCard.ChampionOrc)
                        {
                            if (numEnemy - i - 1 == 1 || numEnemy - i - 1 == 2)
                            {
                                numOrcs = EnemyDatabase.Instance.GetMaxSquadNum(level, eliteLevel, 1).maxSquad;
                                numOrcs = Mathf.CeilToInt(numOrcs / 3);
                            }
                        }
                        uIEnemy.enemyAmount = numOrcs;
                        uIEnemys.Add(uIEnemy);
                        uIEnemy.UpdateDwarf(dwarf1);
                        // The card totals bounty times squad size: squads of 4 at bounty 5 and 2
                        // at bounty 8 show 36 bounty for 6 enemies.
                        bounty += ((int)uIEnemy.dwarf.bounty) * uIEnemy.enemyAmount;
                        totalEnemy += uIEnemy.enemyAmount;
                    }
                    // New UIEnemy entries need their navigation set again, so SetupEnemyNavigation
                    // is allowed to run once more.
                    _enemyNavigationFixed = false;
                    cardNameText.text = string.Format(LocalizationManager.Instance.GetLocalizedString("Battle Preparation", "bounty description"), bounty, totalEnemy);
                }

                // Label priority: ambush, then elite, chieftain and champion, then plain battle.
                // An elite chieftain card shows ELITE.
                if (isAmbush)
                {
                    buttonText.text = LocalizationManager.Instance.GetLocalizedString("Battle Preparation", "AMBUSH");
                }
                else if (eliteLevel > 0)
                {
                    buttonText.text = LocalizationManager.Instance.GetLocalizedString("Battle Preparation", "ELITE");
                }
                else if (specialCard == SpecialCard.ChieftainOrc)
                {
                    buttonText.text = LocalizationManager.Instance.GetLocalizedString("Battle Preparation", "CHIEFTAIN");
                }
                else if (specialCard == SpecialCard.ChampionOrc)
                {
                    buttonText.text = LocalizationManager.Instance.GetLocalizedString("Battle Preparation", "CHAMPION");
                }
                else
                {
                    buttonText.text = LocalizationManager.Instance.GetLocalizedString("Battle Preparation", "battle");
                }
            }
        }
        if (cardType == CardType.Item)
        {
            buttonText.text = LocalizationManager.Instance.GetLocalizedString("Battle Preparation", "buy");

            uIBuy.gameObject.SetActive(true);

            // The artifact chance for the current level is read before the draw, but it is used
            // only when no item is locked for this slot.
            float chance = ArtifactDatabase.Instance.GetChanceForLevel((int)MainManager.Instance.level);

            if (_buyItem == null)
            {
                if (UnityEngine.Random.value < chance)
                {
                    specialCard = SpecialCard.Artifact;
                }
                else
                {
                    _buyItem = ItemHelpers.Instance.GetRandomItemForShopTier((int)MainManager.Instance.shopTier, "random", false, true);
                }
                // In the first round, the unique first-round item replaces whatever was rolled.
                // Clearing the event means later rerolls of this card roll normally.
                if (specialEvent == SpecialEvent.FirstRound)
                {
                    _buyItem = ItemHelpers.Instance.GetUniqueFirstRoundItem();
                    specialEvent = SpecialEvent.None;
                }
            }

            // For an artifact card, the random artifact can then be replaced by a potion. One draw
            // is checked against the running sum of the potion chances and the first threshold
            // passed wins, so 0.008 picks the second entry when the chances are 0.0065 and 0.0035.
            if (specialCard == SpecialCard.Artifact)
            {
                _buyItem = ArtifactDatabase.Instance.GetRandomArtifactForLevel((int)MainManager.Instance.level);

                if (_availableConsumableItems.Count > 0)
                {
                    float consumableChance = UnityEngine.Random.value;
                    float counter = 0f;
                    foreach (var kvp in _availableConsumableItems)
                    {
                        counter += kvp.Value;
                        if (consumableChance < counter)
                        {
                            // The winning template becomes a new Item for this card, and the card
                            // is marked Consumable instead of Artifact.
                            _buyItem = new Item(kvp.Key);
                            specialCard = SpecialCard.Consumable;
                            break;
                        }
                    }
                }
            }
            // Any item of type Artifact, including a locked one, marks the card Artifact and takes
            // its biome from the artifact database. Other items take the biome from their title.
            if (_buyItem.type == "Artifact")
            {
                specialCard = SpecialCard.Artifact;
                biome = ArtifactDatabase.Instance.CheckArtifactBiome(_buyItem);
            }
            else
            {
                biome = ItemHelpers.Instance.CheckItemBiome(_buyItem.title);
            }
            uIBuy.UpdateItem(_buyItem);
            uIRecruit.gameObject.SetActive(false);

            // Artifact-event cards read "choose" and show a free cost, which matches ButtonClick
            // skipping ReduceGold for them.
            if (specialEvent == SpecialEvent.Artifact)
            {
                buttonText.text = LocalizationManager.Instance.GetLocalizedString("Battle Preparation", "choose");
                uIBuy.ChangeItemCostText(LocalizationManager.Instance.GetLocalizedString("Battle Preparation", "free"));
            }
            // The name starts with a colour tag for the item's rarity. Artifacts and consumables
            // look up their titles in the Artifacts table, all other items in the Items table.
            cardNameText.text = "<color=" + ItemHelpers.Instance.GetRarityColorHex(_buyItem.rarity) + ">";
            if (_buyItem.type == "Artifact" || _buyItem.type == "Consumable")
            {
                cardNameText.text += LocalizationManager.Instance.GetLocalizedString("Artifacts", _buyItem.title);
            }
            else
            {
                cardNameText.text += LocalizationManager.Instance.GetLocalizedString("Items", _buyItem.title);
            }
        }
        if (cardType == CardType.Recruit)
        {
            uIRecruit.gameObject.SetActive(true);
            uIBuy.gameObject.SetActive(false);

            buttonText.text = LocalizationManager.Instance.GetLocalizedString("Battle Preparation", "recruit");

            bool bShiny = false;
            // A champion-selection card always shows the slot's fixed champion, drawn with the
            // shiny style, and no other recruit is rolled.
            if (specialEvent == SpecialEvent.ChampionSelection)
            {
                bShiny = true;
                buttonText.text = LocalizationManager.Instance.GetLocalizedString("Battle Preparation", "choose");
                _recruitDwarf = CreateChampionDwarf();
            } else {
                // A locked recruit is shown again unchanged with the Basic biome. Its stats text
                // is rebuilt by UpdateRecruitStatsText, because CreateDwarf does not run for it.
                _recruitDwarf = MainManager.Instance.lockedRecruits[buttonNumber];

                if (_recruitDwarf == null)
                {
                    _recruitDwarf = CreateDwarf();
                } else {
                    biome = MainManager.Biome.Basic;
                    UpdateRecruitStatsText(_recruitDwarf);
                }

                // Any dwarf with a Passive entry, whether a new veteran or a locked one, is
                // labelled "veteran".
                if (_recruitDwarf.items.ContainsKey("Passive"))
                {
                    buttonText.text = LocalizationManager.Instance.GetLocalizedString("Battle Preparation", "veteran");
                }
            }
            uIRecruit.UpdateDwarf(_recruitDwarf, bShiny);
            cardNameText.text = _recruitDwarf.name;
        }
        // Puts the tooltips back to the states saved before the rebuild, so rolling never leaves a
        // tooltip open or closed by accident.
        tooltipDwarf.SetActive(tooltipDwarfTemp);
        tooltipEnemy.SetActive(tooltipEnemyTemp);
        tooltipItem.SetActive(tooltipItemTemp);

        rerollButton.UpdateRerollCosts();
        uIManager.UpdateUI(true);
    }

    public void CheckHover()
    {
        uIRecruit.CheckHover();
        uIBuy.CheckHover();
    }

    public bool isEvent(SpecialEvent checkEvent) {
        return specialEvent == checkEvent;
    }

    /// <summary>
    /// Builds the treasure reward as rarity to count. It starts with 1 or 2 gems, since the int
    /// Range excludes 3, and one draw adds 3 below 0.01, 2 below 0.1 and 1 below 0.25. A start of 2
    /// and a draw of 0.05 gives 4 gems, and the total is always between 1 and 5.
    /// </summary>
    private Dictionary<string, int> GetTreasureMythril()
    {
        Dictionary<string, int> treasureMythril = new Dictionary<string, int>();
        int numGems = UnityEngine.Random.Range(1, 3);
        float random = UnityEngine.Random.Range(0f, 1f);
        if (random < 0.01f)
        {
            numGems += 1;
        }
        if (random < 0.1f)
        {
            numGems += 1;
        }
        if (random < 0.25f)
        {
            numGems += 1;
        }
        for (int i = 0; i < numGems; i++)
        {
            // Each gem takes the rarity of a random shop item for the current shop tier, so gem
            // rarities follow the shop's rarity odds.
            string rarity = ItemHelpers.Instance.GetRandomItemForShopTier((int)MainManager.Instance.shopTier, "random", false, true).rarity;
            if (treasureMythril.ContainsKey(rarity))
            {
                treasureMythril[rarity] = treasureMythril[rarity] + 1;
            }
            else
            {
                treasureMythril[rarity] = 1;
            }
        }
        return treasureMythril;
    }

    /// <summary>
    /// Builds the fixed champion for this slot: a preset stat block, name, look, champion passive
    /// and epic item set chosen by championId. It also sets specialCard to ShinyDwarf and writes
    /// the gold stats text.
    /// </summary>
    Dwarf CreateChampionDwarf()
    {
        Dwarf dwarf = null;
        specialCard = SpecialCard.ShinyDwarf;

        // Buttons 1 to 3 map to champions 0 to 2. Any other button number is outside the parallel
        // lists, and indexing them throws.
        int championId = buttonNumber - 1;

        Dictionary<MainStat, int> stats = new Dictionary<MainStat, int>() {
            { MainStat.Stamina, 50},
            { MainStat.Wisdom, 15},
            { MainStat.Intelligence, 15},
            { MainStat.Strength, 15},
            { MainStat.Dexterity, 15},
            { MainStat.Speed, 15},
            { MainStat.Weight, 150}
        };
        // Bonuses on top of the common base: champion 0 ends with 65 Stamina, 25 Strength and 250
        // Weight, champion 1 with 25 Wisdom and Intelligence, champion 2 with 30 Dexterity and 20
        // Speed.
        if (championId == 0) {
            stats[MainStat.Stamina] += 15;
            stats[MainStat.Strength] += 10;
            stats[MainStat.Weight] += 100;
        } else if (championId == 1) {
            stats[MainStat.Wisdom] += 10;
            stats[MainStat.Intelligence] += 10;
        } else if (championId == 2) {
            stats[MainStat.Dexterity] += 15;
            stats[MainStat.Speed] += 5;
        }

        string stat_start = UIHelpers.goldColorString;
        statsText.text = "";
        foreach (var stat in stats)
        {
            statsText.text += stat_start + LocalizationManager.Instance.GetLocalizedString("Classes and Stats", stat.Key.ToString()) + ": " + stats[stat.Key].ToString() + "</color>" + "\n";
        }

        string name = LocalizationManager.Instance.GetLocalizedString("Dwarves", DwarfDatabase.DwarfChampionNames[championId]);

        // -1 is the placeholder id; ButtonClick assigns the real id only when the champion is
        // picked.
        dwarf = new Dwarf(-1, _championBeardIDs[championId], name, stats);
        dwarf.bodyId = 2;
        dwarf.hairId = _championHairIDs[championId];
        List<DwarfColor> colors = new List<DwarfColor>() {DwarfColor.violet, DwarfColor.crimson, DwarfColor.blue};
        dwarf.dwarfColor = colors[championId];
        dwarf.items["Passive"] = ItemPassiveDatabase.Instance.GetChampionPassive(_championPassives[championId]);

        if (championId == 0) {
            dwarf.GiveItem(ItemHelpers.Instance.GetItem("Umbra Sentinel", "epic"));
            dwarf.GiveItem(ItemHelpers.Instance.GetItem("Umbra Flail", "epic"));
            dwarf.GiveItem(ItemHelpers.Instance.GetItem("Umbra Wings", "epic"));
            dwarf.GiveItem(ItemHelpers.Instance.GetItem("Umbra Visor", "epic"));
        } else if (championId == 1) {
            dwarf.GiveItem(ItemHelpers.Instance.GetItem("Dragon Staff", "epic"));
            dwarf.GiveItem(ItemHelpers.Instance.GetItem("Dragon Wings", "epic"));
            dwarf.GiveItem(ItemHelpers.Instance.GetItem("Dragon Gaze", "epic"));
        } else if (championId == 2) {
            dwarf.GiveItem(ItemHelpers.Instance.GetItem("Skybreaker", "epic"));
            dwarf.GiveItem(ItemHelpers.Instance.GetItem("Sky Wings", "epic"));
            dwarf.GiveItem(ItemHelpers.Instance.GetItem("Sky Visor", "epic"));
        }
        return dwarf;
    }

    /// <summary>
    /// Rolls a new recruit. Base stats are rolled first, then raised by boosts that grow more
    /// likely with level, and each stat line is coloured against the level's stat cap. A veteran
    /// roll can replace it all with high fixed-range stats, a passive and veteran gear. Finally, up
    /// to ten random shop items may be added.
    /// </summary>
    Dwarf CreateDwarf()
    {
        statsText.text = "";
        // The level is one less than MainManager.level, so the first level counts as 0 for boost
        // chance and stat cap.
        int level = (int)(MainManager.Instance.level - 1);
        // Int Range excludes the upper bound: Stamina 15 to 19, the four core stats 1 to 3, Speed
        // 5 to 12, Weight 8 to 10 before it is multiplied by ten.
        Dictionary<MainStat, int> stats = new Dictionary<MainStat, int>() {
            { MainStat.Stamina, UnityEngine.Random.Range(15, 20)},
            { MainStat.Wisdom, UnityEngine.Random.Range(1, 4)},
            { MainStat.Intelligence, UnityEngine.Random.Range(1, 4)},
            { MainStat.Strength, UnityEngine.Random.Range(1, 4)},
            { MainStat.Dexterity, UnityEngine.Random.Range(1, 4)},
            { MainStat.Speed, UnityEngine.Random.Range(5, 13)},
            { MainStat.Weight, UnityEngine.Random.Range(8, 11)}
        };

        //calculate boosts for dwarf stats
        float st_chance = 0.05f;
        // The boost chance rises toward 1.05 with level, then is capped: level 0 gives 0.05, and
        // level 50 gives 0.05 + (1 - 150/200) = 0.30. A 1% draw adds 0.75.
        st_chance += 1f - (150f / (150 + level));
        if (UnityEngine.Random.Range(0f, 1f) < 0.01f)
        {
            st_chance += 0.75f;
        }
        // The cap keeps at least a 10% miss on each boost. The tutorial turns boosts off
        // completely, and the later item draws too, since they use st_chance / 5.
        st_chance = Mathf.Min(0.90f, st_chance);
        if (MainManager.Instance.IsTutorial())
        {
            st_chance = 0f;
        }
        int levelToAdd = 0;
        int st_cap = 10;
        // The per-stat boost count grows by one for every 50 levels: level 120 gives 10 + 2 = 12
        // tries per stat.
        st_cap += Mathf.FloorToInt(level / 50f);

        // The loop runs over a copy of the keys, because stats is written inside it.
        foreach (var stat in new List<MainStat>(stats.Keys))
        {
            int numBoosts = st_cap;
            // Speed always gets 5 boost tries, whatever the level.
            if (stat == MainStat.Speed)
            {
                numBoosts = 5;
            }
            for (int j = 0; j < numBoosts; j++)
            {
                if (UnityEngine.Random.Range(0f, 1f) < st_chance)
                {
                    stats[stat] = stats[stat] + 1;
                    levelToAdd++;
                }
            }

            string stat_start = "<color=white>";
            // For the core stats, the colour compares against 90% of the cap. With a cap of 10,
            // values of 2 or less are red and 9 or more green.
            float statCap = st_cap * 0.9f;
            if (stats[stat] <= statCap - 7f)
            {
                stat_start = "<color=red>";
            }
            if (stats[stat] >= statCap)
            {
                stat_start = "<color=green>";
            }
            // Stamina uses a higher band around the same cap: with a cap of 10, red at 16 or less
            // and green at 24 or more.
            if (stat == MainStat.Stamina)
            {
                stat_start = "<color=white>";
                if (stats[stat] <= 7f + statCap)
                {
                    stat_start = "<color=red>";
                }
                if (stats[stat] >= 15f + statCap)
                {
                    stat_start = "<color=green>";
                }
            }
            if (stat == MainStat.Speed)
            {
                stat_start = "<color=white>";
                // Speed is capped at 14 before colouring. Weight is multiplied by ten after its
                // boosts, so 10 plus 3 boosts shows 130 and is neither red nor green.
                stats[stat] = Mathf.Min(14, stats[stat]);
                if (stats[stat] <= 7)
                {
                    stat_start = "<color=red>";
                }
                if (stats[stat] >= 12)
                {
                    stat_start = "<color=green>";
                }
            }
            if (stat == MainStat.Weight)
            {
                stat_start = "<color=white>";
                stats[stat] = stats[stat] * 10;
                if (stats[stat] <= 100)
                {
                    stat_start = "<color=red>";
                }
                if (stats[stat] >= 150)
                {
                    stat_start = "<color=green>";
                }
            }
            statsText.text += stat_start + LocalizationManager.Instance.GetLocalizedString("Classes and Stats", stat.ToString()) + ": " + stats[stat].ToString() + "</color>" + "\n";
        }

        // The female roll and the beard roll happen before the veteran check, so both stay part of
        // the draw order even when a veteran replaces the beard.
        bool bFemale = UnityEngine.Random.Range(0f, 1f) < FEMALE_CHANCE;
        int beardId = UnityEngine.Random.Range(0, 5);
        Dwarf dwarf = null;
        bool bHasItem = false;
        // Veteran chance: the base from MainManager, ten times that after a veteran reroll, and
        // forced to 1 when pity is available and the base is above zero. A zero base stays zero
        // even with pity.
        float veteranRerollChance = MainManager.Instance.GetVeteranChance();
        if (isVeteranReroll)
        {
            veteranRerollChance *= 10f;
            isVeteranReroll = false;
        }
        if (veteranRerollChance > 0f && MainManager.Instance.HasVeteranRerollPity())
            veteranRerollChance = 1f;
        // A veteran resets the pity and replaces every rolled stat. With a cap of 10, Stamina is
        // 50 to 59, the core stats 15 to 19, Speed 13 to 17 and Weight 180 to 270. The stats text
        // is rewritten in orange.
        if (UnityEngine.Random.Range(0f, 1f) < veteranRerollChance) // shiny champion dwarf
        {
            MainManager.Instance.ResetVeteranRerollPity();
            specialCard = SpecialCard.ShinyDwarf;
            stats[MainStat.Stamina] = 20 + st_cap + UnityEngine.Random.Range(20, 30);
            stats[MainStat.Wisdom] = 5 + st_cap + UnityEngine.Random.Range(0, 5);
            stats[MainStat.Intelligence] = 5 + st_cap + UnityEngine.Random.Range(0, 5);
            stats[MainStat.Strength] = 5 + st_cap + UnityEngine.Random.Range(0, 5);
            stats[MainStat.Dexterity] = 5 + st_cap + UnityEngine.Random.Range(0, 5);
            stats[MainStat.Speed] = 13 + UnityEngine.Random.Range(0, 5);
            stats[MainStat.Weight] = (8 + st_cap + UnityEngine.Random.Range(0, 10)) * 10;
            string stat_start = "<color=orange>";
            statsText.text = "";
            foreach (var stat in stats)
            {
                statsText.text += stat_start + LocalizationManager.Instance.GetLocalizedString("Classes and Stats", stat.Key.ToString()) + ": " + stats[stat.Key].ToString() + "</color>" + "\n";
            }
            // Marks the dwarf as already equipped for the extra item draws below; the flag goes
            // into GetRandomItemForShopTier as its third argument.
            bHasItem = true;

            // A veteran beard is redrawn from 0 to 2, replacing the first beard roll.
            beardId = UnityEngine.Random.Range(0, 3);
            dwarf = new Dwarf(-1, beardId, MainManager.Instance.GetDwarfVeteranName(bFemale), stats);
            dwarf.bodyId = 2;
            if (bFemale)
            {
                dwarf.hairId = UnityEngine.Random.Range(1, 3);
                dwarf.dwarfColor = DwarfColor.rose;
            }
            else
            {
                dwarf.hairId = UnityEngine.Random.Range(0, 5);
                List<DwarfColor> colors = new List<DwarfColor>() { DwarfColor.crimson, DwarfColor.violet, DwarfColor.blue };
                // Only the male colour pools get an extra option when the beard DLC is on.
                if (MainManager.Instance.IsBeardDLCEnabled())
                {
                    colors.Add(DwarfColor.white);
                }
                dwarf.dwarfColor = colors[UnityEngine.Random.Range(0, colors.Count)];
            }
            dwarf.items["Passive"] = ItemPassiveDatabase.Instance.GetRandomPassiveItem();
            dwarf.GiveItem(ItemHelpers.Instance.GetItem("Veteran Helmet", "normal"));
            dwarf.GiveItem(ItemHelpers.Instance.GetItem("Veteran Hammer", "normal"));
        } 
        else // normal dwarf
        {
            dwarf = new Dwarf(-1, beardId, MainManager.Instance.GetDwarfName(bFemale), stats);
            dwarf.bodyId = 1;
            if (bFemale){
                dwarf.hairId = UnityEngine.Random.Range(1, 3);
                dwarf.dwarfColor = DwarfColor.pink;
            }
            else{
                dwarf.hairId = UnityEngine.Random.Range(0, 5);
                List<DwarfColor> colors = new List<DwarfColor>() { DwarfColor.brown, DwarfColor.blonde, DwarfColor.black, DwarfColor.red, DwarfColor.grey };
                if (MainManager.Instance.IsBeardDLCEnabled())
                {
                    colors.Add(DwarfColor.green);
                }
                dwarf.dwarfColor = colors[UnityEngine.Random.Range(0, colors.Count)];
            }
            dwarf.GiveItem(ItemHelpers.Instance.GetItem("Recruit Helmet", "normal"));
            dwarf.GiveItem(ItemHelpers.Instance.GetItem("Recruit Spear", "normal"));
        }

        // Ten extra item tries, each at a fifth of the boost chance: with st_chance 0.30 each try
        // has a 6% chance.
        for (int i = 0; i < 10; i++)
        {
            if (UnityEngine.Random.Range(0f, 1f) < st_chance / 5)
            {
                Item item = ItemHelpers.Instance.GetRandomItemForShopTier((int)MainManager.Instance.shopTier, "random", bHasItem, true);
                // Helmets and shoulders are kept only when usable by all professions, and items
                // for any of the six listed professions are dropped.
                if ((item.type != "Helmet" && item.type != "Shoulders") || item.profession == Profession.All)
                {
                    if (item.profession != Profession.Paladin &&
                        item.profession != Profession.Warpriest &&
                        item.profession != Profession.Reaper &&
                        item.profession != Profession.Warlock &&
                        item.profession != Profession.Cannoneer &&
                        item.profession != Profession.Beastmaster) {
                        dwarf.GiveItem(item);
                    }
                }
            }
        }
        return dwarf;
    }

    /// <summary>
    /// Rebuilds the stats text for a locked recruit without changing its stats. It uses the same
    /// colour bands as CreateDwarf, but compares against values that are already final.
    /// </summary>
    private void UpdateRecruitStatsText(Dwarf dwarf) {
        int level = 0;
        level += 10;
        // The variable named level holds the stat cap, 10 plus one per 50 levels. It uses
        // MainManager.level directly, not level - 1 as CreateDwarf does.
        level += Mathf.FloorToInt((int)MainManager.Instance.level / 50f);
        
        Dictionary<MainStat, int> stats = dwarf.stats;

        var statList = new List<MainStat>(stats.Keys);

        statsText.text = "";

        // Dwarves with a non-null passive show every stat in orange, like a newly rolled veteran.
        if (dwarf.items.ContainsKey("Passive") && dwarf.items["Passive"] != null) {
            string stat_start = "<color=orange>";
            foreach (var stat in stats)
            {
                statsText.text += stat_start + LocalizationManager.Instance.GetLocalizedString("Classes and Stats", stat.Key.ToString()) + ": " + stats[stat.Key].ToString() + "</color>" + "\n";
            }
        } else {

            foreach (var stat in statList)
            {
                string stat_start = "<color=white>";
                float st_cap = level * 0.9f;
                if (stats[stat] <= st_cap - 7f)
                {
                    stat_start = "<color=red>";
                }
                if (stats[stat] >= st_cap)
                {
                    stat_start = "<color=green>";
                }
                if (stat == MainStat.Stamina)
                {
                    stat_start = "<color=white>";
                    if (stats[stat] <= 7f + st_cap)
                    {
                        stat_start = "<color=red>";
                    }
                    if (stats[stat] >= 15f + st_cap)
                    {
                        stat_start = "<color=green>";
                    }
                }
                if (stat == MainStat.Speed)
                {
                    stat_start = "<color=white>";
                    if (stats[stat] <= 7)
                    {
                        stat_start = "<color=red>";
                    }
                    if (stats[stat] >= 12)
                    {
                        stat_start = "<color=green>";
                    }
                }
                if (stat == MainStat.Weight)
                {
                    stat_start = "<color=white>";
                    if (stats[stat] <= 100)
                    {
                        stat_start = "<color=red>";
                    }
                    if (stats[stat] >= 150)
                    {
                        stat_start = "<color=green>";
                    }
                }
                statsText.text += stat_start + LocalizationManager.Instance.GetLocalizedString("Classes and Stats", stat.ToString()) + ": " + stats[stat].ToString() + "</color>" + "\n";
            }
        }
    }

    /// <summary>
    /// Builds a veteran with fixed stat ranges, a passive and veteran gear. Int Range excludes the
    /// upper bound, so Weight is 120 to 189 and Speed 12 to 16.
    /// </summary>
    Dwarf CreateShinyDwarf()
    {
        Dictionary<MainStat, int> stats = new Dictionary<MainStat, int>() {
            { MainStat.Stamina, UnityEngine.Random.Range(40, 50)},
            { MainStat.Wisdom, UnityEngine.Random.Range(10, 15)},
            { MainStat.Intelligence, UnityEngine.Random.Range(10, 15)},
            { MainStat.Strength, UnityEngine.Random.Range(10, 15)},
            { MainStat.Dexterity, UnityEngine.Random.Range(10, 15)},
            { MainStat.Speed, UnityEngine.Random.Range(12, 17)},
            { MainStat.Weight, UnityEngine.Random.Range(120, 190)}
        };
        // Beard ids come from a separate block, 101 to 109, or 151 to 153 for a female dwarf.
        int beardId = UnityEngine.Random.Range(101, 110);
        bool bFemale = UnityEngine.Random.Range(0f, 1f) < FEMALE_CHANCE;
        if (bFemale)
        {
            beardId = UnityEngine.Random.Range(151, 154);
        }

        Dwarf dwarf = new Dwarf(-1, beardId, MainManager.Instance.GetDwarfVeteranName(bFemale), stats);
        dwarf.bodyId = 2;
        dwarf.items["Passive"] = ItemPassiveDatabase.Instance.GetRandomPassiveItem();
        dwarf.GiveItem(ItemHelpers.Instance.GetItem("Veteran Helmet", "normal"));
        dwarf.GiveItem(ItemHelpers.Instance.GetItem("Veteran Hammer", "normal"));
        return dwarf;
    }

    /// <summary>
    /// Picks the orc for one enemy slot, where orcCounter counts down to 0 for the last slot. A
    /// random orc for the level and biome is chosen first. Chieftain, champion and elite rules can
    /// then replace it, and the elite rules apply last.
    /// </summary>
    Dwarf CreateOrc(int orcCounter, List<int> orcIdsPrimary, List<int> orcIdsSecondary)
    {
        int level = (int)MainManager.Instance.level;

        Dwarf dwarf = EnemyDatabase.Instance.GetRandomOrcForLevel(level, biome, orcIdsPrimary, orcIdsSecondary);

        // On a chieftain card, a counter listed in _rareOrcPosList gets a rare orc for the same
        // level and biome in place of the ordinary one.
        if (specialCard == SpecialCard.ChieftainOrc)
        {
            foreach(int orcPos in _rareOrcPosList)
            {
                if (orcCounter == orcPos) {
                    dwarf = EnemyDatabase.Instance.GetRandomRareOrcForLevelAndBiome(level, biome);
                    break;
                }
            }
        }
        else if (specialCard == SpecialCard.ChampionOrc)
        {
            // Champion cards fight at 120% of the level, rounded down, so level 50 becomes 60.
            int champLevel = Mathf.FloorToInt(level * 1.2f);
            switch (orcCounter)
            {
                case 2:
                case 1:
                {
                    dwarf = EnemyDatabase.Instance.GetRandomRareOrcForLevelAndBiome(champLevel, biome);
                    dwarf.name = "Bodyguard";
                    break;
                }
                case 0:
                {
                    // The champion type is drawn uniformly from all values of the ChampionOrc
                    // enum.
                    Array values = Enum.GetValues(typeof(EnemyDatabase.ChampionOrc));
                    int randomIndex = UnityEngine.Random.Range(0, values.Length);
                    EnemyDatabase.ChampionOrc championOrc = (EnemyDatabase.ChampionOrc)values.GetValue(randomIndex);
                    dwarf = EnemyDatabase.Instance.GetChampionOrcForLevel(champLevel, championOrc);
                    break;
                }
                default:
                    dwarf = EnemyDatabase.Instance.GetRandomOrcForLevel(champLevel, biome, orcIdsPrimary, orcIdsSecondary);
                    break;
            }
        }

        // On elite cards, the elite orc always takes counter 0 and overrides any earlier pick for
        // that slot.
        if (eliteLevel > 0 && orcCounter == 0) {
            dwarf = EnemyDatabase.Instance.GetEliteOrcForLevel(level);
        }

        // Counter 1 on elite cards: from level 100 on, levels that are multiples of 20 get a
        // reaper and those ending in 10 a warlock, so 120 gives a reaper, 130 a warlock and 125
        // keeps its earlier pick. Below 100 it is a random orc at 125% of the level, so 40 becomes
        // 50.
        if (eliteLevel > 0 && orcCounter == 1) {
            if (level >= 100)
            {
                if (level % 20 == 0)
                {
                    dwarf = EnemyDatabase.Instance.GetEliteOrcReaperForLevel(level);
                }
                else if ((level + 10) % 20 == 0)
                {
                    dwarf = EnemyDatabase.Instance.GetEliteOrcWarlockForLevel(level);
                }
            }
            else
            {
                dwarf = EnemyDatabase.Instance.GetRandomOrcForLevel((int)(level * 1.25f), biome, orcIdsPrimary, orcIdsSecondary);
            }
        }

        return dwarf;
    }

    /// <summary>
    /// Returns count distinct ints from [rangeMin, rangeMax) by drawing until enough different
    /// values are found. It throws when count is larger than the range. A count of zero or less
    /// returns an empty list without drawing.
    /// </summary>
    List<int> GetUniqueRandomNumbers(int rangeMin, int rangeMax, int count)
    {
        if (count > (rangeMax - rangeMin))
        {
            throw new ArgumentException("Count cannot be greater than the range.");
        }

        HashSet<int> uniqueNumbers = new HashSet<int>();

        // Duplicate draws are thrown away, so the number of Random calls changes with how often
        // values repeat.
        while (uniqueNumbers.Count < count)
        {
            int randomNumber = UnityEngine.Random.Range(rangeMin, rangeMax);
            uniqueNumbers.Add(randomNumber); // HashSet ensures uniqueness
        }

        return new List<int>(uniqueNumbers);
    }

    /// <summary>
    /// Only recruit and item cards have tooltips here; battle and next-biome cards do nothing.
    /// </summary>
    public void PopulateTooltip() {
        switch(cardType)
        {
            case CardType.Recruit:
                uIRecruit.PopulateTooltip();
                break;
            case CardType.Item:
                uIBuy.PopulateTooltip();
                break;
        }
    }

    public void HideTooltip()
    {
        switch (cardType)
        {
            case CardType.Recruit:
                uIRecruit.HideTooltip();
                break;
            case CardType.Item:
                uIBuy.HideTooltip();
                break;
        }
    }

    /// <summary>
    /// Links the enemy entries for controller navigation once per roll. RollEvent clears the guard
    /// each time it builds enemies.
    /// </summary>
    public void SetupEnemyNavigation() {

        if (_enemyNavigationFixed)
            return;

        _enemyNavigationFixed = true;

        // At most the first two entries get _enemyUpTarget as their up neighbour. With fewer
        // enemies only those that exist are linked.
        var uiCount = Math.Min(2, uIEnemys.Count);
        for (var i = 0; i < uiCount; i += 1)
            Utility.NavigationHelper.SetNavigation(uIEnemys[i], _enemyUpTarget, null, null, null);

        // After the up links, grid navigation is applied over the full enemy list.
        Utility.NavigationHelper.SetGridNavigation(uIEnemys, 2);
    }
}

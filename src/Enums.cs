using UnityEngine;

/// <summary>
/// Each member gets an implicit int from its position, from Strike = 0 to Medic = 31. Inserting or
/// reordering members shifts the number of every member after it. Unity stores enum fields by that
/// number, so saved data and inspector values would then point at different members.
/// </summary>
public enum BasicAttack {
    Strike,
    Scorch,
    Arrow,
    Fireball,
    Thunder,
    Frost,
    Mend,
    Rally,
    Redemption,
    Judge,
    Cull,
    Corvus,
    Blast,
    Slash,
    Bolt,
    Punch,
    Fists,
    FireStaff,
    EmberStaff,
    Bow,
    ThunderStaff,
    HolyStaff,
    Banner,
    Crossbow,
    Cannon,
    HolyHammer1,
    Sword,
    DarkStaff,
    IceStaff,
    Scythe,
    Spear,
    Medic
}
/// <summary>
/// Numbering is positional as well, from Stamina = 0 to AttackMana = 10. A new stat only keeps
/// existing stored values intact if it is added after AttackMana.
/// </summary>
public enum MainStat {
    Stamina, Wisdom, Strength, Intelligence, Dexterity, Weight, Speed, AttackMin, AttackMax, AttackSpeed, AttackMana
}

/// <summary>
/// The members are lowercase, so ToString gives text such as "brown". A case-sensitive Enum.Parse
/// accepts only that exact spelling.
/// </summary>
public enum DwarfColor {
    brown, blonde, red, grey, black, pink, crimson, violet, blue, rose, green, white
}

public enum AbilityTag {
    /// <summary>
    /// None is pinned to 0, so an unset field or default(AbilityTag) reads as None. The rest count
    /// up from 1, so Melee is 1 and Immune is 21. The three lowercase members such as parryChance
    /// keep that casing in ToString output.
    /// </summary>
    None = 0, Melee, Projectile, Channeling, Healing, Buff, Smite, Undodgeable, Unblockable, Bleeding, Frozen, Halting, Burning, Poisoned, Feared, Utility, TrueDamage, parryChance, dodgeChance, blockChance, Pinned, Immune
}

public enum DamageType {
    /// <summary>
    /// All is the first member and therefore the zero default. A DamageType field that is never
    /// assigned reads as All, not Physical.
    /// </summary>
    All, Physical, Poison, Thunder, Fire, Ice, Holy, Dark
}

/// <summary>
/// The flags attribute means combined values print as lists. For example, Right | Up is 1 + 4 = 5,
/// and ToString gives "Right, Up".
/// </summary>
[System.Serializable]
[System.Flags]
public enum EDirection {
    /// <summary>
    /// Each member owns one bit (1, 2, 4, 8), so (dir &amp; EDirection.Left) != 0 tests one
    /// direction whatever the other bits hold. A new member needs the next unused bit, 1 &lt;&lt;
    /// 4. No member is 0, so default(EDirection) means no direction and prints as "0".
    /// </summary>
    Right = 1 << 0,
    Left = 1 << 1,
    Up = 1 << 2,
    Down = 1 << 3,
}
/// <summary>
/// Numbering runs from battleGoldGained = 0 to ReviveEffect = 24. Because stored or serialized
/// values are these ints, new stats belong at the end.
/// </summary>
public enum OutOfCombatStat {
    battleGoldGained,
    battleExpGained,
    extraLootGained,
    extraStartGold,
    extraStartBattles,
    extraStartArtifact,
    veteranChanceIncrease,
    battleMythrilGained,
    forgeMythrilGained,
    tavernBeerGained,
    inheritanceTier,
    trasureChanceIncrease,
    chieftainChanceIncrease,
    potionChanceIncrease,
    TreasureHuntGoldGain,
    OfferingEffect,
    TreasureHuntPlunderChance,
    TreasureHuntShardGain,
    MineEffect,
    ItemEnhancementBoost,
    BrewCastAmount,
    TreasureHuntSpeed,
    ChallengeSpeed,
    ExperimentalFormationSpeed,
    ReviveEffect
}
/// <summary>
/// These are the keys for IPersistentEffects.GetRuneStat, which yields one float per member.
/// Numbering runs from martyrdomRestored = 0 to AdditionalMultiplierEffectiveness = 29.
/// ephemeralEchoValue (9) and EphemeralEcho (24) are separate members, as are elementalistValue
/// (10) and Elementalist (25), so code that looks up one does not get the other.
/// </summary>
public enum GlobalRuneStat {
    martyrdomRestored,
    chilledResistShred,
    absoluteZeroBonus,
    shatteringIceBonus,
    overcritValue,
    criticalThinkingValue,
    wayOfTheFistValue,
    crownOfThornsValue,
    thornwardChance,
    ephemeralEchoValue,
    elementalistValue,
    elementalEquilibriumChance,
    flowOfChiChance,
    frostfireChance,
    conductorChance,
    ThunderDotRuneValueIncrease,
    FireDotRuneValueIncrease,
    FreezeStackIncrease,
    Tier3HintValueBoost,
    Tier3RuneValueBoost,
    FullBarAndCrit,
    CritCooldownBoost,
    ColorCombo,
    HintDamageIncreaseOnPartyAttackDamage,
    EphemeralEcho,
    Elementalist,
    ShardBoostBasedOnBloodlust,
    RuneValueIncreaseBasedOnUptime,
    DamageDecreaseAndBuffEnhanceWithAttuned,
    AdditionalMultiplierEffectiveness
}
/// <summary>
/// Numbering runs from maxHealthRestored = 0 to OnUltimateHealingBarrierConversion = 19. The first
/// ten members are lowercase and the rest carry an OnUltimate prefix, and ToString keeps those
/// spellings.
/// </summary>
public enum OnUltimateStat {
    maxHealthRestored,
    shieldGrantedToLowestHealth,
    attackSpeedIncrease,
    critChanceIncrease,
    damageIncrease,
    defenseIncrease,
    chanceToToxicFlask,
    chanceToSmite,
    chanceToCleanse,
    chanceToSkull,
    OnUltimateChargeRecovery,
    OnUltimateDualAttackSpeedIncrease,
    OnUltimateDualDamageBoost,
    OnUltimatePatriotismAmplify,
    OnUltimatePoisonAmplify,
    OnUltimateBonusDispel,
    OnUltimateBarrierAmplify,
    OnUltimateLifeStealAmplify,
    OnUltimateChargeBoost,
    OnUltimateHealingBarrierConversion
}
/// <summary>
/// Each member's name is also its ToString text; for example, ACH_KILLS_ORCS_10 prints as
/// "ACH_KILLS_ORCS_10". Renaming a member therefore changes any string built from it, and
/// reordering changes its int value, from ACH_KILLS_ORCS_10 = 0 to ACH_ARKENSTONE = 57.
/// </summary>
public enum Achievement {
  ACH_KILLS_ORCS_10,
  ACH_KILLS_ORCS_100,
  ACH_KILLS_ORCS_500,
  ACH_KILLS_ORCS_1000,
  ACH_KILLS_ORCS_10000,
  ACH_FORGE_GOOD,
  ACH_FORGE_RARE,
  ACH_FORGE_EPIC,
  ACH_FORGE_LEGENDARY,
  ACH_FORGE_MYTHIC,
  ACH_SHOP_TIER_2,
  ACH_SHOP_TIER_5,
  ACH_SHOP_TIER_10,
  ACH_SHOP_TIER_15,
  ACH_SHOP_TIER_20,
  ACH_BATTLES_WON_10,
  ACH_BATTLES_WON_50,
  ACH_BATTLES_WON_100,
  ACH_BATTLES_WON_500,
  ACH_BATTLES_WON_1000,
  ACH_LOOT_5,
  ACH_LOOT_20,
  ACH_LOOT_100,
  ACH_LOOT_500,
  ACH_LOOT_1000,
  ACH_DEATHS_DWARVES_1,
  ACH_DEATHS_DWARVES_10,
  ACH_DEATHS_DWARVES_50,
  ACH_DEATHS_DWARVES_100,
  ACH_DEATHS_DWARVES_500,
  ACH_ELITE_DWARVES,
  ACH_BASIC_DRAGON_SLAYERS,
  ACH_ROGUELIKE,
  ACH_WARRIORS_NOT_TRADERS,
  ACH_ONE_TRICK_PONY,
  ACH_VICTORIOUS_I,
  ACH_VICTORIOUS_II,
  ACH_VICTORIOUS_III,
  ACH_VICTORIOUS_IV,
  ACH_VICTORIOUS_V,
  ACH_TROLLS_CLEAR,
  ACH_DRAGONS_CLEAR,
  ACH_NO_SHOPPING,
  ACH_RUNEMASTER,
  ACH_JACKPOT,
  ACH_PACIFIST,
  ACH_NURSING_HOME,
  ACH_GROWTH,
  ACH_HARD_TRAINING_I,
  ACH_HARD_TRAINING_II,
  ACH_HARD_TRAINING_III,
  ACH_HARD_TRAINING_IV,
  ACH_HARD_TRAINING_V,
  ACH_TREASURE_HUNTER,
  ACH_CHAMPION,
  ACH_SPIDERS_CLEAR,
  ACH_FORGE_DEMON_CLEAR,
 ACH_ARKENSTONE
}

/// <summary>
/// Dwarf is 0, so a Race field that is never assigned reads as Dwarf rather than as an enemy race.
/// </summary>
public enum Race {
    Dwarf, Orc, Troll, Dragon, Boar, Spider, Demon,
    Monster
}

/// <summary>
/// All is 0 and the default, and Knight starts at 1. LeaderboardData.professions uses these members
/// as dictionary keys, so renumbering them changes which key an int maps to.
/// </summary>
public enum Profession {
    All, Knight, Priest, Warrior, Mage, Thief, Archer, Supporter, Paladin, Warpriest, Reaper, Warlock, Cannoneer, Beastmaster
}
/// <summary>
/// These are const strings, so their text is copied into each using site at compile time. Code
/// built in another assembly keeps the old text until it is rebuilt. Unlike enum members, their
/// order here carries no meaning.
/// </summary>
public static class GPGSIds {
	public const string achievement_grandmaster_trader = "YOUR_ACHIEVEMENT_ID_GRANDMASTER_TRADER";
	public const string achievement_grandmaster_orc_hunter = "YOUR_ACHIEVEMENT_ID_GRANDMASTER_ORC_HUNTER";
	public const string achievement_i_hate_shopping = "YOUR_ACHIEVEMENT_ID_I_HATE_SHOPPING";
	public const string leaderboard_glory = "YOUR_LEADERBOARD_ID_GLORY";
	public const string achievement_champion_of_champions = "YOUR_ACHIEVEMENT_ID_CHAMPION_OF_CHAMPIONS";
	public const string achievement_we_are_warriors_not_traders = "YOUR_ACHIEVEMENT_ID_WE_ARE_WARRIORS_NOT_TRADERS";
	public const string achievement_for_the_forge = "YOUR_ACHIEVEMENT_ID_FOR_THE_FORGE";
	public const string achievement_treasure_hunter = "YOUR_ACHIEVEMENT_ID_TREASURE_HUNTER";
	public const string achievement_pest_control = "YOUR_ACHIEVEMENT_ID_PEST_CONTROL";
	public const string achievement_runemaster = "YOUR_ACHIEVEMENT_ID_RUNEMASTER";
	public const string achievement_victorious_iii = "YOUR_ACHIEVEMENT_ID_VICTORIOUS_III";
	public const string achievement_who_are_you_calling_short = "YOUR_ACHIEVEMENT_ID_WHO_ARE_YOU_CALLING_SHORT";
	public const string achievement_hard_training_v = "YOUR_ACHIEVEMENT_ID_HARD_TRAINING_V";
	public const string achievement_decimated = "YOUR_ACHIEVEMENT_ID_DECIMATED";
	public const string leaderboard_challenge = "YOUR_LEADERBOARD_ID_CHALLENGE";
	public const string achievement_expert_smith = "YOUR_ACHIEVEMENT_ID_EXPERT_SMITH";
	public const string achievement_novice_smith = "YOUR_ACHIEVEMENT_ID_NOVICE_SMITH";
	public const string achievement_nursing_home = "YOUR_ACHIEVEMENT_ID_NURSING_HOME";
	public const string achievement_master_trader = "YOUR_ACHIEVEMENT_ID_MASTER_TRADER";
	public const string achievement_apprentice_warlord = "YOUR_ACHIEVEMENT_ID_APPRENTICE_WARLORD";
	public const string achievement_hard_training_i = "YOUR_ACHIEVEMENT_ID_HARD_TRAINING_I";
	public const string achievement_victorious_i = "YOUR_ACHIEVEMENT_ID_VICTORIOUS_I";
	public const string achievement_victorious_v = "YOUR_ACHIEVEMENT_ID_VICTORIOUS_V";
	public const string achievement_apprentice_plunderer = "YOUR_ACHIEVEMENT_ID_APPRENTICE_PLUNDERER";
	public const string leaderboard_death = "YOUR_LEADERBOARD_ID_DEATH";
	public const string achievement_roguelite_more_like_roguelike = "YOUR_ACHIEVEMENT_ID_ROGUELITE_MORE_LIKE_ROGUELIKE";
	public const string achievement_dragon_slayers = "YOUR_ACHIEVEMENT_ID_DRAGON_SLAYERS";
	public const string achievement_apprentice_orc_hunter = "YOUR_ACHIEVEMENT_ID_APPRENTICE_ORC_HUNTER";
	public const string achievement_hard_training_iv = "YOUR_ACHIEVEMENT_ID_HARD_TRAINING_IV";
	public const string achievement_expert_warlord = "YOUR_ACHIEVEMENT_ID_EXPERT_WARLORD";
	public const string achievement_desolation = "YOUR_ACHIEVEMENT_ID_DESOLATION";
	public const string achievement_apprentice_trader = "YOUR_ACHIEVEMENT_ID_APPRENTICE_TRADER";
	public const string achievement_master_smith = "YOUR_ACHIEVEMENT_ID_MASTER_SMITH";
	public const string achievement_basic_dragon_slayers = "YOUR_ACHIEVEMENT_ID_BASIC_DRAGON_SLAYERS";
	public const string leaderboard_eternal_glory = "YOUR_LEADERBOARD_ID_ETERNAL_GLORY";
	public const string achievement_apprentice_smith = "YOUR_ACHIEVEMENT_ID_APPRENTICE_SMITH";
	public const string achievement_hard_training_ii = "YOUR_ACHIEVEMENT_ID_HARD_TRAINING_II";
	public const string leaderboard_loot = "YOUR_LEADERBOARD_ID_LOOT";
	public const string achievement_onetrick_pony = "YOUR_ACHIEVEMENT_ID_ONETRICK_PONY";
	public const string achievement_jackpot = "YOUR_ACHIEVEMENT_ID_JACKPOT";
	public const string achievement_welcome_to_dying = "YOUR_ACHIEVEMENT_ID_WELCOME_TO_DYING";
	public const string achievement_master_plunderer = "YOUR_ACHIEVEMENT_ID_MASTER_PLUNDERER";
	public const string achievement_pacifist = "YOUR_ACHIEVEMENT_ID_PACIFIST";
	public const string achievement_hard_training_iii = "YOUR_ACHIEVEMENT_ID_HARD_TRAINING_III";
	public const string achievement_grandmaster_smith = "YOUR_ACHIEVEMENT_ID_GRANDMASTER_SMITH";
	public const string achievement_elite_dwarves = "YOUR_ACHIEVEMENT_ID_ELITE_DWARVES";
	public const string achievement_novice_warlord = "YOUR_ACHIEVEMENT_ID_NOVICE_WARLORD";
	public const string achievement_a_dark_day = "YOUR_ACHIEVEMENT_ID_A_DARK_DAY";
	public const string achievement_a_darker_day = "YOUR_ACHIEVEMENT_ID_A_DARKER_DAY";
	public const string achievement_novice_orc_hunter = "YOUR_ACHIEVEMENT_ID_NOVICE_ORC_HUNTER";
	public const string achievement_grandmaster_plunderer = "YOUR_ACHIEVEMENT_ID_GRANDMASTER_PLUNDERER";
	public const string achievement_expert_plunderer = "YOUR_ACHIEVEMENT_ID_EXPERT_PLUNDERER";
	public const string achievement_growth = "YOUR_ACHIEVEMENT_ID_GROWTH";
	public const string achievement_master_orc_hunter = "YOUR_ACHIEVEMENT_ID_MASTER_ORC_HUNTER";
	public const string achievement_grandmaster_warlord = "YOUR_ACHIEVEMENT_ID_GRANDMASTER_WARLORD";
	public const string achievement_novice_trader = "YOUR_ACHIEVEMENT_ID_NOVICE_TRADER";
	public const string achievement_victorious_iv = "YOUR_ACHIEVEMENT_ID_VICTORIOUS_IV";
	public const string achievement_victorious_ii = "YOUR_ACHIEVEMENT_ID_VICTORIOUS_II";
	public const string leaderboard_eternal_death = "YOUR_LEADERBOARD_ID_ETERNAL_DEATH";
	public const string achievement_expert_orc_hunter = "YOUR_ACHIEVEMENT_ID_EXPERT_ORC_HUNTER";
	public const string achievement_novice_plunderer = "YOUR_ACHIEVEMENT_ID_NOVICE_PLUNDERER";
	public const string achievement_expert_trader = "YOUR_ACHIEVEMENT_ID_EXPERT_TRADER";
	public const string achievement_master_warlord = "YOUR_ACHIEVEMENT_ID_MASTER_WARLORD";
	public const string achievement_the_final_quest = "YOUR_ACHIEVEMENT_ID_THE_FINAL_QUEST";
	public const string leaderboard_eternal_loot = "YOUR_LEADERBOARD_ID_ETERNAL_LOOT";
}
/// <summary>
/// This is a value type, so passing or returning it copies all four fields, and changes made to a
/// copy do not reach the caller's report. The default value has every flag false and damageAmount
/// at 0.
/// </summary>
public struct DamageReport
{
    public bool gotKilled;
    public bool isCrit;
    public bool gotExecuted;
    public float damageAmount;
}
/// <summary>
/// Invalid is 0, so a field that is never assigned reads as Invalid rather than as any of the other
/// options, and BattleCards starts at 1.
/// </summary>
public enum NavigationOption
{
    Invalid,
    BattleCards,
    ItemCards,
    RecruitCards,
    Menu,
    Formation,
    Forge,
    Tavern,
    Raid,
    Runes,
    Inventory,
    Storage,
    CardDecks
}
/// <summary>
/// The struct is copied on assignment, but formations and professions are Dictionary references.
/// Copies therefore share one dictionary, and an edit made through one copy is seen through all of
/// them. Both dictionaries are null until assigned, and the int fields default to 0.
/// </summary>
public struct LeaderboardData {
    public string username;
    public int rank;
    public int score;
    public bool isAlive;
    public int totalBattleTime;
    public int wyvernHatchlingColorInt;
    public System.Collections.Generic.Dictionary<ClanHelpers.Formation, int> formations;
    public System.Collections.Generic.Dictionary<Profession, int> professions;
}

/// <summary>
/// The interface carries no data, only two notifications, and nothing here forces
/// SignalDetailsClosed to follow SignalDetailsClicked.
/// </summary>
public interface ISignalInventory
{
    void SignalDetailsClicked();
    void SignalDetailsClosed();
}
/// <summary>
/// Unknown is 0, so an unassigned platform field reads as Unknown rather than as any real platform.
/// </summary>
public enum EPlatform
{
    Unknown,
    Windows,
    Mac,
    Linux,
    Switch,
    Android,
    Ios
}
/// <summary>
/// NavigationButtonClicked takes a plain int rather than the button or a NavigationOption. The
/// caller and the implementer must agree on what each number means, and the compiler cannot check
/// that agreement.
/// </summary>
public interface INavigationPanel
{
    void RegisterNavigationButton(GenericNavigationButton navigationButton);
    void NavigationButtonClicked(int navigationButtonName);
}

public interface IFindable
{
    int SceneId();
}

/// <summary>
/// The members fall into three groups. Signals report a crit heal, an ultimate or a debuff. Attack
/// hooks take a DamageAndEffectContainer and return nothing, so any effect they produce must go
/// into that container or other state. Battle-start and death calls each take one DwarfCombat. Two
/// queries round it out.
/// </summary>
public interface IPersistentEffects {
    void SignalCritHeal(DwarfCombat healer, DwarfCombat target);
    void SignalUltimateUse(DwarfCombat dwarfCombat);
    /// <summary>
    /// The melee hook also receives a BodyAnimation.AttackType, while the ranged hook gets only the
    /// container. The same effect may need separate handling in each hook.
    /// </summary>
    void AddMeleeAttackEffects(DamageAndEffectContainer attackEffects, BodyAnimation.AttackType attackType);
    void AddRangedAttackEffects(DamageAndEffectContainer attackEffects);
    void SignalDebuffApplied(DwarfCombat dwarfCombat, StatusHandler.Debuff debuff);
    void ApplyDeathEffects(DwarfCombat dwarfCombat);
    /// <summary>
    /// Special runes are looked up by a string name, so the compiler cannot check the name. By
    /// contrast, GetRuneStat on the next line takes a GlobalRuneStat key that the compiler does
    /// check.
    /// </summary>
    bool HasSpecialRune(string name);
    float GetRuneStat(GlobalRuneStat stat);
    /// <summary>
    /// Unlike the melee and ranged hooks, this one is also given the DwarfCombat target, so effects
    /// added here can depend on who is hit.
    /// </summary>
    void ExtraEffectsForBasicAttacks(DamageAndEffectContainer attackEffects, DwarfCombat target);
    void ApplyOnBattleStartEffects(DwarfCombat dwarfCombat);
}

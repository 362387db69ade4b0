using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

/// <summary>
/// Rules for a single dwarf (or any fighter built from Dwarf data): its total main stats, its
/// secondary stats, damage numbers, experience and growth, equipment queries and the text shown in
/// tooltips and ability panels. Persistent singleton created by the game's start.
/// </summary>
public class DwarfHelpers : MonoBehaviour
{
    public static DwarfHelpers Instance;

    // Secondary stats whose values are percents (shown with a % sign).
    public static readonly List<SecondaryStat> SECONDARY_STATS_IN_PERCENTAGE = new List<SecondaryStat>
    {
        SecondaryStat.armorPenetration, SecondaryStat.attackSpeed, SecondaryStat.attackUpOnSpawn, SecondaryStat.battleruneChanceIncrease,
        SecondaryStat.bleedDoT, SecondaryStat.blockChance, SecondaryStat.buffDuration, SecondaryStat.burnDamage,
        SecondaryStat.chanceToBleed, SecondaryStat.chanceToBurn, SecondaryStat.chanceToBurnMeleeAttacker, SecondaryStat.chanceToChill,
        SecondaryStat.chanceToDice, SecondaryStat.chanceToFear, SecondaryStat.chanceToFracture, SecondaryStat.chanceToFreeze,
        SecondaryStat.chanceToFreezeMeleeAttacker, SecondaryStat.chanceToHolyExplosion, SecondaryStat.chanceToInspire, SecondaryStat.chanceToPoison,
        SecondaryStat.chanceToRemoveArrow, SecondaryStat.chanceToRemoveDebuff, SecondaryStat.chanceToShock, SecondaryStat.chanceToShockMeleeAttacker,
        SecondaryStat.chanceToStealMana, SecondaryStat.critChance, SecondaryStat.critDamage, SecondaryStat.damageAgainstBleeding,
        SecondaryStat.damageAgainstChilled, SecondaryStat.damageAgainstPoison, SecondaryStat.damageIncrease, SecondaryStat.damageIncreasePerDebuff,
        SecondaryStat.damageReduction, SecondaryStat.darkDamageAgainstFear, SecondaryStat.debuffDuration, SecondaryStat.dodgeChance,
        SecondaryStat.fatalityOnBleed, SecondaryStat.fatalityOnBurn, SecondaryStat.fatalityOnFreeze, SecondaryStat.fatalityOnPoison,
        SecondaryStat.fatalityOnShock, SecondaryStat.fearDoT, SecondaryStat.fireDamageAgainstFrozen, SecondaryStat.healAllyIncrease,
        SecondaryStat.healIncrease, SecondaryStat.healReceivedIncrease, SecondaryStat.healSelfIncrease, SecondaryStat.increasedBurnDuration,
        SecondaryStat.lifeSteal, SecondaryStat.magicPenetration, SecondaryStat.manaCostReduction, SecondaryStat.parryChance,
        SecondaryStat.poisonDamage, SecondaryStat.reduceDebuffResistChance, SecondaryStat.reflectBlockedDamage, SecondaryStat.resistFire,
        SecondaryStat.resistIce, SecondaryStat.resistNormal, SecondaryStat.resistPoison, SecondaryStat.resistThunder,
        SecondaryStat.secondArrowDamage, SecondaryStat.shieldOnBurning, SecondaryStat.shieldOnFrozen, SecondaryStat.shieldOnShocked,
        SecondaryStat.shieldOnSpawn, SecondaryStat.thornDamage, SecondaryStat.thunderDamageAgainstShocked,
        SecondaryStat.AbilityCooldownReduction, SecondaryStat.AllDamageDealt, SecondaryStat.AllOwnBuffsAmplified, SecondaryStat.AttackSpeed,
        SecondaryStat.BarrierMagnitudeIncrease, SecondaryStat.BuffEnhancementBonus, SecondaryStat.ChanceToRecoverOnHit, SecondaryStat.DamageMitigation,
        SecondaryStat.DarknessIncrease, SecondaryStat.DarknessPartyDamageBoost, SecondaryStat.DebuffEffectivenessIncrease, SecondaryStat.EnemyCurseIncreaseChance,
        SecondaryStat.FireDamageDealtFlatIncrease, SecondaryStat.ForcefieldEnergyBonus, SecondaryStat.FreezeMitigation, SecondaryStat.HealingShieldEffectivenessIncrease,
        SecondaryStat.HintCooldownReduction, SecondaryStat.HungerDurationIncrease, SecondaryStat.HungerEffectIncrease, SecondaryStat.IceDamageDealtFlatIncrease,
        SecondaryStat.LightningRefueledEffectiveness, SecondaryStat.MagicalFireMitigation, SecondaryStat.MagicalIceMitigation, SecondaryStat.MagicalThunderMitigation,
        SecondaryStat.MoonBlessingBonus, SecondaryStat.NormalHitAmplifier, SecondaryStat.OnAfflictionDeathFireDamageDealt, SecondaryStat.OnAfflictionDeathIceDamageDealt,
        SecondaryStat.OnAfflictionDeathPhysicalDamageDealt, SecondaryStat.OnAfflictionDeathPoisonDamageDealt, SecondaryStat.OnAfflictionDeathThunderDamageDealt, SecondaryStat.PartyHealth,
        SecondaryStat.PatriotismBonus, SecondaryStat.PenanceBonus, SecondaryStat.ReactiveShieldTriggerCooldownReduction, SecondaryStat.RelianceDamageDecrease,
        SecondaryStat.RelianceEffectIncrease, SecondaryStat.SeasonedWeaponProficiencyBonus, SecondaryStat.ShieldMagnitudeIncrease, SecondaryStat.ThunderDamageDealtFlatIncrease,
        SecondaryStat.WarCrySacrificeBonus, SecondaryStat.WrathEffects
    };

    // Every secondary stat a rune can grant; secondArrowNumber is left out because the rune circle
    // derives it from secondArrowDamage.
    public static readonly List<SecondaryStat> SECONDARY_STATS_TO_DISPLAY_RUNES =
        ((SecondaryStat[])Enum.GetValues(typeof(SecondaryStat))).Where(s => s != SecondaryStat.secondArrowNumber).ToList();

    // The stats a dwarf gets from its equipment, explained in the guide.
    public static readonly List<SecondaryStat> SECONDARY_STATS_WITH_DESCRIPTION = new List<SecondaryStat>
    {
        SecondaryStat.attackSpeed, SecondaryStat.critChance, SecondaryStat.critDamage, SecondaryStat.damageIncrease,
        SecondaryStat.damageReduction, SecondaryStat.blockChance, SecondaryStat.dodgeChance, SecondaryStat.parryChance,
        SecondaryStat.lifeSteal, SecondaryStat.lifeRegen, SecondaryStat.manaRegen, SecondaryStat.manaCostReduction,
        SecondaryStat.healIncrease, SecondaryStat.healReceivedIncrease, SecondaryStat.armorPenetration, SecondaryStat.magicPenetration,
        SecondaryStat.resistNormal, SecondaryStat.resistFire, SecondaryStat.resistIce, SecondaryStat.resistThunder,
        SecondaryStat.resistPoison, SecondaryStat.thornDamage, SecondaryStat.reflectBlockedDamage, SecondaryStat.reduceDebuffResistChance
    };

    // The status effects with an icon in the status effect panel (PanelStatusEffects).
    public static readonly List<string> ALL_STATUS_EFFECTS = new List<string>
    {
        "Bleeding", "Burning", "Frozen", "Chilled", "Shocked", "Feared", "Poisoned",
        "Drunk", "Inspired", "Immune", "Silenced", "Pinned", "Fractured"
    };

    // The data gives no number for these; the values are this class's own.
    private const int HEALTH_PER_STAMINA = 10;
    private const int BASE_CRIT_CHANCE = 5;
    private const int BASE_CRIT_DAMAGE = 150;
    private const int BASE_MANA_REGEN = 10;
    private const int UNARMED_ATTACK_SPEED = 100;
    private const int EXP_PERCENT_PER_POTION = 10;
    private static readonly int[] HARD_TRAINING_LEVELS = { 10, 25, 50, 75, 100 };
    private static readonly Achievement[] HARD_TRAINING_ACHIEVEMENTS =
    {
        Achievement.ACH_HARD_TRAINING_I, Achievement.ACH_HARD_TRAINING_II, Achievement.ACH_HARD_TRAINING_III,
        Achievement.ACH_HARD_TRAINING_IV, Achievement.ACH_HARD_TRAINING_V
    };

    private static readonly MainStat[] BASE_STATS =
        { MainStat.Stamina, MainStat.Wisdom, MainStat.Strength, MainStat.Intelligence, MainStat.Dexterity, MainStat.Speed, MainStat.Weight };
    private static readonly MainStat[] COMBAT_STATS =
        { MainStat.Stamina, MainStat.Wisdom, MainStat.Strength, MainStat.Intelligence, MainStat.Dexterity };
    private static readonly string[] EQUIPMENT_SLOTS =
        { "WeaponMainhand", "WeaponOffhand", "Helmet", "Shoulders", "Shield", "Artifact1", "Artifact2" };
    private static readonly string[] WEAPON_SLOTS = { "WeaponMainhand", "Shield", "WeaponOffhand" };
    private static readonly string[] ARTIFACT_SLOTS = { "Artifact1", "Artifact2" };
    private static readonly string[] HEAL_ATTACKS = { "Mend", "Rally" };

    // Equipment passives that are a chance or share of a secondary stat, valued by the passive.
    private static readonly Dictionary<string, SecondaryStat> PASSIVE_STATS = new Dictionary<string, SecondaryStat>
    {
        { "Bleeding Blade", SecondaryStat.chanceToBleed }, { "Poison Blade", SecondaryStat.chanceToPoison },
        { "Burning Blade", SecondaryStat.chanceToBurn }, { "Frost Blade", SecondaryStat.chanceToFreeze },
        { "Static Blade", SecondaryStat.chanceToShock }, { "Mana Blade", SecondaryStat.chanceToStealMana },
        { "Fire Arrows", SecondaryStat.chanceToBurn }, { "Ice Arrows", SecondaryStat.chanceToFreeze },
        { "Poison Arrows", SecondaryStat.chanceToPoison }, { "Thorns", SecondaryStat.thornDamage },
        { "Retribution", SecondaryStat.reflectBlockedDamage }, { "Epiphany", SecondaryStat.chanceToHolyExplosion }
    };

    // Status effects caused by equipment passives and cannon shells.
    private static readonly Dictionary<string, string> PASSIVE_STATUS_EFFECTS = new Dictionary<string, string>
    {
        { "Bleeding Blade", "Bleeding" }, { "Poison Blade", "Poisoned" }, { "Burning Blade", "Burning" },
        { "Frost Blade", "Frozen" }, { "Static Blade", "Shocked" }, { "Fire Arrows", "Burning" },
        { "Ice Arrows", "Frozen" }, { "Poison Arrows", "Poisoned" }
    };
    private static readonly Dictionary<CannonballBehaviour.Shell, string> SHELL_STATUS_EFFECTS = new Dictionary<CannonballBehaviour.Shell, string>
    {
        { CannonballBehaviour.Shell.Corrosive, "Poisoned" }, { CannonballBehaviour.Shell.Disruptor, "Silenced" },
        { CannonballBehaviour.Shell.Galvanic, "Shocked" }, { CannonballBehaviour.Shell.Incendiary, "Burning" },
        { CannonballBehaviour.Shell.Shattering, "Fractured" }, { CannonballBehaviour.Shell.Shrapnel, "Bleeding" },
        { CannonballBehaviour.Shell.Subzero, "Frozen" }
    };

    // Status effects an ultimate applies by itself, and those an item set adds to it.
    private static readonly Dictionary<string, string> ULTIMATE_STATUS_EFFECTS = new Dictionary<string, string>
    {
        { "Execute", "Bleeding" }, { "Axe Throw", "Bleeding" }, { "Phoenix", "Burning" }, { "Eruption", "Burning" },
        { "Pyromaniac", "Burning" }, { "Avatar of Fire", "Burning" }, { "Meteor Strike", "Burning" },
        { "Avalanche", "Frozen" }, { "Blizzard", "Frozen" }, { "Gas Grenade", "Poisoned" }, { "Nightmare", "Feared" },
        { "Terrify", "Feared" }, { "Thunderstorm", "Shocked" }, { "Kugelblitz", "Shocked" }, { "Thunderwave", "Shocked" },
        { "Thundering Shuriken", "Shocked" }, { "Staggering Shot", "Pinned" }, { "Nightfall", "Chilled" }
    };
    private static readonly Dictionary<string, string> SET_ULTIMATE_STATUS_EFFECTS = new Dictionary<string, string>
    {
        { "Frost Set", "Chilled" }, { "Serpent Set", "Poisoned" }
    };

    // The main stat used for the formula text of a basic attack shown without a dwarf.
    private static readonly Dictionary<string, MainStat> ATTACK_FORMULA_STAT = new Dictionary<string, MainStat>
    {
        { "Strike", MainStat.Strength }, { "Punch", MainStat.Strength }, { "Slash", MainStat.Strength },
        { "Redemption", MainStat.Strength }, { "Judge", MainStat.Strength }, { "Cull", MainStat.Strength },
        { "Arrow", MainStat.Dexterity }, { "Bolt", MainStat.Dexterity }, { "Blast", MainStat.Dexterity },
        { "Fireball", MainStat.Intelligence }, { "Scorch", MainStat.Intelligence }, { "Thunder", MainStat.Intelligence },
        { "Frost", MainStat.Intelligence }, { "Corvus", MainStat.Intelligence }, { "Mend", MainStat.Wisdom }, { "Rally", MainStat.Wisdom }
    };

    /// <summary>
    /// How an ultimate's numbers are made. Weapon: the basic attack range times the multiplier.
    /// Damage/Heal: one value, the stat times the multiplier. Duration: hundredths of a second,
    /// 500 plus Wisdom. None: no numbers (combat falls back to the basic attack).
    /// Targets: base count plus one per 'targetPer' points of 'targetStat' (0 = fixed).
    /// </summary>
    private enum UltimateKind { None, Weapon, Damage, Heal, Duration }

    private class UltimateRule
    {
        public UltimateKind kind;
        public float multiplier;
        public MainStat stat;
        public int targets;
        public MainStat targetStat;
        public int targetPer;

        public UltimateRule(UltimateKind kind, float multiplier = 0f, MainStat stat = MainStat.Strength, int targets = 0, MainStat targetStat = MainStat.Strength, int targetPer = 0)
        {
            this.kind = kind;
            this.multiplier = multiplier;
            this.stat = stat;
            this.targets = targets;
            this.targetStat = targetStat;
            this.targetPer = targetPer;
        }
    }

    private static readonly Dictionary<string, UltimateRule> ULTIMATE_RULES = new Dictionary<string, UltimateRule>
    {
        { "Execute", new UltimateRule(UltimateKind.Weapon, 1.5f) },
        { "Shatter", new UltimateRule(UltimateKind.Weapon, 1.5f) },
        { "Arrowgance", new UltimateRule(UltimateKind.None, 0f, MainStat.Dexterity, 7) },
        { "Phoenix", new UltimateRule(UltimateKind.Damage, 2f, MainStat.Intelligence, 3, MainStat.Intelligence, 50) },
        { "Inspire", new UltimateRule(UltimateKind.Duration) },
        { "Dancing Dagger", new UltimateRule(UltimateKind.Weapon, 2f) },
        { "Healing Rain", new UltimateRule(UltimateKind.Heal, 3f, MainStat.Wisdom, 2, MainStat.Wisdom, 50) },
        { "Stossgebet", new UltimateRule(UltimateKind.Heal, 2f, MainStat.Wisdom) },
        { "Piercing Arrow", new UltimateRule(UltimateKind.Weapon, 2f, MainStat.Dexterity, 3, MainStat.Dexterity, 50) },
        { "Axe Throw", new UltimateRule(UltimateKind.Weapon, 1.5f, MainStat.Strength, 1, MainStat.Strength, 50) },
        { "Thunderstorm", new UltimateRule(UltimateKind.Damage, 1.5f, MainStat.Intelligence, 3, MainStat.Intelligence, 25) },
        { "Eruption", new UltimateRule(UltimateKind.Damage, 2f, MainStat.Intelligence) },
        { "Bloodseeker", new UltimateRule(UltimateKind.Weapon, 1.5f) },
        { "Avalanche", new UltimateRule(UltimateKind.Damage, 1f, MainStat.Intelligence, 5) },
        { "Guardian", new UltimateRule(UltimateKind.Heal, 3f, MainStat.Wisdom) },
        { "Pyromaniac", new UltimateRule(UltimateKind.Damage, 1.5f, MainStat.Intelligence) },
        { "Avatar of Fire", new UltimateRule(UltimateKind.Damage, 1f, MainStat.Intelligence) },
        { "Staggering Shot", new UltimateRule(UltimateKind.Weapon, 2f) },
        { "Harvest", new UltimateRule(UltimateKind.Weapon, 1.5f) },
        { "Nightmare", new UltimateRule(UltimateKind.Damage, 0.5f, MainStat.Intelligence) },
        { "Gas Grenade", new UltimateRule(UltimateKind.Damage, 2f, MainStat.Dexterity) },
        { "Encouragement", new UltimateRule(UltimateKind.Duration) },
        { "Last Stand", new UltimateRule(UltimateKind.Duration) },
        { "Meteor Strike", new UltimateRule(UltimateKind.Damage, 1.5f, MainStat.Intelligence, 3, MainStat.Intelligence, 50) },
        { "Void Slash", new UltimateRule(UltimateKind.Weapon, 2f) },
        { "Call of the Rimu", new UltimateRule(UltimateKind.Heal, 1f, MainStat.Wisdom, 3, MainStat.Wisdom, 50) },
        { "Blizzard", new UltimateRule(UltimateKind.Damage, 1f, MainStat.Intelligence, 5, MainStat.Intelligence, 50) },
        { "Chakram Throw", new UltimateRule(UltimateKind.Weapon, 1.5f) },
        { "Kugelblitz", new UltimateRule(UltimateKind.Damage, 1.5f, MainStat.Intelligence, 3, MainStat.Intelligence, 50) },
        { "Chain Heal", new UltimateRule(UltimateKind.Heal, 2f, MainStat.Wisdom, 3, MainStat.Wisdom, 50) },
        { "Summon Boar", new UltimateRule(UltimateKind.None, 0f, MainStat.Stamina, 1, MainStat.Stamina, 100) },
        { "Iron Storm", new UltimateRule(UltimateKind.Weapon, 1f, MainStat.Dexterity, 5, MainStat.Dexterity, 50) },
        { "Command: Charge", new UltimateRule(UltimateKind.Duration) },
        { "Thundering Shuriken", new UltimateRule(UltimateKind.Weapon, 1f, MainStat.Dexterity, 3, MainStat.Dexterity, 50) },
        { "Thunderwave", new UltimateRule(UltimateKind.Weapon, 1.5f, MainStat.Strength, 3, MainStat.Strength, 50) },
        { "Nightfall", new UltimateRule(UltimateKind.Weapon, 1.5f, MainStat.Dexterity, 3, MainStat.Dexterity, 50) },
        { "Earthquake", new UltimateRule(UltimateKind.Weapon, 2f) },
    };

    private enum Membership { None, Player, Tavern }

    private readonly Dictionary<string, string> _localizedStrings = new Dictionary<string, string>();
    // The main stats behind the last computed basic attack, so the formula text names them.
    private List<MainStat> _lastAttackAttributes;

    void Awake()
    {
        if (Instance != null)
        {
            Destroy(gameObject);
            return;
        }
        Instance = this;
        DontDestroyOnLoad(gameObject);
    }

    // ---------------------------------------------------------------- main stats

    public Dictionary<MainStat, int> GetTotalStats(Dwarf dwarf, bool isRecruit = false, bool calculateMax = false)
    {
        return TotalStats(dwarf, dwarf, isRecruit, calculateMax);
    }

    /// <summary>
    /// Base stats (with growth) + items + special stats of the artifacts + formation bonuses +
    /// rune circle stats, plus the weapon's attack values. Recruits get no formation bonus;
    /// calculateMax also applies the Phalanx march speed of the player's clan. 'owner' decides
    /// the clan membership (it differs from dwarf only for the item comparison copy).
    /// </summary>
    private Dictionary<MainStat, int> TotalStats(Dwarf dwarf, Dwarf owner, bool isRecruit, bool calculateMax)
    {
        Dictionary<MainStat, int> total = GetMainStatsFromDwarfWithItems(dwarf);
        Dictionary<MainStat, int> formationChange = isRecruit ? null : GetFormationMainStatChange(dwarf, owner, total);
        if (formationChange != null)
        {
            foreach (var change in formationChange)
            {
                total[change.Key] += change.Value;
            }
        }
        if (dwarf.race == Race.Dwarf && RuneCircleManager.Instance != null)
        {
            foreach (var runeStat in RuneCircleManager.Instance.GetMainStats())
            {
                if (total.ContainsKey(runeStat.Key))
                {
                    total[runeStat.Key] += runeStat.Value;
                }
            }
        }
        if (calculateMax && !isRecruit && dwarf == owner && GetMembership(owner) == Membership.Player && dwarf.Position >= 0
            && MainManager.Instance.activeFormation == MainManager.ActiveFormation.Phalanx && ClanManager.Instance != null)
        {
            total[MainStat.Speed] = ClanHelpers.GetPhalanxSpeed(MainManager.Instance.playerDwarfs, dwarf);
        }
        foreach (var attackStat in GetWeaponAttackStats(dwarf))
        {
            total[attackStat.Key] = attackStat.Value;
        }
        return total;
    }

    public Dictionary<MainStat, int> GetMainStatIncreaseFromItems(Dwarf dwarf)
    {
        Dictionary<MainStat, int> increase = NewBaseStatDict();
        foreach (Item item in dwarf.items.Values)
        {
            if (item == null || item.stats == null)
            {
                continue;
            }
            foreach (MainStat stat in BASE_STATS)
            {
                if (item.stats.TryGetValue(stat, out int value))
                {
                    increase[stat] += value;
                }
            }
        }
        return increase;
    }

    /// <summary>
    /// Changes from the special stats of the equipment (totalSTR/DEX/INT/WIS add flat points,
    /// weightPerc and speedPerc change weight and speed in percent of base plus items) and from the
    /// formation bonuses the dwarf's clan holds.
    /// </summary>
    public Dictionary<MainStat, int> GetMainStatChangeForSpecialStats(Dwarf dwarf)
    {
        Dictionary<MainStat, int> withItems = BaseStatsPlusItems(dwarf);
        Dictionary<MainStat, int> change = GetSpecialStatMainStatChange(dwarf, withItems);
        Dictionary<MainStat, int> afterSpecial = NewBaseStatDict();
        foreach (MainStat stat in BASE_STATS)
        {
            afterSpecial[stat] = withItems[stat] + change[stat];
        }
        Dictionary<MainStat, int> formationChange = GetFormationMainStatChange(dwarf, dwarf, afterSpecial);
        if (formationChange != null)
        {
            foreach (var entry in formationChange)
            {
                change[entry.Key] += entry.Value;
            }
        }
        return change;
    }

    /// <summary>
    /// Base stats, items and the special stats of the equipment; no runes and no formations.
    /// </summary>
    public Dictionary<MainStat, int> GetMainStatsFromDwarfWithItems(Dwarf dwarf)
    {
        Dictionary<MainStat, int> total = BaseStatsPlusItems(dwarf);
        Dictionary<MainStat, int> change = GetSpecialStatMainStatChange(dwarf, total);
        foreach (MainStat stat in BASE_STATS)
        {
            total[stat] = Mathf.Max(0, total[stat] + change[stat]);
        }
        return total;
    }

    private Dictionary<MainStat, int> BaseStatsPlusItems(Dwarf dwarf)
    {
        Dictionary<MainStat, int> total = GetMainStatIncreaseFromItems(dwarf);
        if (dwarf.stats != null)
        {
            foreach (MainStat stat in BASE_STATS)
            {
                if (dwarf.stats.TryGetValue(stat, out int value))
                {
                    total[stat] += value;
                }
            }
        }
        return total;
    }

    private Dictionary<MainStat, int> GetSpecialStatMainStatChange(Dwarf dwarf, Dictionary<MainStat, int> withItems)
    {
        Dictionary<MainStat, int> change = NewBaseStatDict();
        int weightPerc = 0;
        int speedPerc = 0;
        foreach (Item item in EquippedItems(dwarf))
        {
            foreach (var special in item.specialStats)
            {
                switch (special.Key)
                {
                    case "totalSTR": change[MainStat.Strength] += special.Value; break;
                    case "totalDEX": change[MainStat.Dexterity] += special.Value; break;
                    case "totalINT": change[MainStat.Intelligence] += special.Value; break;
                    case "totalWIS": change[MainStat.Wisdom] += special.Value; break;
                    case "totalSTA": change[MainStat.Stamina] += special.Value; break;
                    case "weightPerc": weightPerc += special.Value; break;
                    case "speedPerc": speedPerc += special.Value; break;
                }
            }
        }
        change[MainStat.Weight] += Mathf.RoundToInt(withItems[MainStat.Weight] * weightPerc / 100f);
        change[MainStat.Speed] += Mathf.RoundToInt(withItems[MainStat.Speed] * speedPerc / 100f);
        return change;
    }

    /// <summary>
    /// Ragtag gives every dwarf 10% more Stamina, Wisdom, Strength, Intelligence and Dexterity;
    /// Pack of Thieves gives each Thief one Speed per thief in the pack. Null when the dwarf is in
    /// neither the clan nor the tavern (or no clan manager runs).
    /// </summary>
    private Dictionary<MainStat, int> GetFormationMainStatChange(Dwarf dwarf, Dwarf owner, Dictionary<MainStat, int> current)
    {
        Dictionary<ClanHelpers.Formation, int> formations = GetClanFormations(dwarf, owner);
        if (formations == null)
        {
            return null;
        }
        Dictionary<MainStat, int> change = NewBaseStatDict();
        if (formations.ContainsKey(ClanHelpers.Formation.Ragtag))
        {
            foreach (MainStat stat in COMBAT_STATS)
            {
                change[stat] += Mathf.RoundToInt(current[stat] * 0.1f);
            }
        }
        if (formations.TryGetValue(ClanHelpers.Formation.PackOfThieves, out int thieves) && dwarf.GetProfession() == Profession.Thief)
        {
            change[MainStat.Speed] += Mathf.RoundToInt(ClanHelpers.GetScalingNumberForFormation(ClanHelpers.Formation.PackOfThieves, thieves) * 10f);
        }
        return change;
    }

    private Dictionary<ClanHelpers.Formation, int> GetClanFormations(Dwarf dwarf, Dwarf owner)
    {
        if (dwarf.race != Race.Dwarf || ClanManager.Instance == null)
        {
            return null;
        }
        Membership membership = GetMembership(owner);
        if (membership == Membership.None)
        {
            return null;
        }
        return ClanHelpers.GetFormations(membership == Membership.Tavern);
    }

    private Membership GetMembership(Dwarf dwarf)
    {
        if (MainManager.Instance == null)
        {
            return Membership.None;
        }
        if (MainManager.Instance.playerDwarfs.Contains(dwarf))
        {
            return Membership.Player;
        }
        if (MainManager.Instance.tavernDwarfs.Contains(dwarf))
        {
            return Membership.Tavern;
        }
        return Membership.None;
    }

    /// <summary>
    /// AttackMin and AttackMax of the held weapons added up; AttackSpeed is their average, so a
    /// pair of daggers strikes as fast as one, with both blades. Empty when unarmed.
    /// </summary>
    private Dictionary<MainStat, int> GetWeaponAttackStats(Dwarf dwarf)
    {
        Dictionary<MainStat, int> attack = new Dictionary<MainStat, int>();
        int min = 0, max = 0, speed = 0, count = 0;
        foreach (Item weapon in GetWeapons(dwarf))
        {
            min += weapon.stats[MainStat.AttackMin];
            max += weapon.stats.TryGetValue(MainStat.AttackMax, out int weaponMax) ? weaponMax : weapon.stats[MainStat.AttackMin];
            speed += weapon.stats.TryGetValue(MainStat.AttackSpeed, out int weaponSpeed) ? weaponSpeed : UNARMED_ATTACK_SPEED;
            count++;
        }
        if (count > 0)
        {
            attack[MainStat.AttackMin] = min;
            attack[MainStat.AttackMax] = max;
            attack[MainStat.AttackSpeed] = Mathf.RoundToInt((float)speed / count);
        }
        return attack;
    }

    private List<Item> GetWeapons(Dwarf dwarf)
    {
        List<Item> weapons = new List<Item>();
        foreach (string slot in WEAPON_SLOTS)
        {
            if (dwarf.items.TryGetValue(slot, out Item item) && item != null && item.stats != null && item.stats.ContainsKey(MainStat.AttackMin))
            {
                weapons.Add(item);
            }
        }
        return weapons;
    }

    public Dictionary<MainStat, float> CompareItem(Dwarf dwarf, Item item)
    {
        Dwarf withItem = new Dwarf(dwarf);
        withItem.GiveItem(new Item(item));
        Dictionary<MainStat, int> before = TotalStats(dwarf, dwarf, false, false);
        Dictionary<MainStat, int> after = TotalStats(withItem, dwarf, false, false);
        Dictionary<MainStat, float> difference = new Dictionary<MainStat, float>();
        foreach (MainStat stat in Enum.GetValues(typeof(MainStat)))
        {
            before.TryGetValue(stat, out int valueBefore);
            after.TryGetValue(stat, out int valueAfter);
            difference[stat] = valueAfter - valueBefore;
        }
        // Attack speed is shown from the secondary stats, so it is compared there.
        difference[MainStat.AttackSpeed] = SecondaryStatsFor(withItem, dwarf, after)[SecondaryStat.attackSpeed]
                                           - SecondaryStatsFor(dwarf, dwarf, before)[SecondaryStat.attackSpeed];
        return difference;
    }

    public float GetMaxHP(Dwarf dwarf, Dictionary<MainStat, int> stats)
    {
        if (stats == null)
        {
            stats = GetTotalStats(dwarf, calculateMax: true);
        }
        float increase = 0f;
        foreach (Item item in EquippedItems(dwarf))
        {
            if (item.specialStats.TryGetValue("maxHpIncrease", out int value))
            {
                increase += value;
            }
        }
        return Mathf.Max(1f, stats[MainStat.Stamina] * HEALTH_PER_STAMINA * (1f + increase / 100f));
    }

    // ---------------------------------------------------------------- secondary stats

    public Dictionary<SecondaryStat, float> GetSecondaryStatDict()
    {
        Dictionary<SecondaryStat, float> dict = new Dictionary<SecondaryStat, float>();
        foreach (SecondaryStat stat in Enum.GetValues(typeof(SecondaryStat)))
        {
            dict[stat] = 0f;
        }
        return dict;
    }

    public Dictionary<SecondaryStat, float> GetSecondaryStats(Dwarf dwarf, Dictionary<MainStat, int> mainStats = null)
    {
        return SecondaryStatsFor(dwarf, dwarf, mainStats ?? GetTotalStats(dwarf));
    }

    /// <summary>
    /// Every secondary stat, from: base values (crit chance 5, crit damage 150, mana regeneration
    /// 10 per second, the weapon's attack speed or 100 unarmed), the equipment's secondary special
    /// stats, the artifacts' special stats, the stat modifiers of forged items, the rune circle
    /// (dwarves only), passives, mythic forge modifiers and formation bonuses.
    /// </summary>
    private Dictionary<SecondaryStat, float> SecondaryStatsFor(Dwarf dwarf, Dwarf owner, Dictionary<MainStat, int> mainStats)
    {
        Dictionary<SecondaryStat, float> stats = GetSecondaryStatDict();
        stats[SecondaryStat.critChance] = BASE_CRIT_CHANCE;
        stats[SecondaryStat.critDamage] = BASE_CRIT_DAMAGE;
        stats[SecondaryStat.manaRegen] = BASE_MANA_REGEN;
        stats[SecondaryStat.attackSpeed] = mainStats.TryGetValue(MainStat.AttackSpeed, out int attackSpeed) ? attackSpeed : UNARMED_ATTACK_SPEED;

        float manaRegenPerc = 0f;
        float lifeRegenPerc = 0f;
        DamageType damageType = GetDamageType(dwarf);
        foreach (var slot in dwarf.items)
        {
            Item item = slot.Value;
            if (item == null)
            {
                continue;
            }
            bool isArtifact = item.type == "Artifact";
            foreach (var special in item.specialStats)
            {
                // A veteran's passive counts through AddSecondaryStatChangeFromPassives; other
                // equipment only counts special stats named as secondary stats (a shield's block).
                if (slot.Key == "Passive")
                {
                    if (special.Key == "manaRegenIncrease") manaRegenPerc += special.Value;
                    continue;
                }
                if (isArtifact)
                {
                    ApplySpecialStat(stats, special.Key, special.Value, damageType, ref manaRegenPerc, ref lifeRegenPerc);
                }
                else if (TryParseSecondaryStat(special.Key, out SecondaryStat stat))
                {
                    stats[stat] += special.Value;
                }
            }
            if (item.statModifiers != null)
            {
                foreach (var modifier in item.statModifiers)
                {
                    ApplySpecialStat(stats, modifier.Key, modifier.Value, damageType, ref manaRegenPerc, ref lifeRegenPerc);
                }
            }
        }

        if (dwarf.race == Race.Dwarf && RuneCircleManager.Instance != null)
        {
            RuneCircleManager.Instance.AddSecondaryStatChange(stats, dwarf.GetProfession(), damageType, dwarf.IsUnarmed());
        }
        AddSecondaryStatChangeFromPassives(dwarf, stats);
        AddSecondaryStatChangeFromMythicForge(dwarf, stats);
        AddSecondaryStatChangeFromFormations(dwarf, owner, stats);

        stats[SecondaryStat.manaRegen] = Mathf.Max(0f, stats[SecondaryStat.manaRegen] * (1f + manaRegenPerc / 100f));
        if (lifeRegenPerc != 0f)
        {
            stats[SecondaryStat.lifeRegen] += Mathf.Floor(GetMaxHP(dwarf, mainStats) * lifeRegenPerc / 100f);
        }
        return stats;
    }

    /// <summary>
    /// A special stat or stat modifier: secondary stat names add to that stat; resistElemental adds
    /// to the fire, ice and thunder resistances; damageIncreaseFire adds damage for fire fighters;
    /// manaRegenIncrease and lifeRegenPerc are percents applied at the end. Others (artifact
    /// effects read by the battle, growth, use counters) are not secondary stats.
    /// </summary>
    private void ApplySpecialStat(Dictionary<SecondaryStat, float> stats, string key, int value, DamageType damageType, ref float manaRegenPerc, ref float lifeRegenPerc)
    {
        if (TryParseSecondaryStat(key, out SecondaryStat stat))
        {
            stats[stat] += value;
            return;
        }
        switch (key)
        {
            case "resistElemental":
                stats[SecondaryStat.resistFire] += value;
                stats[SecondaryStat.resistIce] += value;
                stats[SecondaryStat.resistThunder] += value;
                break;
            case "damageIncreaseFire":
                if (damageType == DamageType.Fire) stats[SecondaryStat.damageIncrease] += value;
                break;
            case "manaRegenIncrease":
                manaRegenPerc += value;
                break;
            case "lifeRegenPerc":
                lifeRegenPerc += value;
                break;
        }
    }

    private static bool TryParseSecondaryStat(string key, out SecondaryStat stat)
    {
        return Enum.TryParse(key, false, out stat) && Enum.IsDefined(typeof(SecondaryStat), stat) && !char.IsDigit(key[0]);
    }

    /// <summary>
    /// The veteran passive's secondary special stats, and the equipment passives that are a chance
    /// or share of a secondary stat (e.g. Bleeding Blade 30 = 30% chance to bleed, Thorns 10 = 10%
    /// thorn damage). Only stats already keyed in the dictionary change.
    /// </summary>
    public void AddSecondaryStatChangeFromPassives(Dwarf dwarf, Dictionary<SecondaryStat, float> secondaryStats)
    {
        if (dwarf.items.TryGetValue("Passive", out Item passiveItem) && passiveItem != null)
        {
            foreach (var special in passiveItem.specialStats)
            {
                if (TryParseSecondaryStat(special.Key, out SecondaryStat stat) && secondaryStats.ContainsKey(stat))
                {
                    secondaryStats[stat] += special.Value;
                }
            }
        }
        foreach (var passive in GetEquipmentPassives(dwarf))
        {
            if (PASSIVE_STATS.TryGetValue(passive.Key, out SecondaryStat stat) && secondaryStats.ContainsKey(stat))
            {
                secondaryStats[stat] += passive.Value;
            }
        }
    }

    /// <summary>
    /// Mythic forge modifiers named as secondary stats (e.g. blockChance, chanceToBleed). The
    /// manaCost modifier is read by Dwarf.getMaxMana and rangeIncrease by GetRange.
    /// </summary>
    public void AddSecondaryStatChangeFromMythicForge(Dwarf dwarf, Dictionary<SecondaryStat, float> secondaryStats)
    {
        foreach (Item item in EquippedItems(dwarf))
        {
            if (item.mythicModifiers == null)
            {
                continue;
            }
            foreach (var modifier in item.mythicModifiers)
            {
                if (TryParseSecondaryStat(modifier.Key, out SecondaryStat stat) && secondaryStats.ContainsKey(stat))
                {
                    secondaryStats[stat] += modifier.Value;
                }
            }
        }
    }

    /// <summary>
    /// Burning Legion: +25% burn damage for every dwarf. Berserkers: each Warrior, Reaper and
    /// Warpriest deals the formation's scaling (8% per berserker) more damage. Pack of Thieves:
    /// each Thief gets the formation's scaling (10% per thief) as crit chance.
    /// </summary>
    private void AddSecondaryStatChangeFromFormations(Dwarf dwarf, Dwarf owner, Dictionary<SecondaryStat, float> stats)
    {
        Dictionary<ClanHelpers.Formation, int> formations = GetClanFormations(dwarf, owner);
        if (formations == null)
        {
            return;
        }
        Profession profession = dwarf.GetProfession();
        if (formations.ContainsKey(ClanHelpers.Formation.BurningLegion))
        {
            stats[SecondaryStat.burnDamage] += 25f;
        }
        if (formations.TryGetValue(ClanHelpers.Formation.Berserkers, out int berserkers)
            && (profession == Profession.Warrior || profession == Profession.Reaper || profession == Profession.Warpriest))
        {
            stats[SecondaryStat.damageIncrease] += 100f * ClanHelpers.GetScalingNumberForFormation(ClanHelpers.Formation.Berserkers, berserkers);
        }
        if (formations.TryGetValue(ClanHelpers.Formation.PackOfThieves, out int thieves) && profession == Profession.Thief)
        {
            stats[SecondaryStat.critChance] += 100f * ClanHelpers.GetScalingNumberForFormation(ClanHelpers.Formation.PackOfThieves, thieves);
        }
    }

    // ---------------------------------------------------------------- combat numbers

    /// <summary>
    /// The basic attack's damage (or heal) range: the weapon's AttackMin and AttackMax plus the
    /// fighter's main attributes (those of its profession, DwarfDatabase.ProfessionAttributes;
    /// Wisdom for a heal through Wisdom over Power). Damage includes damageIncrease; heals do not,
    /// the battle applies the heal multiplier.
    /// </summary>
    public List<int> GetBaseAttack(Dwarf dwarf, Dictionary<MainStat, int> mainStats, Dictionary<SecondaryStat, float> secondaryStats)
    {
        List<MainStat> attributes = GetAttackAttributes(dwarf);
        _lastAttackAttributes = attributes;
        int statSum = 0;
        foreach (MainStat attribute in attributes)
        {
            statSum += mainStats.TryGetValue(attribute, out int value) ? value : 0;
        }
        mainStats.TryGetValue(MainStat.AttackMin, out int weaponMin);
        int weaponMax = mainStats.TryGetValue(MainStat.AttackMax, out int max) ? max : weaponMin;
        float multiplier = 1f;
        if (!IsHealAttack(GetBasicAttackName(dwarf)))
        {
            multiplier += secondaryStats[SecondaryStat.damageIncrease] / 100f;
        }
        return new List<int>
        {
            Mathf.Max(0, Mathf.RoundToInt((weaponMin + statSum) * multiplier)),
            Mathf.Max(0, Mathf.RoundToInt((weaponMax + statSum) * multiplier))
        };
    }

    private List<MainStat> GetAttackAttributes(Dwarf dwarf)
    {
        if (HasWisdomOverPower(dwarf))
        {
            return new List<MainStat> { MainStat.Wisdom };
        }
        if (DwarfDatabase.ProfessionAttributes.TryGetValue(dwarf.GetProfession(), out List<MainStat> attributes))
        {
            return new List<MainStat>(attributes);
        }
        return new List<MainStat> { MainStat.Strength };
    }

    private string GetBasicAttackName(Dwarf dwarf)
    {
        return DwarfDatabase.BasicAttackInfo[GetWeaponTypeForBasicAttacks(dwarf)][1];
    }

    private static bool IsHealAttack(string attackName)
    {
        return Array.IndexOf(HEAL_ATTACKS, attackName) >= 0;
    }

    /// <summary>
    /// The banner's heal share per wave: 3% of max health plus 0.01% per Wisdom point, times the
    /// heal increase (RangedCombat.BannerHeal).
    /// </summary>
    public float GetRallyValue(Dwarf dwarf, Dictionary<MainStat, int> mainStats, Dictionary<SecondaryStat, float> secondaryStats)
    {
        return (0.03f + mainStats[MainStat.Wisdom] / 10000f) * (1f + secondaryStats[SecondaryStat.healIncrease] / 100f);
    }

    /// <summary>
    /// The ultimate's numbers: two (a range) for weapon ultimates, one for spells, heals and the
    /// duration of supporter ultimates (hundredths of a second), none otherwise.
    /// </summary>
    public List<int> GetUltimateScalingNumbers(Dwarf dwarf, Dictionary<MainStat, int> mainStats, Dictionary<SecondaryStat, float> secondaryStats)
    {
        List<int> numbers = new List<int>();
        if (!ULTIMATE_RULES.TryGetValue(dwarf.getUltimate(), out UltimateRule rule))
        {
            return numbers;
        }
        switch (rule.kind)
        {
            case UltimateKind.Weapon:
                foreach (int value in GetBaseAttack(dwarf, mainStats, secondaryStats))
                {
                    numbers.Add(Mathf.RoundToInt(value * rule.multiplier));
                }
                break;
            case UltimateKind.Damage:
                numbers.Add(Mathf.RoundToInt(mainStats[rule.stat] * rule.multiplier * (1f + secondaryStats[SecondaryStat.damageIncrease] / 100f)));
                break;
            case UltimateKind.Heal:
                numbers.Add(Mathf.RoundToInt(mainStats[rule.stat] * rule.multiplier * (1f + secondaryStats[SecondaryStat.healIncrease] / 100f)));
                break;
            case UltimateKind.Duration:
                numbers.Add(500 + mainStats[MainStat.Wisdom]);
                break;
        }
        return numbers;
    }

    public int GetNumTargetsUltimate(Dwarf dwarf, Dictionary<MainStat, int> mainStats)
    {
        if (!ULTIMATE_RULES.TryGetValue(dwarf.getUltimate(), out UltimateRule rule) || rule.targets == 0)
        {
            return 0;
        }
        int targets = rule.targets;
        if (rule.targetPer > 0 && mainStats != null && mainStats.TryGetValue(rule.targetStat, out int value))
        {
            targets += Mathf.Max(0, value) / rule.targetPer;
        }
        return targets;
    }

    /// <summary>
    /// Seconds to cast a Wisdom ultimate: 1 at 0 Wisdom, falling with diminishing returns
    /// (0.5 at 100 Wisdom).
    /// </summary>
    public float GetCastSpeedModifierFromWisdom(int wisdom)
    {
        return 100f / (100f + Mathf.Max(0, wisdom));
    }

    public bool IsUltimateSingleTargetDamage(Dwarf dwarf)
    {
        string ultimate = dwarf.getUltimate();
        if (!DwarfDatabase.UltimateInfo.TryGetValue(ultimate, out List<string> info) || !ULTIMATE_RULES.TryGetValue(ultimate, out UltimateRule rule))
        {
            return false;
        }
        return (info[0] == "Frontline" || info[0] == "Single") && (rule.kind == UltimateKind.Weapon || rule.kind == UltimateKind.Damage);
    }

    /// <summary>
    /// Min and max range: from DwarfDatabase.RangeInfo by weapon type (an unarmed fighter with
    /// Wisdom over Power uses its entry, melee fighters "None"); a positive max range grows by the
    /// rangeIncrease percent of the equipment and forge modifiers, and by 20% with the Sun Archer
    /// Set.
    /// </summary>
    public List<float> GetRange(Dwarf dwarf, Dictionary<MainStat, int> mainStats, Dictionary<SecondaryStat, float> secondaryStats, string weaponType, string itemSet)
    {
        string key = "None";
        if (weaponType != null && DwarfDatabase.RangeInfo.ContainsKey(weaponType))
        {
            key = weaponType;
        }
        else if (HasWisdomOverPower(dwarf))
        {
            key = "Wisdom over Power";
        }
        List<float> range = new List<float>(DwarfDatabase.RangeInfo[key]);
        if (range[1] > 0f)
        {
            float increase = 0f;
            foreach (Item item in EquippedItems(dwarf))
            {
                if (item.specialStats.TryGetValue("rangeIncrease", out int special)) increase += special;
                if (item.statModifiers != null && item.statModifiers.TryGetValue("rangeIncrease", out int modifier)) increase += modifier;
                if (item.mythicModifiers != null && item.mythicModifiers.TryGetValue("rangeIncrease", out int mythic)) increase += mythic;
            }
            if (itemSet == "Sun Archer Set")
            {
                increase += 20f;
            }
            range[1] *= 1f + increase / 100f;
        }
        return range;
    }

    public bool HasWisdomOverPower(Dwarf dwarf)
    {
        return dwarf.race == Race.Dwarf && dwarf.IsUnarmed() && RuneCircleManager.Instance != null
               && RuneCircleManager.Instance.HasSpecialRune("Wisdom over Power");
    }

    /// <summary>
    /// The shell named by an equipment passive "X Shells" (Tailpipe Shoulders), else Standard.
    /// </summary>
    public CannonballBehaviour.Shell GetShellType(Dwarf dwarf)
    {
        foreach (Item item in EquippedItems(dwarf))
        {
            foreach (string key in item.specialStats.Keys)
            {
                if (key.EndsWith(" Shells") && Enum.TryParse(key.Substring(0, key.Length - " Shells".Length), out CannonballBehaviour.Shell shell))
                {
                    return shell;
                }
            }
        }
        return CannonballBehaviour.Shell.Standard;
    }

    /// <summary>
    /// The weapon's damage type; Fire Arrows and Ice Arrows convert all damage to fire or ice.
    /// </summary>
    public DamageType GetDamageType(Dwarf dwarf)
    {
        Dictionary<string, int> passives = GetEquipmentPassives(dwarf);
        if (passives.ContainsKey("Fire Arrows"))
        {
            return DamageType.Fire;
        }
        if (passives.ContainsKey("Ice Arrows"))
        {
            return DamageType.Ice;
        }
        return dwarf.GetDamageTypeFromWeapon();
    }

    public bool IsDualWielding(Dwarf dwarf)
    {
        return GetWeapons(dwarf).Count > 1;
    }

    /// <summary>
    /// The weapon type as the battle uses it ("None" when unarmed) and the ultimate.
    /// </summary>
    public (string weaponType, string ultimate) GetWeaponTypeAndUltimate(Dwarf dwarf)
    {
        string weaponType = dwarf.GetWeaponType();
        if (weaponType == "Fists")
        {
            weaponType = "None";
        }
        return (weaponType, dwarf.getUltimate());
    }

    /// <summary>
    /// The key of DwarfDatabase.BasicAttackInfo for the fighter's basic attack, mapped as in
    /// PanelAutoAttack: a Paladin uses the holy hammer attack, a shield (or any type without an
    /// entry) fights with fists, and fists with Wisdom over Power heal like a holy staff.
    /// </summary>
    public string GetWeaponTypeForBasicAttacks(Dwarf dwarf)
    {
        if (dwarf.GetProfession() == Profession.Paladin)
        {
            return "Holy Hammer (1H)";
        }
        string weaponType = dwarf.GetWeaponType();
        if (!DwarfDatabase.BasicAttackInfo.ContainsKey(weaponType))
        {
            weaponType = "Fists";
        }
        if (weaponType == "Fists" && HasWisdomOverPower(dwarf))
        {
            return "Holy Staff (2H)";
        }
        return weaponType;
    }

    public bool IsDwarfInTavern(Dwarf dwarf)
    {
        return GetMembership(dwarf) == Membership.Tavern;
    }

    // ---------------------------------------------------------------- items on a dwarf

    public Item GetArtifact(Dwarf dwarf, string title)
    {
        foreach (string slot in ARTIFACT_SLOTS)
        {
            if (dwarf.items.TryGetValue(slot, out Item item) && item != null && item.title == title)
            {
                return item;
            }
        }
        return null;
    }

    /// <summary>
    /// The name of the set whose pieces are all equipped, or "". The Golden Set with its upgraded
    /// shield (Golden Aegis) still counts as the Golden Set.
    /// </summary>
    public string GetItemSet(Dwarf dwarf)
    {
        // A summoned boar is a copy of its owner's data, gear included, but a set is its owner's:
        // the Boar Set gives its owner a boar, and a boar holding it would summon boars in turn.
        if (dwarf.race == Race.Boar)
        {
            return "";
        }
        HashSet<string> titles = new HashSet<string>(EquippedItems(dwarf).Select(item => item.title));
        foreach (var set in DwarfDatabase.ItemSets)
        {
            if (set.Value.All(titles.Contains))
            {
                return set.Key == "Golden Set Substitute" ? "Golden Set" : set.Key;
            }
        }
        return "";
    }

    /// <summary>
    /// How many pieces of the item's set the dwarf wears (the best of its sets), 0 outside sets.
    /// </summary>
    public int GetItemSetCount(Dwarf dwarf, Item item)
    {
        if (dwarf == null || item == null)
        {
            return 0;
        }
        HashSet<string> titles = new HashSet<string>(EquippedItems(dwarf).Select(equipped => equipped.title));
        int best = 0;
        foreach (var set in DwarfDatabase.ItemSets)
        {
            if (set.Value.Contains(item.title))
            {
                best = Mathf.Max(best, set.Value.Count(titles.Contains));
            }
        }
        return best;
    }

    public int GetNumItemsEquipped(Dwarf dwarf)
    {
        int count = 0;
        foreach (string slot in EQUIPMENT_SLOTS)
        {
            if (dwarf.items.TryGetValue(slot, out Item item) && item != null)
            {
                count++;
            }
        }
        return count;
    }

    /// <summary>
    /// The special stats of both artifacts added up; of two Heart of Iron thresholds the lower one
    /// counts.
    /// </summary>
    public Dictionary<string, int> GetSpecialStatsFromArtifacts(Dwarf dwarf)
    {
        Dictionary<string, int> stats = new Dictionary<string, int>();
        foreach (string slot in ARTIFACT_SLOTS)
        {
            if (!dwarf.items.TryGetValue(slot, out Item artifact) || artifact == null)
            {
                continue;
            }
            foreach (var special in artifact.specialStats)
            {
                if (!stats.ContainsKey(special.Key))
                {
                    stats[special.Key] = special.Value;
                }
                else if (special.Key == "heartOfIron")
                {
                    stats[special.Key] = Mathf.Min(stats[special.Key], special.Value);
                }
                else
                {
                    stats[special.Key] += special.Value;
                }
            }
        }
        return stats;
    }

    /// <summary>
    /// Status effects the equipment causes: the debuff passives of weapons and quivers, and the
    /// cannon shell.
    /// </summary>
    public List<string> GetSpecialStatusEffectsFromEquipment(Dwarf dwarf)
    {
        List<string> effects = new List<string>();
        foreach (string passive in GetEquipmentPassives(dwarf).Keys)
        {
            if (PASSIVE_STATUS_EFFECTS.TryGetValue(passive, out string effect))
            {
                AddUnique(effects, effect);
            }
        }
        if (SHELL_STATUS_EFFECTS.TryGetValue(GetShellType(dwarf), out string shellEffect))
        {
            AddUnique(effects, shellEffect);
        }
        return effects;
    }

    public void RemoveItemFromDwarf(Dwarf dwarf, Item item)
    {
        foreach (string slot in dwarf.items.Keys.ToList())
        {
            if (dwarf.items[slot] == item)
            {
                dwarf.items[slot] = null;
                return;
            }
        }
    }

    /// <summary>
    /// Applies a potion to a dwarf; false when it cannot take it (the caller then returns the
    /// potion). Experience and Growth work through the dwarf's potion count (GetExpMultiplier,
    /// GetStatIncreaseFromLastBattle); Traits gives a new random veteran passive; Rebirth regrows
    /// the dwarf's levels from level 1 with its current growth rules.
    /// </summary>
    public bool GiveConsumable(Dwarf dwarf, Item item)
    {
        if (dwarf == null || item == null || item.type != "Consumable" || dwarf.race != Race.Dwarf)
        {
            return false;
        }
        switch (item.title)
        {
            case "Potion of Experience":
            case "Potion of Growth":
                return true;
            case "Potion of Traits":
                return GiveNewTrait(dwarf);
            case "Potion of Rebirth":
                return Rebirth(dwarf);
        }
        return false;
    }

    private bool GiveNewTrait(Dwarf dwarf)
    {
        if (ItemPassiveDatabase.Instance == null)
        {
            return false;
        }
        dwarf.items.TryGetValue("Passive", out Item current);
        // A champion's passive is not traded away.
        if (current != null && ItemPassiveDatabase.Instance.GetChampionPassive(current.title) != null)
        {
            return false;
        }
        List<string> exclude = new List<string>();
        if (current != null)
        {
            exclude.Add(current.title);
        }
        Item trait = ItemPassiveDatabase.Instance.GetRandomPassiveItem(exclude);
        if (trait == null)
        {
            return false;
        }
        dwarf.items["Passive"] = new Item(trait);
        return true;
    }

    private bool Rebirth(Dwarf dwarf)
    {
        if ((int)dwarf.level <= 1 || dwarf.hasFallen)
        {
            return false;
        }
        int totalExp = GetTotalExpOfDwarf(dwarf, 1f);
        foreach (MainStat stat in dwarf.statsGrowth.Keys.ToList())
        {
            if (dwarf.stats.ContainsKey(stat))
            {
                dwarf.stats[stat] -= dwarf.statsGrowth[stat];
            }
            dwarf.statsGrowth[stat] = 0;
        }
        dwarf.level = 1;
        dwarf.exp = 0;
        dwarf.UpdateChecksum();
        Dictionary<string, double> levelUps = new Dictionary<string, double> { { "levelUps", dwarf.GainExpRetirement(totalExp) } };
        dwarf.GrantStatGrowth(GetStatIncreaseFromLastBattle(dwarf, levelUps));
        return true;
    }

    // ---------------------------------------------------------------- experience and growth

    /// <summary>
    /// Stat growth for the level-ups in battleStats["levelUps"]. Per level: +1 to each main
    /// attribute of the profession (a doubled attribute gets +2), as much again with the Prodigy
    /// passive, +1 per Potion of Growth taken, and the artifacts' lvlUpSTA/WIS/STR/INT/DEX/SPD/WGT.
    /// With the Dice of Fate each level's points land on random main stats; the roll is stored in
    /// battleStats so later reads of the same battle show what was granted. A preview never rolls.
    /// </summary>
    public Dictionary<MainStat, int> GetStatIncreaseFromLastBattle(Dwarf dwarf, Dictionary<string, double> battleStats, bool isPreview = false)
    {
        Dictionary<MainStat, int> increase = new Dictionary<MainStat, int>();
        int levelUps = 0;
        if (battleStats != null && battleStats.TryGetValue("levelUps", out double levels))
        {
            levelUps = (int)levels;
        }
        if (levelUps <= 0)
        {
            return increase;
        }

        Dictionary<MainStat, int> perLevel = NewBaseStatDict();
        int attributeGrowth = 1;
        if (dwarf.items.TryGetValue("Passive", out Item passive) && passive != null && passive.title == "Prodigy")
        {
            attributeGrowth += 1;
        }
        if (dwarf.potionStats != null && dwarf.potionStats.TryGetValue("Potion of Growth", out int growthPotions))
        {
            attributeGrowth += growthPotions;
        }
        if (DwarfDatabase.ProfessionAttributes.TryGetValue(dwarf.GetProfession(), out List<MainStat> attributes))
        {
            foreach (MainStat attribute in attributes)
            {
                perLevel[attribute] += attributeGrowth;
            }
        }
        foreach (Item item in EquippedItems(dwarf))
        {
            if (item.type != "Artifact")
            {
                continue;
            }
            foreach (var shortName in DwarfDatabase.AttributesToShort)
            {
                if (item.specialStats.TryGetValue("lvlUp" + shortName.Value, out int value))
                {
                    perLevel[shortName.Key] += value;
                }
            }
        }

        bool diceOfFate = GetArtifact(dwarf, "Dice of Fate") != null && !isPreview;
        if (diceOfFate && battleStats.ContainsKey(GrowthKey(MainStat.Stamina)))
        {
            foreach (MainStat stat in BASE_STATS)
            {
                int stored = battleStats.TryGetValue(GrowthKey(stat), out double value) ? (int)value : 0;
                if (stored != 0) increase[stat] = stored;
            }
            return increase;
        }

        foreach (MainStat stat in BASE_STATS)
        {
            if (!diceOfFate && perLevel[stat] != 0)
            {
                increase[stat] = perLevel[stat] * levelUps;
            }
        }
        if (diceOfFate)
        {
            int pointsPerLevel = perLevel.Values.Sum();
            for (int i = 0; i < pointsPerLevel * levelUps; i++)
            {
                MainStat stat = COMBAT_STATS[UnityEngine.Random.Range(0, COMBAT_STATS.Length)];
                increase[stat] = increase.TryGetValue(stat, out int current) ? current + 1 : 1;
            }
            foreach (MainStat stat in BASE_STATS)
            {
                battleStats[GrowthKey(stat)] = increase.TryGetValue(stat, out int value) ? value : 0;
            }
        }
        return increase;
    }

    private static string GrowthKey(MainStat stat)
    {
        return "growth1337 " + stat;
    }

    /// <summary>
    /// All experience the dwarf has earned (its current exp plus the cost of every level below the
    /// current one, as in Dwarf.GetExpForNextLevel) times the given share, rounded down.
    /// </summary>
    public int GetTotalExpOfDwarf(Dwarf dwarf, float percentage)
    {
        long total = (int)dwarf.exp;
        for (int level = 1; level < (int)dwarf.level; level++)
        {
            total += Mathf.FloorToInt(Mathf.Pow(level, 1.5f)) + 4;
        }
        return Mathf.FloorToInt(total * percentage);
    }

    /// <summary>
    /// 1 plus the percent bonuses: the artifacts' increasedExpPerc, 10% per Potion of Experience
    /// taken and, for dwarves, the rune circle's battleExpGained.
    /// </summary>
    public float GetExpMultiplier(Dwarf dwarf)
    {
        float bonus = 0f;
        foreach (Item item in EquippedItems(dwarf))
        {
            if (item.type == "Artifact" && item.specialStats.TryGetValue("increasedExpPerc", out int value))
            {
                bonus += value;
            }
        }
        if (dwarf.potionStats != null && dwarf.potionStats.TryGetValue("Potion of Experience", out int potions))
        {
            bonus += potions * EXP_PERCENT_PER_POTION;
        }
        if (dwarf.race == Race.Dwarf && RuneCircleManager.Instance != null)
        {
            bonus += RuneCircleManager.Instance.GetOutOfCombatStats()[OutOfCombatStat.battleExpGained];
        }
        return Mathf.Max(0f, 1f + bonus / 100f);
    }

    /// <summary>
    /// Called after every experience gain of a dwarf: a clan or tavern dwarf reaching level 10, 25,
    /// 50, 75 or 100 unlocks the Hard Training achievements.
    /// </summary>
    public void ReportDwarfLevelUp(Dwarf dwarf)
    {
        if (dwarf == null || GetMembership(dwarf) == Membership.None || MainManager.PlatformHandler == null)
        {
            return;
        }
        for (int i = 0; i < HARD_TRAINING_LEVELS.Length; i++)
        {
            if ((int)dwarf.level >= HARD_TRAINING_LEVELS[i])
            {
                MainManager.PlatformHandler.UnlockAchievement(HARD_TRAINING_ACHIEVEMENTS[i]);
            }
        }
    }

    // ---------------------------------------------------------------- passives and status effects

    /// <summary>
    /// Passive name to value: the passives on the equipment (special stats named in
    /// DwarfDatabase.PassiveSpriteIndex, added up) and a veteran's passive with its first special
    /// value (0 when it has none).
    /// </summary>
    public Dictionary<string, int> GetPassives(Dwarf dwarf)
    {
        Dictionary<string, int> passives = GetEquipmentPassives(dwarf);
        if (dwarf.items.TryGetValue("Passive", out Item passiveItem) && passiveItem != null && !passives.ContainsKey(passiveItem.title))
        {
            int value = 0;
            foreach (int special in passiveItem.specialStats.Values)
            {
                if (special > 0)
                {
                    value = special;
                    break;
                }
            }
            passives[passiveItem.title] = value;
        }
        return passives;
    }

    private Dictionary<string, int> GetEquipmentPassives(Dwarf dwarf)
    {
        Dictionary<string, int> passives = new Dictionary<string, int>();
        foreach (var slot in dwarf.items)
        {
            if (slot.Key == "Passive" || slot.Value == null || slot.Value.type == "Artifact")
            {
                continue;
            }
            foreach (var special in slot.Value.specialStats)
            {
                if (special.Key != "None" && DwarfDatabase.PassiveSpriteIndex.ContainsKey(special.Key))
                {
                    passives[special.Key] = passives.TryGetValue(special.Key, out int value) ? value + special.Value : special.Value;
                }
            }
        }
        return passives;
    }

    /// <summary>
    /// The numbers a passive's description shows before its own value: the magic damage added by
    /// the fire and ice arrows and the Call passives (Intelligence), the explosion of explosive
    /// arrows and shells (0.7 Dexterity), and Agile's attack speed.
    /// </summary>
    public List<int> GetPassiveScalingNumbers(Dwarf dwarf, string passive, Dictionary<SecondaryStat, float> secondaryStats)
    {
        List<int> numbers = new List<int>();
        Dictionary<MainStat, int> mainStats = GetTotalStats(dwarf, calculateMax: true);
        float damageMultiplier = 1f + secondaryStats[SecondaryStat.damageIncrease] / 100f;
        switch (passive)
        {
            case "Fire Arrows":
            case "Ice Arrows":
            case "Call of Darkness":
            case "Call of Thunder":
            case "Call of Fire":
                numbers.Add(Mathf.RoundToInt(mainStats[MainStat.Intelligence] * damageMultiplier));
                break;
            case "Explosive Arrows":
            case "Explosive Shells":
                numbers.Add(Mathf.RoundToInt(mainStats[MainStat.Dexterity] * 0.7f * damageMultiplier));
                break;
            case "Agile":
                numbers.Add(Mathf.RoundToInt(secondaryStats[SecondaryStat.attackSpeed]));
                break;
        }
        return numbers;
    }

    /// <summary>
    /// Status effects the fighter's secondary stats can cause. For an attack's tags the effects
    /// that only answer melee attackers are left out.
    /// </summary>
    public List<string> GetGeneralStatusEffects(Dwarf dwarf, Dictionary<MainStat, int> mainStats, Dictionary<SecondaryStat, float> secondaryStats, bool forAttack)
    {
        List<string> effects = new List<string>();
        void Check(SecondaryStat stat, SecondaryStat meleeAttackerStat, string effect)
        {
            if (secondaryStats[stat] > 0f || (!forAttack && secondaryStats[meleeAttackerStat] > 0f))
            {
                AddUnique(effects, effect);
            }
        }
        Check(SecondaryStat.chanceToBleed, SecondaryStat.chanceToBleed, "Bleeding");
        Check(SecondaryStat.chanceToBurn, SecondaryStat.chanceToBurnMeleeAttacker, "Burning");
        Check(SecondaryStat.chanceToFreeze, SecondaryStat.chanceToFreezeMeleeAttacker, "Frozen");
        Check(SecondaryStat.chanceToChill, SecondaryStat.chanceToChill, "Chilled");
        Check(SecondaryStat.chanceToShock, SecondaryStat.chanceToShockMeleeAttacker, "Shocked");
        Check(SecondaryStat.chanceToFear, SecondaryStat.chanceToFear, "Feared");
        Check(SecondaryStat.chanceToPoison, SecondaryStat.chanceToPoison, "Poisoned");
        Check(SecondaryStat.chanceToFracture, SecondaryStat.chanceToFracture, "Fractured");
        return effects;
    }

    /// <summary>
    /// Status effects that come from who the fighter is rather than from a chance stat: a
    /// Warlock's fear, the Assassin Set's toxic flask, a spider's poison, poison spread on death,
    /// bleeding on shock.
    /// </summary>
    public void AddSpecialStatusEffects(Dwarf dwarf, List<string> statusEffects, Dictionary<SecondaryStat, float> secondaryStats)
    {
        if (dwarf.GetProfession() == Profession.Warlock)
        {
            AddUnique(statusEffects, "Feared");
        }
        if (GetItemSet(dwarf) == "Assassin Set" || dwarf.race == Race.Spider || secondaryStats[SecondaryStat.poisonSpreadOnDeath] > 0f)
        {
            AddUnique(statusEffects, "Poisoned");
        }
        if (secondaryStats[SecondaryStat.bleedOnShock] > 0f)
        {
            AddUnique(statusEffects, "Bleeding");
        }
    }

    /// <summary>
    /// The basic attack's own effects: the equipment's debuff passives and shell, and the status
    /// effect tags of the weapon kind in DwarfDatabase.BasicAttackTags (a burning fire staff, a
    /// fearsome dark staff).
    /// </summary>
    public void AddSpecialStatusEffectsForBasicAttack(Dwarf dwarf, List<string> tags)
    {
        foreach (string effect in GetSpecialStatusEffectsFromEquipment(dwarf))
        {
            AddUnique(tags, effect);
        }
        if (TryGetBasicAttackKind(GetWeaponTypeForBasicAttacks(dwarf), out BasicAttack kind) && DwarfDatabase.BasicAttackTags.TryGetValue(kind, out List<AbilityTag> kindTags))
        {
            foreach (AbilityTag tag in kindTags)
            {
                if (ALL_STATUS_EFFECTS.Contains(tag.ToString()))
                {
                    AddUnique(tags, tag.ToString());
                }
            }
        }
    }

    // "Fire Staff (2H)" -> FireStaff, "Holy Hammer (1H)" -> HolyHammer1.
    private static bool TryGetBasicAttackKind(string weaponType, out BasicAttack kind)
    {
        int bracket = weaponType.IndexOf('(');
        string name = (bracket >= 0 ? weaponType.Substring(0, bracket) : weaponType).Replace(" ", "");
        if (Enum.TryParse(name, out kind))
        {
            return true;
        }
        string hand = weaponType.Contains("(1H)") ? "1" : "2";
        return Enum.TryParse(name + hand, out kind);
    }

    public void AddSpecialStatusEffectsForUltimate(string ultimate, string itemSet, List<string> tags)
    {
        if (ultimate != null && ULTIMATE_STATUS_EFFECTS.TryGetValue(ultimate, out string effect))
        {
            AddUnique(tags, effect);
        }
        if (itemSet != null && SET_ULTIMATE_STATUS_EFFECTS.TryGetValue(itemSet, out string setEffect))
        {
            AddUnique(tags, setEffect);
        }
    }

    // ---------------------------------------------------------------- text

    /// <summary>
    /// Caches the stat and formula words used in the ability texts; called again after a language
    /// change, and lazily on first use.
    /// </summary>
    public void InitializeLocalization()
    {
        _localizedStrings.Clear();
        foreach (string key in new[] { "WeaponDamage", "Stamina", "Strength", "Wisdom", "Intelligence", "Dexterity", "Speed", "Weight", "DamageMultiplier", "HealMultiplier" })
        {
            _localizedStrings[key] = Localize("Classes and Stats", key);
        }
    }

    private string L(string key)
    {
        if (_localizedStrings.Count == 0)
        {
            InitializeLocalization();
        }
        return _localizedStrings.TryGetValue(key, out string value) ? value : Localize("Classes and Stats", key);
    }

    private static string Localize(string table, string key)
    {
        return LocalizationManager.Instance != null ? LocalizationManager.Instance.GetLocalizedString(table, key) : key;
    }

    private static string SafeFormat(string text, List<string> values)
    {
        try
        {
            return string.Format(text, values.Cast<object>().ToArray());
        }
        catch (FormatException)
        {
            return text;
        }
    }

    private static string NumberWithFormula(string value, string formula, bool showFormula)
    {
        return "<color=#40c4ffff>" + value + "<color=#fadd8cff>" + (showFormula && formula != "" ? " " + formula : "") + "</color></color>";
    }

    private static string FormulaOnly(string formula)
    {
        return "<color=#fadd8cff>" + formula + "</color>";
    }

    private static string NumbersText(List<int> numbers)
    {
        if (numbers == null || numbers.Count == 0)
        {
            return "";
        }
        return numbers.Count > 1 && numbers[1] != numbers[0] ? numbers[0] + " - " + numbers[1] : numbers[0].ToString();
    }

    // "WeaponDamage + Stamina + Wisdom"; a doubled attribute reads "2 * Dexterity".
    private string AttributeSum(List<MainStat> attributes)
    {
        List<string> parts = new List<string>();
        foreach (var group in attributes.GroupBy(a => a))
        {
            parts.Add((group.Count() > 1 ? group.Count() + " * " : "") + L(group.Key.ToString()));
        }
        return string.Join(" + ", parts);
    }

    private string AutoAttackFormula(string attackName, List<MainStat> attributes)
    {
        if (attackName == "Rally")
        {
            return "[(3 + " + L("Wisdom") + " / 100)% * " + L("HealMultiplier") + "]";
        }
        if (attributes == null)
        {
            attributes = new List<MainStat> { ATTACK_FORMULA_STAT.TryGetValue(attackName, out MainStat stat) ? stat : MainStat.Strength };
        }
        string sum = L("WeaponDamage") + " + " + AttributeSum(attributes);
        return IsHealAttack(attackName) ? "[" + sum + "]" : "[(" + sum + ") * " + L("DamageMultiplier") + "]";
    }

    private string UltimateFormula(string ultimate, List<MainStat> attributes)
    {
        if (!ULTIMATE_RULES.TryGetValue(ultimate, out UltimateRule rule))
        {
            return "";
        }
        string factor = rule.multiplier == 1f ? "" : rule.multiplier.ToString("0.##", System.Globalization.CultureInfo.InvariantCulture) + " * ";
        switch (rule.kind)
        {
            case UltimateKind.Weapon:
                return "[" + factor + "(" + L("WeaponDamage") + " + " + AttributeSum(attributes ?? new List<MainStat> { MainStat.Strength }) + ") * " + L("DamageMultiplier") + "]";
            case UltimateKind.Damage:
                return "[" + factor + L(rule.stat.ToString()) + " * " + L("DamageMultiplier") + "]";
            case UltimateKind.Heal:
                return "[" + factor + L(rule.stat.ToString()) + " * " + L("HealMultiplier") + "]";
            case UltimateKind.Duration:
                return "[5 + " + L("Wisdom") + " / 100]";
        }
        return "";
    }

    private string TargetsFormula(string ultimate)
    {
        if (!ULTIMATE_RULES.TryGetValue(ultimate, out UltimateRule rule) || rule.targets == 0)
        {
            return "";
        }
        return rule.targetPer > 0 ? "[" + rule.targets + " + " + L(rule.targetStat.ToString()) + " / " + rule.targetPer + "]" : "[" + rule.targets + "]";
    }

    public string GetLocalizedDamageAndFormulaAutoAttack(List<int> numbers, string abilityString, bool showFormulas)
    {
        string value = NumbersText(numbers);
        if (value == "")
        {
            return "";
        }
        if (abilityString == "Rally")
        {
            value += "%";
        }
        return NumberWithFormula(value, AutoAttackFormula(abilityString, _lastAttackAttributes), showFormulas);
    }

    public string GetLocalizedDamageAndFormulaUltimate(List<int> numbers, string abilityString, bool showFormulas)
    {
        string value = NumbersText(numbers);
        if (value == "")
        {
            return "";
        }
        if (ULTIMATE_RULES.TryGetValue(abilityString, out UltimateRule rule) && rule.kind == UltimateKind.Duration)
        {
            value = (numbers[0] / 100f).ToString("0.0#", System.Globalization.CultureInfo.InvariantCulture);
        }
        return NumberWithFormula(value, UltimateFormula(abilityString, _lastAttackAttributes), showFormulas);
    }

    public string GetLocalizedTargetsAndFormulaUltimate(int numTargets, string abilityString, bool showFormulas)
    {
        return NumberWithFormula(numTargets.ToString(), TargetsFormula(abilityString), showFormulas);
    }

    /// <summary>
    /// The basic attack's name and description, its number shown as the formula (no dwarf given).
    /// </summary>
    public string CreateAutoAttackDetails(string attackName)
    {
        string description = Localize("Ultimates and Passives", attackName + " description");
        List<string> values = new List<string> { FormulaOnly(AutoAttackFormula(attackName, null)) };
        return "\n<size=80%><color=#fadd8cff>" + Localize("Ultimates and Passives", attackName) + ":</color> " + SafeFormat(description, values) + "</size>";
    }

    public string CreateUltimateDetails(string ultimate)
    {
        if (string.IsNullOrEmpty(ultimate) || ultimate == "None")
        {
            return "";
        }
        string description = Localize("Ultimates and Passives", ultimate + " description");
        List<string> values = new List<string>();
        string damage = UltimateFormula(ultimate, null);
        if (damage != "") values.Add(FormulaOnly(damage));
        string targets = TargetsFormula(ultimate);
        if (targets != "") values.Add(FormulaOnly(targets));
        return "\n<size=80%><color=#ff00ffff>" + Localize("Ultimates and Passives", ultimate) + ":</color> " + SafeFormat(description, values) + "</size>";
    }

    /// <summary>
    /// A passive's name and description; its scaling shown as the formula and its own value last,
    /// as in PanelPassives.
    /// </summary>
    public string CreatePassiveDetails(KeyValuePair<string, int> passive)
    {
        string description = Localize("Ultimates and Passives", passive.Key + " description");
        List<string> values = new List<string>();
        switch (passive.Key)
        {
            case "Fire Arrows":
            case "Ice Arrows":
            case "Call of Darkness":
            case "Call of Thunder":
            case "Call of Fire":
                values.Add(FormulaOnly("[" + L("Intelligence") + "]"));
                break;
            case "Explosive Arrows":
            case "Explosive Shells":
                values.Add(FormulaOnly("[0.7 * " + L("Dexterity") + "]"));
                break;
        }
        values.Add(passive.Value.ToString());
        return "\n<size=80%><color=#00ffffff>" + Localize("Ultimates and Passives", passive.Key) + ":</color> " + SafeFormat(description, values) + "</size>";
    }

    /// <summary>
    /// The description of a tag or status effect with this fighter's numbers: burn and poison
    /// damage per tick with their tick time and stacks, chill and fear per stack with their stack
    /// limits, the crusader hammer's damage.
    /// </summary>
    public string GenerateFullLocalizedTagString(string tag, Dictionary<MainStat, int> mainStats, Dictionary<SecondaryStat, float> secondaryStats, Dictionary<ClanHelpers.Formation, int> formations)
    {
        string description = Localize("Classes and Stats", tag + " description");
        List<string> values = new List<string>();
        float damageMultiplier = 1f + secondaryStats[SecondaryStat.damageIncrease] / 100f;
        switch (tag)
        {
            case "Burning":
            {
                float burn = mainStats[MainStat.Intelligence] / 10f;
                string formula = "[" + L("Intelligence") + " * 0.1]";
                if (RuneCircleManager.Instance != null && RuneCircleManager.Instance.HasSpecialRune("Holy Fire"))
                {
                    burn += mainStats[MainStat.Wisdom] / 10f;
                    formula = "[(" + L("Intelligence") + " + " + L("Wisdom") + ") * 0.1]";
                }
                burn *= (1f + secondaryStats[SecondaryStat.burnDamage] / 100f) * damageMultiplier;
                values.Add(NumberWithFormula(burn.ToString("0.#", System.Globalization.CultureInfo.InvariantCulture), formula, true));
                values.Add("0.5");
                break;
            }
            case "Chilled":
                values.Add("10");
                values.Add((5 + Mathf.RoundToInt(secondaryStats[SecondaryStat.chilledStacks])).ToString());
                break;
            case "Feared":
            {
                int stacks = 6;
                if (formations != null && formations.TryGetValue(ClanHelpers.Formation.DarkPact, out int pact))
                {
                    stacks += Mathf.FloorToInt(ClanHelpers.GetScalingNumberForFormation(ClanHelpers.Formation.DarkPact, pact));
                }
                values.Add("5");
                values.Add(stacks.ToString());
                break;
            }
            case "Poisoned":
            {
                float poison = mainStats[MainStat.Dexterity] / 10f * (1f + secondaryStats[SecondaryStat.poisonDamage] / 100f) * damageMultiplier;
                values.Add(NumberWithFormula(poison.ToString("0.#", System.Globalization.CultureInfo.InvariantCulture), "[" + L("Dexterity") + " * 0.1]", true));
                values.Add("1");
                values.Add((5 + Mathf.RoundToInt(secondaryStats[SecondaryStat.poisonStacks])).ToString());
                break;
            }
            case "Crusader":
            {
                float hammer = mainStats[MainStat.Weight] * 0.1f * damageMultiplier;
                values.Add(NumberWithFormula(Mathf.RoundToInt(hammer).ToString(), "[" + L("Weight") + " * 0.1]", true));
                break;
            }
        }
        return SafeFormat(description, values);
    }

    // ---------------------------------------------------------------- helpers

    private static Dictionary<MainStat, int> NewBaseStatDict()
    {
        Dictionary<MainStat, int> dict = new Dictionary<MainStat, int>();
        foreach (MainStat stat in BASE_STATS)
        {
            dict[stat] = 0;
        }
        return dict;
    }

    private static IEnumerable<Item> EquippedItems(Dwarf dwarf)
    {
        return dwarf.items.Values.Where(item => item != null);
    }

    private static void AddUnique(List<string> list, string value)
    {
        if (!list.Contains(value))
        {
            list.Add(value);
        }
    }
}

/*
 * Builds an in-memory catalogue of rune templates when the component wakes, and hands out
 * configured copies of them. Runes are stored per RuneType in two dictionaries: one pool offered
 * at every tier and one offered only at tier 3. The first instance registers itself in a static
 * field, and any later instance destroys its GameObject. Callers then roll a random rune, list
 * every rune for a tier, expand a rune into its profession and damage-type variants, or fetch one
 * by title. Most of these lookups build a fresh Rune through the copy constructor and then set its
 * tier, and sometimes its profession or damage type, on that copy. Building reads
 * SaveDataManager.Instance, so that singleton and its globalData must exist when Awake runs.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class RuneDatabase : MonoBehaviour
{


    /// <summary>
    /// Static handle to the surviving instance, set by the first Awake to run. It stays null until
    /// then, so any lookup made before that point fails on a null reference.
    /// </summary>
    public static RuneDatabase Instance;

    /// <summary>
    /// Templates offered at every tier. BuildAllTierRunes fills them under the Offensive,
    /// Defensive, Support and Ultimate keys. Every lookup indexes this dictionary directly, so
    /// passing a RuneType outside those four keys throws KeyNotFoundException instead of returning
    /// null. Lookups copy the stored Rune objects before changing them, so the templates keep their
    /// authored values.
    /// </summary>
    public Dictionary<RuneType, List<Rune>> runesAllTiers = new Dictionary<RuneType, List<Rune>>();

    /// <summary>
    /// Templates offered only at tier 3, under the same four keys. Every stat list in them has
    /// zeros in its first two slots. GetRandomRune and GetAllRunesOfTierAndType draw from this pool
    /// only when the requested tier is 3. GetRune also searches it, but it forces the copy's tier
    /// to 3.
    /// </summary>
    public Dictionary<RuneType, List<Rune>> runesTier3 = new Dictionary<RuneType, List<Rune>>();

    /// <summary>
    /// Pool used to re-roll or expand a rune's damage type. It holds five entries, each with a 1/5
    /// chance in GetRandomRune. It contains All but not Dark, Holy or Poison, so those types only
    /// appear on runes whose template sets them directly.
    /// </summary>
    private static List<DamageType> POSSIBLE_DIRECT_DAMAGE_TYPES = new List<DamageType>{
        DamageType.All,
        DamageType.Physical,
        DamageType.Thunder,
        DamageType.Fire,
        DamageType.Ice
    };

    /// <summary>
    /// Pool used to re-roll or expand a rune's profession. It has eight entries including All, so a
    /// random pick lands on All one time in eight.
    /// </summary>
    private static List<Profession> POSSIBLE_PROFESSIONS = new List<Profession>
    {
        Profession.All,
        Profession.Knight,
        Profession.Priest,
        Profession.Warrior,
        Profession.Mage,
        Profession.Thief,
        Profession.Archer,
        Profession.Supporter,
    };

    /// <summary>
    /// Unity calls this once per component instance. The catalogue has to be complete here, before
    /// other objects ask Instance for runes.
    /// </summary>
    private void Awake()
    {
        // A second RuneDatabase in the scene finds Instance already set.
        if (Instance != null)
        {
            // Destroys the whole GameObject, not only this component. The return skips rebuilding,
            // so the first instance's catalogue remains the one in use.
            Destroy(gameObject);
            return;
        }
        else
        {
            Instance = this;
        }

        // The two build methods are independent of each other. Each one overwrites its
        // dictionary's four keys.
        BuildAllTierRunes();
        BuildTier3Runes();
    }

    /// <summary>
    /// Returns a random copy of a template of the given type, stamped with the requested tier. Tier
    /// 3 first flips a coin between the two pools. Any other tier value, including out-of-range
    /// values, uses only the all-tier pool. A second roll then decides whether the copy keeps its
    /// template profession and damage type or gets one of them re-rolled. No Ultimate filtering for
    /// tier 1 happens here, unlike in GetAllRunesOfTierAndType.
    /// </summary>
    public Rune GetRandomRune(int tier, RuneType runeType)
    {
        Rune rune;

        // have a 50% to get a tier 3 rune because they are cool
        if (tier == 3 && UnityEngine.Random.Range(0f, 1f) < 0.5f)
        {
            // The integer overload of Random.Range excludes its maximum, so the index runs from 0
            // to Count-1. The pool is never empty because both build methods add entries to every
            // key. Copying keeps the stored template untouched when the tier and other fields
            // change below.
            rune = new Rune(runesTier3[runeType][UnityEngine.Random.Range(0, runesTier3[runeType].Count)]);
        }
        else
        {
            rune = new Rune(runesAllTiers[runeType][UnityEngine.Random.Range(0, runesAllTiers[runeType].Count)]);
        }

        // change the tier
        rune.tier = tier;

        // Specific runes keep their authored profession and damage type (for example Block stays
        // Knight), so only the tier changes.
        if (rune.runeSubType == RuneSubType.Specific)
        {
            return rune;
        }

        // chance something random will be defined
        float randomNumber = UnityEngine.Random.Range(0f, 1f);
        // A roll under 0.2 leaves both fields at their template values. For any other result, the
        // same number is reused below to choose which field to re-roll.
        if (randomNumber < 0.2f)
        {
            return rune;
        }

        // if its a direct damage type, if the random number is above 60, then its a profession, otherwise its a damage type
        bool directDamageType = randomNumber < 0.6f;
        // fixed rune, always set to direct damage type
        if (rune.runeSubType == RuneSubType.DamageType)
        {
            // A DamageType rune always re-rolls its damage type once past the 20% check. Overall
            // it keeps its template 20% of the time and gets a random damage type 80% of the time.
            directDamageType = true;
        }
        // fixed profession, always profession
        if (rune.runeSubType == RuneSubType.Profession)
        {
            // A Profession rune always re-rolls its profession once past the 20% check, for
            // example 80% of Affliction: Burn rolls replace its template Knight.
            directDamageType = false;
        }

        // An Indefinite rune reaches this point with either flag value. A roll of 0.45 falls in
        // [0.2, 0.6) and picks a damage type, while 0.75 picks a profession, giving 40% each.
        if (directDamageType)
        {
            // Only damageType is replaced here, and the profession keeps its template value. The
            // pool includes All, so a rune whose template damage type is Thunder can come out as
            // All.
            rune.damageType = POSSIBLE_DIRECT_DAMAGE_TYPES[(UnityEngine.Random.Range(0, POSSIBLE_DIRECT_DAMAGE_TYPES.Count))];
        }
        else
        {
            // Only profession is replaced here, and the damage type keeps its template value.
            rune.profession = POSSIBLE_PROFESSIONS[UnityEngine.Random.Range(0, POSSIBLE_PROFESSIONS.Count)];
        }

        return rune;


    }

    /// <summary>
    /// Lists copies of every template a player could hold at the given tier. Tier 3 appends the
    /// tier-3 pool after the all-tier pool, so all-tier runes come first. No variants are expanded,
    /// so each copy keeps its template profession and damage type. For example, tier 1 Ultimate
    /// returns an empty list, tier 2 Ultimate returns copies of all eight all-tier ultimates, and
    /// tier 3 Ultimate returns those eight plus Hope and Plea.
    /// </summary>
    public List<Rune> GetAllRunesOfTierAndType(int tier, RuneType runeType)
    {
        List<Rune> allRunesOfTierAndType = new List<Rune>();
        // AddRange copies only the references into this new list, so the dictionary's own lists
        // are not changed.
        allRunesOfTierAndType.AddRange(runesAllTiers[runeType]);
        if (tier == 3)
        {
            allRunesOfTierAndType.AddRange(runesTier3[runeType]);
        }

        // remove all ultimate runes if tier is 1
        List<Rune> cleanedRunes = new List<Rune>();
        foreach (Rune rune in allRunesOfTierAndType)
        {
            // A rune is kept unless it is both Ultimate and requested at tier 1. The check uses
            // the rune's own runeType, which matches the requested key because each template list
            // holds one type. All-tier ultimates carry 0 in their first stat slot.
            if (rune.runeType != RuneType.Ultimate || tier != 1)
            {
                // Each kept entry is copied before its tier is set, so templates shared with other
                // lookups are not restamped.
                Rune newRune = new Rune(rune);
                newRune.tier = tier;

                cleanedRunes.Add(newRune);
            }
        }
        return cleanedRunes;
    }

    /// <summary>
    /// Expands a rune into the concrete profession and damage-type combinations it can take. A
    /// DamageType rune gives five copies with profession All (three for the two titles below). A
    /// Profession rune gives eight copies with damage type All (seven for the Affliction runes). An
    /// Indefinite rune gives both sets minus one duplicate, 5 + 7 = 12. Any other subtype than
    /// these four yields an empty list.
    /// </summary>
    public List<Rune> GetRuneVariations(Rune rune)
    {
        List<Rune> runeVariations = new List<Rune>();
        // A Specific rune has a single form, and the list holds the very object passed in rather
        // than a copy. Changes made to that entry affect the caller's rune.
        if (rune.runeSubType == RuneSubType.Specific)
        {
            runeVariations.Add(rune);
            return runeVariations;
        }

        if (rune.runeSubType == RuneSubType.DamageType || rune.runeSubType == RuneSubType.Indefinite)
        {
            // Refers to the shared static list without copying it. The loop below only reads it.
            List<DamageType> damageTypes = POSSIBLE_DIRECT_DAMAGE_TYPES;
            // temp fix, cant be all
            if (rune.title == "Way of the Fist" || rune.title == "Ephemeral Echo")
            {
                // These two titles are limited to the three elemental types, so each produces
                // exactly three variations and never an All damage type.
                damageTypes = new List<DamageType> { DamageType.Thunder, DamageType.Fire, DamageType.Ice };
            }

            foreach (DamageType damageType in damageTypes)
            {
                Rune runeVariation = new Rune(rune);
                // Profession is reset to All even when the input carried a specific profession, so
                // damage-type variants differ only in damageType.
                runeVariation.profession = Profession.All;
                runeVariation.damageType = damageType;

                runeVariations.Add(runeVariation);
            }



        }

        if (rune.runeSubType == RuneSubType.Profession || rune.runeSubType == RuneSubType.Indefinite)
        {
            foreach (Profession profession in POSSIBLE_PROFESSIONS)
            {
                //  prevent "all get on ult" from getting all professions (otherwise its not obtainable)

                if (profession != Profession.All || (rune.runeSubType != RuneSubType.Indefinite && !rune.title.Equals("Affliction: Burn") && !rune.title.Equals("Affliction: Freeze") && !rune.title.Equals("Affliction: Shock")))
                {
                    Rune runeVariation = new Rune(rune);
                    runeVariation.profession = profession;
                    // Damage type is fixed to All, so profession variants differ only in
                    // profession.
                    runeVariation.damageType = DamageType.All;

                    runeVariations.Add(runeVariation);
                }
            }
        }

        return runeVariations;
    }

    /// <summary>
    /// Fetches a copy of a template by exact, case-sensitive title within one RuneType. The
    /// all-tier pool is searched first, so it wins if a title appears in both pools. The profession
    /// and damageType arguments apply only to non-Specific runes. The defaults (All, All) therefore
    /// overwrite a template's own values unless the caller passes them.
    /// </summary>
    public Rune GetRune(string name, RuneType runeType, int tier = 1, Profession profession = Profession.All, DamageType damageType = DamageType.All)
    {
        Rune rune;

        // FindIndex returns -1 when no title matches. Find then repeats the same scan to fetch the
        // matching template.
        if (runesAllTiers[runeType].FindIndex(rune => rune.title == name) >= 0)
        {
            rune = new Rune(runesAllTiers[runeType].Find(rune => rune.title == name));
            rune.tier = tier;
        }
        else if (runesTier3[runeType].FindIndex(rune => rune.title == name) >= 0)
        {
            // Tier-3-only runes are forced to tier 3 whatever tier was requested, because their
            // first two stat slots are zero.
            rune = new Rune(runesTier3[runeType].Find(rune => rune.title == name));
            rune.tier = 3;
        }
        else
        { // otherwise rune is not defined, return null
            // A title that is absent, such as Armageddon when its unlock condition failed during
            // building, is logged and yields null, so callers must check for null. A RuneType
            // missing from the dictionaries throws before reaching this point.
            Debug.Log("Rune not found: " + name);
            return null;
        }

        // for runes that are all tier 1 (pure profession runes, aka the only runes that can be all tier 1
        if (rune.runeSubType != RuneSubType.Specific)
        {
            // For example, GetRune("Affliction: Burn", RuneType.Offensive) with default arguments
            // returns a tier-3 copy whose profession is All, not the template's Knight, and whose
            // damage type is All.
            rune.profession = profession;
            rune.damageType = damageType;
        }

        return rune;
    }

    /// <summary>
    /// Fills runesAllTiers with the four pools of templates offered at every tier. Each entry is
    /// appended and then configured through its last index. Each stat maps to a three-value list,
    /// and the authored comments describe the values as base plus per-tier steps. Dictionary.Add
    /// throws on a repeated key, so each rune adds a given stat at most once. Runes that never set
    /// runeSubType keep whatever value the Rune constructor gives.
    /// </summary>
    private void BuildAllTierRunes()
    {
        // Offensive Runes
        List<Rune> offensiveRunes = new List<Rune>();

        // Base 2% damage, +2% per tier
        offensiveRunes.Add(new Rune("Focus", "rune_4n", RuneType.Offensive));
        // Focus sets no subtype, so how it is re-rolled or expanded depends on the constructor's
        // default runeSubType.
        offensiveRunes[offensiveRunes.Count - 1].secondaryStats.Add(SecondaryStat.AllDamageDealt, new List<float> { 2, 4, 6 });

        // Base 4% own buffs, +4% per tier
        offensiveRunes.Add(new Rune("Havoc", "rune_4w", RuneType.Offensive));
        offensiveRunes[offensiveRunes.Count - 1].secondaryStats.Add(SecondaryStat.AllOwnBuffsAmplified, new List<float> { 4, 8, 12 });

        // Base 4% on crits, +4% per tier
        offensiveRunes.Add(new Rune("Deep Wounds", "rune_8n", RuneType.Offensive));
        offensiveRunes[offensiveRunes.Count - 1].secondaryStats.Add(SecondaryStat.NormalHitAmplifier, new List<float> { 4, 8, 12 });
        // The Profession subtype makes random rolls re-pick the profession and makes
        // GetRuneVariations produce eight profession copies.
        offensiveRunes[offensiveRunes.Count - 1].runeSubType = RuneSubType.Profession;

        // Base 4% attackspeed, +4% per tier
        offensiveRunes.Add(new Rune("Bloodlust", "rune_8s", RuneType.Offensive));
        offensiveRunes[offensiveRunes.Count - 1].secondaryStats.Add(SecondaryStat.AttackSpeed, new List<float> { 4, 8, 12 });
        offensiveRunes[offensiveRunes.Count - 1].runeSubType = RuneSubType.Profession;

        offensiveRunes.Add(new Rune("Venom", "rune_6n", RuneType.Offensive));
        offensiveRunes[offensiveRunes.Count - 1].secondaryStats.Add(SecondaryStat.AdditionalMultipleChainTargets, new List<float> { 2, 4, 6 });
        // The Specific subtype keeps this rune fixed in rolls, variations and GetRune.
        offensiveRunes[offensiveRunes.Count - 1].runeSubType = RuneSubType.Specific;

        offensiveRunes.Add(new Rune("Wrath", "rune_8e", RuneType.Offensive));
        offensiveRunes[offensiveRunes.Count - 1].secondaryStats.Add(SecondaryStat.WrathEffects, new List<float> { 2, 4, 6 });

        // The unlock check runs only during Awake. Formations unlocked later in the session do not
        // add Armageddon to this pool, and GetRune returns null for it while it is absent.
        if (SaveDataManager.Instance.globalData.unlockedFormations.Contains(ClanHelpers.Formation.BattleruneInferno) || SaveDataManager.Instance.globalData.unlockedFormations.Contains(ClanHelpers.Formation.BattleruneCelestialArrows) || SaveDataManager.Instance.globalData.unlockedFormations.Contains(ClanHelpers.Formation.BattleruneCataclysm))
        {
            // needs the mastery rewards to function
            offensiveRunes.Add(new Rune("Armageddon", "rune_12n", RuneType.Offensive));
            offensiveRunes[offensiveRunes.Count - 1].secondaryStats.Add(SecondaryStat.HungerDurationIncrease, new List<float> { 4, 8, 12 });
            offensiveRunes[offensiveRunes.Count - 1].runeSubType = RuneSubType.Specific;
        }

        offensiveRunes.Add(new Rune("Fear of the Dark", "rune_13n", RuneType.Offensive));
        offensiveRunes[offensiveRunes.Count - 1].secondaryStats.Add(SecondaryStat.DarknessPartyDamageBoost, new List<float> { 12, 20, 28 });
        // Dark is not in the re-roll pool, and the Specific subtype means this damage type is
        // never replaced.
        offensiveRunes[offensiveRunes.Count - 1].damageType = DamageType.Dark;
        offensiveRunes[offensiveRunes.Count - 1].runeSubType = RuneSubType.Specific;

        offensiveRunes.Add(new Rune("Inquisition", "rune_22n", RuneType.Offensive));
        offensiveRunes[offensiveRunes.Count - 1].secondaryStats.Add(SecondaryStat.PatriotismBonus, new List<float> { 2, 4, 8 });
        offensiveRunes[offensiveRunes.Count - 1].damageType = DamageType.Holy;
        offensiveRunes[offensiveRunes.Count - 1].runeSubType = RuneSubType.Specific;

        offensiveRunes.Add(new Rune("Harbinger", "rune_22s", RuneType.Offensive));
        offensiveRunes[offensiveRunes.Count - 1].secondaryStats.Add(SecondaryStat.PenanceBonus, new List<float> { 2, 4, 8 });
        // A second stat on the same rune carries negative values, and its list grows more negative
        // with tier rather than more positive.
        offensiveRunes[offensiveRunes.Count - 1].secondaryStats.Add(SecondaryStat.RelianceDamageDecrease, new List<float> { -1, -2, -4 });
        offensiveRunes[offensiveRunes.Count - 1].damageType = DamageType.Dark;
        offensiveRunes[offensiveRunes.Count - 1].runeSubType = RuneSubType.Specific;

        offensiveRunes.Add(new Rune("Shattering Ice", "rune_27w", RuneType.Offensive));
        // This rune stores a GlobalRuneStat in runeStats instead of using secondaryStats.
        offensiveRunes[offensiveRunes.Count - 1].runeStats.Add(GlobalRuneStat.Tier3RuneValueBoost, new List<float> { 8, 12, 20 });
        offensiveRunes[offensiveRunes.Count - 1].runeSubType = RuneSubType.Specific;


        // Defensive Runes
        List<Rune> defensiveRunes = new List<Rune>();

        // Base 8% respective damage mitigation, +4% per tier
        defensiveRunes.Add(new Rune("Stone Skin", "rune_5e", RuneType.Defensive));
        // Stone Skin and Iron Blood set no subtype or damage type, so they keep the constructor
        // defaults for both.
        defensiveRunes[defensiveRunes.Count - 1].secondaryStats.Add(SecondaryStat.DamageMitigation, new List<float> { 8, 12, 16 });

        // Base 8% HP, +4% per tier
        defensiveRunes.Add(new Rune("Iron Blood", "rune_5w", RuneType.Defensive));
        defensiveRunes[defensiveRunes.Count - 1].secondaryStats.Add(SecondaryStat.PartyHealth, new List<float> { 8, 12, 16 });

        // Base 8% damage mitigation, +4% per tier
        // but, go through easch damage type
        defensiveRunes.Add(new Rune("Magic Resistance: Fire", "rune_5s", RuneType.Defensive));
        // The three Magic Resistance runes share one icon id. Titles keep them apart for GetRune,
        // and each has a different mitigation stat.
        defensiveRunes[defensiveRunes.Count - 1].secondaryStats.Add(SecondaryStat.MagicalFireMitigation, new List<float> { 8, 12, 16 });
        defensiveRunes.Add(new Rune("Magic Resistance: Ice", "rune_5s", RuneType.Defensive));
        defensiveRunes[defensiveRunes.Count - 1].secondaryStats.Add(SecondaryStat.MagicalIceMitigation, new List<float> { 8, 12, 16 });
        defensiveRunes.Add(new Rune("Magic Resistance: Thunder", "rune_5s", RuneType.Defensive));
        defensiveRunes[defensiveRunes.Count - 1].secondaryStats.Add(SecondaryStat.MagicalThunderMitigation, new List<float> { 8, 12, 16 });

        // Let shield trigger +2% per tier
        defensiveRunes.Add(new Rune("Block", "rune_1", RuneType.Defensive));
        defensiveRunes[defensiveRunes.Count - 1].secondaryStats.Add(SecondaryStat.ReactiveShieldTriggerCooldownReduction, new List<float> { 4, 6, 8 });
        // Block is tied to Knight, and its Specific subtype keeps that profession in every lookup.
        defensiveRunes[defensiveRunes.Count - 1].profession = Profession.Knight;
        defensiveRunes[defensiveRunes.Count - 1].runeSubType = RuneSubType.Specific;

        defensiveRunes.Add(new Rune("Meditation", "rune_7s", RuneType.Defensive));
        defensiveRunes[defensiveRunes.Count - 1].secondaryStats.Add(SecondaryStat.AbilityCooldownReduction, new List<float> { 4, 6, 8 });
        // Meditation uses the Profession subtype, so it expands into eight profession variants.
        defensiveRunes[defensiveRunes.Count - 1].runeSubType = RuneSubType.Profession;


        defensiveRunes.Add(new Rune("Vampiric", "rune_10n", RuneType.Defensive));
        // Values may be fractional, here 0.8 per step.
        defensiveRunes[defensiveRunes.Count - 1].secondaryStats.Add(SecondaryStat.ChanceToRecoverOnHit, new List<float> { 0.8f, 1.6f, 2.4f });

        defensiveRunes.Add(new Rune("Mend", "rune_11", RuneType.Defensive));
        defensiveRunes[defensiveRunes.Count - 1].secondaryStats.Add(SecondaryStat.BarrierMagnitudeIncrease, new List<float> { 2, 4, 6 });
        defensiveRunes[defensiveRunes.Count - 1].runeSubType = RuneSubType.Profession;

        defensiveRunes.Add(new Rune("Frostborn", "rune_26", RuneType.Defensive));
        // Frostborn adds three distinct stat keys to one rune, which Dictionary.Add allows because
        // none repeat.
        defensiveRunes[defensiveRunes.Count - 1].secondaryStats.Add(SecondaryStat.MagicalIceMitigation, new List<float> { 20, 28, 40 });
        defensiveRunes[defensiveRunes.Count - 1].secondaryStats.Add(SecondaryStat.MagicalFireMitigation, new List<float> { 20, 28, 40 });
        defensiveRunes[defensiveRunes.Count - 1].secondaryStats.Add(SecondaryStat.FreezeMitigation, new List<float> { 1, 2, 4 });
        defensiveRunes[defensiveRunes.Count - 1].damageType = DamageType.Ice;
        defensiveRunes[defensiveRunes.Count - 1].runeSubType = RuneSubType.Specific;

        // Support Runes
        List<Rune> supportRunes = new List<Rune>();

        supportRunes.Add(new Rune("Gold Rush", "rune_2n", RuneType.Support));
        // Support runes store their values in outOfCombatStats. Every support rune in both pools
        // is Specific, so random rolls and variations never change their profession or damage
        // type.
        supportRunes[supportRunes.Count - 1].outOfCombatStats.Add(OutOfCombatStat.TreasureHuntGoldGain, new List<float> { 4, 8, 12 });
        supportRunes[supportRunes.Count - 1].runeSubType = RuneSubType.Specific;

        supportRunes.Add(new Rune("Boldness", "rune_2e", RuneType.Support));
        supportRunes[supportRunes.Count - 1].outOfCombatStats.Add(OutOfCombatStat.OfferingEffect, new List<float> { 4, 8, 12 });
        supportRunes[supportRunes.Count - 1].runeSubType = RuneSubType.Specific;

        supportRunes.Add(new Rune("Plunder", "rune_2s", RuneType.Support));
        supportRunes[supportRunes.Count - 1].outOfCombatStats.Add(OutOfCombatStat.TreasureHuntPlunderChance, new List<float> { 12, 24, 36 });
        supportRunes[supportRunes.Count - 1].runeSubType = RuneSubType.Specific;

        supportRunes.Add(new Rune("Reputation", "rune_2w", RuneType.Support));
        supportRunes[supportRunes.Count - 1].outOfCombatStats.Add(OutOfCombatStat.TreasureHuntShardGain, new List<float> { 12, 24, 36 });
        supportRunes[supportRunes.Count - 1].runeSubType = RuneSubType.Specific;

        supportRunes.Add(new Rune("Miner", "rune_20n", RuneType.Support));
        supportRunes[supportRunes.Count - 1].outOfCombatStats.Add(OutOfCombatStat.MineEffect, new List<float> { 8, 12, 16 });
        supportRunes[supportRunes.Count - 1].runeSubType = RuneSubType.Specific;

        supportRunes.Add(new Rune("Blacksmith", "rune_20w", RuneType.Support));
        supportRunes[supportRunes.Count - 1].outOfCombatStats.Add(OutOfCombatStat.ItemEnhancementBoost, new List<float> { 16, 24, 32 });
        supportRunes[supportRunes.Count - 1].runeSubType = RuneSubType.Specific;

        supportRunes.Add(new Rune("Brewmaster", "rune_21n", RuneType.Support));
        supportRunes[supportRunes.Count - 1].outOfCombatStats.Add(OutOfCombatStat.BrewCastAmount, new List<float> { 12, 20, 28 });
        supportRunes[supportRunes.Count - 1].runeSubType = RuneSubType.Specific;

        supportRunes.Add(new Rune("Treasure Hunter", "rune_30n", RuneType.Support));
        supportRunes[supportRunes.Count - 1].outOfCombatStats.Add(OutOfCombatStat.TreasureHuntSpeed, new List<float> { 12, 20, 28 });
        supportRunes[supportRunes.Count - 1].runeSubType = RuneSubType.Specific;

        supportRunes.Add(new Rune("Challenger", "rune_30w", RuneType.Support));
        supportRunes[supportRunes.Count - 1].outOfCombatStats.Add(OutOfCombatStat.ChallengeSpeed, new List<float> { 8, 12, 16 });
        supportRunes[supportRunes.Count - 1].runeSubType = RuneSubType.Specific;

        supportRunes.Add(new Rune("Experimental Growth", "rune_37n", RuneType.Support));
        // The three Experimental runes share the same stat key and values and differ only in title
        // and icon id.
        supportRunes[supportRunes.Count - 1].outOfCombatStats.Add(OutOfCombatStat.ExperimentalFormationSpeed, new List<float> { 12, 20, 28 });
        supportRunes[supportRunes.Count - 1].runeSubType = RuneSubType.Specific;

        supportRunes.Add(new Rune("Experimental Traits", "rune_37e", RuneType.Support));
        supportRunes[supportRunes.Count - 1].outOfCombatStats.Add(OutOfCombatStat.ExperimentalFormationSpeed, new List<float> { 12, 20, 28 });
        supportRunes[supportRunes.Count - 1].runeSubType = RuneSubType.Specific;

        supportRunes.Add(new Rune("Experimental Rebirth", "rune_37w", RuneType.Support));
        supportRunes[supportRunes.Count - 1].outOfCombatStats.Add(OutOfCombatStat.ExperimentalFormationSpeed, new List<float> { 12, 20, 28 });
        supportRunes[supportRunes.Count - 1].runeSubType = RuneSubType.Specific;


        // Ultimate Runes
        List<Rune> ultimateRunes = new List<Rune>();

        ultimateRunes.Add(new Rune("Overcharged", "rune_7w", RuneType.Ultimate));
        // Every all-tier ultimate has 0 in its first slot, and GetAllRunesOfTierAndType drops
        // Ultimate runes when listing tier 1.
        ultimateRunes[ultimateRunes.Count - 1].onUltimateStats.Add(OnUltimateStat.OnUltimateChargeRecovery, new List<float> { 0, 4, 6 });
        ultimateRunes[ultimateRunes.Count - 1].runeSubType = RuneSubType.Profession;

        ultimateRunes.Add(new Rune("Heavy Fire", "rune_7e", RuneType.Ultimate));
        ultimateRunes[ultimateRunes.Count - 1].onUltimateStats.Add(OnUltimateStat.OnUltimateDualAttackSpeedIncrease, new List<float> { 0, 4, 6 });
        ultimateRunes[ultimateRunes.Count - 1].runeSubType = RuneSubType.Profession;

        ultimateRunes.Add(new Rune("Rage", "rune_10w", RuneType.Ultimate));
        ultimateRunes[ultimateRunes.Count - 1].onUltimateStats.Add(OnUltimateStat.OnUltimateDualDamageBoost, new List<float> { 0, 6, 8 });
        ultimateRunes[ultimateRunes.Count - 1].runeSubType = RuneSubType.Profession;

        ultimateRunes.Add(new Rune("Judgement", "rune_15s", RuneType.Ultimate));
        ultimateRunes[ultimateRunes.Count - 1].onUltimateStats.Add(OnUltimateStat.OnUltimatePatriotismAmplify, new List<float> { 0, 28, 40 });
        // Judgement is Specific with a Holy damage type, which cannot come from the re-roll pool.
        ultimateRunes[ultimateRunes.Count - 1].runeSubType = RuneSubType.Specific;
        ultimateRunes[ultimateRunes.Count - 1].damageType = DamageType.Holy;

        ultimateRunes.Add(new Rune("Chemical Warfare", "rune_18w", RuneType.Ultimate));
        ultimateRunes[ultimateRunes.Count - 1].onUltimateStats.Add(OnUltimateStat.OnUltimatePoisonAmplify, new List<float> { 0, 2, 4 });
        ultimateRunes[ultimateRunes.Count - 1].runeSubType = RuneSubType.Profession;

        ultimateRunes.Add(new Rune("Cleanse", "rune_29", RuneType.Ultimate));
        ultimateRunes[ultimateRunes.Count - 1].onUltimateStats.Add(OnUltimateStat.OnUltimateBonusDispel, new List<float> { 0, 12, 16 });
        ultimateRunes[ultimateRunes.Count - 1].runeSubType = RuneSubType.Profession;

        ultimateRunes.Add(new Rune("Pain Suppression", "rune_9e", RuneType.Ultimate));
        ultimateRunes[ultimateRunes.Count - 1].onUltimateStats.Add(OnUltimateStat.OnUltimateBarrierAmplify, new List<float> { 0, 6, 8 });
        ultimateRunes[ultimateRunes.Count - 1].runeSubType = RuneSubType.Profession;
        // isUnique is set on this all-tier ultimate, alongside many tier-3 runes.
        ultimateRunes[ultimateRunes.Count - 1].isUnique = true;

        ultimateRunes.Add(new Rune("Damnation", "rune_35", RuneType.Ultimate));
        ultimateRunes[ultimateRunes.Count - 1].onUltimateStats.Add(OnUltimateStat.OnUltimateLifeStealAmplify, new List<float> { 0, 28, 40 });
        ultimateRunes[ultimateRunes.Count - 1].runeSubType = RuneSubType.Specific;
        ultimateRunes[ultimateRunes.Count - 1].damageType = DamageType.Dark;

        // Assigning by key replaces any existing list for that key rather than adding to it.
        runesAllTiers[RuneType.Offensive] = offensiveRunes;
        runesAllTiers[RuneType.Defensive] = defensiveRunes;
        runesAllTiers[RuneType.Support] = supportRunes;
        runesAllTiers[RuneType.Ultimate] = ultimateRunes;
    }

    /// <summary>
    /// Fills runesTier3 with templates offered only at tier 3. Every stat list here is {0, 0, x},
    /// so these runes carry a value only in their third slot, which matches GetRune forcing their
    /// tier to 3. Most of them set isUnique. The same add-then-configure pattern as
    /// BuildAllTierRunes applies.
    /// </summary>
    private void BuildTier3Runes()
    {

        // Offensive Runes
        List<Rune> offensiveRunes = new List<Rune>();

        offensiveRunes.Add(new Rune("Multishot", "rune_8w", RuneType.Offensive));
        // Multishot is tied to Archer, and the Specific subtype keeps that profession.
        offensiveRunes[offensiveRunes.Count - 1].secondaryStats.Add(SecondaryStat.AdditionalMultipleChainWithInstantWave, new List<float> { 0, 0, 10 });
        offensiveRunes[offensiveRunes.Count - 1].runeSubType = RuneSubType.Specific;
        offensiveRunes[offensiveRunes.Count - 1].profession = Profession.Archer;

        // Each tier 2% flat damage
        offensiveRunes.Add(new Rune("Affliction: Burn", "rune_3s", RuneType.Offensive));
        // The three Affliction runes share one icon, use the Profession subtype and have Knight as
        // their template profession. GetRuneVariations omits the All profession for them, while
        // GetRune with default arguments sets their profession to All.
        offensiveRunes[offensiveRunes.Count - 1].secondaryStats.Add(SecondaryStat.FireDamageDealtFlatIncrease, new List<float> { 0, 0, 2 });
        offensiveRunes[offensiveRunes.Count - 1].runeSubType = RuneSubType.Profession;
        offensiveRunes[offensiveRunes.Count - 1].profession = Profession.Knight;

        // Each tier 1% flat ice damage
        offensiveRunes.Add(new Rune("Affliction: Freeze", "rune_3s", RuneType.Offensive));
        offensiveRunes[offensiveRunes.Count - 1].secondaryStats.Add(SecondaryStat.IceDamageDealtFlatIncrease, new List<float> { 0, 0, 1 });
        offensiveRunes[offensiveRunes.Count - 1].runeSubType = RuneSubType.Profession;
        offensiveRunes[offensiveRunes.Count - 1].profession = Profession.Knight;

        // Each tier 1.5% lightning damage
        offensiveRunes.Add(new Rune("Affliction: Shock", "rune_3s", RuneType.Offensive));
        offensiveRunes[offensiveRunes.Count - 1].secondaryStats.Add(SecondaryStat.ThunderDamageDealtFlatIncrease, new List<float> { 0, 0, 1.5f });
        offensiveRunes[offensiveRunes.Count - 1].runeSubType = RuneSubType.Profession;
        offensiveRunes[offensiveRunes.Count - 1].profession = Profession.Knight;

        // Each tier 5% damage on dot death
        offensiveRunes.Add(new Rune("Fatality: Burn", "rune_7n", RuneType.Offensive));
        // The five Fatality runes share one icon and are Specific, each with a fixed damage type.
        // Poison among them is not in the re-roll pool.
        offensiveRunes[offensiveRunes.Count - 1].secondaryStats.Add(SecondaryStat.OnAfflictionDeathFireDamageDealt, new List<float> { 0, 0, 5 });
        offensiveRunes[offensiveRunes.Count - 1].damageType = DamageType.Fire;
        offensiveRunes[offensiveRunes.Count - 1].runeSubType = RuneSubType.Specific;

        // Each tier 8% ice damage on dotdeath
        offensiveRunes.Add(new Rune("Fatality: Freeze", "rune_7n", RuneType.Offensive));
        offensiveRunes[offensiveRunes.Count - 1].secondaryStats.Add(SecondaryStat.OnAfflictionDeathIceDamageDealt, new List<float> { 0, 0, 8 });
        offensiveRunes[offensiveRunes.Count - 1].damageType = DamageType.Ice;
        offensiveRunes[offensiveRunes.Count - 1].runeSubType = RuneSubType.Specific;

        // Each tier 6% thunder damage on dotdeath
        offensiveRunes.Add(new Rune("Fatality: Shock", "rune_7n", RuneType.Offensive));
        offensiveRunes[offensiveRunes.Count - 1].secondaryStats.Add(SecondaryStat.OnAfflictionDeathThunderDamageDealt, new List<float> { 0, 0, 6 });
        offensiveRunes[offensiveRunes.Count - 1].damageType = DamageType.Thunder;
        offensiveRunes[offensiveRunes.Count - 1].runeSubType = RuneSubType.Specific;

        // Each tier 5% physical damage on dotdeath
        offensiveRunes.Add(new Rune("Fatality: Bleed", "rune_7n", RuneType.Offensive));
        offensiveRunes[offensiveRunes.Count - 1].secondaryStats.Add(SecondaryStat.OnAfflictionDeathPhysicalDamageDealt, new List<float> { 0, 0, 5 });
        offensiveRunes[offensiveRunes.Count - 1].damageType = DamageType.Physical;
        offensiveRunes[offensiveRunes.Count - 1].runeSubType = RuneSubType.Specific;

        // Each tier 5% poison damage on dotdeath
        offensiveRunes.Add(new Rune("Fatality: Poison", "rune_7n", RuneType.Offensive));
        offensiveRunes[offensiveRunes.Count - 1].secondaryStats.Add(SecondaryStat.OnAfflictionDeathPoisonDamageDealt, new List<float> { 0, 0, 5 });
        offensiveRunes[offensiveRunes.Count - 1].damageType = DamageType.Poison;
        offensiveRunes[offensiveRunes.Count - 1].runeSubType = RuneSubType.Specific;

        // Each tier 4% debuff effectiveness
        offensiveRunes.Add(new Rune("Hypothermia", "rune_25", RuneType.Offensive));
        offensiveRunes[offensiveRunes.Count - 1].secondaryStats.Add(SecondaryStat.DebuffEffectivenessIncrease, new List<float> { 0, 0, 4 });
        offensiveRunes[offensiveRunes.Count - 1].runeSubType = RuneSubType.Specific;

        offensiveRunes.Add(new Rune("Toxic", "rune_6w", RuneType.Offensive));
        offensiveRunes[offensiveRunes.Count - 1].secondaryStats.Add(SecondaryStat.HungerEffectIncrease, new List<float> { 0, 0, 50 });
        offensiveRunes[offensiveRunes.Count - 1].damageType = DamageType.Poison;
        offensiveRunes[offensiveRunes.Count - 1].runeSubType = RuneSubType.Specific;
        // Toxic is Specific with a Poison damage type and is marked unique.
        offensiveRunes[offensiveRunes.Count - 1].isUnique = true;

        offensiveRunes.Add(new Rune("Horror", "rune_13s", RuneType.Offensive));
        offensiveRunes[offensiveRunes.Count - 1].secondaryStats.Add(SecondaryStat.DarknessIncrease, new List<float> { 0, 0, 200 });
        offensiveRunes[offensiveRunes.Count - 1].runeSubType = RuneSubType.Specific;
        offensiveRunes[offensiveRunes.Count - 1].isUnique = true;

        offensiveRunes.Add(new Rune("High Voltage", "rune_14n", RuneType.Offensive));
        offensiveRunes[offensiveRunes.Count - 1].secondaryStats.Add(SecondaryStat.LightningRefueledEffectiveness, new List<float> { 0, 0, 20 });
        offensiveRunes[offensiveRunes.Count - 1].runeSubType = RuneSubType.Specific;
        offensiveRunes[offensiveRunes.Count - 1].isUnique = true;

        offensiveRunes.Add(new Rune("Conductor", "rune_14w", RuneType.Offensive));
        offensiveRunes[offensiveRunes.Count - 1].runeStats.Add(GlobalRuneStat.ThunderDotRuneValueIncrease, new List<float> { 0, 0, 5 });
        offensiveRunes[offensiveRunes.Count - 1].damageType = DamageType.Thunder;
        offensiveRunes[offensiveRunes.Count - 1].runeSubType = RuneSubType.Specific;
        offensiveRunes[offensiveRunes.Count - 1].isUnique = true;

        offensiveRunes.Add(new Rune("Holy Fire", "rune_15n", RuneType.Offensive));
        offensiveRunes[offensiveRunes.Count - 1].secondaryStats.Add(SecondaryStat.FireDamageDealtFlatIncrease, new List<float> { 0, 0, 50 });
        offensiveRunes[offensiveRunes.Count - 1].damageType = DamageType.Holy;
        offensiveRunes[offensiveRunes.Count - 1].runeSubType = RuneSubType.Specific;
        offensiveRunes[offensiveRunes.Count - 1].isUnique = true;

        offensiveRunes.Add(new Rune("Frostfire", "rune_17", RuneType.Offensive));
        offensiveRunes[offensiveRunes.Count - 1].runeStats.Add(GlobalRuneStat.FireDotRuneValueIncrease, new List<float> { 0, 0, 5 });
        offensiveRunes[offensiveRunes.Count - 1].damageType = DamageType.Fire;
        offensiveRunes[offensiveRunes.Count - 1].runeSubType = RuneSubType.Specific;
        offensiveRunes[offensiveRunes.Count - 1].isUnique = true;

        offensiveRunes.Add(new Rune("Parabellum", "rune_19", RuneType.Offensive));
        offensiveRunes[offensiveRunes.Count - 1].secondaryStats.Add(SecondaryStat.OffensiveStacks, new List<float> { 0, 0, 2 });
        // Parabellum is the only tier-3 offensive rune with the Profession subtype, so random
        // rolls may re-pick its profession.
        offensiveRunes[offensiveRunes.Count - 1].runeSubType = RuneSubType.Profession;
        offensiveRunes[offensiveRunes.Count - 1].isUnique = true;

        offensiveRunes.Add(new Rune("Curse", "rune_12w", RuneType.Offensive));
        offensiveRunes[offensiveRunes.Count - 1].secondaryStats.Add(SecondaryStat.EnemyCurseIncreaseChance, new List<float> { 0, 0, 4 });
        offensiveRunes[offensiveRunes.Count - 1].runeSubType = RuneSubType.Specific;
        offensiveRunes[offensiveRunes.Count - 1].isUnique = true;

        offensiveRunes.Add(new Rune("Chilled to the Bone", "rune_24", RuneType.Offensive));
        offensiveRunes[offensiveRunes.Count - 1].runeStats.Add(GlobalRuneStat.FreezeStackIncrease, new List<float> { 0, 0, 4 });
        offensiveRunes[offensiveRunes.Count - 1].runeSubType = RuneSubType.Specific;
        offensiveRunes[offensiveRunes.Count - 1].isUnique = true;

        offensiveRunes.Add(new Rune("Absolute Zero", "rune_27n", RuneType.Offensive));
        offensiveRunes[offensiveRunes.Count - 1].runeStats.Add(GlobalRuneStat.Tier3HintValueBoost, new List<float> { 0, 0, 10 });
        offensiveRunes[offensiveRunes.Count - 1].runeSubType = RuneSubType.Specific;
        offensiveRunes[offensiveRunes.Count - 1].damageType = DamageType.Ice;
        offensiveRunes[offensiveRunes.Count - 1].isUnique = true;


        offensiveRunes.Add(new Rune("Overcrit", "rune_28n", RuneType.Offensive));
        offensiveRunes[offensiveRunes.Count - 1].runeStats.Add(GlobalRuneStat.FullBarAndCrit, new List<float> { 0, 0, 40 });
        offensiveRunes[offensiveRunes.Count - 1].runeSubType = RuneSubType.Specific;
        offensiveRunes[offensiveRunes.Count - 1].isUnique = true;

        offensiveRunes.Add(new Rune("Critical Thinking", "rune_28w", RuneType.Offensive));
        offensiveRunes[offensiveRunes.Count - 1].runeStats.Add(GlobalRuneStat.CritCooldownBoost, new List<float> { 0, 0, 25 });
        offensiveRunes[offensiveRunes.Count - 1].runeSubType = RuneSubType.Specific;
        offensiveRunes[offensiveRunes.Count - 1].isUnique = true;

        offensiveRunes.Add(new Rune("Martial Arts", "rune_31n", RuneType.Offensive));
        offensiveRunes[offensiveRunes.Count - 1].secondaryStats.Add(SecondaryStat.WrathEffects, new List<float> { 0, 0, 60 });
        offensiveRunes[offensiveRunes.Count - 1].runeSubType = RuneSubType.Specific;
        offensiveRunes[offensiveRunes.Count - 1].isUnique = true;

        offensiveRunes.Add(new Rune("Way of the Fist", "rune_32n", RuneType.Offensive));
        offensiveRunes[offensiveRunes.Count - 1].runeStats.Add(GlobalRuneStat.ColorCombo, new List<float> { 0, 0, 4 });
        // With the DamageType subtype, random rolls can replace the template's Thunder with any of
        // the five pool types. GetRuneVariations limits this title to Thunder, Fire and Ice.
        offensiveRunes[offensiveRunes.Count - 1].runeSubType = RuneSubType.DamageType;
        offensiveRunes[offensiveRunes.Count - 1].damageType = DamageType.Thunder;
        offensiveRunes[offensiveRunes.Count - 1].isUnique = true;

        offensiveRunes.Add(new Rune("Iron Fists", "rune_32s", RuneType.Offensive));
        offensiveRunes[offensiveRunes.Count - 1].secondaryStats.Add(SecondaryStat.HintCooldownReduction, new List<float> { 0, 0, 12 });
        offensiveRunes[offensiveRunes.Count - 1].runeSubType = RuneSubType.Specific;
        offensiveRunes[offensiveRunes.Count - 1].isUnique = true;

        offensiveRunes.Add(new Rune("Crown of Thorns", "rune_33n", RuneType.Offensive));
        offensiveRunes[offensiveRunes.Count - 1].runeStats.Add(GlobalRuneStat.HintDamageIncreaseOnPartyAttackDamage, new List<float> { 0, 0, 200 });
        offensiveRunes[offensiveRunes.Count - 1].runeSubType = RuneSubType.Specific;
        offensiveRunes[offensiveRunes.Count - 1].isUnique = true;

        offensiveRunes.Add(new Rune("Ephemeral Echo", "rune_34w", RuneType.Offensive));
        offensiveRunes[offensiveRunes.Count - 1].runeStats.Add(GlobalRuneStat.EphemeralEcho, new List<float> { 0, 0, 4 });
        // This rune has the same setup as Way of the Fist and gets the same three-type limit in
        // GetRuneVariations.
        offensiveRunes[offensiveRunes.Count - 1].runeSubType = RuneSubType.DamageType;
        offensiveRunes[offensiveRunes.Count - 1].damageType = DamageType.Thunder;
        offensiveRunes[offensiveRunes.Count - 1].isUnique = true;

        offensiveRunes.Add(new Rune("Elementalist", "rune_34n", RuneType.Offensive));
        offensiveRunes[offensiveRunes.Count - 1].runeStats.Add(GlobalRuneStat.Elementalist, new List<float> { 0, 0, 4 });
        offensiveRunes[offensiveRunes.Count - 1].runeSubType = RuneSubType.Specific;
        // Elementalist is tied to Mage, and the Specific subtype keeps that profession.
        offensiveRunes[offensiveRunes.Count - 1].profession = Profession.Mage;
        offensiveRunes[offensiveRunes.Count - 1].isUnique = true;
        // Defensive Runes
        List<Rune> defensiveRunes = new List<Rune>();

        defensiveRunes.Add(new Rune("Solace: Burn", "rune_3n", RuneType.Defensive));
        defensiveRunes[defensiveRunes.Count - 1].secondaryStats.Add(SecondaryStat.SeasonedWeaponProficiencyBonus, new List<float> { 0, 0, 20 });
        // The Solace runes set no template profession, so a roll that keeps the template returns
        // the constructor's default profession.
        defensiveRunes[defensiveRunes.Count - 1].runeSubType = RuneSubType.Profession;

        defensiveRunes.Add(new Rune("Solace: Freeze", "rune_3n", RuneType.Defensive));
        defensiveRunes[defensiveRunes.Count - 1].secondaryStats.Add(SecondaryStat.ForcefieldEnergyBonus, new List<float> { 0, 0, 20 });
        defensiveRunes[defensiveRunes.Count - 1].runeSubType = RuneSubType.Profession;

        defensiveRunes.Add(new Rune("Solace: Shock", "rune_3n", RuneType.Defensive));
        defensiveRunes[defensiveRunes.Count - 1].secondaryStats.Add(SecondaryStat.MoonBlessingBonus, new List<float> { 0, 0, 20 });
        defensiveRunes[defensiveRunes.Count - 1].runeSubType = RuneSubType.Profession;

        defensiveRunes.Add(new Rune("Protection", "rune_10s", RuneType.Defensive));
        defensiveRunes[defensiveRunes.Count - 1].secondaryStats.Add(SecondaryStat.HealingShieldEffectivenessIncrease, new List<float> { 0, 0, 20 });
        defensiveRunes[defensiveRunes.Count - 1].isUnique = true;
        defensiveRunes[defensiveRunes.Count - 1].profession = Profession.Priest;
        defensiveRunes[defensiveRunes.Count - 1].runeSubType = RuneSubType.Specific;

        defensiveRunes.Add(new Rune("Vengeance", "rune_18n", RuneType.Defensive));
        defensiveRunes[defensiveRunes.Count - 1].secondaryStats.Add(SecondaryStat.WarCrySacrificeBonus, new List<float> { 0, 0, 50 });
        defensiveRunes[defensiveRunes.Count - 1].isUnique = true;
        defensiveRunes[defensiveRunes.Count - 1].profession = Profession.Knight;
        defensiveRunes[defensiveRunes.Count - 1].runeSubType = RuneSubType.Specific;

        // +12% effectiveness, -6% damage if you are by yourself in the party.
        defensiveRunes.Add(new Rune("Solitude", "rune_23n", RuneType.Defensive));
        defensiveRunes[defensiveRunes.Count - 1].secondaryStats.Add(SecondaryStat.RelianceEffectIncrease, new List<float> { 0, 0, 12 });
        // Solitude pairs a positive stat with a negative one in the third slot.
        defensiveRunes[defensiveRunes.Count - 1].secondaryStats.Add(SecondaryStat.RelianceDamageDecrease, new List<float> { 0, 0, -6 });
        defensiveRunes[defensiveRunes.Count - 1].runeSubType = RuneSubType.Profession;
        defensiveRunes[defensiveRunes.Count - 1].isUnique = true;

        defensiveRunes.Add(new Rune("Martyrdom", "rune_23w", RuneType.Defensive));
        defensiveRunes[defensiveRunes.Count - 1].runeStats.Add(GlobalRuneStat.ShardBoostBasedOnBloodlust, new List<float> { 0, 0, 12 });
        defensiveRunes[defensiveRunes.Count - 1].runeSubType = RuneSubType.Specific;
        defensiveRunes[defensiveRunes.Count - 1].isUnique = true;

        defensiveRunes.Add(new Rune("Thornward", "rune_33s", RuneType.Defensive));
        defensiveRunes[defensiveRunes.Count - 1].runeStats.Add(GlobalRuneStat.RuneValueIncreaseBasedOnUptime, new List<float> { 0, 0, 10 });
        defensiveRunes[defensiveRunes.Count - 1].runeSubType = RuneSubType.Specific;
        defensiveRunes[defensiveRunes.Count - 1].isUnique = true;

        defensiveRunes.Add(new Rune("Inner Peace", "rune_36", RuneType.Defensive));
        defensiveRunes[defensiveRunes.Count - 1].secondaryStats.Add(SecondaryStat.BuffEnhancementBonus, new List<float> { 0, 0, 10 });
        defensiveRunes[defensiveRunes.Count - 1].runeSubType = RuneSubType.Profession;
        defensiveRunes[defensiveRunes.Count - 1].isUnique = true;

        defensiveRunes.Add(new Rune("Warden", "rune_38", RuneType.Defensive));
        defensiveRunes[defensiveRunes.Count - 1].secondaryStats.Add(SecondaryStat.ShieldMagnitudeIncrease, new List<float> { 0, 0, 10 });
        defensiveRunes[defensiveRunes.Count - 1].runeSubType = RuneSubType.Profession;
        defensiveRunes[defensiveRunes.Count - 1].isUnique = true;

        defensiveRunes.Add(new Rune("Elemental Equilibrium", "rune_39n", RuneType.Defensive));
        defensiveRunes[defensiveRunes.Count - 1].runeStats.Add(GlobalRuneStat.DamageDecreaseAndBuffEnhanceWithAttuned, new List<float> { 0, 0, 12 });
        defensiveRunes[defensiveRunes.Count - 1].runeSubType = RuneSubType.Specific;
        defensiveRunes[defensiveRunes.Count - 1].isUnique = true;

        defensiveRunes.Add(new Rune("Flow of Chi", "rune_39w", RuneType.Defensive));
        defensiveRunes[defensiveRunes.Count - 1].runeStats.Add(GlobalRuneStat.AdditionalMultiplierEffectiveness, new List<float> { 0, 0, 50 });
        defensiveRunes[defensiveRunes.Count - 1].runeSubType = RuneSubType.Specific;
        defensiveRunes[defensiveRunes.Count - 1].isUnique = true;

        defensiveRunes.Add(new Rune("Wisdom over Power", "rune_40", RuneType.Defensive));
        defensiveRunes[defensiveRunes.Count - 1].secondaryStats.Add(SecondaryStat.BarrierMagnitudeIncrease, new List<float> { 0, 0, 50 });
        defensiveRunes[defensiveRunes.Count - 1].runeSubType = RuneSubType.Specific;
        defensiveRunes[defensiveRunes.Count - 1].isUnique = true;



        // Support Runes
        List<Rune> supportRunes = new List<Rune>();

        supportRunes.Add(new Rune("Ascension", "rune_9w", RuneType.Support));
        // Tier-3 support runes are Specific like the all-tier ones.
        supportRunes[supportRunes.Count - 1].outOfCombatStats.Add(OutOfCombatStat.ReviveEffect, new List<float> { 0, 0, 40 });
        supportRunes[supportRunes.Count - 1].runeSubType = RuneSubType.Specific;
        supportRunes[supportRunes.Count - 1].isUnique = true;

        supportRunes.Add(new Rune("Inheritance", "rune_21s", RuneType.Support));
        supportRunes[supportRunes.Count - 1].outOfCombatStats.Add(OutOfCombatStat.inheritanceTier, new List<float> { 0, 0, 4 });
        supportRunes[supportRunes.Count - 1].runeSubType = RuneSubType.Specific;
        supportRunes[supportRunes.Count - 1].isUnique = true;

        supportRunes.Add(new Rune("Conquest V", "rune_41", RuneType.Support));
        supportRunes[supportRunes.Count - 1].outOfCombatStats.Add(OutOfCombatStat.ChallengeSpeed, new List<float> { 0, 0, 50 });
        supportRunes[supportRunes.Count - 1].outOfCombatStats.Add(OutOfCombatStat.TreasureHuntSpeed, new List<float> { 0, 0, 50 });
        supportRunes[supportRunes.Count - 1].runeSubType = RuneSubType.Specific;
        supportRunes[supportRunes.Count - 1].isUnique = true;

        // Ultimate Runes
        List<Rune> ultimateRunes = new List<Rune>();

        ultimateRunes.Add(new Rune("Hope", "rune_9n", RuneType.Ultimate));
        ultimateRunes[ultimateRunes.Count - 1].onUltimateStats.Add(OnUltimateStat.OnUltimateChargeBoost, new List<float> { 0, 0, 5 });
        ultimateRunes[ultimateRunes.Count - 1].isUnique = true;
        // Hope is a Profession-subtype ultimate offered only at tier 3. It expands into eight
        // profession variants.
        ultimateRunes[ultimateRunes.Count - 1].runeSubType = RuneSubType.Profession;

        // convert barrier to healing
        ultimateRunes.Add(new Rune("Plea", "rune_9s", RuneType.Ultimate));
        ultimateRunes[ultimateRunes.Count - 1].onUltimateStats.Add(OnUltimateStat.OnUltimateHealingBarrierConversion, new List<float> { 0, 0, 100 });
        ultimateRunes[ultimateRunes.Count - 1].isUnique = true;
        ultimateRunes[ultimateRunes.Count - 1].runeSubType = RuneSubType.Specific;
        // Plea is Specific with a Holy damage type, which cannot come from the re-roll pool.
        ultimateRunes[ultimateRunes.Count - 1].damageType = DamageType.Holy;

        // These four assignments give runesTier3 the same key set as runesAllTiers, which
        // GetRandomRune and GetRune rely on when they index both dictionaries.
        runesTier3[RuneType.Offensive] = offensiveRunes;
        runesTier3[RuneType.Defensive] = defensiveRunes;
        runesTier3[RuneType.Support] = supportRunes;
        runesTier3[RuneType.Ultimate] = ultimateRunes;
    }
}

/*
 * Holds a combatant's stats as a Unity component. SetFromData fills it once from a Dwarf record
 * and battle code then reads and changes it. SetFromData takes totals from DwarfHelpers, then
 * applies artifacts, passives, racial and raid overrides, range, resistances, impact force and
 * formation effects in a fixed order, because later steps overwrite or read what earlier ones
 * wrote. Health and mana live here and change through reduceHealth, restoreMana and removeMana,
 * which clamp at their bounds and report how much actually changed. Most stat getters read the
 * shared _secondaryStats dictionary, so SetFromData must run first.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Random = UnityEngine.Random;

/// <summary>
/// Central class for all dwarf stats
/// </summary>
public class DwarfStats : MonoBehaviour
{
    //main stats
    public int wisdom = 0;
    public int intelligence = 0;
    public int strength = 0;
    public int dexterity = 0;
    public int speed = 0;
    public int weaponAttackMin = 0;
    public int weaponAttackMax = 0;
    public int stamina = 5;
    public int weight = 100;
    /// <summary>
    /// Stored as a fraction: CheckArtifacts divides the artifact's percentage by 100, so 15 becomes
    /// 0.15.
    /// </summary>
    public float bockBeerHealPerc = 0;
    public int manaRestoreOnThunder = 0;
    public float lifeRegenInterval = 2f;

    public int id;
    public int bounty;
    public bool isDead = false;
    public string dwarfName, ultimate, weaponType;
    public List<int> baseAttackNumbers;
    /// <summary>
    /// Secondary values keyed by stat, built in SetFromData and then overwritten in place by
    /// CheckRacials. It is null until SetFromData runs, so any getter that reads it fails before
    /// that.
    /// </summary>
    protected Dictionary<SecondaryStat, float> _secondaryStats;

    //health
    protected float _maxHealth = 0;
    /// <summary>
    /// Kept as a ProtectedFloat; reads for arithmetic or return are cast back to float.
    /// </summary>
    public OPS.AntiCheat.Field.ProtectedFloat currentHealth;

    //mana
    protected float _currentMana = 0;
    protected float _maxMana = 0;

    //Range
    protected float _minRange;
    protected float _maxRange;

    //status
    public Dictionary<DamageType, int> resistances = new Dictionary<DamageType, int>();
    public Profession profession;

    //ultimate dmg modifiers
    public int numTargets = 0;
    public bool isUltimateSingleTarget = false;
    public List<int> ultimateAttackNumbers = new List<int>();

    //race
    public Race race;

    //loot
    public Item lootItem;

    //Special item stats
    public float orbOfMana = 0;
    /// <summary>
    /// Set by CheckArtifacts, which keeps the smaller of a nonzero existing value and the
    /// artifact's value.
    /// </summary>
    public int heartOfIron = 0;
    public float scarabBrooch = 0;
    public int darkCrystal = 0;
    public int holyCrystal = 0;
    public int oakenLog = 0;
    public int dragonBacon = 0;
    public int ankhPower = 0;

    public bool isPlayer;
    public int position;
    /// <summary>
    /// Vertical ground level for this combatant, read and replaced through GetGround and setGround.
    /// </summary>
    protected float _ground = -0.45f;
    public DamageType damageType;
    public Dwarf boarData;
    public bool isRare;
    public float teslaCoilDamageIncrease = 0;
    public bool hasBlindfold;
    public float chanceToWeb = 0;
    public float webDamage = 0;
    public float poisonBurst = 0;
    public float chanceToBleedOnReflect = 0;
    public int blueberryAmountMax = 0;
    public float hamHockAmount = 0;
    public float chanceToDisintegrate = 0;
    public float chanceToWard = 0;
    public bool isDualWielding;
    public bool isUnarmed;
    public float bootsOfSpeed = 0;
    /// <summary>
    /// String flags looked up by name. Entries come from racials, passives and artifacts, and the
    /// same name can appear more than once: a dragon with a shock-immunity artifact gets "Shock
    /// Immunity" twice.
    /// </summary>
    public List<string> specialItems = new List<string>();
    public Dictionary<string, int> specialItemsUsed = new Dictionary<string, int>();
    /// <summary>
    /// Defaults for every race; only trolls raise them in CheckRacials, and only in the troll
    /// raids.
    /// </summary>
    public float rageThreshold = 0.2f;
    public float rageMultiplier = 2f;
    /// <summary>
    /// Magic knockback is half the intelligence-based force on each axis. Intelligence 100 gives a
    /// force of about 98.04, so (49.02, 49.02); x is negated for non-players.
    /// </summary>
    public UnityEngine.Vector2 getImpactForceMagic()
    {
        var result = UnityEngine.Vector2.zero;
        var tmpImpactForce = CalculateImpactForce(intelligence);
        result.x = tmpImpactForce * 0.5f;
        result.y = tmpImpactForce * 0.5f;
        if (!isPlayer)
        {
            result.x *= -1;
        }

        return result;
    }

    /// <summary>
    /// Projectile knockback from dexterity, taking a quarter of the force horizontally and a tenth
    /// vertically. Dexterity 100 gives about (24.51, 9.80), with x negated for non-players.
    /// </summary>
    public UnityEngine.Vector2 getImpactForceProjectile()
    {
        var result = UnityEngine.Vector2.zero;
        var tmpImpactForce = CalculateImpactForce(dexterity);
        result.x = tmpImpactForce * 0.25f;
        result.y = tmpImpactForce * 0.1f;
        if (!isPlayer)
        {
            result.x *= -1;
        }

        return result;
    }
    //speed
    protected float _movementSpeed = 0f;
    public CannonballBehaviour.Shell shellType;
    public Dictionary<ClanHelpers.Formation, int> formations = new Dictionary<ClanHelpers.Formation, int>();
    public Dictionary<OnUltimateStat, float> onUltimateStats = new Dictionary<OnUltimateStat, float>();
    public string itemSet = "";
    public float castSpeedModifier = 1;
    /// <summary>
    /// Chosen once in SetFromData from the profession, with melee as the default, and returned by
    /// getImpactForce.
    /// </summary>
    protected UnityEngine.Vector2 _impactForce = new UnityEngine.Vector2(0f, 0f);
    public int level = 1;
    public bool countsAsMage;
    public bool hasWisdomOverPower;

    /// <summary>
    /// Must run only once per instance: the resistances.Add loop would throw on a second call
    /// because the keys already exist. The steps below must stay in order, since each later step
    /// reads or overwrites values from earlier ones.
    /// </summary>
    public void SetFromData(Dwarf dwarf, bool isPlayer = false)
    {
        this.isPlayer = isPlayer;
        var stats = DwarfHelpers.Instance.GetTotalStats(dwarf, calculateMax: true);
        
        id = dwarf.id;
        position = dwarf.Position;
        race = dwarf.race;
        bounty = (int)dwarf.bounty;
        dwarfName = dwarf.name;
        level = (int)dwarf.level;
        profession = dwarf.GetProfession();
        lootItem = dwarf.lootItem;

        stamina = stats[MainStat.Stamina];
        wisdom = stats[MainStat.Wisdom];
        intelligence = stats[MainStat.Intelligence];
        strength = stats[MainStat.Strength];
        dexterity = stats[MainStat.Dexterity];
        speed = stats[MainStat.Speed];
        weight = stats[MainStat.Weight];

        damageType = DwarfHelpers.Instance.GetDamageType(dwarf);
        _secondaryStats = DwarfHelpers.Instance.GetSecondaryStats(dwarf, stats);

        castSpeedModifier = DwarfHelpers.Instance.GetCastSpeedModifierFromWisdom(wisdom);
        itemSet = DwarfHelpers.Instance.GetItemSet(dwarf);

        //speed
        SetMovementSpeed(speed);

        // Attack bounds are copied only when the totals include them; otherwise both keep their
        // default of 0.
        if (stats.ContainsKey(MainStat.AttackMin))
        {
            weaponAttackMin = stats[MainStat.AttackMin];
            weaponAttackMax = stats[MainStat.AttackMax];
        }
        (weaponType, ultimate) = DwarfHelpers.Instance.GetWeaponTypeAndUltimate(dwarf);

        isDualWielding = DwarfHelpers.Instance.IsDualWielding(dwarf);
        isUnarmed = dwarf.IsUnarmed();

        // Seeds every damage type with 0, so the later writes from UpdateResistances and
        // CheckRacials can index any type.
        foreach (DamageType dmgType in Enum.GetValues(typeof(DamageType)))
        {
            resistances.Add(dmgType, 0);
        }

        isUltimateSingleTarget = DwarfHelpers.Instance.IsUltimateSingleTargetDamage(dwarf);

        _maxMana = dwarf.getMaxMana();
        _maxHealth = DwarfHelpers.Instance.GetMaxHP(dwarf, stats);

        // Mana starts empty unless the orb of mana in CheckArtifacts or the ultimate check further
        // down fills it. _maxMana is set above because both of those copy it.
        _currentMana = 0;
        baseAttackNumbers = DwarfHelpers.Instance.GetBaseAttack(dwarf, stats, _secondaryStats);
        // Runs after isUltimateSingleTarget and _maxMana are known, because disintegrate chance
        // doubles for single-target ultimates and the orb of mana fills mana to max.
        CheckArtifacts(dwarf);

        //Ultimate Damage
        ultimateAttackNumbers = DwarfHelpers.Instance.GetUltimateScalingNumbers(dwarf, stats, _secondaryStats);
        numTargets = DwarfHelpers.Instance.GetNumTargetsUltimate(dwarf, stats);

        CheckPassives(DwarfHelpers.Instance.GetPassives(dwarf));
        // Racials run after artifacts. A spider's fixed web chance and web damage therefore
        // replace any artifact values, and racial resistances replace the helper-computed ones.
        // CheckRacials also needs _maxHealth, already set, for troll regeneration.
        CheckRacials();

        //Range
        InitRange(DwarfHelpers.Instance.GetRange(dwarf, stats, _secondaryStats, weaponType, itemSet));

        // Copies five resistances out of _secondaryStats after the racial overrides, so those
        // overrides reach the resistances dictionary; Holy and Dark are left as they are.
        UpdateResistances();
        // Melee force is the default. The profession branches below replace it for priests, mages,
        // warlocks, archers and cannoneers, while beastmasters keep it.
        _impactForce = getImpactForceMelee();
        
        //Skirmish attack-types
        if (profession == Profession.Beastmaster)
        {
            InitBeastmaster(dwarf);
        }
        else if (profession == Profession.Priest || profession == Profession.Mage || profession == Profession.Warlock)
        {
            _impactForce = getImpactForceMagic();
        }
        else if (profession == Profession.Archer)
        {
            _impactForce = getImpactForceProjectile();
        }
        else if (profession == Profession.Cannoneer)
        {
            _impactForce = getImpactForceProjectile();
            shellType = DwarfHelpers.Instance.GetShellType(dwarf);
        }

        //Toggleable Attack-types
        if (profession == Profession.Mage || profession == Profession.Warlock || profession == Profession.Reaper)
            countsAsMage = true;

        
        // Wisdom, rune-circle and formation effects apply only to the Dwarf race. CheckFormation
        // scales _maxRange, so it must come after InitRange.
        if (dwarf.race == Race.Dwarf)
        {
            hasWisdomOverPower = DwarfHelpers.Instance.HasWisdomOverPower(dwarf);
            onUltimateStats = RuneCircleManager.Instance.GetOnUltimateStats(profession, damageType);
            CheckFormation(dwarf);
        }else if (race == Race.Orc && dwarf.bodyId == 2)
        {
            isRare = true;
        }

        isDead = false;
        currentHealth = (OPS.AntiCheat.Field.ProtectedFloat)_maxHealth;
        // These three ultimates start the fight with full mana.
        if(ultimate == "Last Prayer" || ultimate == "Guardian" || ultimate == "Summon Boar")
        {
            _currentMana = _maxMana;
        }

        if(dwarf.items["Helmet"] != null && dwarf.items["Helmet"].title.Contains("Blindfold"))
        {
            hasBlindfold = true;
        }
    }

    /// <summary>
    /// Builds the boar companion as a new Dwarf made from the beastmaster's record, given a
    /// localized name and the Boar race.
    /// </summary>
    private void InitBeastmaster(Dwarf dwarf)
    {
        boarData = new Dwarf(dwarf);
        boarData.name = LocalizationManager.Instance.GetLocalizedString("Battlefield", "Boar");
        boarData.race = Race.Boar;


        //Beastmaster has no base attack, rather boar has his own.
    }

    /// <summary>
    /// Truncates each float secondary value to int, so 37.8 becomes 37.
    /// </summary>
    protected void UpdateResistances()
    {
        resistances[DamageType.Physical] = (int)GetSecondaryStatValue(SecondaryStat.resistNormal);
        resistances[DamageType.Poison] = (int)GetSecondaryStatValue(SecondaryStat.resistPoison);
        resistances[DamageType.Fire] = (int)GetSecondaryStatValue(SecondaryStat.resistFire);
        resistances[DamageType.Ice] = (int)GetSecondaryStatValue(SecondaryStat.resistIce);
        resistances[DamageType.Thunder] = (int)GetSecondaryStatValue(SecondaryStat.resistThunder);
    }

    /// <summary>
    /// Applies race-specific resistances, immunity flags and combat tweaks, with stronger values in
    /// certain raids read from MainManager. Each branch writes straight over entries in
    /// _secondaryStats, replacing any helper-computed value for those keys.
    /// </summary>
    protected void CheckRacials()
    {
        var raidTitle = MainManager.Instance.GetCurrentRaidTitle();
        if (race == Race.Troll)
        {
            var hpRegenPerc = 0.08f;
            _secondaryStats[SecondaryStat.resistNormal] = 25;
            _secondaryStats[SecondaryStat.resistThunder] = 25;
            if (raidTitle == RaidTitle.TrollCave)
            {
                hpRegenPerc = 0.1f;
                rageThreshold = 0.3f;
                rageMultiplier = 2.25f;
                _secondaryStats[SecondaryStat.resistNormal] = 30;
                _secondaryStats[SecondaryStat.resistThunder] = 30;
            }
            else if (raidTitle == RaidTitle.TrollMountain || raidTitle == RaidTitle.TrollForest)
            {
                hpRegenPerc = 0.12f;
                rageThreshold = 0.35f;
                rageMultiplier = 2.5f;
                _secondaryStats[SecondaryStat.resistNormal] = 35;
                _secondaryStats[SecondaryStat.resistThunder] = 35;
            }
            specialItems.Add("Freeze Immunity");
            specialItems.Add("Battlecry");
            specialItems.Add("Rage");
            // Regeneration is a share of max health truncated to int: 1000 HP at 0.08 gives 80, or
            // 120 in the mountain and forest troll raids.
            _secondaryStats[SecondaryStat.lifeRegen] = (int)(_maxHealth * hpRegenPerc);
            
        }else if (race == Race.Spider)
        {
            specialItems.Add("Freeze Immunity");
            chanceToWeb = 0.15f;
            webDamage = 0.5f;
            _secondaryStats[SecondaryStat.chanceToPoison] = 25;
            var resistBonus = 30f;
            if (raidTitle == RaidTitle.SpiderShadow)
            {
                resistBonus = 40f;
                _secondaryStats[SecondaryStat.chanceToPoison] = 30;
            }
            else if (raidTitle == RaidTitle.SpiderTrinity)
            {
                resistBonus = 50f;
                _secondaryStats[SecondaryStat.chanceToPoison] = 35;
            }
            // Spiders get one resistance value for all five types: 30 normally, 40 in the shadow
            // raid and 50 in the trinity raid.
            _secondaryStats[SecondaryStat.resistPoison] = resistBonus;
            _secondaryStats[SecondaryStat.resistNormal] = resistBonus;
            _secondaryStats[SecondaryStat.resistFire] = resistBonus;
            _secondaryStats[SecondaryStat.resistIce] = resistBonus;
            _secondaryStats[SecondaryStat.resistThunder] = resistBonus;
        }
        else if (race == Race.Dragon)
        {
            specialItems.Add("Freeze Immunity");
            specialItems.Add("Burn Immunity");
            specialItems.Add("Shock Immunity");
            _secondaryStats[SecondaryStat.resistFire] = 50;
            _secondaryStats[SecondaryStat.resistIce] = 10;
            _secondaryStats[SecondaryStat.resistThunder] = 50;
            _secondaryStats[SecondaryStat.resistNormal] = 50;

            if (raidTitle == RaidTitle.DragonFire)
            {
                specialItems.Add("Ashbringer Ring");
            }
            // The ice and storm raids replace the base dragon resistances set just above; the fire
            // raid keeps them and only adds a ring flag.
            if (raidTitle == RaidTitle.DragonIce)
            {
                _secondaryStats[SecondaryStat.resistFire] = 15;
                _secondaryStats[SecondaryStat.resistIce] = 60;
                _secondaryStats[SecondaryStat.resistThunder] = 60;
                _secondaryStats[SecondaryStat.resistNormal] = 55;

            }
            if (raidTitle == RaidTitle.DragonStorm)
            {
                _secondaryStats[SecondaryStat.resistFire] = 40;
                _secondaryStats[SecondaryStat.resistIce] = 40;
                _secondaryStats[SecondaryStat.resistThunder] = 80;
                _secondaryStats[SecondaryStat.resistNormal] = 60;
                _secondaryStats[SecondaryStat.chanceToShock] = 20;
                specialItems.Add("Stormbringer Ring");
            }
        }
        else if (race == Race.Demon)
        {
            var resistBonus = 70f;
            _secondaryStats[SecondaryStat.resistPoison] = resistBonus;
            _secondaryStats[SecondaryStat.resistNormal] = resistBonus;
            _secondaryStats[SecondaryStat.resistFire] = resistBonus;
            _secondaryStats[SecondaryStat.resistIce] = resistBonus;
            _secondaryStats[SecondaryStat.resistThunder] = resistBonus;
            // Holy and Dark go straight into resistances; UpdateResistances does not write these
            // two types, so the values stay.
            resistances[DamageType.Holy] = 35;
            resistances[DamageType.Dark] = 35;
        }
    }

    /// <summary>
    /// Reached only for the Dwarf race. HoldTheLine widens max range by 40%, so 4.1 becomes 5.74,
    /// and this includes the random extra InitRange already added.
    /// </summary>
    protected void CheckFormation(Dwarf dwarf)
    {
        if(MainManager.Instance.activeFormation == MainManager.ActiveFormation.HoldTheLine)
        {
            _maxRange *= 1.4f;
        }

        formations = ClanHelpers.GetFormations(DwarfHelpers.Instance.IsDwarfInTavern(dwarf));
    }

    /// <summary>
    /// Divides the first ultimate scaling number by 100, so 350 gives 3.5; an empty list throws.
    /// </summary>
    public float GetSupporterUltimateDuration()
    {
        return ultimateAttackNumbers[0] / 100f;
    }

    /// <summary>
    /// Secondary stats hold percentages; this getter and the two crit getters return fractions, so
    /// 25 becomes 0.25.
    /// </summary>
    public float getBlockChance()
    {
        return GetSecondaryStatValue(SecondaryStat.blockChance) / 100f;
    }

    //crit
    
    public float getCritChance()
    {
        return GetSecondaryStatValue(SecondaryStat.critChance) / 100f;
    }

    public float getCritDamage()
    {
        return GetSecondaryStatValue(SecondaryStat.critDamage) / 100f;
    }

    /// <summary>
    /// Expects at least two entries, min then max. Dragons and demons ignore the helper's values
    /// and use fixed ones. A positive max range gets a random extra of 0 to 0.25.
    /// </summary>
    protected void InitRange(List<float> ranges)
    {
        _minRange = ranges[0];
        _maxRange = ranges[1];

        if (race == Race.Dragon)
        {
            _minRange = 1.35f;
            _maxRange = 6;
        }
        else if (race == Race.Demon)
        {
            _minRange = -1f;
            _maxRange = 6;
        }

        if (_maxRange > 0)
        {
            _maxRange += UnityEngine.Random.Range(0f, 0.25f);
        }
    }

    /// <summary>
    /// Copies each recognised passive name into specialItems unchanged; any other passive name is
    /// ignored.
    /// </summary>
    protected void CheckPassives(Dictionary<string, int> passives)
    {
        if (passives.ContainsKey("Fire Arrows"))
        {
            specialItems.Add("Fire Arrows");
        }
        if (passives.ContainsKey("Ice Arrows"))
        {
            specialItems.Add("Ice Arrows");
        }
        if (passives.ContainsKey("Poison Arrows"))
        {
            specialItems.Add("Poison Arrows");
        }
        if (passives.ContainsKey("Explosive Arrows"))
        {
            specialItems.Add("Explosive Arrows");
        }
        if (passives.ContainsKey("Call of Thunder"))
        {
            specialItems.Add("Call of Thunder");
        }
        if (passives.ContainsKey("Call of Fire"))
        {
            specialItems.Add("Call of Fire");
        }
        if (passives.ContainsKey("Call of Darkness"))
        {
            specialItems.Add("Call of Darkness");
        }
        if (passives.ContainsKey("Retaliation"))
        {
            specialItems.Add("Retaliation");
        }
        if (passives.ContainsKey("Rimu Harvest"))
        {
            specialItems.Add("Rimu Harvest");
        }
        if (passives.ContainsKey("Berserker"))
        {
            specialItems.Add("Berserker");
        }
        if (passives.ContainsKey("Sharp"))
        {
            specialItems.Add("Sharp");
        }
        if (passives.ContainsKey("Agile"))
        {
            specialItems.Add("Agile");
        }
        if (passives.ContainsKey("Fast Reflexes"))
        {
            specialItems.Add("Fast Reflexes");
        }
        if (passives.ContainsKey("Alcoholic"))
        {
            specialItems.Add("Alcoholic");
        }
        if (passives.ContainsKey("Heart of Darkness"))
        {
            specialItems.Add("Heart of Darkness");
        }
        if (passives.ContainsKey("Heart of Fire"))
        {
            specialItems.Add("Heart of Fire");
        }
        if (passives.ContainsKey("Heart of Thunder"))
        {
            specialItems.Add("Heart of Thunder");
        }
    }

    /// <summary>
    /// Turns the artifact special-stat map into flags and fields. Percentage entries are divided by
    /// 100 into fractions, while counts such as the crystals, oaken log, dragon bacon and ankh are
    /// stored as given. Battle-use artifacts are added at the end even when the map is empty.
    /// </summary>
    protected void CheckArtifacts(Dwarf dwarf)
    {
        var artifactStats = DwarfHelpers.Instance.GetSpecialStatsFromArtifacts(dwarf);
        if(artifactStats.Count > 0){
            if (artifactStats.ContainsKey("lightningRod"))
            {
                specialItems.Add("Lightning Rod");
            }
            if (artifactStats.ContainsKey("immuneShock"))
            {
                specialItems.Add("Shock Immunity");
            }
            if (artifactStats.ContainsKey("immuneBurn"))
            {
                specialItems.Add("Burn Immunity");
            }
            if (artifactStats.ContainsKey("manaRestoreOnThunder"))
            {
                manaRestoreOnThunder += artifactStats["manaRestoreOnThunder"];
            }
            if (artifactStats.ContainsKey("bockBeerHealPerc"))
            {
                bockBeerHealPerc = artifactStats["bockBeerHealPerc"] / 100f;
            }
            if (artifactStats.ContainsKey("poisonVial"))
            {
                specialItems.Add("Poison Vial");
            }

            if (artifactStats.ContainsKey("teslaCoil"))
            {
                specialItems.Add("Tesla Coil");
                teslaCoilDamageIncrease = artifactStats["teslaCoil"] / 100f;
            }
            if (artifactStats.ContainsKey("darkCrystal"))
            {
                darkCrystal = artifactStats["darkCrystal"];
            }
            if (artifactStats.ContainsKey("holyCrystal"))
            {
                holyCrystal = artifactStats["holyCrystal"];
            }
            if (artifactStats.ContainsKey("oakenLog"))
            {
                oakenLog = artifactStats["oakenLog"];
            }


            //Special Artifact Stats
            if (artifactStats.ContainsKey("orbOfMana"))
            {
                // The orb also fills mana to _maxMana, which SetFromData sets before calling this
                // method.
                orbOfMana = artifactStats["orbOfMana"] / 100f;

                //Start with full mana
                _currentMana = _maxMana;
            }
            if (artifactStats.ContainsKey("heartOfIron"))
            {
                if (heartOfIron == 0 || heartOfIron > artifactStats["heartOfIron"])
                {
                    heartOfIron = artifactStats["heartOfIron"];
                }
            }
            if (artifactStats.ContainsKey("scarabBrooch"))
            {
                scarabBrooch = artifactStats["scarabBrooch"] / 100f;
            }
            if (artifactStats.ContainsKey("chanceToWard"))
            {
                chanceToWard = artifactStats["chanceToWard"] / 100f;
            }
            if (artifactStats.ContainsKey("dragonBacon"))
            {
                dragonBacon = artifactStats["dragonBacon"];
            }
            if (artifactStats.ContainsKey("ankh"))
            {
                ankhPower = artifactStats["ankh"];
            }
            if (artifactStats.ContainsKey("chanceToWeb"))
            {
                chanceToWeb = artifactStats["chanceToWeb"] / 100f;
            }
            if (artifactStats.ContainsKey("webDamage"))
            {
                webDamage = artifactStats["webDamage"] / 100f;
            }
            if (artifactStats.ContainsKey("poisonBurst"))
            {
                poisonBurst = artifactStats["poisonBurst"] / 100f;
            }
            if (artifactStats.ContainsKey("chanceToBleedOnReflect"))
            {
                chanceToBleedOnReflect = artifactStats["chanceToBleedOnReflect"] / 100f;
            }
            if (artifactStats.ContainsKey("blueberryAmount"))
            {
                blueberryAmountMax = artifactStats["blueberryAmount"];
            }
            if (artifactStats.ContainsKey("hamHockAmount"))
            {
                hamHockAmount = artifactStats["hamHockAmount"] / 100f;
            }
            if (artifactStats.ContainsKey("chanceToDisintegrate"))
            {
                chanceToDisintegrate = artifactStats["chanceToDisintegrate"] / 100f;
                // A single-target ultimate doubles the chance: 10 becomes 0.1, then 0.2.
                if (isUltimateSingleTarget) chanceToDisintegrate *= 2;
            }

            if (artifactStats.ContainsKey("bootsOfSpeed"))
            {
                bootsOfSpeed = artifactStats["bootsOfSpeed"] / 100f;
            }
        }

        // Both artifact slots are passed to AddUseArtifacts, which skips an empty slot.
        AddUseArtifacts(dwarf.items["Artifact1"]);
        AddUseArtifacts(dwarf.items["Artifact2"]);
    }

    /// <summary>
    /// Adds consumable flags for artifacts that have battle uses. One use adds the title,
    /// "&lt;title&gt; Consumable" and "&lt;title&gt; Use". Three uses add the title, the Consumable
    /// entry and "&lt;title&gt; 1 Use" through "&lt;title&gt; 3 Use". A use count of zero or less
    /// adds nothing.
    /// </summary>
    protected void AddUseArtifacts(Item artifact)
    {
        if (artifact == null) return;
        // An artifact whose description contains UNIQUE is added only once, even if both slots
        // hold it.
        if (specialItems.Contains(artifact.title) && artifact.description.Contains("UNIQUE")) return;
        int uses = artifact.specialStats["battleUses"];
        if (uses == 1)
        {
            specialItems.Add(artifact.title);
            specialItems.Add(artifact.title + " Consumable");
            specialItems.Add(artifact.title + " Use");
        }
        else if (uses > 1)
        {
            specialItems.Add(artifact.title);
            specialItems.Add(artifact.title + " Consumable");
            for (var i = 1; i < uses + 1; i++)
            {
                specialItems.Add(artifact.title + " " + i + " Use");
            }
        }
    }

    public float getMinRange()
    {
        return _minRange;
    }

    public float getMaxRange()
    {
        return _maxRange;
    }

    public float getCurrentHealth()
    {
        return (float)currentHealth;
    }

    public float getBaseHealth()
    {
        return _maxHealth;
    }

    public float getMaxMana()
    {
        return _maxMana;
    }

    /// <summary>
    /// Fraction of max mana: 30 of 120 gives 0.25.
    /// </summary>
    public float getManaPerc()
    {
        return _currentMana / _maxMana;
    }

    /// <summary>
    /// Adds mana and clamps it at max. Returns true whenever the result reaches max, including when
    /// mana was already full.
    /// </summary>
    public bool restoreMana(float amount)
    {
        _currentMana += amount;
        if (_currentMana >= _maxMana)
        {
            _currentMana = _maxMana;
            return true;
        }

        return false;
    }

    /// <summary>
    /// Returns the mana actually removed. With 30 current, removing 50 takes mana to -20, so 50 +
    /// (-20) = 30 is returned and mana is set to 0.
    /// </summary>
    public float removeMana(float amount)
    {
        _currentMana -= amount;
        if (_currentMana <= 0)
        {
            amount += _currentMana;
            _currentMana = 0;
        }

        return amount;
    }

    public bool isManaFull()
    {
        return (_currentMana >= _maxMana);
    }

    /// <summary>
    /// Sets mana directly, without clamping to the 0-to-max range.
    /// </summary>
    public void SetCurrentMana(int amount)
    {
        _currentMana = amount;
    }

    public float GetCurrentMana()
    {
        return _currentMana;
    }

    /// <summary>
    /// A weight of 100, the default, gives a mass of 1.
    /// </summary>
    public float getMass()
    {
        return weight / 100f;
    }

    public float GetGround(){
        return _ground;
    }

    public void setGround(float value){
        _ground = value;
    }

    public float getMovementSpeed(){
        return _movementSpeed;
    }

    /// <summary>
    /// Turns the speed stat into a movement value with diminishing returns: first
    /// value*100/(100+value), then a tenth of that. Speed 50 gives 33.33 and then 3.33. Speed 0
    /// gives 0, and large values approach 10.
    /// </summary>
    public void SetMovementSpeed(float value)
    {
        var bonusPerc = value * 100 / (100 + value);

        var bonusValue = bonusPerc * 0.1f;

        _movementSpeed = bonusValue;
    }

    /// <summary>
    /// Horizontal only: a tenth of speed, plus a twentieth of dexterity, plus the given mass. Speed
    /// 20, dexterity 40 and mass 1 give 2 + 2 + 1 = 5; y is always 0.
    /// </summary>
    public UnityEngine.Vector2 getAcceleration(float mass){
        var result = new UnityEngine.Vector2(1f, 0f);
        var bonus = dexterity / 20f;

        result.x = (speed / 10f) + bonus + mass;
        return result;
    }

    /// <summary>
    /// Melee knockback adds the strength-based force to fixed bases of 100 and 120. Strength 100
    /// gives about (198.04, 218.04), with x negated for non-players.
    /// </summary>
    public UnityEngine.Vector2 getImpactForceMelee()
    {
        var result = UnityEngine.Vector2.zero;
        var tmpImpactForce = CalculateImpactForce(strength);
        result.x = 100 + tmpImpactForce;
        result.y = 120 + tmpImpactForce;
        if (!isPlayer)
        {
            result.x *= -1;
        }

        return result;
    }

    /// <summary>
    /// Saturating curve used by all three impact forces. It grows almost linearly for small values
    /// and approaches 5000 for large ones; 100 gives 500000/5100, about 98.04.
    /// </summary>
    private float CalculateImpactForce(float value)
    {
        return value * 5000 / (5000 + value);
    }

    public UnityEngine.Vector2 getImpactForce()
    {
        return _impactForce;
    }

    /// <summary>
    /// Returns whether this hit killed and how much damage actually landed. A target already dead
    /// returns (false, 0). With 40 health and 100 damage, health drops to -60, so 100 + (-60) = 40
    /// is returned with true, health is set to 0 and isDead is set.
    /// </summary>
    public virtual (bool, float) reduceHealth(float value)
    {
        if (isDead)
        {
            return (false, 0);
        }
            
        currentHealth -= value;
        if (currentHealth <= 0)
        {
            value += (float)currentHealth;
            currentHealth = 0;
            isDead = true;
            return (true, value);
        }
        return (false, value);
    }

    /// <summary>
    /// Same threshold as reduceHealth, but changes neither health nor isDead.
    /// </summary>
    public bool wouldKill(float value)
    {
        if ((float)(currentHealth - value) <= 0)
        {
            return true;
        }
        return false;
    }

    /// <summary>
    /// Dictionary lookup, so a stat missing from _secondaryStats throws KeyNotFoundException.
    /// </summary>
    public float GetSecondaryStatValue(SecondaryStat stat)
    {
        return _secondaryStats[stat];
    }
}

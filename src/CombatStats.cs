/*
 * Computes one combatant's live combat numbers from its DwarfStats, the buffs and debuffs in its
 * StatusHandler, and battle-wide state read from BattleManager and MainManager. These numbers are
 * damage and healing amounts, mana regeneration, movement and attack speed, crit chance, and caps
 * on poison, fear and chilled stacks. The constructor caches base values and subscribes
 * OnDebuffApplied to the status handler, so debuff reactions such as warding, Blueberries and
 * Tesla Coil stacks on the attacker run whenever a debuff lands. Most damage getters multiply a
 * stat formula by GetDamageMultiplier, which is the fixed base multiplier times
 * GetCombatDamageMultiplier, and the latter is recomputed on each call. The nested BattleStats
 * accumulates per-battle totals, and AddSummonStats folds a summon's totals into its owner's.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using static ClanHelpers;
using System;

public class CombatStats
{
    /// <summary>
    /// Keys for the counters in _countStuff; a counter exists, and so can be incremented, only when
    /// the constructor registers its key, which depends on the artifacts held.
    /// </summary>
    public enum CountStuff
    {
        RimuBerries,
        WardBurning,
        WardFrozen,
        WardShocked,
    }

    /// <summary>
    /// Running per-battle totals for one combatant: damage dealt, defense, support, kills and
    /// debuffs, plus death details; the dictionaries hold sources that have no fixed field.
    /// </summary>
    public class BattleStats
    {
        public double damageAutoAttack;
        public double damageUltimate;
        public double damageDoT;
        public double damageReflected;
        public double damageBattlerune;
        public double damageOther;
        public Dictionary<string, double> additionalDamageSources = new Dictionary<string, double>();

        public double defenseTaken;
        public double defenseReduction;
        public double defenseDodged;
        public double defenseBlocked;
        public Dictionary<string, double> defenseTakenByElement = new Dictionary<string, double>();

        public double supportHealAutoAttack;
        public double supportHealUltimate;
        public double supportShield;
        public double supportRegeneration;
        public Dictionary<string, double> additionalSupportSources = new Dictionary<string, double>();
        
        public int killCount;
        public Dictionary<string, int> debuffsApplied = new Dictionary<string, int>();

        public float timeOfDeath;
        public string causeOfDeath = "";
        public string causeOfDeathType = "";

        /// <summary>
        /// Adds each numeric total of another BattleStats onto this one and merges its four
        /// dictionaries key by key; timeOfDeath and the cause-of-death strings are left untouched.
        /// Example: damageDoT 40 plus a summon's 15 gives 55, and a key found only in the summon's
        /// map is copied in with its value.
        /// </summary>
        public void AddSummonStats(BattleStats additionalStats)
        {
            this.damageAutoAttack += additionalStats.damageAutoAttack;
            this.damageUltimate += additionalStats.damageUltimate;
            this.damageDoT += additionalStats.damageDoT;
            this.damageReflected += additionalStats.damageReflected;
            this.damageBattlerune += additionalStats.damageBattlerune;
            this.damageOther += additionalStats.damageOther;
            this.defenseTaken += additionalStats.defenseTaken;
            this.defenseReduction += additionalStats.defenseReduction;
            this.defenseDodged += additionalStats.defenseDodged;
            this.defenseBlocked += additionalStats.defenseBlocked;
            this.supportHealAutoAttack += additionalStats.supportHealAutoAttack;
            this.supportHealUltimate += additionalStats.supportHealUltimate;
            this.supportShield += additionalStats.supportShield;
            this.supportRegeneration += additionalStats.supportRegeneration;
            this.killCount += additionalStats.killCount;
            

            foreach (KeyValuePair<string, double> entry in additionalStats.additionalDamageSources)
            {
                this.AddAdditionalDamageSource(entry.Key, entry.Value);
            }

            foreach (KeyValuePair<string, double> entry in additionalStats.defenseTakenByElement)
            {
                this.AddDefenseTakenByElement(entry.Key, entry.Value);
            }

            foreach (KeyValuePair<string, double> entry in additionalStats.additionalSupportSources)
            {
                this.AddAdditionalSupportSource(entry.Key, entry.Value);
            }

            foreach (KeyValuePair<string, int> entry in additionalStats.debuffsApplied)
            {
                this.AddDebuffApplied(entry.Key, entry.Value);
            }
        }

        /// <summary>
        /// Accumulate-or-create: an unseen key starts at amount and an existing key has amount
        /// added, so calling with 10 and then 5 for one source stores 15. The three methods below
        /// follow the same pattern.
        /// </summary>
        public void AddAdditionalDamageSource(string source, double amount)
        {
            if (this.additionalDamageSources.ContainsKey(source))
            {
                this.additionalDamageSources[source] += amount;
            }
            else
            {
                this.additionalDamageSources[source] = amount;
            }
        }

        public void AddDefenseTakenByElement(string element, double amount)
        {
            if (this.defenseTakenByElement.ContainsKey(element))
            {
                this.defenseTakenByElement[element] += amount;
            }
            else
            {
                this.defenseTakenByElement[element] = amount;
            }
        }

        public void AddAdditionalSupportSource(string source, double amount)
        {
            if (this.additionalSupportSources.ContainsKey(source))
            {
                this.additionalSupportSources[source] += amount;
            }
            else
            {
                this.additionalSupportSources[source] = amount;
            }
        }

        /// <summary>
        /// Integer version of the same pattern; both AddSummonStats and OnDebuffApplied feed it.
        /// </summary>
        public void AddDebuffApplied(string debuff, int amount)
        {
            if (this.debuffsApplied.ContainsKey(debuff))
            {
                this.debuffsApplied[debuff] += amount;
            }
            else
            {
                this.debuffsApplied[debuff] = amount;
            }
        }
    }
    /// <summary>
    /// Other combatants write into this too: OnDebuffApplied credits a Monster or Boar debuff
    /// origin through that origin's battleStats.
    /// </summary>
    public BattleStats battleStats;
    /// <summary>
    /// FreeForAll unless the constructor copies the manager's formation for a player;
    /// GetCurrentMovementSpeed branches on it.
    /// </summary>
    public MainManager.ActiveFormation activeFormation;

    /// <summary>
    /// Threshold on the mirrored x position checked by CanDecimate; being static and not readonly,
    /// a change applies to every instance.
    /// </summary>
    public static int DECIMATE_DISTANCE = 100;
    /// <summary>
    /// Seconds of cannonTimer after which the Cannoneer attack-speed bonus stops growing.
    /// </summary>
    private static float CANNON_RAMP_UP_TIME = 10f;

    private bool _isPlayer;

    private DwarfStats _dwarfStats;
    private StatusHandler _statusHandler;
    private DwarfCombat _dwarfCombat;

    private int _numUltimatesUsed;
    /// <summary>
    /// Fixed after construction from damageIncrease and the ambush bonus; GetDamageMultiplier
    /// multiplies it by the per-call combat multiplier.
    /// </summary>
    private float _baseDamageMultiplier = 1.0f;
    /// <summary>
    /// The manaRegen stat divided by 10; _currentManaRegen starts equal to it, and within this
    /// class only SignalUltimateUse raises it.
    /// </summary>
    private float _manaRegenBase;
    private float _currentManaRegen;
    private bool _isCannoneer;

    /// <summary>
    /// _currentMaxHealth starts at base health and grows by 5% of base per blueberry gain, so
    /// health percentage and the healing cap use the raised value.
    /// </summary>
    private float _baseHealth;
    private float _currentMaxHealth;
    /// <summary>
    /// Cached result of CalculateMovementSpeed and the time it goes stale; the speed is recomputed
    /// at most every 0.2 seconds.
    /// </summary>
    private float _currentMovementSpeed;
    private float _movementSpeedCalculationTimer;
    /// <summary>
    /// Each chilled stack removes this fraction from mana regen and movement speed: 3 stacks
    /// multiply by 0.7.
    /// </summary>
    private float _chilledModifierScaling = 0.10f;

    private int _blueberryAmount;
    /// <summary>
    /// Time.time before which warding cannot trigger again; set 3 seconds ahead whenever a ward
    /// roll passes.
    /// </summary>
    private float _wardTimer;
    /// <summary>
    /// Set from outside through SetEnrageIncrement; for non-player raid combatants past 180
    /// seconds, each increment adds 0.05 damage.
    /// </summary>
    private int _enrageIncrement;
    /// <summary>
    /// Caches stat-derived bases so they are computed once; GetBurnDamage stores burnDamage on its
    /// first call, so later changes to intelligence, wisdom or the Holy Fire rune are not picked
    /// up.
    /// </summary>
    private Dictionary<string, float> _baseValues = new Dictionary<string, float>();

    /// <summary>
    /// Default stack caps; the constructor raises them from secondary stats, a Spider sets poison
    /// to 10, and Dark Pact raises fear.
    /// </summary>
    private int _maxPoisonStacks = 5;
    private int _maxFearStacks = 6;
    private int _maxChilledStacks = 5;

    /// <summary>
    /// Times at which Tesla Coil shocks from this combatant landed; entries older than 10 seconds
    /// are pruned before counting.
    /// </summary>
    private Queue<float> _teslaCoilTimestamps = new Queue<float>();
    private float _castSpeedModifier = 1.0f;
    private Dictionary<CountStuff, int> _countStuff = new Dictionary<CountStuff, int>();

    /// <summary>
    /// Needs dwarfCombat's dwarfStats, statusHandler and artifactController already set; it
    /// subscribes OnDebuffApplied and derives every starting value from the current stats.
    /// </summary>
    public CombatStats(DwarfCombat dwarfCombat)
    {
        _dwarfCombat = dwarfCombat;
        _dwarfStats = dwarfCombat.dwarfStats;
        _statusHandler = dwarfCombat.statusHandler;
        _statusHandler.OnDebuffApplied += OnDebuffApplied;
        _isPlayer = dwarfCombat.isPlayer;

        battleStats = new BattleStats();

        activeFormation = MainManager.ActiveFormation.FreeForAll;
        // manaRegen is scaled down by 10: a stat of 25 gives 2.5 per unit of regen.
        _manaRegenBase = _dwarfStats.GetSecondaryStatValue(SecondaryStat.manaRegen) / 10f;
        _currentManaRegen = _manaRegenBase;
        _castSpeedModifier = _dwarfStats.castSpeedModifier;

        _baseHealth = _dwarfStats.getBaseHealth();
        _currentMaxHealth = _baseHealth;
        _currentMovementSpeed = CalculateMovementSpeed();

        // damageIncrease is a percentage: 20 gives 1.2.
        _baseDamageMultiplier = 1.0f + (_dwarfStats.GetSecondaryStatValue(SecondaryStat.damageIncrease) / 100f);

        // Players adopt the manager's chosen formation; non-player combatants in an ambush battle
        // instead get +0.25, so 1.2 becomes 1.45.
        if (_isPlayer)
        {
            activeFormation = MainManager.Instance.activeFormation;
        }
        else if (MainManager.Instance.isAmbushBattle)
        {
            _baseDamageMultiplier += 0.25f;
        }

        if (_dwarfStats.profession == Profession.Cannoneer)
        {
            _isCannoneer = true;
        }

        // Bonus stacks are rounded and added only when positive: a stat of 2.4 lifts the poison
        // cap from 5 to 7.
        if (_dwarfStats.GetSecondaryStatValue(SecondaryStat.poisonStacks) > 0)
        {
            _maxPoisonStacks += Mathf.RoundToInt(_dwarfStats.GetSecondaryStatValue(SecondaryStat.poisonStacks));
        }

        if (_dwarfStats.GetSecondaryStatValue(SecondaryStat.chilledStacks) > 0)
        {
            _maxChilledStacks += Mathf.RoundToInt(_dwarfStats.GetSecondaryStatValue(SecondaryStat.chilledStacks));
        }

        // This runs after the bonus, so a Spider's poison cap is 10 whatever its poisonStacks
        // stat.
        if (_dwarfStats.race == Race.Spider)
        {
            _maxPoisonStacks = 10;
        }

        if (_dwarfStats.formations.ContainsKey(Formation.DarkPact))
        {
            // Dark Pact's scaled value is floored before it is added to the base fear cap of 6.
            _maxFearStacks += Mathf.FloorToInt(GetScalingNumberForFormation(Formation.DarkPact, _dwarfStats.formations[Formation.DarkPact]));
        }

        // Only artifacts present here get a counter key, because IncreaseStuffCounter ignores
        // missing keys.
        if (_dwarfCombat.artifactController.HasArtifact("Kakapo Egg"))
        {
            _countStuff[CountStuff.RimuBerries] = 0;
        }

        if (_dwarfCombat.artifactController.HasArtifact("Amulet of Warding"))
        {
            _countStuff[CountStuff.WardBurning] = 0;
            _countStuff[CountStuff.WardFrozen] = 0;
            _countStuff[CountStuff.WardShocked] = 0;
        }
    }

    /// <summary>
    /// An unregistered counter reads as 0, the same as a registered one that has not counted yet.
    /// </summary>
    public int GetStuffCounter(CountStuff type)
    {
        if (_countStuff.ContainsKey(type))
        {
            return _countStuff[type];
        }

        return 0;
    }

    /// <summary>
    /// Does nothing for an unregistered type, so counts are kept only for the artifacts this
    /// combatant has.
    /// </summary>
    public void IncreaseStuffCounter(CountStuff type, int amount = 1)
    {
        if (_countStuff.ContainsKey(type))
        {
            _countStuff[type] += amount;
        }
    }

    /// <summary>
    /// Sets each registered counter back to 0 without removing keys; the keys are copied to a list
    /// first so the dictionary is not written while its Keys collection is being enumerated.
    /// </summary>
    public void ResetStuffCounter()
    {
        List<CountStuff> keys = new List<CountStuff>(_countStuff.Keys);
        foreach (CountStuff key in keys)
        {
            _countStuff[key] = 0;
        }
    }

    /// <summary>
    /// Runs for each debuff landing on this combatant, in four independent steps: a Tesla Coil
    /// stack for the shocker, the Blueberries cleanse and health gain, a chance to ward off
    /// shocked, burning or frozen, and a tally for Monster or Boar origins.
    /// </summary>
    public void OnDebuffApplied(object sender, DebuffEventArgs e)
    {
        if (e.debuff == StatusHandler.Debuff.Shocked)
        {
            // The stack goes to the origin's CombatStats, not to this one, so a Tesla Coil
            // holder's damage rises with the shocks it lands.
            if (e.effect.combatOrigin != null && e.effect.combatOrigin.dwarfStats.specialItems.Contains("Tesla Coil")) 
            {
                float currentTime = Time.time;
                e.effect.combatOrigin.combatStats.AddTeslaCoilStack(currentTime);
            }
        }

        // CheckArtifacts decides whether Blueberries fires; when it does, the debuff goes a frame
        // later and 0.25 s of immunity follows. Each trigger below the cap adds 5% of base health
        // to max health only: base 200 with a cap of 3 allows up to 230.
        if (_dwarfCombat.artifactController.CheckArtifacts("Blueberries", _dwarfStats))
        {
            // RemoveDebuffDelayed waits one frame, so the removal happens after this handler and
            // the apply that raised it have finished.
            _dwarfCombat.StartCoroutine(RemoveDebuffDelayed(e.debuff));
            _statusHandler.ApplyBuff(StatusHandler.Buff.Immune, 0.25f, _dwarfCombat);
            if (_blueberryAmount < _dwarfStats.blueberryAmountMax) 
            {
                _blueberryAmount++;
                _currentMaxHealth += _baseHealth * 0.05f;
            }
        }

        if (_dwarfStats.chanceToWard > 0) 
        { 
            // A ward roll needs the 3-second cooldown elapsed and a random draw under
            // chanceToWard; the cooldown is set once the roll passes, even if the debuff turns out
            // not to be wardable.
            if (_wardTimer < Time.time && UnityEngine.Random.value < _dwarfStats.chanceToWard)
            {
                _wardTimer = Time.time + 3.0f;

                // Only Shocked, Burning and Frozen are wardable; each bumps its own counter, which
                // exists only with Amulet of Warding.
                bool isValidDebuff = false;
                if (e.debuff == StatusHandler.Debuff.Shocked)
                {
                    isValidDebuff = true;
                    IncreaseStuffCounter(CountStuff.WardShocked);
                }
                if (e.debuff == StatusHandler.Debuff.Burning)
                {
                    isValidDebuff = true;
                    IncreaseStuffCounter(CountStuff.WardBurning);
                }
                else if (e.debuff == StatusHandler.Debuff.Frozen)
                {
                    isValidDebuff = true;
                    IncreaseStuffCounter(CountStuff.WardFrozen);
                }

                // A warded debuff is removed a frame later and followed by 1 s of immunity.
                if (isValidDebuff)
                {
                    _dwarfCombat.artifactController.CheckArtifacts("Amulet of Warding", _dwarfStats);
                    _dwarfCombat.StartCoroutine(RemoveDebuffDelayed(e.debuff));
                    _statusHandler.ApplyBuff(StatusHandler.Buff.Immune, 1f, _dwarfCombat);
                }
            }
        }
        // Debuffs from a Monster or Boar origin are tallied by name in that origin's battleStats.
        if (e.effect.combatOrigin != null)
        {
            Race race = e.effect.combatOrigin.dwarfStats.race;
            if (race == Race.Monster || race == Race.Boar)
            {
                e.effect.combatOrigin.combatStats.battleStats.AddDebuffApplied(e.debuff.ToString(), 1);
            }
        }
    }

    /// <summary>
    /// Started on the DwarfCombat as a coroutine; it yields one frame, then removes the debuff with
    /// false as the second argument.
    /// </summary>
    private IEnumerator RemoveDebuffDelayed(StatusHandler.Debuff debuff)
    {
        yield return null;
        _statusHandler.RemoveDebuff(debuff, false);
    }

    /// <summary>
    /// Called on the shocker's CombatStats; it records the time and prunes stamps older than 10
    /// seconds so the queue stays bounded.
    /// </summary>
    public void AddTeslaCoilStack(float timestamp)
    {
        _dwarfCombat.artifactController.CheckArtifacts("Tesla Coil", _dwarfStats);
        _teslaCoilTimestamps.Enqueue(timestamp);
        CleanupOldEntries(timestamp, _teslaCoilTimestamps, 10.0f);
    }

    // Clean up old entries from the queue
    private void CleanupOldEntries(float currentTime, Queue<float> timestamps, float timeWindow)
    {
        // Stamps come from Time.time in rising order, so stopping at the first recent one leaves
        // only in-window entries: at time 25 with window 10, stamps 12 and 14 are dropped and 16
        // is kept.
        while (timestamps.Count > 0 && currentTime - timestamps.Peek() > timeWindow)
        {
            timestamps.Dequeue();
        }
    }

    /// <summary>
    /// Prunes against the current Time.time before counting, so a read after a quiet spell returns
    /// only shocks still inside the window.
    /// </summary>
    private int GetCountOfTimestamps(Queue<float> timestamps, float timeWindow)
    {
        CleanupOldEntries(Time.time, timestamps, timeWindow);
        return timestamps.Count;
    }

    public int GetMaxPoisonStacks()
    {
        return _maxPoisonStacks;
    }

    public int GetMaxFearStacks()
    {
        return _maxFearStacks;
    }

    public int GetMaxChilledStacks()
    {
        return _maxChilledStacks;
    }

    public float GetCurrentMaxHealth()
    {
        return _currentMaxHealth;
    }

    public float GetCurrentHealth()
    {
        return _dwarfStats.currentHealth;
    }

    /// <summary>
    /// Uses the raised max health, so blueberry gains lower the fraction at equal health: 150 of
    /// 200 is 0.75, and 150 of 220 is about 0.68.
    /// </summary>
    public float GetHealthPerc()
    {
        return (_dwarfStats.currentHealth / _currentMaxHealth);
    }

    /// <summary>
    /// Returns the health actually gained: a dead combatant gains nothing, and any excess over max
    /// health is cut. At 90 of 100, restoring 25 clamps health to 100 and returns 10.
    /// </summary>
    public float RestoreHealth(float value)
    {
        if (_dwarfStats.isDead)
        {
            return 0.0f;
        }

        _dwarfStats.currentHealth += value;
        if (_dwarfStats.currentHealth >= _currentMaxHealth)
        {
            value -= (_dwarfStats.currentHealth - _currentMaxHealth);
            _dwarfStats.currentHealth = _currentMaxHealth;
        }
        return value;
    }

    /// <summary>
    /// The (2 − target health fraction) factor is 1 at full health and 1.5 at half. Strength 30 and
    /// wisdom 20 with a multiplier of 1.2 against a half-health target give 50 × 1.2 × 1.5 = 90.
    /// </summary>
    public float GetSmiteDamage(DwarfCombat target)
    {
        return (_dwarfStats.strength + _dwarfStats.wisdom) * GetDamageMultiplier() * (2.0f - target.combatStats.GetHealthPerc());
    }

    public float GetDamnationDamage()
    {
        return (_dwarfStats.intelligence + _dwarfStats.dexterity) * GetDamageMultiplier();
    }

    public float GetMagicDamage()
    {
        return _dwarfStats.intelligence * GetDamageMultiplier();
    }

    public float GetHealAmount()
    {
        return _dwarfStats.wisdom * GetHealMultiplier();
    }

    /// <summary>
    /// Modifiers multiply in turn: a base of 2 with Drunk and Shocked gives 2 × 1.5 × 0.5 = 1.5,
    /// and each chilled stack then takes another 10% of the original factor off.
    /// </summary>
    public float GetManaRegenAmount()
    {
        float amount = _currentManaRegen;
        if (_statusHandler.HasBuff(StatusHandler.Buff.Drunk))
        {
            amount *= 1.5f;
        }
        if (_statusHandler.HasBuff(StatusHandler.Buff.Encouragement))
        {
            amount *= 1.25f;
        }
        if (_statusHandler.HasDebuff(StatusHandler.Debuff.Shocked))
        {
            amount *= 0.5f;
        }
        if (_statusHandler.HasDebuff(StatusHandler.Debuff.Chilled))
        {
            amount *= (1.0f - (_chilledModifierScaling * _statusHandler.debuffs[StatusHandler.Debuff.Chilled].numStacks));
        }

        return amount;
    }

    /// <summary>
    /// Base 1.2 with a combat multiplier of 1.5 yields 1.8.
    /// </summary>
    public float GetDamageMultiplier()
    {
        return _baseDamageMultiplier * GetCombatDamageMultiplier();
    }

    /// <summary>
    /// Starts at 1 and adds independent bonuses, several of them capped: Tesla Coil up to +1.5, and
    /// Ashbringer Ring, Orb of Mana and Berserker up to +1.0 each. It is rebuilt each call, so it
    /// follows current buffs, kills and battle time.
    /// </summary>
    public float GetCombatDamageMultiplier()
    {
        float damageMultiplier = 1.0f;
        if (_dwarfStats.specialItems.Contains("Tesla Coil"))
        {
            // Shocks within 10 seconds times teslaCoilDamageIncrease, capped at 1.5: 4 shocks at
            // 0.1 give +0.4.
            float bonus = Mathf.Min(GetCountOfTimestamps(_teslaCoilTimestamps, 10.0f) * _dwarfStats.teslaCoilDamageIncrease, 1.5f);
            damageMultiplier += bonus;
        }

        if (_dwarfStats.specialItems.Contains("Ashbringer Ring"))
        {
            // A tenth per burning opponent, maxing out at ten: 3 burning opponents add 0.3.
            float bonus = Mathf.Min(BattleManager.Instance.GetTeamManagerOpponent(_isPlayer).FindAlliesWithDebuff(StatusHandler.Debuff.Burning).Count / 10.0f, 1.0f);
            damageMultiplier += bonus;
        }

        if (_dwarfStats.orbOfMana > 0)
        {
            // Uses the ultimate count kept by SignalUltimateUse.
            float bonus =  Mathf.Min(_numUltimatesUsed * _dwarfStats.orbOfMana, 1.0f);
            damageMultiplier += bonus;
        }

        if (_dwarfStats.specialItems.Contains("Berserker"))
        {
            // 5% per kill, capped at 20 kills: 8 kills give +0.4.
            float bonus = Mathf.Min(0.05f * this.battleStats.killCount, 1.0f);
            damageMultiplier += bonus;
        }

        if (_statusHandler.HasBuff(StatusHandler.Buff.AttackUp))
        {
            damageMultiplier += _statusHandler.buffs[StatusHandler.Buff.AttackUp].quantity;
        }

        if (_statusHandler.HasBuff(StatusHandler.Buff.Shield) && _statusHandler.buffs[StatusHandler.Buff.Shield].combatOrigin.dwarfStats.scarabBrooch > 0) 
        {
            damageMultiplier += 0.15f;
        }

        if (_dwarfStats.hamHockAmount > 0 && _statusHandler.HasBuff(StatusHandler.Buff.Regeneration))
        {
            damageMultiplier += 0.3f;
        }

        // Raid bonuses apply only to the non-player side.
        if (BattleManager.Instance.IsRaid() && !_isPlayer)
        {
            float battleDuration = BattleManager.Instance.GetBattleDuration();

            if (_dwarfStats.specialItems.Contains("Rage"))
            {
                if (GetHealthPerc() < _dwarfStats.rageThreshold)
                {
                    // Below the rage threshold the bonus is rageMultiplier minus 1, so a
                    // multiplier of 1.5 adds 0.5.
                    damageMultiplier += (_dwarfStats.rageMultiplier - 1.0f);
                }
            }

            if (MainManager.Instance.battleType == MainManager.BattleType.RaidDemon)
            {
                // +1.0 while no opponent is burning.
                if (BattleManager.Instance.GetTeamManagerOpponent(_isPlayer).FindAlliesWithDebuff(StatusHandler.Debuff.Burning).Count == 0)
                {
                    damageMultiplier += 1.0f;
                }
                if (_dwarfStats.race == Race.Demon)
                {
                    // Battle duration divided by 10 and floored: after 47 seconds a Demon gets 4 ×
                    // 0.05 = +0.2.
                    int battleMin = Mathf.FloorToInt(battleDuration / 10);
                    damageMultiplier += (0.05f * battleMin);
                }
            }

            // Past 180 seconds each enrage increment adds 0.05.
            if (battleDuration > 180)
            {
                float bonus = (_enrageIncrement * 0.05f);
                damageMultiplier += bonus;
            }
        }

        return damageMultiplier;
    }

    public void SetEnrageIncrement(int increment)
    {
        _enrageIncrement = increment;
    }

    /// <summary>
    /// Enemy positions are mirrored by negating x, so one threshold serves both teams. A player at
    /// x 120 or an enemy at x −120 qualifies, one at exactly 100 does not, and Endless battles
    /// never do.
    /// </summary>
    public bool CanDecimate()
    {
        if (MainManager.Instance.battleType == MainManager.BattleType.Endless || _dwarfCombat == null)
        {
            return false;
        }
        float xPos = _dwarfCombat.transform.position.x;
        if (!_isPlayer)
        {
            xPos *= -1.0f;
        }
        if (xPos > CombatStats.DECIMATE_DISTANCE)
        {
            return true;
        }
        return false;
    }

    /// <summary>
    /// healIncrease percent plus any IncreasedHealing quantity: 10% and a 0.2 buff give 1.3.
    /// </summary>
    public float GetHealMultiplier()
    {
        float healMultiplier = 1.0f + (_dwarfStats.GetSecondaryStatValue(SecondaryStat.healIncrease) / 100.0f);
        if (_statusHandler.HasBuff(StatusHandler.Buff.IncreasedHealing))
        {
            healMultiplier += _statusHandler.buffs[StatusHandler.Buff.IncreasedHealing].quantity;
        }
        return healMultiplier;
    }

    public float GetDodgeChance()
    {
        return (_dwarfStats.GetSecondaryStatValue(SecondaryStat.dodgeChance) / 100.0f);
    }

    /// <summary>
    /// The hard stops (the Axe Throw timer, Pinned, the Hold the Line position) return 0 without
    /// refreshing the cache. Otherwise the cached speed, refreshed at most every 0.2 s, is scaled
    /// by a formation multiplier computed on every call.
    /// </summary>
    public float GetCurrentMovementSpeed()
    {
        if (_dwarfCombat.isUltimateTimerActive("Axe Throw"))
        {
            return 0f;
        }

        if (_statusHandler.HasDebuff(StatusHandler.Debuff.Pinned))
        {
            return 0f;
        }

        float formationMultiplier = 1f;
        if (_dwarfCombat.teamManager != null) 
        {
            if (activeFormation == MainManager.ActiveFormation.StrengthInNumbers)
            {
                // Only units ahead of the team centroid slow down, by half per unit of distance
                // with a floor of 10%: 1 unit ahead gives 0.5, and 1.8 or more gives 0.1.
                float distFromCentroid = _dwarfCombat.transform.position.x - _dwarfCombat.teamManager.GetTeamCentroid();
                if (distFromCentroid > 0f)
                {
                    formationMultiplier = Mathf.Max(1f - (distFromCentroid / 2f), 0.1f);
                }
            }
            else if (activeFormation == MainManager.ActiveFormation.HoldTheLine && !_dwarfCombat.suddenDeath)
            {
                // Units stop once x reaches minus 15% of max range when ranged, or 0 otherwise;
                // sudden death lifts this. A max range of 20 puts the stop line at −3.
                float rangePerc = 0f;
                if (_dwarfCombat.IsRanged())
                {
                    rangePerc = _dwarfStats.getMaxRange() * 0.15f;
                }
                if (_dwarfCombat.transform.position.x >= -rangePerc)
                {
                    return 0f;
                }
            }
        }

        if (_movementSpeedCalculationTimer <= Time.time)
        {
            _movementSpeedCalculationTimer = Time.time + 0.2f;
            _currentMovementSpeed = CalculateMovementSpeed();
        }

        return _currentMovementSpeed * formationMultiplier;
    }

    /// <summary>
    /// Multiplies the stat speed by each active modifier: speed 4 with Bleeding and Inspire gives 4
    /// × 0.5 × 1.25 = 2.5.
    /// </summary>
    private float CalculateMovementSpeed() {
        float movementSpeed = _dwarfStats.getMovementSpeed();

        if (_statusHandler.HasDebuff(StatusHandler.Debuff.Bleeding))
        {
            movementSpeed *= 0.5f;
        }

        if (_statusHandler.HasDebuff(StatusHandler.Debuff.Chilled))
        {
            movementSpeed *= (1.0f - (_chilledModifierScaling * _statusHandler.debuffs[StatusHandler.Debuff.Chilled].numStacks));
        }

        if (_statusHandler.HasBuff(StatusHandler.Buff.Inspire))
        {
            movementSpeed *= 1.25f;
        }

        if (_statusHandler.HasBuff(StatusHandler.Buff.IncreasedMovement))
        {
            movementSpeed *= (1.0f + _statusHandler.buffs[StatusHandler.Buff.IncreasedMovement].quantity);
        }

        if (_dwarfCombat.isUltimateTimerActive("Blade Dance"))
        {
            movementSpeed *= 1.25f;
        }

        // Each counted arrow removes 5%: 4 arrows multiply by 0.8.
        int arrowCount = _statusHandler.GetArrowCount();
        if (arrowCount > 0)
        {
            movementSpeed *= (1.0f - (arrowCount / 20.0f));
        }
        
        if (_dwarfStats.formations.ContainsKey(Formation.RidersOnTheStorm))
        {
            // Beyond 3 units from the frontline enemy, 1 − 5/(2 + dist) rises from 0 at dist 3
            // toward 1. At dist 8 it is 0.5, so a formation scaling of 0.4 gives ×1.2.
            float distToEnemy = Mathf.Abs(BattleManager.Instance.GetFrontlineEnemy() - _dwarfCombat.transform.position.x);
            if (distToEnemy > 3)
            {
                float distMultiplier = 1.0f - (5.0f / (2.0f + distToEnemy));
                movementSpeed *= (1.0f + (distMultiplier * ClanHelpers.GetScalingNumberForFormation(Formation.RidersOnTheStorm, _dwarfStats.formations[Formation.RidersOnTheStorm])));
            }
        }

        // Same distance curve, scaled by bootsOfSpeed; the artifact check runs only while the
        // artifact controller reports inactive.
        if (_dwarfStats.bootsOfSpeed > 0f)
        {
            float distToEnemy = Mathf.Abs(BattleManager.Instance.GetFrontlineEnemy() - _dwarfCombat.transform.position.x);
            if (distToEnemy > 3) 
            {
                if (!_dwarfCombat.artifactController.IsActive()) 
                { 
                    _dwarfCombat.artifactController.CheckArtifacts("Boots of Speed", _dwarfStats);
                }
                float distMultiplier = 1.0f - (5.0f / (2.0f + distToEnemy));
                movementSpeed *= (1.0f + (distMultiplier * _dwarfStats.bootsOfSpeed));
            }
        }
        return movementSpeed;
    }

    /// <summary>
    /// Combines the attackSpeed stat with its multipliers and returns 100 divided by the result, so
    /// a larger stat gives a smaller returned value: stat 100 under Command: Charge returns 0.5.
    /// </summary>
    public float GetCurrentAttackSpeed()
    {
        float attackSpeed = _dwarfStats.GetSecondaryStatValue(SecondaryStat.attackSpeed);
        if (_statusHandler.HasBuff(StatusHandler.Buff.Overcharged))
        {
            attackSpeed *= (1f + _statusHandler.buffs[StatusHandler.Buff.Overcharged].quantity);
        }
        if (_isCannoneer)
        {
            // cannonTimer is scaled by 1.25 with Engineer Set and capped at 10, then maps linearly
            // onto ×1 to ×2: 4 s gives ×1.4, or ×1.5 with the set, since it then counts as 5.
            float cannonTimer = _dwarfCombat.cannonTimer;
            if (_dwarfStats.itemSet == "Engineer Set") 
            {
                cannonTimer *= 1.25f;
            }
            cannonTimer = Mathf.Min(CANNON_RAMP_UP_TIME, cannonTimer);
            float cannonBonus = (1.0f + ((1.0f * cannonTimer) / CANNON_RAMP_UP_TIME));
            attackSpeed *= cannonBonus;
        }

        if (_statusHandler.HasDebuff(StatusHandler.Debuff.Shocked))
        {
            attackSpeed *= 0.5f;
        }
        if (_statusHandler.HasBuff(StatusHandler.Buff.Inspire))
        {
            attackSpeed *= 1.25f;
        }
        if (_dwarfCombat.isUltimateTimerActive("Command: Charge"))
        {
            attackSpeed *= 2.0f;
        }

        attackSpeed = (100f / attackSpeed);
        return attackSpeed;
    }

    public float GetCurrentCastSpeedModifier()
    {
        return _castSpeedModifier;
    }

    /// <summary>
    /// baseAttackNumbers needs at least one entry; with two or more, a random float between the
    /// first two is drawn. Non-ultimate calls have a 20% chance to double with Agile. Only the
    /// combat multiplier is applied here, not the base damage multiplier.
    /// </summary>
    public float GetBaseAttackAmount(bool isUltimateBase = false)
    {
        float baseAttackAmount = _dwarfStats.baseAttackNumbers[0];
        if (_dwarfStats.baseAttackNumbers.Count > 1)
        {
            baseAttackAmount = UnityEngine.Random.Range(_dwarfStats.baseAttackNumbers[0], _dwarfStats.baseAttackNumbers[1]);
        }

        if (!isUltimateBase)
        {
            if (_dwarfStats.specialItems.Contains("Agile") && UnityEngine.Random.value < 0.2f)
            {
                baseAttackAmount *= 2f;
            }
        }

        return baseAttackAmount * GetCombatDamageMultiplier();
    }

    /// <summary>
    /// Same draw and Agile doubling as attacks, with Agile always rolled, but scaled by
    /// GetHealMultiplier instead of damage bonuses.
    /// </summary>
    public float GetBaseHealAmount()
    {
        float baseHealAmount = _dwarfStats.baseAttackNumbers[0];
        if (_dwarfStats.baseAttackNumbers.Count > 1)
        {
            baseHealAmount = UnityEngine.Random.Range(_dwarfStats.baseAttackNumbers[0], _dwarfStats.baseAttackNumbers[1]);
        }

        if (_dwarfStats.specialItems.Contains("Agile") && UnityEngine.Random.value < 0.2f)
        {
            baseHealAmount *= 2f;
        }

        return baseHealAmount * GetHealMultiplier();
    }

    /// <summary>
    /// One ultimate number is a fixed value and two are a random range, both then scaled by the
    /// combat multiplier; any other count keeps the base attack amount with Agile skipped.
    /// GetBaseAttackAmount is called first either way, and its result is discarded when ultimate
    /// numbers exist.
    /// </summary>
    public float GetUltimateAmount()
    {
        float attackAmount = GetBaseAttackAmount(true);
        if (_dwarfStats.ultimateAttackNumbers.Count == 1)
        {
            attackAmount = _dwarfStats.ultimateAttackNumbers[0];
        }

        if (_dwarfStats.ultimateAttackNumbers.Count == 2)
        {
            attackAmount = UnityEngine.Random.Range(_dwarfStats.ultimateAttackNumbers[0], _dwarfStats.ultimateAttackNumbers[1]);
        }

        // When falling back to the base amount the situational multiplier was already applied
        // inside GetBaseAttackAmount, so it is not applied again here.
        if (_dwarfStats.ultimateAttackNumbers.Count != 1 && _dwarfStats.ultimateAttackNumbers.Count != 2)
        {
            return attackAmount;
        }
        return attackAmount * GetCombatDamageMultiplier();
    }

    /// <summary>
    /// The multiplier scales the chance before the roll: a 0.2 chance with multiplier 1.5 crits
    /// when the draw is under 0.3.
    /// </summary>
    public bool IsCriticalHit(float multiplier = 1.0f)
    {
        float rand = UnityEngine.Random.Range(0f, 1f);
        float chance = GetCurrentCritChance();
        chance *= multiplier;

        if (rand < chance)
        {
            return true;
        }

        return false;
    }

    public float GetCurrentCritChance()
    {
        // HeavyFire and CritDice quantities add directly onto the stat chance.
        float critChance = _dwarfStats.getCritChance();
        if (_statusHandler.HasBuff(StatusHandler.Buff.HeavyFire))
        {
            critChance += _statusHandler.buffs[StatusHandler.Buff.HeavyFire].quantity;
        }
        if (_statusHandler.HasBuff(StatusHandler.Buff.CritDice))
        {
            critChance += _statusHandler.buffs[StatusHandler.Buff.CritDice].quantity;
        }

        return critChance;
    }

    /// <summary>
    /// Dexterity 50 with poisonDamage 20 gives 5 × 1.2 = 6 before the damage multiplier.
    /// </summary>
    public float GetPoisonDamage()
    {
        return ((_dwarfStats.dexterity / 10.0f) * (1.0f + (_dwarfStats.GetSecondaryStatValue(SecondaryStat.poisonDamage) / 100.0f))) * GetDamageMultiplier();
    }

    /// <summary>
    /// bleedDoT is a percentage of strength; a stat of 0 or below yields 0. Fear below works the
    /// same way on intelligence.
    /// </summary>
    public float GetBleedDamage()
    {
        float damage = 0f;
        if (_dwarfStats.GetSecondaryStatValue(SecondaryStat.bleedDoT) > 0)
        {
            damage = (_dwarfStats.GetSecondaryStatValue(SecondaryStat.bleedDoT) / 100f) * _dwarfStats.strength;
            damage *= GetDamageMultiplier();
        }
        return damage;
    }

    public float GetFearDamage()
    {
        float damage = 0f;
        if (_dwarfStats.GetSecondaryStatValue(SecondaryStat.fearDoT) > 0)
        {
            damage = (_dwarfStats.GetSecondaryStatValue(SecondaryStat.fearDoT) / 100f) * _dwarfStats.intelligence;
            damage *= GetDamageMultiplier();
        }
        return damage;
    }

    /// <summary>
    /// The first call computes and caches the base: intelligence/10, plus wisdom/10 with Holy Fire,
    /// raised by the burnDamage percent. Later calls only reapply the live multiplier. Intelligence
    /// 40 and wisdom 20 with Holy Fire and 50% give (4 + 2) × 1.5 = 9.
    /// </summary>
    public float GetBurnDamage()
    {
        if (_baseValues.ContainsKey("burnDamage"))
        {
            return _baseValues["burnDamage"] * GetDamageMultiplier();
        }

        float baseBurnDamage = (_dwarfStats.intelligence / 10f);
        if (_dwarfCombat.teamManager.persistentEffects?.HasSpecialRune("Holy Fire") == true)
        {
            baseBurnDamage += _dwarfStats.wisdom / 10f;
        }
        baseBurnDamage *= (1.0f + (_dwarfStats.GetSecondaryStatValue(SecondaryStat.burnDamage) / 100f));
        _baseValues["burnDamage"] = baseBurnDamage;

        return _baseValues["burnDamage"] * GetDamageMultiplier();
    }

    /// <summary>
    /// The ultimate amount is split into tickCount / 0.5 = 10 parts, so 200 yields 20 per part.
    /// </summary>
    public float GetHealingRainAmount()
    {
        float tickCount = 5.0f;
        return GetUltimateAmount() / (tickCount / 0.5f);
    }

    /// <summary>
    /// Only Burning is stretched, by the increasedBurnDuration percent: 4 s at 25% becomes 5 s;
    /// other debuffs pass through unchanged.
    /// </summary>
    public float GetAdjustedDurationForDebuff(StatusHandler.Debuff debuff, float duration)
    {
        if (debuff == StatusHandler.Debuff.Burning)
        {
            duration *= (1.0f + _dwarfStats.GetSecondaryStatValue(SecondaryStat.increasedBurnDuration) / 100f);
        }
        return duration;
    }

    /// <summary>
    /// The Orb of Mana check and regen update run only while the previous count's bonus was under
    /// 1. At 0.25 per ultimate, regen rises on each of the first four uses, reaching double the
    /// base, and then stays there.
    /// </summary>
    public void SignalUltimateUse()
    {
        _numUltimatesUsed++;
        if (_dwarfStats.orbOfMana > 0 && ((_numUltimatesUsed - 1) * _dwarfStats.orbOfMana) < 1f)
        {
            _dwarfCombat.artifactController.CheckArtifacts("Orb of Mana", _dwarfStats);

            _currentManaRegen = _manaRegenBase * (1.0f + Mathf.Min((_dwarfStats.orbOfMana * _numUltimatesUsed), 1.0f));
        }
    }

    public bool IsDead()
    {
        return _dwarfStats.isDead;
    }

    public void UpdateTimers(float deltaTick)
    {

    }
}

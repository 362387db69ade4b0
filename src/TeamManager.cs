/*
 * Tracks one side of a battle, either the player's or the enemy's. It holds the list of spawned
 * combatants and counts the living ones, and it answers targeting and healing queries such as
 * frontline, backline, lowest-health ally and random targets in range. Combatants join through
 * SignalNewMember and leave through SignalDeath, which updates the alive counter, bounty and
 * experience. When the last member dies, SignalDeath schedules a game over that Update later
 * passes to BattleManager. Boars are kept in the member list but are left out of member counts,
 * battle stats and death reports. GetBattleStats and ResetPerBattleEffectsAndItems both record
 * artifact usage through CheckScalingFromSummons and CheckScalingFromCounters.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using TMPro;
using static StatusHandler;
using static CombatStats;

public class TeamManager : MonoBehaviour
{
    /// <summary>
    /// Selects the side this manager runs. It flips the direction used by the frontline and
    /// backline searches and picks real or dummy rune-circle effects in Awake. It also decides
    /// whether a death brings fallen-dwarf announcements (player) or bounty, experience and
    /// killing-spree messages (enemy).
    /// </summary>
    public bool isPlayer = true;
    public CameraRunner cameraRunner;
    public RumbleManager rumbleManager;
    /// <summary>
    /// Assigned in Awake on both sides, so any value set before Awake is replaced. The enemy side
    /// gets a dummy implementation, so callers can use it without checking which side they are on.
    /// </summary>
    public IPersistentEffects persistentEffects;
    /// <summary>
    /// SignalUltimateUse and CheckBattlerunes tolerate this being null, but on the player side
    /// SignalNewMember calls InitBattlerunes on it directly.
    /// </summary>
    public BattleruneManager battleruneManager;

    /// <summary>
    /// Shows _numMembersTotal and is rewritten by SetMemberCount, IncreaseMemberTotalCount and
    /// SignalDeath.
    /// </summary>
    public TMP_Text aliveCounter;

    /// <summary>
    /// Starts at 1 so that GetCurrentTeamHealthPerc has a non-zero divisor before SetTotalHealth
    /// supplies the real team total.
    /// </summary>
    [HideInInspector] public double totalHealth = 1;
    /// <summary>
    /// Only grows on the enemy side: each enemy death adds that enemy's bounty.
    /// </summary>
    public double totalBounty = 0;
    /// <summary>
    /// Counts enemy deaths, one per death, and is reset in Awake.
    /// </summary>
    public double totalExp;
    /// <summary>
    /// On each enemy death this adds stamina times 10, except for Reapers. For example, a stamina
    /// of 12 adds 120.
    /// </summary>
    [HideInInspector] public double totalHealthKilled;
    
    public List<DwarfCombat> teamMembersCombat = new List<DwarfCombat>();
    /// <summary>
    /// A member is added one frame after it registers and is removed only when DestroyMemberDelayed
    /// destroys it. Dead holders stay here until then, so the thunder searches skip them.
    /// </summary>
    public List<DwarfCombat> teamMembersCombatWithLightningRod = new List<DwarfCombat>();

    /// <summary>
    /// Counts registered non-boar members and is lowered on their deaths. _numMembersTotal is
    /// tracked separately: it can also be set or raised from outside, it drives the alive counter,
    /// and reaching zero ends the battle.
    /// </summary>
    int _numMembers = 0;
    int _numMembersTotal = 1;
    /// <summary>
    /// Static, so both teams share it. It is the seconds between the final death and SetDefeated,
    /// and also the length of the audio fade.
    /// </summary>
    public static float gameoverDelay = 4;
    float _gameoverTime;
    bool _battleOver = false;
    /// <summary>
    /// Mean x position of the living members. Update refreshes it every half second only for a
    /// player team using the StrengthInNumbers formation; otherwise only SignalNewMember's one-time
    /// call sets it.
    /// </summary>
    float _teamCentroid;
    float _timerCentroid;
    bool _updateCentroid;
    /// <summary>
    /// Makes DeserterCounter run at most once per manager, on the first dwarf death.
    /// </summary>
    bool _isFirstDeath = true;

    // For battle stats
    static List<string> SCALING_ARTIFACTS = new List<string>{"Blood Necklace", "Ashbringer Ring", "Frostbringer Ring", "Stormbringer Ring", "Black Lotus Ring", "Mug of Everlasting Bock"};
    /// <summary>
    /// Sum of the max health of members already destroyed by DestroyMemberDelayed.
    /// GetCurrentTeamHealth subtracts it from totalHealth, because destroyed members no longer
    /// appear in the list and their missing health can no longer be read.
    /// </summary>
    double _removedHealth;
    bool _isRaid;

    /// <summary>
    /// Frontline result cached by FindFrontline. Update invalidates it every frame through
    /// _frontlineCalculated.
    /// </summary>
    DwarfCombat _currentFrontline;
    bool _frontlineCalculated;

    private void Awake()
    {
        // Read once at startup and used at battle end to put Time.timeScale back to 1 in raids.
        _isRaid = MainManager.Instance.IsRaid();
        totalBounty = 0;
        totalExp = 0;
        
        if (isPlayer)
        {
            persistentEffects = new RuneCircleEffects();
            if (MainManager.Instance.activeFormation == MainManager.ActiveFormation.StrengthInNumbers)
            {
                // The first centroid refresh comes half a second after Awake; Update then repeats
                // it every half second.
                _timerCentroid = Time.time + .5f;
                _updateCentroid = true;
            }
        }
        else { persistentEffects = new RuneCircleEffectsDummy(); }
    }

    void Start()
    {
        // Registers this side with BattleManager when one exists; the null-conditional call skips
        // registration otherwise.
        BattleManager.Instance?.SetManager(this, isPlayer);
        // Only the enemy team in Endless battles watches for early sudden death.
        if (!isPlayer && MainManager.Instance.battleType == MainManager.BattleType.Endless)
        {
            StartCoroutine(CheckEarlySuddenDeathRoutine());
        }
    }

    /// <summary>
    /// Every 5 seconds this checks whether any living member is neither a Priest nor a Supporter.
    /// Once none is left, sudden death is activated on all remaining living members and the routine
    /// ends. With an empty member list the first check already counts as fallen.
    /// </summary>
    private IEnumerator CheckEarlySuddenDeathRoutine()
    {
        bool hasFallen;
        do
        {
            // The wait comes before the check, so the first check happens 5 seconds after Start
            // rather than while members are still spawning.
            yield return new WaitForSeconds(5f);
            hasFallen = true;
            foreach (DwarfCombat tm in teamMembersCombat)
            {
                if (!tm.dwarfStats.isDead
                && tm.dwarfStats.profession != Profession.Priest
                && tm.dwarfStats.profession != Profession.Supporter)
                {
                    hasFallen = false;
                    break;
                }
            }
        }
        while (!hasFallen);

        ActivateSuddenDeath();
    }

    void Update()
    {
        // SetDefeated is reached once gameoverDelay seconds have passed since the final death.
        // _battleOver is not cleared here, so the call repeats on each later frame.
        if (_battleOver && Time.time > _gameoverTime)
        {
            BattleManager.Instance.SetDefeated(isPlayer);
        }
        if (_updateCentroid && Time.time > _timerCentroid)
        {
            UpdateTeamCentroid();
            _timerCentroid = Time.time + .5f;
        }
        // Clearing the flag makes the first FindFrontline call after this Update recompute. Calls
        // made later in the same frame reuse that result.
        _frontlineCalculated = false;
    }

    /// <summary>
    /// Averages x over living members only. For example, living members at x 2, 4 and 9 give a
    /// centroid of 5.
    /// </summary>
    void UpdateTeamCentroid()
    {
        float positionSum = 0;
        int count = 0;
        for (int i = 0; i < teamMembersCombat.Count; i++)
        {
            if (!teamMembersCombat[i].dwarfStats.isDead)
            {
                count++;
                positionSum += teamMembersCombat[i].transform.position.x;
            }
        }
        _teamCentroid = positionSum / count;
    }

    public float GetTeamCentroid()
    {
        return _teamCentroid;
    }

    public void ShakeCamera(float duration, float magnitude)
    {
        cameraRunner.ShakeCamera(duration, magnitude);
        if (rumbleManager != null)
        {
            rumbleManager.ShakeController(duration, magnitude);
        }
    }

    /// <summary>
    /// Compares only the horizontal distance to the camera against 10 units and ignores height. For
    /// example, camera x 3 and dwarf x 12.5 give 9.5, which is in range.
    /// </summary>
    public bool IsInCameraRange(DwarfCombat dwarfCombat)
    {
        return Mathf.Abs(cameraRunner.transform.position.x - dwarfCombat.transform.position.x) < 10;
    }

    /// <summary>
    /// Builds one dictionary per non-boar member, keyed by its id. It holds the fixed category
    /// values, three totals, prefixed extra entries for damage sources, element defense, support
    /// sources and debuffs, and capped artifact-usage counts. The summary screen reads these
    /// values.
    /// </summary>
    public Dictionary<int, Dictionary<string, double>> GetBattleStats()
    {
        Dictionary<int, Dictionary<string, double>> battleStats = new();
        
        foreach (DwarfCombat dwarf in teamMembersCombat)
        {
            DwarfStats dStats = dwarf.dwarfStats;

            // Boars get no stats entry.
            if (dStats.race == Race.Boar)
            {
                continue;
            }

            BattleStats cStats = dwarf.combatStats.battleStats;

            // Summon stats are folded into the owner's BattleStats before the totals are computed,
            // so damageDealt and the other sums include what the summons did.
            foreach (GameObject sum in dwarf.summons)
            {
                DwarfCombat summonCombat = sum.GetComponent<DwarfCombat>();
                cStats.AddSummonStats(summonCombat.combatStats.battleStats);
            }

            // Outside Endless, artifact usage is recorded into specialItemsUsed here, before that
            // dictionary is read at the end of this loop. CheckScalingFromCounters also resets the
            // ward counters.
            if (MainManager.Instance.battleType != MainManager.BattleType.Endless)
            {
                CheckScalingFromSummons(dStats, dwarf.summons);
                CheckScalingFromCounters(dwarf);
            }

            // damageDealt is the sum of the six damage categories. For example, 100 auto-attack
            // plus 40 ultimate plus 10 DoT gives 150 when the others are 0.
            double offensiveMagicSum = cStats.damageAutoAttack + cStats.damageUltimate + cStats.damageDoT + cStats.damageReflected + cStats.damageBattlerune + cStats.damageOther;
            double defensiveMagicSum = cStats.defenseTaken + cStats.defenseReduction + cStats.defenseDodged + cStats.defenseBlocked;
            double supportMagicSum = cStats.supportHealAutoAttack + cStats.supportHealUltimate + cStats.supportShield + cStats.supportRegeneration;
            
            // Assigned by indexer, so two members sharing an id would leave only the later
            // member's entry.
            battleStats[dStats.id] = new Dictionary<string, double>() {
                {"kills", cStats.killCount},
                {"damageDealt", offensiveMagicSum},
                {"damageReceived", defensiveMagicSum},
                {"healDone", supportMagicSum},
                {"damageAutoAttack", cStats.damageAutoAttack},
                {"damageUltimate", cStats.damageUltimate},
                {"damageDoT", cStats.damageDoT},
                {"damageReflected", cStats.damageReflected},
                {"damageBattlerune", cStats.damageBattlerune},
                {"damageOther", cStats.damageOther},
                {"defenseTaken", cStats.defenseTaken},
                {"defenseReduction", cStats.defenseReduction},
                {"defenseDodged", cStats.defenseDodged},
                {"defenseBlocked", cStats.defenseBlocked},
                {"supportHealAutoAttack", cStats.supportHealAutoAttack},
                {"supportHealUltimate", cStats.supportHealUltimate},
                {"supportShield", cStats.supportShield},
                {"supportRegeneration", cStats.supportRegeneration},
            };

            // Add more entails to dwarf using "Id addDS1337 Damage Source" and addDS1337 Damage Type
            foreach (KeyValuePair<string, double> addDS in cStats.additionalDamageSources)
            {
                // Each group of extra entries uses its own fixed prefix, so keys from different
                // groups cannot collide with each other or with the fixed names. Dictionary.Add
                // would throw on a duplicate key.
                string addDSKey = "addDS1337 " + addDS.Key; 
                battleStats[dStats.id].Add(addDSKey, addDS.Value);
            }

            //Add more entails to dwarf using "Id defTE1337 Element" and Element type
            foreach (KeyValuePair<string, double> defTE in cStats.defenseTakenByElement)
            {
                string defTEKey = "defTE1337 " + defTE.Key;
                battleStats[dStats.id].Add(defTEKey, defTE.Value);
            }

            //Add more entails to dwarf using "Id addSS1337 Support Source" and addSS1337 Support Type
            foreach (KeyValuePair<string, double> supportS in cStats.additionalSupportSources)
            {
                string supportSKey = "addSS1337 " + supportS.Key;
                battleStats[dStats.id].Add(supportSKey, supportS.Value);
            }

            // Sums every per-debuff count into a single "debuffsApplied" entry. For example, 3
            // Burning and 2 Frozen give 5.
            long debuffCounter = 0;
            foreach(KeyValuePair<string, int> debuff in cStats.debuffsApplied)
            {
                string debuffId = "debuf1337 " + debuff.Key;
                battleStats[dStats.id].Add(debuffId, debuff.Value);
                debuffCounter += debuff.Value;
            }
            battleStats[dStats.id].Add("debuffsApplied", debuffCounter);

            foreach (KeyValuePair<string, int> entry in dStats.specialItemsUsed)
            {
                // Each usage count is capped at the number of waves defeated. For example, 5 uses
                // after 3 waves is reported as 3. The indexer overwrites any earlier entry with
                // the same key.
                int numUsed = Mathf.Min(BattleManager.Instance.GetCurrentWavesDefeated(), entry.Value);
                battleStats[dStats.id][entry.Key] = numUsed;
            }
        }
        return battleStats;
    }

    /// <summary>
    /// Only dead non-boar members get an entry. The "0" format rounds timeOfDeath to a whole
    /// number, so 12.6 becomes "13".
    /// </summary>
    public Dictionary<int, Dictionary<string, string>> GetBattleDeaths()
    {
        Dictionary<int, Dictionary<string, string>> battleDeaths = new();
        
        foreach (DwarfCombat dwarf in teamMembersCombat)
        {
            if(dwarf.dwarfStats.isDead && dwarf.dwarfStats.race != Race.Boar)
            {
                BattleStats cStats = dwarf.combatStats.battleStats;

                battleDeaths[dwarf.dwarfStats.id] = new Dictionary<string, string>() {
                {"causeOfDeath", cStats.causeOfDeath},
                {"causeOfDeathType", cStats.causeOfDeathType},
                {"timeOfDeath", cStats.timeOfDeath.ToString("0")},
                };
            }
        }
        return battleDeaths;
    }

    public void SetTotalHealth(double value) { totalHealth = value; }

    /// <summary>
    /// Replaces the total and refreshes the counter text. _numMembers is not touched, so the two
    /// counts can differ.
    /// </summary>
    public void SetMemberCount(int value)
    {
        _numMembersTotal = value;
        aliveCounter.text = _numMembersTotal.ToString();
    }

    /// <summary>
    /// Adds to the total that drives both the alive counter and the end-of-battle check in
    /// SignalDeath.
    /// </summary>
    public void IncreaseMemberTotalCount(int value)
    {
        _numMembersTotal += value;
        aliveCounter.text = _numMembersTotal.ToString();
    }

    /** Called after a dwarf finished spawning. We add it to the list and save the new health sum. */
    public void SignalNewMember(DwarfCombat dwarfCombat)
    {
        // Boars are added to the list as well, so targeting searches and HealAll can reach them,
        // but they are not counted below.
        teamMembersCombat.Add(dwarfCombat);
        if (dwarfCombat.dwarfStats.race != Race.Boar)
        {
            _numMembers++;
            // Count includes boars. Centroid and battlerune setup run on the registration that
            // makes the list size match the number of participating dwarves. For example, with 5
            // participants it runs when the fifth entry is added.
            if (isPlayer && teamMembersCombat.Count == MainManager.Instance.GetNumParticipatingDwarves())
            {
                UpdateTeamCentroid();
                battleruneManager.InitBattlerunes(teamMembersCombat);
            }
        }
        // Lightning Rod holders become preferred targets for FindThunderTarget and
        // FindThunderstormTarget.
        if (dwarfCombat.dwarfStats.specialItems.Contains("Lightning Rod"))
        {
            StartCoroutine(AddLightningRodDelayedRoutine(dwarfCombat));
        }
    }

    public void ApplyBattleStartEffects(DwarfCombat dwarfCombat)
    {
        persistentEffects.ApplyOnBattleStartEffects(dwarfCombat);
    }

    IEnumerator AddLightningRodDelayedRoutine(DwarfCombat ally)
    {
        // Yielding null puts off the add until the next frame.
        yield return null;
        teamMembersCombatWithLightningRod.Add(ally);
    }

    //Method to find how many dwarves are still alive
    public int GetNumMembersAlive() { return  _numMembers;  }

    /// <summary>
    /// Starts from totalHealth minus the max health of destroyed members, then subtracts each
    /// listed non-boar member's missing health. Dead members still in the list count their full
    /// missing health. For example, total 1000, removed 200 and members missing 30 and 50 give 720.
    /// </summary>
    public double GetCurrentTeamHealth() 
    {
        double currentValue = totalHealth - _removedHealth;
        foreach (DwarfCombat dwarf in teamMembersCombat)
        {
            if (dwarf.dwarfStats.race == Race.Boar)
            {
                continue;
            }
            
            // In RaidDemon battles, orcs' missing health is not subtracted.
            if (!(MainManager.Instance.battleType == MainManager.BattleType.RaidDemon && dwarf.dwarfStats.race == Race.Orc))
            {    
                currentValue -= dwarf.combatStats.GetCurrentMaxHealth() - dwarf.dwarfStats.getCurrentHealth();        
            }
        }   

        // The result is clamped at 0, so the percentage never goes negative.
        if (currentValue < 0) { currentValue = 0; }

        return currentValue;
    }

    /// <summary>
    /// The Endless enemy team always reports 0.75, whatever its real health.
    /// </summary>
    public float GetCurrentTeamHealthPerc() 
    {
        if (MainManager.Instance.battleType == MainManager.BattleType.Endless && !isPlayer)
        {
            return .75f;
        }
        // For example, 720 current over 1000 total gives 0.72.
        return (float)(GetCurrentTeamHealth() / totalHealth); 
    }

    //Method to apply healing to possibly multiple allies overtime
    public void HealingRain(DwarfCombat healerDwarf)
    {
        // Budget of heals for this cast. Burning allies are healed first, lowest health percentage
        // first, then the remaining living allies in the same order, until the budget reaches
        // zero. For example, with a budget of 3 and one burning ally, that ally is healed, then
        // the two lowest non-burning allies.
        int numTargetsTemp = healerDwarf.dwarfStats.numTargets;

        //Find temporary list of allies affected by burning
        List<DwarfCombat> burningTargets = FindAlliesWithDebuff(Debuff.Burning);

        //If any ally has the burning debuff
        if (burningTargets.Count > 0)
        {
            //Sort the burning debuff targets by health percentage (lowest to highest)
            burningTargets.Sort((x, y) => x.combatStats.GetHealthPerc().CompareTo(y.combatStats.GetHealthPerc()));

            //Apply the healing for all burning targets
            for (int i = 0; i < burningTargets.Count; i++)
            {
                // FindAlliesWithDebuff returns only living allies, so no dead check is needed in
                // this loop.
                burningTargets[i].HealingRain(healerDwarf);
                numTargetsTemp -= 1;

                if (numTargetsTemp == 0)
                {
                    return;
                }
            }
        }

        // Sorting a copy leaves the order of teamMembersCombat unchanged, and the other searches
        // depend on that order for tie-breaking.
        List<DwarfCombat> newList = new List<DwarfCombat>(teamMembersCombat);

        //Sort the team list in order of lowest health percentage
        newList.Sort((x, y) => x.combatStats.GetHealthPerc().CompareTo(y.combatStats.GetHealthPerc()));

        // Try to apply heling first to members without the Burning debuff
        for (int i = 0;  i < newList.Count; i++)
        {
            // Allies already healed as burning targets are skipped, so no one is healed twice in a
            // single cast.
            if (!newList[i].dwarfStats.isDead && !burningTargets.Contains(newList[i]))
            {
                newList[i].HealingRain(healerDwarf);
                numTargetsTemp -= 1;

                if (numTargetsTemp == 0)
                {
                    return;
                } 
            }
        }
    }

    /// <summary>
    /// Targets the lowest-health living ally that is ready for combat, ignoring boars and burning
    /// state. It returns quietly when there is none.
    /// </summary>
    public void Stossgebet(DwarfCombat healerDwarf)
    {
        DwarfCombat lowestHealthAlly = FindLowestHealthAlly(false, false, false);
        if (lowestHealthAlly == null) { return; }
        DwarfStats hStats = healerDwarf.dwarfStats;

        // Only the player side announces, and only when the target is below 25% health.
        if (isPlayer && lowestHealthAlly.combatStats.GetHealthPerc() < .25f)
        {
            // The cast to int truncates, so 37.8 health is shown as 37.
            int healthApprox = (int) lowestHealthAlly.dwarfStats.getCurrentHealth();
            int i = UnityEngine.Random.Range(0, DwarfDatabase.HealingMessages.Count);
            BattleManager.Instance.DisplayAnnouncement(String.Format( DwarfDatabase.HealingMessages[i], hStats.dwarfName, lowestHealthAlly.dwarfStats.dwarfName, healthApprox), Color.green, 0);
        }
        lowestHealthAlly.Stossgebet(healerDwarf);
    }

    /// <summary>
    /// Heals every living member, boars included, by the same amount and credits the given source.
    /// </summary>
    public void HealAll(DwarfCombat healerDwarf, float amount, string source)
    {
        foreach (DwarfCombat dCombat in teamMembersCombat)
        {
            if (!dCombat.dwarfStats.isDead)
            {
                dCombat.ReceiveHealing(amount, false, healerDwarf, source);
            }
        }
    }

    /// <summary>
    /// Player side only. Every member carrying the Ankh gets two 5-second buffs whose strength is
    /// ankhPower divided by 100, so 30 becomes 0.3.
    /// </summary>
    public void SignalHalfHealth(DwarfCombat lowHealthDwarf)
    {
        if (!isPlayer) { return; }
        foreach (var dCombat in teamMembersCombat)
        {
            if (dCombat.artifactController.CheckArtifacts("Ankh", dCombat.dwarfStats))
            {
                dCombat.statusHandler.ApplyBuff(Buff.IncreasedHealing, 5, dCombat, dCombat.dwarfStats.ankhPower / 100f);
                dCombat.statusHandler.ApplyBuff(Buff.IncreasedMovement, 5, dCombat, dCombat.dwarfStats.ankhPower / 100f);
            }      
        }
    }

    /// <summary>
    /// Returns true when some ally saves the dwarf about to die, and only the first qualifying ally
    /// in list order acts. Last Prayer may come from the dying dwarf itself, while Sacrifice needs
    /// another dwarf. LastPrayer() and Sacrifice() are called inside the conditions and must return
    /// true for their branch to run.
    /// </summary>
    public bool SignalPotentialKillingBlow(DwarfCombat lowHealthDwarf)
    {
        // Assumption: dialogue boxes appear only for potentially dying players
        if (!isPlayer || lowHealthDwarf.dwarfStats.race == Race.Boar) { return false; }
        foreach (var dCombat in teamMembersCombat)
        {
            // Dead or silenced allies cannot intervene.
            if (!dCombat.dwarfStats.isDead && !dCombat.statusHandler.HasDebuff(Debuff.Silenced))
            {
                if (dCombat.dwarfStats.ultimate == "Last Prayer" && dCombat.LastPrayer())
                {
                    const float healingPerc = 1f;
                    // Heals up to full max health. For example, max 200 with 15 current heals 185.
                    float healingHp = lowHealthDwarf.combatStats.GetCurrentMaxHealth() * healingPerc - lowHealthDwarf.dwarfStats.getCurrentHealth();
                    lowHealthDwarf.statusHandler.RemoveAllDebuffs(false);
                    lowHealthDwarf.ReceiveHealing(healingHp, false, dCombat, "ultimate");
                    // The saved dwarf is silenced for 5 seconds after the heal, so it cannot cast
                    // Last Prayer again right away.
                    lowHealthDwarf.statusHandler.ApplyDebuff(Debuff.Silenced, 5f, dCombat, 1, 0);
                    lowHealthDwarf.Flash(Color.green);
                    Vector2 spawnPos = lowHealthDwarf.transform.position;

                    var go = ObjectPoolingManager.Instance.GetPooledSpecialEffect(
                        ObjectPoolingManager.SpecialEffect.LastPrayer, isPlayer);
                    // The pool can return null, and then the effect is skipped. Otherwise the
                    // effect is parented to the dwarf so it follows it.
                    if (go != null)
                    {
                        go.transform.parent = lowHealthDwarf.transform;
                        go.transform.position = spawnPos;
                    }
                    int i = UnityEngine.Random.Range(0, DwarfDatabase.LastPrayerMessages.Count);
                    BattleManager.Instance.DisplayAnnouncement(String.Format(DwarfDatabase.LastPrayerMessages[i], lowHealthDwarf.dwarfStats.dwarfName), Color.green, 0);
                    return true;
                }
                else if (dCombat.dwarfStats.ultimate == "Sacrifice" && dCombat != lowHealthDwarf && dCombat.Sacrifice())
                {
                    // The saved dwarf's debuffs and arrows are cleared and the Sacrifice buff is
                    // applied for 5 seconds; no healing is given here.
                    lowHealthDwarf.statusHandler.RemoveAllDebuffs(false);
                    lowHealthDwarf.statusHandler.RemoveAllArrows();
                    lowHealthDwarf.statusHandler.ApplyBuff(Buff.Sacrifice, 5, dCombat, 0);
                    lowHealthDwarf.Flash(Color.green);
                    Vector2 spawnPos = lowHealthDwarf.transform.position;

                    var go = ObjectPoolingManager.Instance.GetPooledSpecialEffect(
                        ObjectPoolingManager.SpecialEffect.LastPrayer, isPlayer);
                    if (go != null)
                    {
                        go.transform.parent = lowHealthDwarf.transform;
                        go.transform.position = spawnPos;
                    }
                    int i = UnityEngine.Random.Range(0, DwarfDatabase.SacrificeMessages.Count);
                    BattleManager.Instance.DisplayAnnouncement(String.Format(DwarfDatabase.SacrificeMessages[i], dCombat.dwarfStats.dwarfName, lowHealthDwarf.dwarfStats.dwarfName), Color.green, 0);
                    return true;
                }
            }
            
        }
        
        return false;
    }

    /*
    * Return the current frontline dwarf. If it's flying we move backwards again to get back an aerial dwarf (fair enough for now)
    */
    public DwarfCombat FindFrontline(bool grounded = false)
    {
        // The cache does not store the grounded flag, so within a frame every call gets the result
        // of the first call, whatever it passes.
        if (_frontlineCalculated)
        {
            return _currentFrontline;
        }
        
        DwarfCombat targetToReturn = null;
        // Sentinel at minus one million for the player side, which keeps the largest x. The enemy
        // side starts at plus one million and keeps the smallest x. Ties keep the earlier member
        // in the list.
        float frontlineTemp = 1000000f;
        if (isPlayer)
        {
            frontlineTemp *= -1;
        }

        foreach (DwarfCombat dCombat in teamMembersCombat)
        {
            if (!dCombat.dwarfStats.isDead)
            {
                if (isPlayer)
                {
                    if (!grounded || dCombat.IsGrounded())
                    {
                        if (dCombat.transform.position.x > frontlineTemp)
                        {
                            frontlineTemp = dCombat.transform.position.x;
                            targetToReturn = dCombat;
                        }    
                    }
                }
                else 
                {
                    if (!grounded || dCombat.IsGrounded())
                    {
                        if (dCombat.transform.position.x < frontlineTemp)
                        {
                            frontlineTemp = dCombat.transform.position.x;
                            targetToReturn = dCombat;
                        }    
                    }
                }
            }
        }
        // When no living member is grounded, the search falls back to any living member. The
        // recursive call recomputes because the flag is still false at this point. The result can
        // still be null when everyone is dead.
        if (targetToReturn == null && grounded)
        {
            targetToReturn = FindFrontline(false);
        }

        _currentFrontline = targetToReturn;
        _frontlineCalculated = true;
        return _currentFrontline;
    }

    /**
    * Return the current backline dwarf. If it's flying we move backwards again to get back an aerial dwarf (fair enough for now)
    */
    public DwarfCombat FindBackline(bool grounded)
    {
        // Mirrors FindFrontline without caching: the player side starts at plus 100000 and keeps
        // the smallest x, and the enemy side keeps the largest.
        DwarfCombat targetToReturn = null;
        float backlineTemp = -100000f;

        if (isPlayer)
        {
            backlineTemp *= -1;
        }

        foreach (DwarfCombat dCombat in teamMembersCombat)
        {
            if (!dCombat.dwarfStats.isDead)
            {
                if (isPlayer)
                {
                    if (!grounded || dCombat.IsGrounded())
                    {
                        if (dCombat.transform.position.x < backlineTemp)
                        {
                            backlineTemp = dCombat.transform.position.x;
                            targetToReturn = dCombat;
                        }    
                    }
                    
                }
                else 
                {
                    if (!grounded || dCombat.IsGrounded())
                    {
                        if (dCombat.transform.position.x > backlineTemp)
                        {
                            backlineTemp = dCombat.transform.position.x;
                            targetToReturn = dCombat;
                        }    
                    }
                }    
            }
        }

        // Falls back to any living member when none is grounded.
        if (targetToReturn == null && grounded)
        {
            targetToReturn = FindBackline(false);
        }

        return targetToReturn;
    }

    /// <summary>
    /// The burn flag restricts the search to burning allies, the ranged flag to ranged ones, and
    /// includeBoar false skips boars. Members that are not yet readyForCombat are never picked.
    /// </summary>
    public DwarfCombat FindLowestHealthAlly(bool burn, bool ranged = false, bool includeBoar = true)
    {
        // Starts just above 1 so that an ally at full health (1.0) can still be returned. Ties
        // keep the first member in the list.
        float lowestHealthPercTemp = 1.01f;
        DwarfCombat allyToReturn = null;

        foreach (var dCombat in teamMembersCombat)
        {
            DwarfStats dwarfs = dCombat.dwarfStats;

            if (!includeBoar && dwarfs.race == Race.Boar)
            {
                continue;
            }
            bool isBurning = dCombat.statusHandler.HasDebuff(Debuff.Burning);

            if (!dwarfs.isDead && (burn == false || isBurning == true))
            {
                if(!ranged||dCombat.IsRanged())
                {
                    if (dCombat.readyForCombat && dCombat.combatStats.GetHealthPerc() < lowestHealthPercTemp)
                    {
                        lowestHealthPercTemp = dCombat.combatStats.GetHealthPerc();
                        allyToReturn = dCombat;
                    }
                }            
            }
        }
        return allyToReturn;
    }

    /// <summary>
    /// Returns living members with the debuff, in list order, or an empty list.
    /// </summary>
    public List<DwarfCombat> FindAlliesWithDebuff(Debuff debuff)
    {
        List<DwarfCombat> affectedDwarves = new List<DwarfCombat>();

       foreach(DwarfCombat dCombat in teamMembersCombat)
        {
            if (!dCombat.dwarfStats.isDead)
            {
                if (dCombat.statusHandler.HasDebuff(debuff)) 
                {
                    affectedDwarves.Add(dCombat);
                }
            }
        }
        return affectedDwarves;
    }

    /// <summary>
    /// With shielded true, allies holding a Shield buff are skipped. Ties keep the first member in
    /// the list, and null is returned when no one qualifies.
    /// </summary>
    public DwarfCombat FindLowestMaxHealthAlly(bool shielded = false)
    {
        float lowestMaxHealthTemp = float.MaxValue;
        DwarfCombat allyToReturn = null;

        foreach (var dCombat in teamMembersCombat)
        {
            if (!dCombat.dwarfStats.isDead)
            {
                bool isShielded = dCombat.statusHandler.HasBuff(Buff.Shield);
                if (shielded == false || isShielded == false)
                {
                    if (dCombat.combatStats.GetCurrentMaxHealth() < lowestMaxHealthTemp)
                    {
                        lowestMaxHealthTemp = dCombat.combatStats.GetCurrentMaxHealth();
                        allyToReturn = dCombat;
                    }
                }
                
            }
        }
        return allyToReturn;
    }

    /// <summary>
    /// A random living Lightning Rod holder is picked first. Otherwise the lowest-health ranged
    /// ally, boars included, is chosen; failing that, the lowest-health ally of any kind.
    /// </summary>
    public DwarfCombat FindThunderTarget()
    {
        List<DwarfCombat> dwarvesLightningRod = new List<DwarfCombat>();
        foreach (DwarfCombat dCombat in teamMembersCombatWithLightningRod)
        {
            if (!dCombat.dwarfStats.isDead)
            {
                dwarvesLightningRod.Add(dCombat);
            }
        }

        if (dwarvesLightningRod.Count > 0)
        {
            return dwarvesLightningRod[UnityEngine.Random.Range(0, dwarvesLightningRod.Count)];
        }

        DwarfCombat target = FindLowestHealthAlly(false, true, true);
        if (target == null) { target = FindLowestHealthAlly(false, false, true); }
        return target;
    }

    /// <summary>
    /// Skips the given ally and dead members but, unlike FindLowestHealthAlly, does not check
    /// readyForCombat or boars. Returns null when no one else is alive.
    /// </summary>
    public DwarfCombat FindSecondLowestHealthAlly(DwarfCombat lowestAlly)
    {
        float lowestHealthPercTemp = 1.01f;
        DwarfCombat allyToReturn = null;

        foreach (var dCombat in teamMembersCombat)
        {
            if (dCombat != lowestAlly && !dCombat.dwarfStats.isDead && dCombat.combatStats.GetHealthPerc() < lowestHealthPercTemp)
            {
                lowestHealthPercTemp = dCombat.combatStats.GetHealthPerc();
                allyToReturn = dCombat;
            }
        }
        return allyToReturn;
    }


    /* During Thunderstorm we first try to hit lightning rod targets, then enemies in range of the caster. If no target can be
hit, return NULL */
    public DwarfCombat FindThunderstormTarget(DwarfCombat caster, bool ranged = false)
    {
        // Living Lightning Rod holders are picked at random first, without the ranged filter.
        List<DwarfCombat> enemiesInRange = new List<DwarfCombat>();
        foreach (DwarfCombat dCombat in teamMembersCombatWithLightningRod)
        {
            if (!dCombat.dwarfStats.isDead)
            {
                enemiesInRange.Add(dCombat);
            }
        }

        if (enemiesInRange.Count > 0)
        {
            return enemiesInRange[UnityEngine.Random.Range(0, enemiesInRange.Count)];
        }
        int layerMask;

        if (isPlayer)
        {
            // The mask is this team's own layer, so only this team's colliders are found.
            layerMask = (1 << LayerMask.NameToLayer("Player"));
        }
        else
        {
            layerMask = (1 << LayerMask.NameToLayer("Enemy"));
        }
        // Circle of radius 10 around the caster. Each collider must carry a CombatDummy that
        // yields a living combatant.
        Collider2D[] hitColliders = Physics2D.OverlapCircleAll(caster.transform.position, 10f, layerMask);

        List<DwarfCombat> testEnemies = new List<DwarfCombat>();
        foreach (Collider2D coll in hitColliders)
        {
            CombatDummy dummyTemp = coll.GetComponent<CombatDummy>();
            if (dummyTemp == null) { continue; }

            DwarfCombat dwarfCombatTemp = dummyTemp.GetAvailableDwarfCombat();
            if (dwarfCombatTemp == null) { continue; }
            if (dwarfCombatTemp.dwarfStats.isDead) { continue; }
            if (!ranged || dwarfCombatTemp.IsRanged())
            {
                testEnemies.Add(dwarfCombatTemp);
            }
        }

        if (testEnemies.Count > 0)
        {
            int randomEnemyIdx = UnityEngine.Random.Range(0, testEnemies.Count);
            return testEnemies[randomEnemyIdx];
        }
        return null;
    }

    /* Find a dwarf to apply Ember on. If possible, one which has no status effect yet (else one with) or return NULL*/
    public DwarfCombat FindEmberTarget(DwarfCombat caster)
    {
        // Candidates must be living and within 5 horizontal units of the caster. Those not yet
        // Burning are preferred; otherwise a random burning one is chosen, or null when the range
        // is empty.
        List<DwarfCombat> enemiesInRange = new List<DwarfCombat>();
        List<DwarfCombat> enemiesInRangeWithoutEmber = new List<DwarfCombat>();

        foreach (DwarfCombat dCombat in teamMembersCombat)
        {
            if (dCombat.dwarfStats.isDead) { continue; }

            if (Mathf.Abs(dCombat.transform.position.x - caster.transform.position.x) > 5f)
            {
                continue;
            }

            enemiesInRange.Add(dCombat);
    
            if (!dCombat.statusHandler.HasDebuff(Debuff.Burning))
            {
                enemiesInRangeWithoutEmber.Add(dCombat);
            }
        }

        if (enemiesInRange.Count == 0)
        {
            return null;
        }
        if (enemiesInRangeWithoutEmber.Count > 0)
        {
            enemiesInRange = enemiesInRangeWithoutEmber;
        }

        int randomEnemyIdx = UnityEngine.Random.Range(0, enemiesInRange.Count);
        return enemiesInRange[randomEnemyIdx];
        
    }

    /// <summary>
    /// Picks uniformly among living members within 8 horizontal units of the caster, optionally
    /// only ranged ones, and returns null when none qualify.
    /// </summary>
    public DwarfCombat FindRandomTarget(DwarfCombat caster, bool isRanged = false)
    {
        List<DwarfCombat> enemiesInRange = new List<DwarfCombat>();

        foreach (DwarfCombat dCombat in teamMembersCombat)
        {
            if (dCombat.dwarfStats.isDead) { continue; }

            if (Mathf.Abs(dCombat.transform.position.x - caster.transform.position.x) > 8f)
            {
                continue;
            }
            if(!isRanged || dCombat.IsRanged())
            {
                enemiesInRange.Add(dCombat);
            }
            
        }

        if (enemiesInRange.Count == 0)
        {
            return null;
        }

        int randomEnemyIdx = UnityEngine.Random.Range(0, enemiesInRange.Count);
        return enemiesInRange[randomEnemyIdx];
    }

    //Called by a DwarfCombat when it signals its death
    public void SignalDeath(DwarfCombat defenderCombat, DwarfCombat attackerCombat)
    {
        // A boar's death changes neither count nor the alive counter, so boars never end a battle.
        if (defenderCombat.dwarfStats.race != Race.Boar)
        {
            _numMembers -= 1;
            _numMembersTotal -= 1;
            aliveCounter.text = _numMembersTotal.ToString();
        }

        DwarfStats defenderStats = defenderCombat.dwarfStats;
        DwarfStats attackerStats = attackerCombat.dwarfStats;

        // The kill is credited to the killing dwarf whatever the victim's race, including boars.
        attackerCombat.combatStats.battleStats.killCount += 1;
        int killCount = attackerCombat.combatStats.battleStats.killCount;

        if (isPlayer)
        {
            int i = UnityEngine.Random.Range(0, DwarfDatabase.DwarfHasFallenMessages.Count);

            // A dwarf's death triggers death effects, a 0.25 bullet time, a red announcement and a
            // fallen record. Other races get an orange announcement with a different last
            // argument.
            if (defenderCombat.dwarfStats.race == Race.Dwarf)
            {
                persistentEffects?.ApplyDeathEffects(defenderCombat);
                BattleManager.Instance.BulletTime(.25f);
                BattleManager.Instance.DisplayAnnouncement(String.Format(DwarfDatabase.DwarfHasFallenMessages[i], defenderStats.dwarfName), Color.red, 10);
                MainManager.Instance.SetPlayerDwarfHasFallen(defenderStats.id);
                if (_isFirstDeath)
                {
                    // Runs only on the first dwarf death of this manager.
                    SaveDataManager.Instance.DeserterCounter(1);
                    _isFirstDeath = false;
                }
            }
            else
            {
                BattleManager.Instance.DisplayAnnouncement(String.Format(DwarfDatabase.DwarfHasFallenMessages[i], defenderStats.dwarfName), new Color(1f, 0.5f, 0f), 9);
            }
        }
        else
        {
            // Enemy deaths add the victim's bounty and one experience point.
            totalBounty += defenderStats.bounty;
            totalExp ++;
            if (defenderStats.profession != Profession.Reaper)
            {
                totalHealthKilled += defenderStats.stamina * 10;
            }

            bool killingSpree = false;
            // In Endless, a spree message shows at every tenth kill (10, 20, …). Elsewhere it
            // shows on every kill from the third onward.
            if (MainManager.Instance.battleType == MainManager.BattleType.Endless && killCount % 10 == 0)
            {
                killingSpree = true;
            }
            else if (MainManager.Instance.battleType != MainManager.BattleType.Endless && killCount >= 3)
            {
                killingSpree = true;
            }

            if (killingSpree)
            {
                int i = UnityEngine.Random.Range(0, DwarfDatabase.KillingSpreeMessages.Count);
                BattleManager.Instance.DisplayAnnouncement(String.Format(DwarfDatabase.KillingSpreeMessages[i], attackerStats.dwarfName, killCount), Color.white, 0);
            }
        }

        if (!isPlayer)
        {
            // Enemy bodies are destroyed 21 seconds after death.
            StartCoroutine(DestroyMemberDelayed(21f, defenderCombat));

            // Returning here skips the end-of-battle check, so the Endless enemy team never
            // produces a victory through this method.
            if (MainManager.Instance.battleType == MainManager.BattleType.Endless)
            {
                // Don't check for team deaths in endless, and returning prevents victory
                return;
            }
        }

        if (_numMembersTotal == 0) //Check if this is the last dwarf, if it is battle over
        {
            // A time scale above 4 at battle end is logged and reported to SaveDataManager.
            if (Time.timeScale > 4f)
            {
                Debug.LogWarning("Cheat detected: Time.timeScale is " + Time.timeScale);
                SaveDataManager.Instance.CheatDetected();
            }
            if (_isRaid)
            {
                Time.timeScale = 1;
            }
            // Game over is scheduled for gameoverDelay seconds from now, and Update acts on it.
            _gameoverTime = Time.time + gameoverDelay;
            _battleOver = true;
            // An enemy wipe calls Victory immediately, while SetDefeated still follows after the
            // delay.
            if (!isPlayer)
            {
                BattleManager.Instance.Victory();
            }

            SoundManager.Instance.FadeAudio(gameoverDelay, 0);
        }
    }

    /// <summary>
    /// After the delay the member's max health goes into _removedHealth. This keeps
    /// GetCurrentTeamHealth from losing it, since the member then leaves both lists and its
    /// GameObject is destroyed.
    /// </summary>
    private IEnumerator DestroyMemberDelayed(float delaySeconds, DwarfCombat teamMember)
    {
        yield return new WaitForSeconds(delaySeconds);

        // In RaidDemon battles only demons add to the removed health.
        if (MainManager.Instance.battleType != MainManager.BattleType.RaidDemon)
        {
            _removedHealth += teamMember.combatStats.GetCurrentMaxHealth();
        }
        else if (teamMember.dwarfStats.race == Race.Demon)
        {
            _removedHealth += teamMember.combatStats.GetCurrentMaxHealth();
        }
        
        teamMembersCombat.Remove(teamMember);
        teamMembersCombatWithLightningRod.Remove(teamMember);
        
        Destroy(teamMember.gameObject);
    }

    /// <summary>
    /// For each scaling artifact that the owner holds both as Consumable and as Use entries, one
    /// use is counted if any living summon lacks the Use entry. For example, a Blood Necklace owner
    /// with one such summon gets Blood Necklace raised by 1.
    /// </summary>
    void CheckScalingFromSummons(DwarfStats stats, List<GameObject> summons)
    {
        if (summons.Count == 0)
        {
            return;
        }

        foreach (string artifact in SCALING_ARTIFACTS)
        {
            if (stats.specialItems.Contains(artifact + " Consumable") && stats.specialItems.Contains(artifact + " Use"))
            {
                foreach (GameObject s in summons)
                {
                    DwarfStats summonStats = s.GetComponent<DwarfStats>();
                    if (!summonStats.isDead && !summonStats.specialItems.Contains(artifact + " Use"))
                    {
                        if (stats.specialItemsUsed.ContainsKey(artifact))
                        {
                            stats.specialItemsUsed[artifact] += 1;
                        }
                        else
                        {
                            stats.specialItemsUsed.Add(artifact, 1);
                        }
                        // The break counts at most one use per artifact per call, however many
                        // summons qualify.
                        break;
                    }
                }
            }
        }
    }

    /// <summary>
    /// Only the ward counter with the highest count records a use, one per call. The strict
    /// comparisons settle ties in favor of Burning, then Shocked, so counts of 2, 2 and 1 record
    /// Burning.
    /// </summary>
    void CheckScalingFromCounters(DwarfCombat dwarfCombat)
    {
        CombatStats cStats = dwarfCombat.combatStats;
        int burningCount = cStats.GetStuffCounter(CountStuff.WardBurning);
        int shockedCount = cStats.GetStuffCounter(CountStuff.WardShocked);
        int frozenCount = cStats.GetStuffCounter(CountStuff.WardFrozen);
      
        string artifact = "Amulet of Warding Burning";
        int max = burningCount;
        if (shockedCount > max)
        {
            max = shockedCount;
            artifact = "Amulet of Warding Shocked";
        }
        if (frozenCount > max)
        {
            max = frozenCount;
            artifact = "Amulet of Warding Frozen";
        }

        if (max > 0)
        {
            if (dwarfCombat.dwarfStats.specialItemsUsed.ContainsKey(artifact))
            {
                dwarfCombat.dwarfStats.specialItemsUsed[artifact] += 1;
            }
            else
            {
                dwarfCombat.dwarfStats.specialItemsUsed.Add(artifact, 1);
            }
        }
        // The counters reset even when nothing was recorded, so every call starts fresh.
        cStats.ResetStuffCounter();
    }

    /// <summary>
    /// Living members first record artifact usage, because the counter reset in
    /// CheckScalingFromCounters must come after reading the counters. Then their artifacts are told
    /// about the new wave, their Use entries are restored and their battle-start effects are
    /// reapplied.
    /// </summary>
    public void ResetPerBattleEffectsAndItems()
    {
        foreach (DwarfCombat dwarfCombat in teamMembersCombat)
        {
            DwarfStats stats = dwarfCombat.dwarfStats;

            if (!stats.isDead)
            {
                CheckScalingFromCounters(dwarfCombat);
                CheckScalingFromSummons(stats, dwarfCombat.summons);

                dwarfCombat.artifactController.SignalNewWave();
                // Iterating a copy is needed because entries are added to specialItems inside the
                // loop; changing the list being enumerated would throw.
                List<string> itemsToCheck = new List<string>(stats.specialItems);
                foreach (var artifact in itemsToCheck)
                {
                    if (artifact.Contains(" Consumable"))
                    {
                        string name = artifact.Replace(" Consumable", "");
                        int maxUsage = dwarfCombat.artifactController.GetMaxUsageForArtifact(name);
                        if (maxUsage == 1)
                        {
                            if (!stats.specialItems.Contains(name + " Use"))
                            {
                                stats.specialItems.Add(name + " Use");    
                            }
                        }
                        else if (maxUsage > 1)
                        {
                            // Multi-use artifacts get numbered entries. For example, a max usage
                            // of 3 restores "Name 1 Use", "Name 2 Use" and "Name 3 Use" when they
                            // are missing.
                            for (int i = 1; i <= maxUsage; i ++)
                            {
                                if (!stats.specialItems.Contains(name + " " + i + " Use"))
                                {
                                    stats.specialItems.Add(name + " " + i + " Use");
                                } 
                            }
                        }
                    } 
                }
                // Battle-start effects are reapplied after the Use entries are restored.
                dwarfCombat.OnBattleStartEffects();
            }
        }
    }

    /// <summary>
    /// Both receivers are optional, and null-conditional calls skip whichever is absent.
    /// </summary>
    public void SignalUltimateUse(DwarfCombat dwarfCombat)
    {
        battleruneManager?.AddBattlerune(dwarfCombat);
        persistentEffects?.SignalUltimateUse(dwarfCombat);
    }

    /// <summary>
    /// Returns false when there is no battlerune manager.
    /// </summary>
    public bool CheckBattlerunes(DwarfCombat dwarfCombat)
    {
        if (battleruneManager != null && battleruneManager.CheckBattlerunes(dwarfCombat.dwarfStats.ultimate, dwarfCombat))
        {
            return true;
        }
        return false;
    }

    /// <summary>
    /// Hits ready, living members whose x is at most 2.88 past the inferno and whose y is at most
    /// 0.4 above it; there is no left or lower bound. For example, with the inferno at (5, 0), a
    /// dwarf at (7.5, 0.2) is hit and one at x 8 is not.
    /// </summary>
    public void ApplyInfernoDamage(DamageAndEffectContainer attackEffects, Vector2 infernoPos, float damage)
    {
        float reachRight = 2.88f;
        float reachAbove = 0.4f;
        foreach (DwarfCombat dwarfCombat in teamMembersCombat)
        {
            if (!dwarfCombat.readyForCombat || dwarfCombat.dwarfStats.isDead)
            {
                continue;
            }
            if (dwarfCombat.transform.position.x > infernoPos.x + reachRight)
            {
                continue;
            }
            if (dwarfCombat.transform.position.y > infernoPos.y + reachAbove)
            {
                continue;
            }
            dwarfCombat.ReceiveDamage(attackEffects, true);
        }
    }

    /// <summary>
    /// Only living members get sudden death.
    /// </summary>
    public void ActivateSuddenDeath()
    {
        foreach (var dwarfCombat in teamMembersCombat)
        {
            if (dwarfCombat.dwarfStats.isDead) { continue; }
            dwarfCombat.ActivateSuddenDeath();
        }
    }
}

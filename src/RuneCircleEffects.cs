/*
 * Applies rune effects during combat. The constructor takes a snapshot of the active special rune
 * names and global rune stats from RuneCircleManager. Combat code then calls the hook methods on
 * events such as crit heals, ultimate use, melee and basic attacks, debuffs, death and battle
 * start. Each hook reads either a per-dwarf stat or that snapshot, and applies buffs, heals,
 * shields or spawned attacks, many of them gated by UnityEngine.Random rolls. Most stats are
 * stored as percentages and divided by 100 before use. RuneCircleEffectsDummy implements the same
 * interface, but every hook does nothing and every query returns false or 0.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Ateo.Common;
using UnityEngine;


public class RuneCircleEffects : IPersistentEffects
{
    public List<string> specialRuneNames = new List<string>(); // A list of special rune names
    public Dictionary<GlobalRuneStat, float> runeStats = new Dictionary<GlobalRuneStat, float>(); // A dictionary of all rune stats that can be affected by runes
    /// <summary>
    /// Holds a fraction rather than a percent. It stays 0 unless "Ephemeral Echo" is among the
    /// special runes, and while it is 0, CheckEphemeralEcho returns immediately.
    /// </summary>
    private float _ephemeralEchoChance;
    /// <summary>
    /// The damage type of the Ephemeral Echo rune, captured once at construction. An attack only
    /// echoes when its damage type matches this one.
    /// </summary>
    private DamageType _ephemeralEchoDamageType;

    /// <summary>
    /// Needs RuneCircleManager.Instance to exist. When the echo rune is listed, runeStats must
    /// contain ephemeralEchoValue, otherwise the dictionary indexer throws.
    /// </summary>
    public RuneCircleEffects()
    {
        specialRuneNames = RuneCircleManager.Instance.GetSpecialRuneNames();
        runeStats = RuneCircleManager.Instance.GetGlobalRuneStats();

        if (specialRuneNames.Contains("Ephemeral Echo"))
        {
            Rune rune = RuneCircleManager.Instance.GetActiveRune("Ephemeral Echo");
            // For example, a stat of 25 becomes a chance of 0.25.
            _ephemeralEchoChance = runeStats[GlobalRuneStat.ephemeralEchoValue] / 100f;
            _ephemeralEchoDamageType = rune.damageType;
        }
    }

    public bool HasSpecialRune(string name)
    {
        return specialRuneNames.Contains(name);
    }

    /// <summary>
    /// Returns 0 for any stat that is missing from the snapshot, instead of throwing.
    /// </summary>
    public float GetRuneStat(GlobalRuneStat stat)
    {
        if (runeStats.ContainsKey(stat))
        {
            return runeStats[stat];
        }
        return 0f;
    }

    /// <summary>
    /// Reads the healer's own secondary stat, not the rune snapshot. A percent of 30 gives the
    /// target a BlessingOfProtection of strength 0.3 for 3 seconds.
    /// </summary>
    public void SignalCritHeal(DwarfCombat healer, DwarfCombat target)
    {
        float blessingOfProtection = healer.dwarfStats.GetSecondaryStatValue(SecondaryStat.blessingOfProtection);
        if (blessingOfProtection > 0)
        {
            target.statusHandler.ApplyBuff(StatusHandler.Buff.BlessingOfProtection, 3f, healer, blessingOfProtection / 100f);
        }
    }

    /// <summary>
    /// Reads each effect from the caster's own onUltimateStats, so every key used here must be
    /// present in that dictionary. Each block runs independently and only when its value is
    /// positive. The chance-based blocks draw their own random rolls.
    /// </summary>
    public void SignalUltimateUse(DwarfCombat dwarfCombat)
    {
        float hopePerc = dwarfCombat.dwarfStats.onUltimateStats[OnUltimateStat.maxHealthRestored];
        if (hopePerc > 0)
        {
            // For example, 10% of 500 max health is 50; with a heal multiplier of 1.2 this becomes
            // 60.
            float hopeHeal = hopePerc / 100f * dwarfCombat.combatStats.GetCurrentMaxHealth();
            hopeHeal *= dwarfCombat.combatStats.GetHealMultiplier();
            dwarfCombat.ReceiveHealing(hopeHeal, false, dwarfCombat, "Hope");
        }

        float shieldPerc = dwarfCombat.dwarfStats.onUltimateStats[OnUltimateStat.shieldGrantedToLowestHealth];
        if (shieldPerc > 0)
        {
            // Tries the lowest-max-health ally with the true flag first, then retries with false.
            // If both calls return null, no shield is granted. The shield is wisdom × percent /
            // 100 for 10 seconds: wisdom 40 at 50% gives 20.
            DwarfCombat targetClassAlly = dwarfCombat.teamManager.FindLowestMaxHealthAlly(true);

            if (targetClassAlly == null)
            {
                targetClassAlly = dwarfCombat.teamManager.FindLowestMaxHealthAlly(false);
            }

            if (targetClassAlly != null)
            {
                targetClassAlly.statusHandler.ApplyBuff(StatusHandler.Buff.Shield, 10f, dwarfCombat, dwarfCombat.dwarfStats.wisdom * shieldPerc / 100f);
            }
        }

        float damageIncreasePerc = dwarfCombat.dwarfStats.onUltimateStats[OnUltimateStat.damageIncrease];
        if (damageIncreasePerc > 0)
        {
            dwarfCombat.statusHandler.ApplyBuff(StatusHandler.Buff.AttackUp, 3f, dwarfCombat, damageIncreasePerc / 100f);
        }

        float defenseIncreasePerc = dwarfCombat.dwarfStats.onUltimateStats[OnUltimateStat.defenseIncrease];
        if (defenseIncreasePerc > 0)
        {
            dwarfCombat.statusHandler.ApplyBuff(StatusHandler.Buff.BlessingOfProtection, 3f, dwarfCombat, defenseIncreasePerc / 100f);
        }

        float critIncreasePerc = dwarfCombat.dwarfStats.onUltimateStats[OnUltimateStat.critChanceIncrease];
        if (critIncreasePerc > 0)
        {
            dwarfCombat.statusHandler.ApplyBuff(StatusHandler.Buff.HeavyFire, 3f, dwarfCombat, critIncreasePerc / 100f);
        }

        float attackSpeedIncreasePerc = dwarfCombat.dwarfStats.onUltimateStats[OnUltimateStat.attackSpeedIncrease];
        if (attackSpeedIncreasePerc > 0)
        {
            dwarfCombat.statusHandler.ApplyBuff(StatusHandler.Buff.Overcharged, 3f, dwarfCombat, attackSpeedIncreasePerc / 100f);
        }

        float chanceToToxicFlask = dwarfCombat.dwarfStats.onUltimateStats[OnUltimateStat.chanceToToxicFlask];
        if (chanceToToxicFlask > 0 && UnityEngine.Random.value < chanceToToxicFlask / 100f)
        {
            dwarfCombat.specialCombat.ThrowToxicFlask("Rune", "Chemical Warfare");
            // After a successful flask throw, a further 10% roll poisons the caster itself with
            // the standard Poisoned duration.
            if (UnityEngine.Random.value < 0.10f)
            {
                dwarfCombat.statusHandler.ApplyDebuff(StatusHandler.Debuff.Poisoned, StatusHandler.DebuffStandardDuration[StatusHandler.Debuff.Poisoned], dwarfCombat, 1, 0f);
            }
        }

        // The chance can exceed 1. The first roll removes one debuff. Each later loop removes
        // another while a roll beats the remaining chance minus 1, lowering the chance by 1 each
        // time. Trace for 250%, or 2.5: the first removal always happens; 1.5 always passes; 0.5
        // passes half the time; -0.5 never passes. That gives two or three removals.
        float cleanseChance = dwarfCombat.dwarfStats.onUltimateStats[OnUltimateStat.chanceToCleanse] / 100f;
        if (cleanseChance > 0 && UnityEngine.Random.value < cleanseChance)
        {
            dwarfCombat.statusHandler.RemoveRandomDebuff();
            while (UnityEngine.Random.value < cleanseChance - 1)
            {
                dwarfCombat.statusHandler.RemoveRandomDebuff();
                cleanseChance--;
            }
        }

        float chanceToSmite = dwarfCombat.dwarfStats.onUltimateStats[OnUltimateStat.chanceToSmite];
        if (chanceToSmite > 0 && UnityEngine.Random.value < chanceToSmite / 100f)
        {
            List<DwarfCombat> targets = dwarfCombat.specialCombat.GetAllTargetsInArea(10f, true);
            // Starting above 1.0 lets a target at full health still be picked. If the list is
            // empty, target stays null and is passed to DelayedSmite as is.
            float lowestHealthPerc = 1.01f;
            DwarfCombat target = null;
            foreach (DwarfCombat dwarfComb in targets)
            {
                if (dwarfComb.combatStats.GetHealthPerc() < lowestHealthPerc)
                {
                    lowestHealthPerc = dwarfComb.combatStats.GetHealthPerc();
                    target = dwarfComb;
                }
            }

            dwarfCombat.StartCoroutine(DelayedSmite(dwarfCombat, 0f, target));
            // Chance above 100% adds further smites, each staggered by another 0.2 seconds on the
            // same target. Trace for 250: the first smite fires at once; 150 always passes and
            // fires at 0.2 s; 50 passes half the time and fires at 0.4 s; then the loop stops.
            float extraSmite = chanceToSmite - 100f;
            int i = 1;
            while (extraSmite > 0f)
            {
                if (UnityEngine.Random.value < extraSmite / 100f)
                {
                    dwarfCombat.StartCoroutine(DelayedSmite(dwarfCombat, 0.2f * i, target));
                }
                extraSmite -= 100f;
                i++;
            }
        }

        float chanceToSkull = dwarfCombat.dwarfStats.onUltimateStats[OnUltimateStat.chanceToSkull];
        if (chanceToSkull > 0)
        {
            SummonSkulls(dwarfCombat, chanceToSkull);
        }
    }

    /// <summary>
    /// Builds one damage container that every skull from this call shares, tagged as the Damnation
    /// rune.
    /// </summary>
    private void SummonSkulls(DwarfCombat dwarfCombat, float chance)
    {
        DamageAndEffectContainer damageAndEffects = new DamageAndEffectContainer(dwarfCombat, dwarfCombat.combatStats.GetDamnationDamage());
        damageAndEffects.ultimate = "None";
        damageAndEffects.source = "Rune";
        damageAndEffects.info = "Damnation";

        DwarfCombat opponentFrontline = BattleManager.Instance.GetTeamManagerOpponent(dwarfCombat.isPlayer).FindFrontline(false);

        float scatterRange = 0.75f; // Base scatter range

        if (opponentFrontline != null)
        {
            float distance = Mathf.Abs(dwarfCombat.transform.position.x - opponentFrontline.transform.position.x);
            // The spread grows with horizontal distance but flattens as distance rises. For a
            // distance of 10: 0.75 + 10 × 0.08 × (10/20) = 1.15, before the random factor of 0.8
            // to 1.2 is applied below.
            scatterRange += distance * 0.08f * (10 /(10 + distance)); // The more distance there is, the more the skulls scatter
        }

        scatterRange *= UnityEngine.Random.Range(0.8f, 1.2f);

        // Each whole 100% is one skull slot, and the last partial slot is a probability. For 250,
        // i takes the values 2.5, 1.5 and 0.5, so two skulls always appear and a third appears
        // half the time.
        for (float i = chance / 100f; i > 0f; i--)
        {
            if (UnityEngine.Random.value < i)
            {
                dwarfCombat.specialCombat.SummonSkull(damageAndEffects, scatterRange);
            }
        }
    }

    /// <summary>
    /// Runs as a coroutine on the caster, so each smite waits its delay independently of the
    /// others.
    /// </summary>
    private IEnumerator DelayedSmite(DwarfCombat dwarfCombat, float delay, DwarfCombat target)
    {
        yield return new WaitForSeconds(delay);
        dwarfCombat.specialCombat.Smite(target, "None", "Rune", "Judgement");
    }

    /// <summary>
    /// Only fist attacks can trigger Way of the Fist. A successful roll starts FlurryOfFists and
    /// also reports an ultimate use through the attacker. The indexer requires wayOfTheFistValue to
    /// be in the snapshot.
    /// </summary>
    public void AddMeleeAttackEffects(DamageAndEffectContainer attackEffects, BodyAnimation.AttackType attackType)
    {
        if (attackType == BodyAnimation.AttackType.Fist)
        {
            float wayOfTheFistPerc = runeStats[GlobalRuneStat.wayOfTheFistValue];
            if (wayOfTheFistPerc > 0 && UnityEngine.Random.value < wayOfTheFistPerc / 100f)
            {
                attackEffects.attacker.specialCombat.FlurryOfFists(attackEffects);
                attackEffects.attacker.SignalUltimateUse();
            }
        }
    }

    public void ExtraEffectsForBasicAttacks(DamageAndEffectContainer attackEffects, DwarfCombat target)
    {
        CheckEphemeralEcho(attackEffects, target);
    }

    /// <summary>
    /// Each branch copies the attack's container and retags it with source "Rune" and info
    /// "Ephemeral Echo", so the echo is attributed to the rune. Damage types other than Thunder,
    /// Fire and Ice produce no echo.
    /// </summary>
    private void CheckEphemeralEcho(DamageAndEffectContainer attackEffects, DwarfCombat target)
    {
        if (_ephemeralEchoChance <= 0) { return; }
        if (attackEffects.damageType != _ephemeralEchoDamageType) { return; }

        if (attackEffects.damageType == DamageType.Thunder)
        {
            if (UnityEngine.Random.value < _ephemeralEchoChance)
            {
                DamageAndEffectContainer kugelblitzDamage = new DamageAndEffectContainer(attackEffects);
                kugelblitzDamage.source = "Rune";
                kugelblitzDamage.info = "Ephemeral Echo";
                kugelblitzDamage.impactForce = Vector2.zero;
                // The lightning ball is spawned at the target's position with the target and the
                // value 5. Impact force is zeroed on the copy first, so the echo does not push the
                // target.
                attackEffects.attacker.specialCombat.Kugelblitz(kugelblitzDamage, target.transform.position, target, 5);
            }
        }
        else if (attackEffects.damageType == DamageType.Fire)
        {
            if (UnityEngine.Random.value < _ephemeralEchoChance)
            {
                DamageAndEffectContainer explosionDamage = new DamageAndEffectContainer(attackEffects);
                explosionDamage.source = "Rune";
                explosionDamage.info = "Ephemeral Echo";
                target.specialCombat.Explosion(explosionDamage);
            }
        }
        else if (attackEffects.damageType == DamageType.Ice)
        {
            if (UnityEngine.Random.value < _ephemeralEchoChance)
            {
                DamageAndEffectContainer frostSpireDamage = new DamageAndEffectContainer(attackEffects);
                frostSpireDamage.source = "Rune";
                frostSpireDamage.info = "Ephemeral Echo";
                // Debuff lists hold a value in slot 0 and a duration in slot 1. An existing Frozen
                // entry gains 0.5 in slot 0; otherwise a new entry is added with the standard
                // Frozen duration.
                if (frostSpireDamage.debuffs.ContainsKey(StatusHandler.Debuff.Frozen))
                {
                    frostSpireDamage.debuffs[StatusHandler.Debuff.Frozen][0] += 0.50f;
                }
                else
                {
                    frostSpireDamage.debuffs.Add(StatusHandler.Debuff.Frozen, new List<float> { 0.50f, StatusHandler.DebuffStandardDuration[StatusHandler.Debuff.Frozen] });
                    
                }
                target.specialCombat.FrostSpire(frostSpireDamage);
            }
        }
    }

    public void AddRangedAttackEffects(DamageAndEffectContainer attackEffects)
    {
        
    }

    /// <summary>
    /// The shield equals the matching secondary-stat percent times intelligence: 20% with
    /// intelligence 50 gives a shield of 10 for 10 seconds. Debuffs other than these three leave
    /// the value at 0, so no shield is applied.
    /// </summary>
    public void SignalDebuffApplied(DwarfCombat dwarfCombat, StatusHandler.Debuff debuff)
    {
        float shieldGain = 0f;
        switch (debuff)
        {
            case StatusHandler.Debuff.Burning:
                shieldGain = dwarfCombat.dwarfStats.GetSecondaryStatValue(SecondaryStat.shieldOnBurning) / 100f * dwarfCombat.dwarfStats.intelligence;
                break;
            case StatusHandler.Debuff.Frozen:
                shieldGain = dwarfCombat.dwarfStats.GetSecondaryStatValue(SecondaryStat.shieldOnFrozen) / 100f * dwarfCombat.dwarfStats.intelligence;
                break;
            case StatusHandler.Debuff.Shocked:
                shieldGain = dwarfCombat.dwarfStats.GetSecondaryStatValue(SecondaryStat.shieldOnShocked) / 100f * dwarfCombat.dwarfStats.intelligence;
                break;
        }
        if (shieldGain > 0)
        {
            dwarfCombat.statusHandler.ApplyBuff(StatusHandler.Buff.Shield, 10f, dwarfCombat, shieldGain);
        }
    }

    public void ApplyDeathEffects(DwarfCombat dwarfCombat)
    {
        if (runeStats[GlobalRuneStat.martyrdomRestored] > 0)
        {
            // The heal is sized from the dying dwarf's own max health and heal multiplier. Every
            // living teammate receives the same amount.
            float martyrdomHeal = dwarfCombat.combatStats.GetCurrentMaxHealth() * runeStats[GlobalRuneStat.martyrdomRestored] / 100f * dwarfCombat.combatStats.GetHealMultiplier();
            foreach (DwarfCombat dwarf in dwarfCombat.teamManager.teamMembersCombat)
            {
                if (dwarf.dwarfStats.isDead == false)
                {
                    dwarf.ReceiveHealing(martyrdomHeal, false, dwarfCombat, "Martyrdom");
                    // Each healed teammate also receives a fixed 0.40-strength
                    // BlessingOfProtection for 5 seconds.
                    dwarf.statusHandler.ApplyBuff(StatusHandler.Buff.BlessingOfProtection, 5f, dwarfCombat, 0.40f);
                }
            }
        }
    }

    public void ApplyOnBattleStartEffects(DwarfCombat dwarfCombat)
    {
        // If the dwarf is unarmed, and has the Martial Arts rune, they are immune to Fear
        if (HasSpecialRune("Martial Arts") && dwarfCombat.dwarfStats.isUnarmed)
        {
            dwarfCombat.dwarfStats.specialItems.Add("Fear Immunity");
        }
    }
}

/// <summary>
/// Implements every hook as a no-op. HasSpecialRune always returns false and GetRuneStat always
/// returns 0.
/// </summary>
public class RuneCircleEffectsDummy : IPersistentEffects
{   
    public void SignalCritHeal(DwarfCombat healer, DwarfCombat target)
    {
        return;
    }

    public void SignalUltimateUse(DwarfCombat dwarfCombat)
    {
        return;
    }

    public void AddMeleeAttackEffects(DamageAndEffectContainer attackEffects, BodyAnimation.AttackType attackType)
    {
        return;
    }

    public void AddRangedAttackEffects(DamageAndEffectContainer attackEffects)
    {
        return;
    }

    public void SignalDebuffApplied(DwarfCombat dwarfCombat, StatusHandler.Debuff debuff)
    {
        return;
    }

    public void ApplyDeathEffects(DwarfCombat dwarfCombat)
    {
        return;
    }

    public bool HasSpecialRune(string name)
    {
        return false;
    }

    public float GetRuneStat(GlobalRuneStat stat)
    {
        return 0f;
    }

    public void ExtraEffectsForBasicAttacks(DamageAndEffectContainer attackEffects, DwarfCombat target)
    {
        return;
    }

    public void ApplyOnBattleStartEffects(DwarfCombat dwarfCombat)
    {
        return;
    }
}

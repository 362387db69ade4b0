/*
 * Applies skill-tree counterparts of the rune hooks. Each effect reads its numbers from
 * SkillTreeManager.Instance.GetSkillNumbers, where the index chooses which of a skill's numbers is
 * used. Overcharged and Frostbringer each provide two numbers, one per hook. The class covers
 * Priest crit-heal protection, ultimate-use heals, shields and buffs, melee Frozen chance and
 * lifesteal, ranged Shocked chance, and a shield when the dwarf becomes Frozen.
 */
using System.Collections.Generic;
using UnityEngine;


public class SkillTreeEffects
{
    public SkillTreeEffects()
    {
        
    }
    public bool HasSpecialRune(string name)
    {
        return false;
    }

    public void SignalCritHeal(DwarfCombat healer, DwarfCombat target)
    {
        // Only Priests trigger this effect.
        if (healer.dwarfStats.profession != Profession.Priest)
        {
            return;
        }
        float blessingOfProtection = SkillTreeManager.Instance.GetSkillNumbers(SkillTree.SkillName.BlessingOfProtection)[0];
        if (blessingOfProtection > 0)
        {
            // The skill number is passed directly as the buff strength, with no division by 100.
            target.statusHandler.ApplyBuff(StatusHandler.Buff.BlessingOfProtection, 3f, healer, blessingOfProtection);
        }
    }

    public void SignalUltimateUse(DwarfCombat dwarfCombat)
    {
        
        float hopePerc = SkillTreeManager.Instance.GetSkillNumbers(SkillTree.SkillName.Hope)[0];
        if (hopePerc > 0)
        {
            float hopeHeal = hopePerc / 100f * dwarfCombat.combatStats.GetCurrentMaxHealth();
            hopeHeal *= dwarfCombat.combatStats.GetHealMultiplier();
            dwarfCombat.ReceiveHealing(hopeHeal, false, dwarfCombat, "ultimate");
        }

        float pleaBuffPerc = SkillTreeManager.Instance.GetSkillNumbers(SkillTree.SkillName.Plea)[0];
        if (pleaBuffPerc > 0)
        {
            // Plea only fires when the weapon type text contains "Holy". The shield is
            // intelligence × percent / 100 and lasts 30 seconds.
            if (dwarfCombat.dwarfStats.weaponType.Contains("Holy"))
            {
                DwarfCombat target = dwarfCombat.teamManager.FindLowestHealthAlly(false, false, true);
                target.statusHandler.ApplyBuff(StatusHandler.Buff.Shield, 30f, dwarfCombat, dwarfCombat.dwarfStats.intelligence * pleaBuffPerc / 100f);
            }
        }

        float heavyFirePerc = SkillTreeManager.Instance.GetSkillNumbers(SkillTree.SkillName.HeavyFire)[0];
        if (heavyFirePerc > 0)
        {
            dwarfCombat.statusHandler.ApplyBuff(StatusHandler.Buff.HeavyFire, 3f, dwarfCombat, heavyFirePerc / 100f);
        }

        // Overcharged slot 1 is the attack-speed buff, while slot 0 is the shock chance used in
        // AddRangedAttackEffects.
        float overchargedIncrease = SkillTreeManager.Instance.GetSkillNumbers(SkillTree.SkillName.Overcharged)[1];
        if (overchargedIncrease > 0)
        {
            dwarfCombat.statusHandler.ApplyBuff(StatusHandler.Buff.Overcharged, 3f, dwarfCombat, overchargedIncrease / 100f);
        }
    }

    public void AddMeleeAttackEffects(DamageAndEffectContainer attackEffects)
    {
        float frostbringerAddFrozen = SkillTreeManager.Instance.GetSkillNumbers(SkillTree.SkillName.Frostbringer)[0];
        if (frostbringerAddFrozen > 0)
        {
            if (attackEffects.debuffs.ContainsKey(StatusHandler.Debuff.Frozen))
            {
                // Slot 0 of a debuff list is the chance. For example, 15 adds 0.15 to an existing
                // Frozen entry; a new entry gets a duration of 2.5 in slot 1.
                attackEffects.debuffs[StatusHandler.Debuff.Frozen][0] += frostbringerAddFrozen / 100f;
            }
            else
            {
                attackEffects.debuffs.Add(StatusHandler.Debuff.Frozen, new List<float> { frostbringerAddFrozen / 100f, 2.5f });
            }
            
        }
        float bloodThirstPerc = SkillTreeManager.Instance.GetSkillNumbers(SkillTree.SkillName.BloodThirst)[1];
        if (bloodThirstPerc > 0)
        {
            // This overwrites any lifesteal already on the container instead of adding to it.
            attackEffects.lifesteal = bloodThirstPerc / 100f;
        }
    }

    public void AddRangedAttackEffects(DamageAndEffectContainer attackEffects)
    {
        float overchargedStunChance = SkillTreeManager.Instance.GetSkillNumbers(SkillTree.SkillName.Overcharged)[0];
        if (overchargedStunChance > 0)
        {
            if (attackEffects.debuffs.ContainsKey(StatusHandler.Debuff.Shocked))
            {
                attackEffects.debuffs[StatusHandler.Debuff.Shocked][0] += overchargedStunChance / 100f;
            }
            else
            {
                // A new Shocked entry gets the chance in slot 0 and 5 in slot 1.
                attackEffects.debuffs.Add(StatusHandler.Debuff.Shocked, new List<float> { overchargedStunChance / 100f, 5f });
            }
        }
    }

    public void SignalDebuffApplied(DwarfCombat dwarfCombat, StatusHandler.Debuff debuff)
    {
        if (debuff == StatusHandler.Debuff.Frozen)
        {
            // Frostbringer slot 1 is the shield percent, applied only when the dwarf itself
            // becomes Frozen; slot 0 is the melee Frozen chance.
            float frostbringerShield = SkillTreeManager.Instance.GetSkillNumbers(SkillTree.SkillName.Frostbringer)[1];
            if (frostbringerShield > 0)
            {
                dwarfCombat.statusHandler.ApplyBuff(StatusHandler.Buff.Shield, 30f, dwarfCombat, dwarfCombat.dwarfStats.intelligence * frostbringerShield / 100f);
            }
        }
    }

    public void ApplyDeathEffects(DwarfCombat dwarfCombat)
    {
        return;
    }
}

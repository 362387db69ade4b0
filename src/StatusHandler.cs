/*
 * Tracks timed buffs and debuffs on one combatant and turns them into periodic damage, healing,
 * visuals and events. Each effect's state lives in an EffectContainer keyed by its enum value,
 * created on first use. Init must run first, since most methods use the combatant, its stats and
 * its body animator, and the arrow methods index the Arrow entry directly. Apply calls set timers,
 * tick amounts and animations, while UpdateTimers counts the timers down each update, runs ticks
 * on a Time.time schedule, and calls the remove methods once a timer runs out. Removal resets the
 * container in place rather than deleting it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Random = UnityEngine.Random;

public class StatusHandler : ScriptableObject
{
    public event EventHandler<DebuffEventArgs> OnDebuffApplied;
    public event EventHandler<DebuffEventArgs> OnDebuffRemoved;    
    
    /// <summary>
    /// Base duration per debuff in seconds. Weakened and Exposed have no entry, so indexing with
    /// them throws KeyNotFoundException.
    /// </summary>
    public static readonly Dictionary<Debuff, float> DebuffStandardDuration = new()
    {
        { Debuff.Burning , 10f },
        { Debuff.Bleeding , 5f },
        { Debuff.Frozen , 2.5f },
        { Debuff.Shocked , 5f },
        { Debuff.Poisoned , 10f },
        { Debuff.Feared , 10f },
        { Debuff.Chilled , 5f },
        { Debuff.FrozenTomb , 5f },
        { Debuff.Arrow , 30f },
        { Debuff.Pinned, 5f },
        { Debuff.Silenced, 5f },
        { Debuff.Fractured, 5f }
    };

    /// <summary>
    /// Debuffs cleared together by RemoveAllMovementImpairingDebuffs.
    /// </summary>
    public static readonly List<Debuff> MovementImpairingDebuffs = new()
    {
        Debuff.Frozen,
        Debuff.Chilled,
        Debuff.Pinned,
        Debuff.Arrow,
        Debuff.Bleeding
    };
    
    private DwarfCombat _dwarfCombat;
    private BodyAnimation _bodyAnimator;
    
    /// <summary>
    /// Entries are never removed once added. An effect counts as active only while its activeTimer
    /// is above zero.
    /// </summary>
    public Dictionary<Debuff, EffectContainer> debuffs = new Dictionary<Debuff, EffectContainer>();
    public Dictionary<Buff, EffectContainer> buffs = new Dictionary<Buff, EffectContainer>();
    
    public enum Buff
    {
        None,
        HealingRain,
        Inspire,
        Drunk,
        Immune,
        Shield,
        BlessingOfProtection,
        HeavyFire,
        Overcharged,
        Encouragement,
        LastStand,
        CritDice,
        AttackUp,
        Sacrifice,
        ResistAllUp,
        Regeneration,
        IncreasedHealing,
        IncreasedMovement,
    }

    public enum Debuff 
    {
        None,
        Burning,
        Bleeding,
        Frozen,
        Shocked,
        Poisoned,
        Feared,
        Chilled,
        FrozenTomb,
        Arrow,
        Silenced,
        Pinned,
        Fractured,
        Weakened,
        Exposed
    }

    /// <summary>
    /// Mutable per-effect state shared by the apply, tick and remove paths. The meaning of quantity
    /// depends on the effect: absorb amount for Shield, heal per tick for Regeneration, strength
    /// for Fractured.
    /// </summary>
    public class EffectContainer
    {
        /// <summary>
        /// Time.time at or after which the next tick fires. Zero makes the next update tick at
        /// once.
        /// </summary>
        public float nextTickTimer;
        /// <summary>
        /// Seconds between ticks. Very large values such as 1000 or 10000000 leave effects that
        /// have no regular tick.
        /// </summary>
        public float tickOccurance;
        public float tickAmount;
        public float quantity;
        /// <summary>
        /// Stack count, but its use varies: Burning counts elapsed ticks for its damage ramp, while
        /// Arrow counts arrows, capped at 6.
        /// </summary>
        public int numStacks;

        /// <summary>
        /// -20 marks an inactive effect. UpdateTimers removes an effect once the timer lies between
        /// -10 and 0, then resets it to -20 so the removal runs only once.
        /// </summary>
        public float activeTimer = -20;
        public DwarfCombat combatOrigin;
        public SpecialEffectBehavior effectAnimation;

        /// <summary>
        /// Diminishing-returns window for Frozen and FrozenTomb. While it is positive, new
        /// applications are shortened. It counts down in UpdateTimers.
        /// </summary>
        public float DRTimer = -20;

        /// <summary>
        /// Applications inside the current diminishing-returns window. It is reset to 0 once
        /// DRTimer is no longer positive.
        /// </summary>
        public int DRStacks;
    }
    
    
    /// <summary>
    /// Stores the owner and animator, and pre-creates the Arrow entry that the arrow methods index
    /// without a ContainsKey check. Races not listed keep the default arrow object cap of 6.
    /// </summary>
    public void Init(DwarfCombat dwarfCombat, BodyAnimation bodyAnimation)
    {
        _dwarfCombat = dwarfCombat;
        _bodyAnimator = bodyAnimation;
        debuffs.Add(Debuff.Arrow, new EffectContainer());
        switch (_dwarfCombat.dwarfStats.race)
        {
            case Race.Troll:
                _maxArrowObjects = 20;
                break;
            case Race.Spider:
                _maxArrowObjects = 30;
                break;
            case Race.Dragon:
                _maxArrowObjects = 50;
                break;
        }
    }

    #region Add Effects
    /// <summary>
    /// Resets the buff in place without removing the dictionary key, so UpdateTimers and HasBuff
    /// keep finding it as inactive. The animation object is only deactivated, and its reference is
    /// kept.
    /// </summary>
    public void RemoveBuff(Buff effect)
    { 
        if (!buffs.ContainsKey(effect))
            return;
        
        buffs[effect].activeTimer = -20;
        buffs[effect].nextTickTimer = 0;
        buffs[effect].tickOccurance = 0;
        buffs[effect].tickAmount = 0;
        buffs[effect].quantity = 0;
        buffs[effect].combatOrigin = null;
        buffs[effect].numStacks = 0;
        
        if(buffs[effect].effectAnimation != null)
            buffs[effect].effectAnimation.gameObject.SetActive(false);

    }
    
    /// <summary>
    /// Reapplying takes the larger quantity and the longer remaining time instead of adding them.
    /// Example: a Shield at 40 with 3s left, reapplied with 30 for 5s, keeps 40 and gets 5s.
    /// Duration is scaled by the receiver's buffDuration stat, so 6s with a stat of 50 becomes 9s.
    /// </summary>
    public void ApplyBuff(Buff effect, float duration, DwarfCombat buffOrigin, float quantity = 0)
    {
        if (!buffs.ContainsKey(effect))
        {
            buffs.Add(effect, new EffectContainer());
        }

        // Resetting nextTickTimer makes ticking buffs like HealingRain fire on the next update.
        buffs[effect].nextTickTimer = 0f;
        buffs[effect].combatOrigin = buffOrigin;

        // apply highest amount if multiple source
        if (buffs[effect].quantity < quantity)
            buffs[effect].quantity = quantity;

        duration *= 1 + (_dwarfCombat.dwarfStats.GetSecondaryStatValue(SecondaryStat.buffDuration) / 100f);
        if (buffs[effect].activeTimer < duration) 
            buffs[effect].activeTimer = duration;
        // Default interval so buffs without a periodic effect do not tick in practice. The cases
        // below override it.
        buffs[effect].tickOccurance = 1000;
        
        // special cases
        if (effect == Buff.HealingRain)
        {
            buffs[effect].tickOccurance = 0.5f;
            // Heals every 0.5s by the caster's healing rain amount. BuffTick also clears Burning
            // on each tick.
            buffs[effect].tickAmount = buffOrigin.combatStats.GetHealingRainAmount();
        }
        else if (effect == Buff.Regeneration)
        {
            buffs[effect].tickOccurance = 1;
            buffs[effect].tickAmount = buffs[effect].quantity;
        }
        else if (effect == Buff.Shield)
        {
            // Under sudden death the shield is zeroed and the method returns before any animation
            // starts.
            if (_dwarfCombat.suddenDeath)
            {
                buffs[effect].quantity = 0;
                buffs[effect].activeTimer = 0;
                return;
            }
        }
        

        // An existing animation is extended instead of spawning a second one. CleanupOldAnimations
        // nulls these references, so the next apply starts a fresh one.
        if (buffs[effect].effectAnimation != null)
        {
            buffs[effect].effectAnimation.ExtendDuration(duration, _dwarfCombat.transform);
        }
        else
        {
            if (effect == Buff.Inspire)
                buffs[effect].effectAnimation =_bodyAnimator.StartEffectAnimation(ObjectPoolingManager.SpecialEffect.Inspire, 0);
            else if (effect == Buff.Drunk)
                buffs[effect].effectAnimation =_bodyAnimator.StartEffectAnimation(ObjectPoolingManager.SpecialEffect.Drunk, duration);
            else if (effect == Buff.AttackUp)
                buffs[effect].effectAnimation = _bodyAnimator.StartEffectAnimation(ObjectPoolingManager.SpecialEffect.BuffAttackUp, duration, 0.7f);
            else if (effect == Buff.ResistAllUp)
                buffs[effect].effectAnimation = _bodyAnimator.StartEffectAnimation(ObjectPoolingManager.SpecialEffect.BuffResistUp, duration, 0.7f);
            else if (effect == Buff.Regeneration)
                buffs[effect].effectAnimation = _bodyAnimator.StartEffectAnimation(ObjectPoolingManager.SpecialEffect.BuffRegeneration, duration, 0.7f);
            else if (effect == Buff.BlessingOfProtection)
                buffs[effect].effectAnimation = _bodyAnimator.StartEffectAnimation(ObjectPoolingManager.SpecialEffect.BuffDefenseUp, duration, 0.7f);
            else if (effect == Buff.Encouragement)
                buffs[effect].effectAnimation = _bodyAnimator.StartEffectAnimation(ObjectPoolingManager.SpecialEffect.BuffManaRegen, duration, 0.7f);
            else if (effect == Buff.Shield)
                buffs[effect].effectAnimation = _bodyAnimator.StartEffectAnimation(ObjectPoolingManager.SpecialEffect.Shield, duration, 0.7f);
            else if (effect == Buff.HealingRain)
                buffs[effect].effectAnimation = _bodyAnimator.StartEffectAnimation(ObjectPoolingManager.SpecialEffect.HealingRain, duration, 0.7f);
        }
    }

    /// <summary>
    /// Iterates a copy of the keys so entries added to the dictionary during removal do not break
    /// enumeration. FrozenTomb is kept unless ignoreExceptions is true, and every other active
    /// debuff loses all of its stacks.
    /// </summary>
    public void RemoveAllDebuffs(bool ignoreExceptions = false)
    {
        foreach (Debuff debuff in debuffs.Keys.ToList())
        {
            if (HasDebuff(debuff))
            {
                if (!ignoreExceptions)
                {
                    if (debuff == Debuff.FrozenTomb)
                    {
                        continue;
                    }
                }

                RemoveDebuff(debuff, true);
            }
        }
    }

    /// <summary>
    /// HasDebuff(Frozen) is also true while FrozenTomb is active. In that case RemoveDebuff(Frozen)
    /// leaves the frozen body animation on, and FrozenTomb itself is not in this list.
    /// </summary>
    public void RemoveAllMovementImpairingDebuffs()
    {
        foreach (Debuff debuff in MovementImpairingDebuffs)
        {
            if (HasDebuff(debuff))
            {
                RemoveDebuff(debuff, true);
            }
        }
    }

    public void RemoveAllBuffs()
    {
        foreach (Buff buff in buffs.Keys.ToList())
        {
            if (HasBuff(buff))
                RemoveBuff(buff);
        }
    }

    /// <summary>
    /// Picks uniformly among active debuffs other than FrozenTomb and removes a single stack of it.
    /// If there are none, one arrow is removed instead.
    /// </summary>
    public void RemoveRandomDebuff()
    {
        List<Debuff> applicableDebuffs = new List<Debuff>();
        foreach (Debuff debuff in debuffs.Keys.ToList())
        {
            if (HasDebuff(debuff))
            {
                if (debuff != Debuff.FrozenTomb)
                    applicableDebuffs.Add(debuff);
            }
        }

        if (applicableDebuffs.Count > 0)
        {
            // The integer overload of Random.Range excludes the upper bound, so i is a valid
            // index.
            int i = Random.Range(0, applicableDebuffs.Count);
            RemoveDebuff(applicableDebuffs[i]);
        }
        else
        {
            RemoveArrow();
        }
    }

    public void RemoveRandomBuff()
    {
        List<Buff> applicableBuffs = new List<Buff>();
        foreach (Buff buff in buffs.Keys.ToList())
        {
            if (HasBuff(buff))
                applicableBuffs.Add(buff);
        }

        if (applicableBuffs.Count > 0)
        {
            int i = Random.Range(0, applicableBuffs.Count);
            RemoveBuff(applicableBuffs[i]);
        }
    }
    
    /// <summary>
    /// Without removeAllStacks, an effect with more than one stack only loses one stack and fires
    /// no event. Otherwise the visuals are stopped, the container is reset in place, and
    /// OnDebuffRemoved receives the already reset container. DR fields are left unchanged, so
    /// diminishing returns outlast the debuff.
    /// </summary>
    public void RemoveDebuff(Debuff effect, bool removeAllStacks = false)
    {
        if (!debuffs.ContainsKey(effect))
            return;

        if (debuffs[effect].numStacks > 1 && !removeAllStacks)
        {
            // some debuffs handled in special effects here
            if (effect == Debuff.Poisoned)
            {
                // Each stack is treated as an equal share of the total. Example: 30 damage over 3
                // stacks becomes 20 over 2, and the animator is told the count after the
                // decrement.
                debuffs[effect].tickAmount -= debuffs[effect].tickAmount / debuffs[effect].numStacks;
                _bodyAnimator.Poison(debuffs[effect].numStacks - 1);
            } else if (effect == Debuff.Feared)
            {
                if (debuffs[effect].tickAmount > 0)
                    debuffs[effect].tickAmount -= debuffs[effect].tickAmount / debuffs[effect].numStacks;
                // Matches the stacked-fear opacity formula in CheckApplyDebuff for one stack
                // fewer. Example: 4 stacks going to 3 gives 0.28 + 3 * 0.12 = 0.64.
                var opacity = Mathf.Min(1f, 0.28f + (debuffs[effect].numStacks - 1) * 0.12f);
                debuffs[effect].effectAnimation.ExtendDuration(0f, _dwarfCombat.transform, alpha: opacity);
            }
            
            debuffs[effect].numStacks -= 1;
            return;
        }
        
        if (effect == Debuff.Burning)
        {
            _bodyAnimator.Burn(false);
        } else if (effect == Debuff.Bleeding)
        {
            _bodyAnimator.Bleed(false);
        } else if (effect == Debuff.Chilled)
        {
            _bodyAnimator.Chill(false);
        }
        else if (effect == Debuff.Frozen)
        {
            // Frozen and FrozenTomb share the freeze visual, so it stays on while the tomb lasts.
            if (!HasDebuff(Debuff.FrozenTomb))
            {
                _bodyAnimator.Freeze(false);
            }
        }
        else if (effect == Debuff.FrozenTomb)
        {
            _bodyAnimator.Freeze(false);
        }
        else if (effect == Debuff.Shocked)
        {
            _bodyAnimator.Shock(false);
        }
        else if (effect == Debuff.Poisoned)
        {
            _bodyAnimator.Poison(0);
        }
        else if (effect == Debuff.Pinned)
        {
            _bodyAnimator.FreezeBodyAnimation(false);
        }

        debuffs[effect].activeTimer = -20;
        debuffs[effect].nextTickTimer = 0;
        debuffs[effect].tickOccurance = 0;
        debuffs[effect].tickAmount = 0;
        debuffs[effect].quantity = 0;
        debuffs[effect].combatOrigin = null;
        debuffs[effect].numStacks = 0;
        
        if(debuffs[effect].effectAnimation != null)
            debuffs[effect].effectAnimation.gameObject.SetActive(false);
        
        // Fired only on full removal. Single-stack removals above return early without it.
        OnDebuffRemoved?.Invoke(this, new DebuffEventArgs() { debuff = effect, effect = debuffs[effect] });
    }

    /// <summary>
    /// Destroys the animation objects outright, unlike the remove methods, which only deactivate
    /// them. The references are nulled so later applies start new animations instead of extending
    /// destroyed ones.
    /// </summary>
    public void CleanupOldAnimations()
    {
        foreach (var debuffEffectPair in debuffs)
        {
            if (debuffEffectPair.Value.effectAnimation != null)
            {
                Destroy(debuffEffectPair.Value.effectAnimation.gameObject);
                debuffEffectPair.Value.effectAnimation = null;                
            }
        }
        
        foreach (var buffEffectPair in buffs)
        {
            if (buffEffectPair.Value.effectAnimation != null)
            {
                Destroy(buffEffectPair.Value.effectAnimation.gameObject);
                buffEffectPair.Value.effectAnimation = null;                
            }
        }
    }
    
    /// <summary>
    /// Listeners and the origin team's persistent effects are told only when CheckApplyDebuff
    /// reports success. Because effect is passed by value, a Frozen that became FrozenTomb is still
    /// reported here as Frozen, with the Frozen container.
    /// </summary>
    public void ApplyDebuff(Debuff effect, float duration, DwarfCombat debuffOrigin, int stacks = 1, float quantity = 0f)
    {
        if (CheckApplyDebuff(effect, duration, debuffOrigin, stacks, quantity))
        {
            // trigger things based on whether the debuff applies or not.
            if (debuffOrigin is not null)
            {
                debuffOrigin.teamManager?.persistentEffects?.SignalDebuffApplied(debuffOrigin, effect);                
            }

            OnDebuffApplied?.Invoke(this, new DebuffEventArgs { debuff = effect, effect = debuffs[effect]});
        }
    }

    /// <summary>
    /// Returns whether the debuff took effect. It rejects dead targets, Immune holders, raid
    /// resists and item or race immunities, then updates the container for each debuff type.
    /// Branches that read debuffOrigin's stats without a null check need a non-null origin.
    /// Example: a 5s Burning from an origin with debuffDuration 20 lasts 6s.
    /// </summary>
    private bool CheckApplyDebuff(Debuff effect, float duration, DwarfCombat debuffOrigin, int stacks, float quantity)
    {
        if (_dwarfCombat.dwarfStats.isDead)
            return false;
        

        if (HasBuff(Buff.Immune))
            return false;

        if (CheckRaidImmunities(effect))
            return false;

        if (debuffOrigin != null)
            duration *= 1 + (debuffOrigin.dwarfStats.GetSecondaryStatValue(SecondaryStat.debuffDuration) / 100f);
        
        if (!debuffs.ContainsKey(effect))
        {
            debuffs.Add(effect, new EffectContainer());
        }
        
        if (effect == Debuff.Fractured && quantity <= 0)
            quantity = 0.25f;
        

        // Resets the interval on every apply. The per-type branches then set the real tick rate
        // where the debuff ticks.
        debuffs[effect].tickOccurance = 10000000;
        // quantity is overwritten, not maxed, so the latest application wins.
        debuffs[effect].quantity = quantity;

        // special cases
        if (effect == Debuff.Burning)
        {
            if (_dwarfCombat.dwarfStats.specialItems.Contains("Burn Immunity"))
            {
                return false;
            }
            
            // While Burning is active, the higher tick damage and its source win, and an existing
            // tick schedule is kept. A fresh burn resets nextTickTimer so it ticks on the next
            // update.
            float burnDamage = debuffOrigin.combatStats.GetBurnDamage();
            // debuff stacking (retains highest damage)
            if (HasDebuff(effect))
            {
                if (burnDamage > debuffs[effect].tickAmount)
                {
                    debuffs[effect].combatOrigin = debuffOrigin;
                    debuffs[effect].tickAmount = burnDamage;
                }
            }
            else
            {
                debuffs[effect].combatOrigin = debuffOrigin;
                debuffs[effect].nextTickTimer = 0f;
                debuffs[effect].tickAmount = burnDamage;
            }

            if (debuffs[effect].activeTimer < duration)
                debuffs[effect].activeTimer = duration;
            
            // Burn tick stat shortens the interval: with 20 the rate is 0.5 * 0.8 = 0.4s. Since
            // tickOccurance was just reset above, this effectively assigns tickRate.
            float tickRate = 0.5f * (1 - (_dwarfCombat.dwarfStats.GetSecondaryStatValue(SecondaryStat.burnTickRate) / 100f));
            if (debuffs[effect].tickOccurance > tickRate)
                debuffs[effect].tickOccurance = tickRate;

            _bodyAnimator.Burn(true);
            return true;
        }
        else if (effect == Debuff.Poisoned)
        {
            if (debuffs[effect].activeTimer < duration)
                debuffs[effect].activeTimer = duration;
            debuffs[effect].combatOrigin = debuffOrigin;
            debuffs[effect].tickOccurance = 1.0f;
            // Per-stack damage comes from the origin unless quantity is given, in which case it is
            // split over the incoming stacks. Damage adds up across applications, and
            // nextTickTimer is not reset, so the existing schedule continues.
            float value = debuffOrigin.combatStats.GetPoisonDamage();
            if (quantity > 0)
            {
                value = quantity / stacks;
            }

            // Clamps the incoming stacks to the origin's maximum. Example: max 10, 8 held and 3
            // incoming gives 2 stacks, adding 2 * value. With 10 already held the method returns
            // true without changing damage, so the apply still counts as applied.
            if (debuffs[effect].numStacks + stacks >= debuffOrigin.combatStats.GetMaxPoisonStacks())
            {
                stacks = debuffOrigin.combatStats.GetMaxPoisonStacks() - debuffs[effect].numStacks;
                if (stacks <= 0)
                    return true;
            }

            value *= stacks;
            
            debuffs[effect].tickAmount += value;
            debuffs[effect].numStacks += stacks;
            _bodyAnimator.Poison(debuffs[effect].numStacks);
            return true;
        }
        else if (effect == Debuff.Bleeding)
        {
            if (_dwarfCombat.dwarfStats.specialItems.Contains("Bleed Immunity"))
            {
                return false;
            }
            
            float bleedDamage = debuffOrigin.combatStats.GetBleedDamage();
            // debuff stacking (retains highest damage)
            if (HasDebuff(effect))
            {
                if (bleedDamage > debuffs[effect].tickAmount)
                {
                    debuffs[effect].combatOrigin = debuffOrigin;
                    debuffs[effect].tickAmount = bleedDamage;
                }
            }
            else
            {
                debuffs[effect].combatOrigin = debuffOrigin;
                debuffs[effect].nextTickTimer = 0f;
                debuffs[effect].tickAmount = bleedDamage;
            }
            // Bleeding always ticks once per second, unlike Burning, whose rate scales with a
            // stat.
            debuffs[effect].tickOccurance = 1f;

            if (debuffs[effect].activeTimer < duration)
                debuffs[effect].activeTimer = duration;
            _bodyAnimator.Bleed(true);
            return true;
        }
        else if (effect == Debuff.Chilled)
        {
            // The cap defaults to 5 when there is no origin. Extra applications past the cap only
            // refresh the duration at the end.
            int maxChilledStacks = 5;
            if (debuffOrigin != null)
                maxChilledStacks = debuffOrigin.combatStats.GetMaxChilledStacks();
            if (debuffs[effect].numStacks < maxChilledStacks)
                debuffs[effect].numStacks += 1;
            _bodyAnimator.Chill(true);
        }
        else if (effect == Debuff.Frozen)
        {            
            if (_dwarfCombat.dwarfStats.specialItems.Contains("Freeze Immunity"))
                return false;
            
            // Applies diminishing returns. A zero result means the freeze is fully resisted, and
            // nothing is set.
            duration = GetDebuffDurationFromDR(effect, duration);
            if (duration == 0) return false;
            
            // With the ring, a 25% roll turns the freeze into a 5s FrozenTomb, which is handled
            // further below under its own container and diminishing returns.
            if (debuffOrigin.dwarfStats.specialItems.Contains("Frostbringer Ring") && Random.Range(0f, 1f) < 0.25f)
            {
                effect = Debuff.FrozenTomb;
                duration = 5;
            }
            
            _bodyAnimator.Freeze(true);
        }
        else if (effect == Debuff.Shocked)
        {
            if (_dwarfCombat.dwarfStats.specialItems.Contains("Shock Immunity"))
                return false;
            
            _bodyAnimator.Shock(true);
            
            if (debuffOrigin.dwarfStats.specialItems.Contains("Stormbringer Ring"))
            {
                // Only the ring makes Shock deal damage: one tick per second for the origin's
                // dexterity, which DebuffTick then scales. Without it the branch falls through to
                // the shared duration update at the end.
                debuffs[effect].tickOccurance = 1f;
                debuffs[effect].tickAmount = debuffOrigin.dwarfStats.dexterity;
                debuffs[effect].combatOrigin = debuffOrigin;
                
            }

            // A positive tickAmount can also remain from an earlier ring application. Returning
            // here skips the combatOrigin assignment at the end, so the source stays whoever set
            // the damage.
            if (debuffs[effect].tickAmount > 0)
            {
                if (debuffs[effect].activeTimer < duration)
                    debuffs[effect].activeTimer = duration;
                return true;
            }
        }
        else if (effect == Debuff.Feared)
        {
            if (_dwarfCombat.dwarfStats.specialItems.Contains("Fear Immunity"))
                return false;

            // Each fear adds one stack up to the origin's cap. Below 5 stacks fear is visual only,
            // and from 5 stacks it starts dealing dark damage every 2s.
            if (debuffs[effect].numStacks < debuffOrigin.combatStats.GetMaxFearStacks())
                debuffs[effect].numStacks += 1;
            
            // Visual effect: can be stacked
            var opacity = Mathf.Min(1f, 0.28f + debuffs[effect].numStacks * 0.12f);
            if (debuffs[effect].effectAnimation != null)
            {
                debuffs[effect].effectAnimation.ExtendDuration(duration, _dwarfCombat.transform, alpha: opacity);
            }
            else
            {
                debuffs[effect].effectAnimation= _bodyAnimator.StartEffectAnimation(
                    ObjectPoolingManager.SpecialEffect.Drain, duration, opacity);
            }
            
            
            if (debuffs[effect].numStacks >= 5)
            {
                float fearDamage = debuffOrigin.combatStats.GetFearDamage();
                // debuff stacking (retains highest damage)
                if (debuffs[effect].tickAmount > 0)
                {
                    if (fearDamage > debuffs[effect].tickAmount)
                    {
                        debuffs[effect].combatOrigin = debuffOrigin;
                        debuffs[effect].tickAmount = fearDamage;
                    }
                }
                else
                {
                    debuffs[effect].combatOrigin = debuffOrigin;
                    debuffs[effect].nextTickTimer = 0f;
                    debuffs[effect].tickAmount = fearDamage;
                }
                debuffs[effect].tickOccurance = 2f;
                
                if (debuffs[effect].activeTimer < duration)
                    debuffs[effect].activeTimer = duration;
                return true;
            }
        }
        else if (effect == Debuff.Silenced)
        {
            if (debuffs[effect].effectAnimation != null)
            {
                debuffs[effect].effectAnimation.ExtendDuration(duration, _dwarfCombat.transform);
            }
            else
            {
                var opacity = 0.7f;
                debuffs[effect].effectAnimation= _bodyAnimator.StartEffectAnimation(
                    ObjectPoolingManager.SpecialEffect.Silenced, duration, opacity);
            }
        }
        else if (effect == Debuff.Pinned)
        {
            // Dragons cannot be pinned. Otherwise pinning shows the effect and freezes the body
            // animation until RemoveDebuff(Pinned).
            if (_dwarfCombat.dwarfStats.race == Race.Dragon)
                return false;
            
            if (debuffs[effect].effectAnimation != null)
            {
                debuffs[effect].effectAnimation.ExtendDuration(duration, _dwarfCombat.transform);
            }
            else
            {
                var opacity = 0.7f;
                debuffs[effect].effectAnimation= _bodyAnimator.StartEffectAnimation(
                    ObjectPoolingManager.SpecialEffect.Pinned, duration, opacity);
            }
            _bodyAnimator.FreezeBodyAnimation(true);
            
        }
        

        // Reached directly or through the Frostbringer conversion. The ContainsKey check is needed
        // because the earlier add used the original effect key.
        if (effect == Debuff.FrozenTomb)
        {
            if (!debuffs.ContainsKey(effect))
            {
                debuffs.Add(effect, new EffectContainer());
            }
        
            duration = GetDebuffDurationFromDR(effect, duration);
            if (duration == 0) return false;
            
            _bodyAnimator.Freeze(true);
            debuffs[effect].tickOccurance = 1f;
            if (debuffOrigin.dwarfStats.race == Race.Dragon)
            {
                // A Dragon source deals 30% of the target's current max health per second. Other
                // sources deal wisdom * 2 * damage multiplier, e.g. 20 wisdom at 1.5 gives 60 per
                // second.
                debuffs[effect].tickAmount = _dwarfCombat.combatStats.GetCurrentMaxHealth() * 0.3f;
            }
            else
            {
                debuffs[effect].tickAmount = debuffOrigin.dwarfStats.wisdom * 2 * debuffOrigin.combatStats.GetDamageMultiplier();
            }

            if (debuffs[effect].effectAnimation != null)
            {
                debuffs[effect].effectAnimation.ExtendDuration(duration, _dwarfCombat.transform);
            }
            else
            {
                debuffs[effect].effectAnimation= _bodyAnimator.StartEffectAnimation(
                    ObjectPoolingManager.SpecialEffect.IcePillar, duration, 0.7f);
            }

            
        }
        
        // Shared ending for branches that fall through: keep the longer remaining duration, and
        // record the source.
        if (debuffs[effect].activeTimer < duration)
            debuffs[effect].activeTimer = duration;
        debuffs[effect].combatOrigin = debuffOrigin; // for visuals
        return true;
    }

    /// <summary>
    /// Outside raids this never resists. In raids Demons ignore Frozen, Burning, Poisoned, Bleeding
    /// and Shocked outright and resist anything else 70% of the time. Troll, Spider and Dragon
    /// resist 20%, 25% and 40%, and other races never resist. ResistEffects runs only on a
    /// successful roll, not on Demon's outright immunity.
    /// </summary>
    private bool CheckRaidImmunities(Debuff effect)
    {
        
            if (!BattleManager.Instance.IsRaid())
                return false;
            
            float chance = 0f;
            if (_dwarfCombat.dwarfStats.race == Race.Troll)
                chance = 0.2f;
            else if (_dwarfCombat.dwarfStats.race == Race.Spider)
                chance = 0.25f;
            else if (_dwarfCombat.dwarfStats.race == Race.Dragon)
                chance = 0.4f;
            else if (_dwarfCombat.dwarfStats.race == Race.Demon)
            {
                if (effect == Debuff.Frozen || effect == Debuff.Burning || effect == Debuff.Poisoned
                         || effect == Debuff.Bleeding || effect == Debuff.Shocked)
                {
                    return true;
                }
                chance = 0.7f;   
            }
            else
                return false;

            if (Random.value < chance)
            {
                _dwarfCombat.ResistEffects();
                return true;
            }

            return false;
    }

    /// <summary>
    /// While DRTimer is positive, each earlier stack halves the duration, e.g. with 2 stacks a 4s
    /// freeze lasts 1s. An accepted call adds 10s to DRTimer. The fourth stack is refused and sets
    /// DRTimer to the remaining active time plus 3, and later calls are refused until UpdateTimers
    /// resets the stacks.
    /// </summary>
    private float GetDebuffDurationFromDR(Debuff effect, float duration)
    {
        if (debuffs[effect].DRTimer > 0)
        {
            duration *= Mathf.Pow(0.5f, debuffs[effect].DRStacks);                    
        }
        
        debuffs[effect].DRStacks++;
        if (debuffs[effect].DRStacks > 4)
        {
            return 0;
        }
        else if (debuffs[effect].DRStacks == 4)
        {
            debuffs[effect].DRTimer = debuffs[effect].activeTimer + 3;
            return 0;
        }
        else
        {
            debuffs[effect].DRTimer += 10f;
        }

        return duration;
    }
    
    /// <summary>
    /// Adds time only to an active debuff. Unlike applying, this stacks on top of the remaining
    /// time.
    /// </summary>
    public void ExtendDebuff(Debuff debuff, float duration)
    {
        if (!HasDebuff(debuff))
            return;
        
        debuffs[debuff].activeTimer += duration;
    }
    
    #endregion

    /// <summary>
    /// Counts down both collections by deltaTick, while tick scheduling uses Time.time, so both
    /// must advance together. A copy of the keys is iterated because ticks deal damage or heal,
    /// which can apply or remove effects during the loop.
    /// </summary>
    public void UpdateTimers(float deltaTick)
    {
        foreach (var debuff in debuffs.Keys.ToList())
        {
            if (debuffs[debuff].activeTimer > 0)
            {
                debuffs[debuff].activeTimer -= deltaTick;
                // The first check after an apply fires at once when nextTickTimer was reset to 0.
                // Later ticks wait tickOccurance seconds.
                if (Time.time > debuffs[debuff].nextTickTimer)
                {
                    debuffs[debuff].nextTickTimer = Time.time + debuffs[debuff].tickOccurance;
                    DebuffTick(debuff, debuffs[debuff]);
                }
            }
            else if (debuffs[debuff].activeTimer > -10f) // this -10 is to stop this from calling every update.
            {
                RemoveDebuff(debuff, true);
                debuffs[debuff].activeTimer = -20;
            }

            // DR decays only here. Once it expires the stack count is cleared, so the next freeze
            // lasts its full duration.
            if (debuffs[debuff].DRTimer > 0)
            {
                debuffs[debuff].DRTimer -= deltaTick;
            }
            else
            {
                debuffs[debuff].DRStacks = 0;
            }
        }
        
        foreach (var buff in buffs.Keys.ToList())
        {
            if (buffs[buff].activeTimer > 0)
            {
                buffs[buff].activeTimer -= deltaTick;
                if (Time.time > buffs[buff].nextTickTimer)
                {
                    buffs[buff].nextTickTimer = Time.time + buffs[buff].tickOccurance;
                    BuffTick(buff, buffs[buff]);
                }
            }
            else if (buffs[buff].activeTimer > -10f) // this -10 is to stop this from calling every update.
            {
                RemoveBuff(buff);
                buffs[buff].activeTimer = -20;
            }
        }
    }

    /// <summary>
    /// Turns a debuff's tickAmount into one damage hit from its recorded source that cannot be
    /// dodged, blocked or knocked back. Zero amounts are skipped, so non-damaging debuffs tick
    /// harmlessly. The source needs a teamManager with persistentEffects.
    /// </summary>
    private void DebuffTick(Debuff debuff, EffectContainer effectContainer)
    {
        if (effectContainer.tickAmount == 0)
            return;
        
        DamageAndEffectContainer d = new DamageAndEffectContainer(effectContainer.combatOrigin, effectContainer.tickAmount);
        d.impactForce = Vector2.zero;
        d.source = "DoT";
        d.isDodgeable = false;
        d.isBlockable = false;
        d.canCrit = false;
        
        // Critical Thinking hook
        float critStat = d.attacker.teamManager.persistentEffects.GetRuneStat(GlobalRuneStat.criticalThinkingValue);
        // With the rune, DoTs can crit at a fraction of the attacker's crit chance, e.g. 40%
        // chance and a stat of 50 give 20%.
        if (critStat > 0)
        {
            d.canCrit = true;
            d.critChance = d.attacker.combatStats.GetCurrentCritChance() * critStat / 100f;
        }
        
        if (debuff == Debuff.Burning)
        {
            d.damageType = DamageType.Fire;
            d.info = "Burning";

            // The ramp grows each tick, so the nth tick deals 1.1^(n-1) times base damage, capped
            // at 20 ticks (about 6.1x). Reapplying while active keeps the ramp, while removal
            // resets it.
            if (effectContainer.numStacks < 20)
                effectContainer.numStacks++;    
            
            d.dmg *= Mathf.Pow(1.1f, effectContainer.numStacks - 1);
        } 
        else if (debuff == Debuff.Poisoned)
        {
            d.damageType = DamageType.Poison;
            d.info = "Poisoned";
        } 
        else if (debuff == Debuff.FrozenTomb)
        {
            d.info = "Frostbringer Ring";
            d.damageType = DamageType.Ice;
        }
        else if (debuff == Debuff.Shocked)
        {
            d.damageType = DamageType.Thunder;
            // Mana is burned by the unscaled amount (the origin's dexterity) before damage is
            // doubled and multiplied, e.g. 30 dexterity at 1.5 burns 30 mana and deals 90.
            _dwarfCombat.BurnMana(d.dmg);
            d.dmg *= 2 * d.attacker.combatStats.GetDamageMultiplier();
            d.info = "Stormbringer Ring";
        }
        else if (debuff == Debuff.Bleeding)
        {
            d.damageType = DamageType.Physical;
            d.info = "Bleeding";
        }
        else if (debuff == Debuff.Feared)
        {
            d.damageType = DamageType.Dark;
            d.info = "Feared";
        }

        _dwarfCombat.ReceiveDamage(d, true, false, false);
    }

    /// <summary>
    /// Only HealingRain and Regeneration have periodic effects. Other buffs reach here but do
    /// nothing.
    /// </summary>
    private void BuffTick(Buff buff, EffectContainer effectContainer)
    {
        if (buff == Buff.HealingRain)
        {
            _dwarfCombat.ReceiveHealing(effectContainer.tickAmount, false, effectContainer.combatOrigin, "ultimate");
            RemoveDebuff(Debuff.Burning, true);
        }
        else if (buff == Buff.Regeneration)
        {
            _dwarfCombat.ReceiveHealing(effectContainer.tickAmount, false, effectContainer.combatOrigin, "Regeneration");
        }
    }
    
    /// <summary>
    /// Frozen also reports true while FrozenTomb is active, so freeze checks cover both.
    /// </summary>
    public bool HasDebuff(Debuff checkDebuff)
    {
        if (!debuffs.ContainsKey(checkDebuff))
            return false;
        
        // special handling:
        if (checkDebuff == Debuff.Frozen)
        {
            if (debuffs.ContainsKey(Debuff.FrozenTomb))
            {
                if (debuffs[Debuff.FrozenTomb].activeTimer > 0)
                    return true;
            }
        }
        
        return debuffs[checkDebuff].activeTimer > 0;
    }

    /// <summary>
    /// Reads the raw counter without checking the timer. RemoveDebuff zeroes it, so expired debuffs
    /// return 0.
    /// </summary>
    public int CheckDebuffStacks(Debuff checkDebuff)
    {
        if (!debuffs.ContainsKey(checkDebuff))
            return 0;
        
        return debuffs[checkDebuff].numStacks;
    }
    
    public bool HasBuff(Buff checkBuff)
    {
        if (!buffs.ContainsKey(checkBuff))
            return false;
        
        return buffs[checkBuff].activeTimer > 0;
    }

    /// <summary>
    /// Requires an existing Shield entry with a source. Damage is credited to the source's
    /// supportShield. Example: shield 50 hit for 80 credits 50, removes the shield and returns 30
    /// overflow, while a hit of 20 leaves 30 and returns 0.
    /// </summary>
    public float ApplyDamageToShield(float dmg)
    {
        float remainder = buffs[Buff.Shield].quantity - dmg;
        if (remainder <= 0)
        {
            // The credit must happen before RemoveBuff, which nulls combatOrigin.
            buffs[Buff.Shield].combatOrigin.combatStats.battleStats.supportShield += buffs[Buff.Shield].quantity;
            RemoveBuff(Buff.Shield);
            return -1 * remainder;
        }
        else
        {
            buffs[Buff.Shield].combatOrigin.combatStats.battleStats.supportShield += dmg;
            buffs[Buff.Shield].quantity -= dmg;
        }

        return 0;
    }

    /// <summary>
    /// Only checks that the key exists. Expiry zeroes the quantity, so an expired shield returns 0.
    /// </summary>
    public float GetShieldQuantity()
    {
        if (buffs.ContainsKey(Buff.Shield))
        {
            return buffs[Buff.Shield].quantity;
        }
        
        return 0;
    }

    /// <summary>
    /// Requires an applied Sacrifice buff with a recorded source. The whole hit is forwarded to
    /// that source as a damage-over-time hit.
    /// </summary>
    public void RedirectAttackToSacrifice(DamageAndEffectContainer attackEffects)
    {
        buffs[Buff.Sacrifice].combatOrigin.ReceiveDamage(attackEffects, true, false, false);
    }
    
    /// <summary>
    /// Counts each debuff by its own timer, so FrozenTomb does not also count as Frozen, and arrows
    /// held as stacks only are not counted.
    /// </summary>
    public int GetTotalNumberOfDebuffs()
    {
        int numberOfDebuffs = 0;
        foreach (var debuff in debuffs.Keys.ToList())
        {
            if (debuffs[debuff].activeTimer > 0)
            {
                numberOfDebuffs++;
            }
        }

        return numberOfDebuffs;
    }

    /// <summary>
    /// Builds a new list each call, so callers may change it freely.
    /// </summary>
    public List<Buff> GetActiveBuffs()
    {
        List<Buff> activeBuffs = new List<Buff>();
        foreach (var buff in buffs.Keys.ToList())
        {
            if (buffs[buff].activeTimer > 0)
            {
                activeBuffs.Add(buff);
            }
        }

        return activeBuffs;
    }

    /// <summary>
    /// Returns the live container, so changes affect the buff directly. It throws
    /// KeyNotFoundException for a buff never applied.
    /// </summary>
    public EffectContainer GetEffectContainerForBuff(Buff buff)
    {
        return buffs[buff];
    }

    #region Arrows
    // ReSharper disable once InconsistentNaming
    [NonSerialized] private List<GameObject> _arrows = new List<GameObject>();
    /// <summary>
    /// Cap on arrow objects kept in the scene, set per race in Init. The arrow stack count is
    /// capped separately at 6.
    /// </summary>
    private int _maxArrowObjects = 6;

    /// <summary>
    /// Stacks and the applied event only grow up to 6 arrows, while the object list keeps growing
    /// up to the cap. Iron arrows also stop forward movement and apply 5s Bleeding and Pinned from
    /// the arrow's source. Past the cap, the oldest arrow object is retired first.
    /// </summary>
    public void AddArrow(GameObject arrow)
    {
        if (debuffs[Debuff.Arrow].numStacks < 6)
        {
            debuffs[Debuff.Arrow].numStacks += 1;
            OnDebuffApplied?.Invoke(this, new DebuffEventArgs { debuff = Debuff.Arrow, effect = debuffs[Debuff.Arrow]});
        }
        
        _arrows.Add(arrow);
        ArrowBehaviour arrowBehaviour = arrow.GetComponent<ArrowBehaviour>();
        if (arrowBehaviour.projectileType == Projectile.ProjectileType.IronArrow)
        {
            _dwarfCombat.StopForwardMovement();
            ApplyDebuff(Debuff.Bleeding, 5f, arrowBehaviour.combatOrigin);
            ApplyDebuff(Debuff.Pinned, 5f, arrowBehaviour.combatOrigin);            
        }        


        if (_arrows.Count > _maxArrowObjects)
        {
            _arrows[0].GetComponent<ArrowBehaviour>().DestroyGracefully();
            _arrows.RemoveAt(0);
        }
    }

    /// <summary>
    /// Drops one stack and the oldest arrow object independently. Either can still be removed when
    /// the other is already at zero.
    /// </summary>
    public void RemoveArrow()
    {
        if (debuffs[Debuff.Arrow].numStacks > 0)
        {
            debuffs[Debuff.Arrow].numStacks -= 1;
            OnDebuffRemoved?.Invoke(this, new DebuffEventArgs { debuff = Debuff.Arrow, effect = debuffs[Debuff.Arrow]});
        }
        
        if (_arrows.Count > 0)
        {
            _arrows[0].GetComponent<ArrowBehaviour>().DestroyGracefully();
            _arrows.RemoveAt(0);
        }
    }

    /// <summary>
    /// Fires OnDebuffRemoved even when no arrows were held.
    /// </summary>
    public void RemoveAllArrows()
    {
        if (_arrows.Count > 0)
        {
            foreach (var arrow in _arrows)
            {
                arrow.GetComponent<ArrowBehaviour>().DestroyGracefully();            
            }
            _arrows.Clear();
        }
        
        debuffs[Debuff.Arrow].numStacks = 0;
        OnDebuffRemoved?.Invoke(this, new DebuffEventArgs { debuff = Debuff.Arrow, effect = debuffs[Debuff.Arrow]});
    }

    /// <summary>
    /// Returns the stack count, capped at 6, not the number of arrow objects in the scene.
    /// </summary>
    public int GetArrowCount()
    {
        return debuffs[Debuff.Arrow].numStacks;
    }
    #endregion
}

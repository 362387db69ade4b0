/*
 * Turns one incoming attack into health loss for the owning combatant. ReceiveDamage copies the
 * attack, adjusts crit chance and defense flags from ultimates, runes and debuffs, and rolls
 * crits. It then handles block, dodge, immunity and sacrifice, works out a clamped resistance and
 * applies impact. After that it runs damage-converting items, retaliation and status application,
 * then scales damage by resistance and DamageAdjustmentsFromStatus. After reduceHealth it credits
 * the damage to the attacker's battle stats and logs it. Crystal stacks, the Oaken Log and Void
 * Slash pools and the Piercing Arrow dampening carry state from hit to hit.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Each instance is bound to one DwarfCombat; the stats, combat stats and status handler are read
/// from it once, in the constructor, and used for every later hit.
/// </summary>
public class DamageHandler
{
    /// <summary>
    /// Created only for Dwarf-race owners and null otherwise, which is why LogDamage is called with
    /// the null-conditional operator; a Boar victim passes the logging race check but has no
    /// logger.
    /// </summary>
    public DamageLogger logger;
    private DwarfCombat _dwarfCombat;
    private DwarfStats _dwarfStats;
    private CombatStats _combatStats;
    private StatusHandler _statusHandler;
    /// <summary>
    /// Counts non-physical, non-DoT hits while the holy crystal stat is above zero; at exactly 5
    /// the explosion fires and the count returns to 0.
    /// </summary>
    private int _holyCrystalStacks;
    /// <summary>
    /// Same five-hit counter for the dark crystal, advanced only by non-physical hits whose source
    /// is not "DoT".
    /// </summary>
    private int _darkCrystalStacks;
    /// <summary>
    /// Set to 25% of current max health at the moment the fifth holy crystal stack fires, and
    /// passed to HolyCrystalExplosion.
    /// </summary>
    private float _holyCrystalAmount;
    /// <summary>
    /// Sum of the damage converted by the dark crystal since the last explosion; handed to
    /// DarkCrystalExplosion on the fifth stack and then reset to 0.
    /// </summary>
    private float _darkCrystalAmount;
    /// <summary>
    /// Running total of the Oaken Log share of damage; once it reaches current max health,
    /// battle-start effects replay and the total resets.
    /// </summary>
    private float _oakenLogAmount;
    /// <summary>
    /// Non-physical damage swallowed while the Void Slash timer is active; it grows across hits
    /// until UseVoidSlashAmount drains it.
    /// </summary>
    private float _voidSlashAmount;

    /// <summary>
    /// Only Piercing Arrow hits touch this factor: each one during a push-back multiplies it by 4
    /// before dividing, so three such hits in a row are divided by 4, 16 and 64. A Piercing Arrow
    /// hit outside push-back resets it to 1.
    /// </summary>
    private float _impactDampening = 1;

    /// <summary>
    /// Needs dwarfCombat's dwarfStats, combatStats and statusHandler to be set already, because the
    /// race check below dereferences dwarfStats.
    /// </summary>
    public DamageHandler(DwarfCombat dwarfCombat)
    {
        _dwarfCombat = dwarfCombat;
        _dwarfStats = dwarfCombat.dwarfStats;
        _combatStats = dwarfCombat.combatStats;
        _statusHandler = dwarfCombat.statusHandler;
        _holyCrystalStacks = 0;
        _holyCrystalAmount = 0;
        _darkCrystalStacks = 0;
        _darkCrystalAmount = 0;
        _oakenLogAmount = 0;
        _voidSlashAmount = 0;
        if(_dwarfStats.race == Race.Dwarf)
        {
            logger = new DamageLogger();
        }
    }

    /// <summary>
    /// isMeleeAttack only decides whether thorns fire without the thornward roll. The returned
    /// report keeps its initial state when the hit ends up at zero damage.
    /// </summary>
    public DamageReport ReceiveDamage(DamageAndEffectContainer attackEffectsOrig, bool isMeleeAttack = false)
    {
        // All later edits (added debuffs, isExecute, relabelled info and source) go to this copy;
        // attackEffectsOrig is used again only for the basic-attack rune effects.
        DamageAndEffectContainer attackEffects = new(attackEffectsOrig);
        DamageReport damageReport = new DamageReport();
        // These locals take the attack's base values and are changed step by step, so the
        // container's own dmg, crit chance and flags stay as they arrived.
        DwarfStats attackerStats = attackEffects.attacker.dwarfStats;
        float damage = attackEffects.dmg;
        bool isCrit = false;
        bool isDodgeable = attackEffects.isDodgeable;
        bool isBlockable = attackEffects.isBlockable;
        Vector2 impactForce = new Vector2(attackEffects.impactForce.x, attackEffects.impactForce.y);
        // Captured before any change to health, so the Sharp execute check further down looks at
        // health as it was when the hit arrived.
        float healthPercAtStart = _combatStats.GetHealthPerc();
        float critChance = attackEffects.critChance;

        // An else-if chain: an attack gets at most one of these four adjustments, the first whose
        // condition matches.
        if(attackEffects.ultimate == "Piercing Arrow")
        {
            if(_dwarfCombat.IsBeingPushedBack())
            {
                _impactDampening *= 4;
                impactForce /= _impactDampening;
            }
            else
            {
                _impactDampening = 1;
            }
        }
        else if(attackEffects.ultimate == "Kugelblitz" && _statusHandler.HasDebuff(StatusHandler.Debuff.Shocked))
        {
            // Kugelblitz on a Shocked target doubles crit chance, for example 0.3 to 0.6; values
            // above 1 feed the overcrit loop below.
            critChance *= 2;
        }
        else if(attackerStats.isUnarmed && _statusHandler.HasDebuff(StatusHandler.Debuff.Fractured) && attackEffects.attacker.teamManager.persistentEffects.HasSpecialRune("Iron Fists"))
        {
            critChance *= 2;
        }
        else if(attackEffects.attacker.dwarfStats.itemSet == "Demon Hunter Set" && 
                attackEffects.ultimate == "Chakram Throw" && 
                _dwarfStats.GetCurrentMana() <= 10)
        {
            // Demon Hunter Chakram Throw against a target with 10 mana or less forces a certain
            // poison: a new entry gets chance 1 and the standard duration, and an existing entry
            // has its chance raised to 1 while keeping its duration.
            if(!attackEffects.debuffs.ContainsKey(StatusHandler.Debuff.Poisoned))
                {
                    attackEffects.debuffs.Add(StatusHandler.Debuff.Poisoned, new List<float>(){1,StatusHandler.DebuffStandardDuration[StatusHandler.Debuff.Poisoned]});
                }
                else
                {
                    attackEffects.debuffs[StatusHandler.Debuff.Poisoned][0] = 1;
                }
        }

        // A decimating attacker deals ten times the damage, and the hit can be neither dodged nor
        // blocked.
        if(attackEffects.attacker.combatStats.CanDecimate())
        {
            damage *= 10;
            isDodgeable = false;
            isBlockable = false;
        }

        // Reflected damage (Vengeance and Thorns from this class) can't be blocked or dodged, so
        // retaliation always reaches the attacker's later steps.
        if(attackEffects.source == "Reflected")
        {
            isDodgeable = false;
            isBlockable = false;
        }

        if(_statusHandler.HasDebuff(StatusHandler.Debuff.Frozen))
        {
            isDodgeable = false;
            isBlockable = false;
            // The rune value is in percentage points, so 20 adds 0.2 to crit chance against a
            // Frozen target.
            float critIncreaseNeeded = attackEffects.attacker.teamManager.persistentEffects.GetRuneStat(GlobalRuneStat.shatteringIceBonus);
            if(critIncreaseNeeded > 0)
            {
                critChance += critIncreaseNeeded/100;
            }
        }

        //crits
        if(attackEffects.canCrit)
        {
            // Random.value lies in [0,1], so a crit chance of 1 or more always crits.
            if(Random.value < critChance)
            {
                isCrit = true;
            }
            float overcritChance = attackEffects.attacker.teamManager.persistentEffects.GetRuneStat(GlobalRuneStat.overcritValue);

            // Each pass of the loop rolls against the chance above 1, scales the extra damage by
            // overcritChance percent, adds it, and lowers the chance by 1. Example: damage 100,
            // crit chance 2.5 and overcrit 50: the first pass is certain (chance 1.5) and gives
            // 150, the second has a 0.5 chance and adds 25 for 175, and then the chance is below
            // zero.
            if(overcritChance > 0 && critChance > 1)
            {
                float additionalDamage = damage;
                while(Random.value < critChance - 1)
                {
                    additionalDamage *= overcritChance/100;
                    damage += additionalDamage;
                    critChance -= 1;
                }
            }
        }

        // Hits with zero damage skip every on-hit trigger in this block, including block, dodge,
        // immunity and sacrifice.
        if (damage > 0)
        {
            if(attackEffects.damageType == DamageType.Thunder && _dwarfCombat.artifactController.CheckArtifacts("Ring of Thunder", _dwarfStats))
            {
                _dwarfCombat.RestoreMana(_dwarfStats.manaRestoreOnThunder);
            }
            if(attackEffects.damageType == DamageType.Holy)
            {
                // The stat is a percentage. Hits whose source is "Holy Explosion" are excluded, so
                // an explosion's own holy damage can't start another one.
                if(attackerStats.GetSecondaryStatValue(SecondaryStat.chanceToHolyExplosion) > 0 && 
                    attackEffects.source != "Holy Explosion" && 
                    Random.Range(0f,1f) < attackerStats.GetSecondaryStatValue(SecondaryStat.chanceToHolyExplosion)/100)
                {
                    _dwarfCombat.specialCombat.HolyExplosion(attackEffects.attacker);
                }

                // A flat 10% roll gates the attempt; the formation scaling is then passed to
                // ApplyDebuff as the fracture quantity.
                if(attackerStats.formations.ContainsKey(ClanHelpers.Formation.HolyAlliance) && Random.value < 0.1f)
                {
                    float fractureChance = ClanHelpers.GetScalingNumberForFormation(ClanHelpers.Formation.HolyAlliance, attackerStats.formations[ClanHelpers.Formation.HolyAlliance]);
                    _statusHandler.ApplyDebuff(StatusHandler.Debuff.Fractured, StatusHandler.DebuffStandardDuration[StatusHandler.Debuff.Fractured], attackEffects.attacker, 1, fractureChance);
                }
            }
            // chanceToWeb is compared directly with Random.value, so it is a 0 to 1 fraction,
            // unlike the percentage secondary stats. It needs an ultimate or a basic attack, and
            // the web gets the damage as it stands before block or dodge.
            if(attackerStats.chanceToWeb > 0)
            {
                if(attackEffects.ultimate != "None" || attackEffects.source == "BasicAttack")
                {
                    if(Random.value < attackerStats.chanceToWeb)
                    {
                        _dwarfCombat.specialCombat.CreateWeb(attackEffects.attacker, damage);
                    }
                }
            }
            //only if it should be blocked or dodged
            if(!attackEffects.isExecute && attackEffects.source != "Sacrifice") 
            {
                if(isBlockable)
                {
                    // An active Leap of Faith turns every blockable hit into a block.
                    if(Random.Range(0f,1f) < _dwarfStats.getBlockChance() || _dwarfCombat.isUltimateActive("Leap of Faith"))
                    {
                        //REFLECTION STUFF
                        if(_dwarfStats.GetSecondaryStatValue(SecondaryStat.reflectBlockedDamage) > 0)
                        {
                            // Reflects a percentage of the damage before it is zeroed: 200 blocked
                            // with a stat of 25 sends 50 back. Its "Reflected" source makes it
                            // unblockable and undodgeable for the attacker and keeps it from
                            // triggering thorns.
                            float reflectedDamage = damage * _dwarfStats.GetSecondaryStatValue(SecondaryStat.reflectBlockedDamage)/100;
                            DamageAndEffectContainer vengeanceEffectContainer = new DamageAndEffectContainer(_dwarfCombat, reflectedDamage);
                            vengeanceEffectContainer.impactForce = Vector2.zero;
                            vengeanceEffectContainer.source = "Reflected";
                            vengeanceEffectContainer.ultimate = "None";
                            vengeanceEffectContainer.info = "Vengeance";
                            attackEffects.attacker.ReceiveDamage(vengeanceEffectContainer,true,false,false);
                        }
                        // Recorded before damage is set to 0; a blocked hit then goes on with half
                        // its impact.
                        _combatStats.battleStats.defenseBlocked += damage;
                        _dwarfCombat.BlockEffects(damage);
                        damage = 0;
                        if(_dwarfStats.profession == Profession.Paladin) 
                        {
                            _dwarfCombat.HolyBlock();
                        }
                        impactForce /= 2;
                    }
                }
                // This runs even after a successful block; damage is already 0 then, so a dodge
                // here adds nothing to defenseDodged.
                if(isDodgeable)
                {
                    float dodgeChance = _combatStats.GetDodgeChance();
                    if(_statusHandler.HasDebuff(StatusHandler.Debuff.Pinned))
                    {
                        // Pinned cuts dodge chance by 30%, for example 0.4 to 0.28.
                        dodgeChance *= 0.7f;
                    }
                    // Dancing Dagger guarantees the dodge while the ultimate or its timer is
                    // active.
                    if(Random.Range(0f,1f) < dodgeChance || _dwarfCombat.isUltimateActive("Dancing Dagger") || _dwarfCombat.isUltimateTimerActive("Dancing Dagger"))
                    {
                        _combatStats.battleStats.defenseDodged += damage;
                        _dwarfCombat.DodgeEffects(damage);
                        damage = 0;
                    }
                }
                if(_statusHandler.HasBuff(StatusHandler.Buff.Immune))
                {
                    _dwarfCombat.ImmuneEffects();
                    damage = 0;
                }
                // The copy is relabelled "Sacrifice" before it is handed to the status handler, so
                // any later pass through this method skips this defense block; the sacrificing
                // combatant takes none of it.
                if(_statusHandler.HasBuff(StatusHandler.Buff.Sacrifice))
                {
                    DamageAndEffectContainer sacrificeDamage = new DamageAndEffectContainer(attackEffects);
                    sacrificeDamage.source = "Sacrifice";
                    _statusHandler.RedirectAttackToSacrifice(sacrificeDamage);
                    _dwarfCombat.SacrificeEffects();
                    damage = 0;
                }
            }
        }

        // Crit effects run even when the hit was blocked or dodged: the debuff procs still happen,
        // and the multiplier leaves 0 at 0.
        if (isCrit)
        {
            // The Razorblade Ring proc is a flat 10% roll on a crit, and only for attackers
            // holding the artifact.
            if(Random.value < 0.1 && attackEffects.attacker.artifactController.CheckArtifacts("Razorblade Ring", attackEffects.attacker.dwarfStats))
            {
                _statusHandler.ApplyDebuff(StatusHandler.Debuff.Fractured, StatusHandler.DebuffStandardDuration[StatusHandler.Debuff.Fractured], attackEffects.attacker, 1, 0.25f);
            }
            if(attackEffects.damageType == DamageType.Ice)
            {
                float absoluteZeroDamageIncrease = attackEffects.attacker.teamManager.persistentEffects.GetRuneStat(GlobalRuneStat.absoluteZeroBonus);
                if(absoluteZeroDamageIncrease > 0)
                {
                    // Absolute Zero adds its percentage before the crit multiplier: 100 with a
                    // bonus of 30 becomes 130, which is then multiplied by crit damage.
                    damage += damage * absoluteZeroDamageIncrease/100;
                    _statusHandler.ApplyDebuff(StatusHandler.Debuff.Chilled, StatusHandler.DebuffStandardDuration[StatusHandler.Debuff.Chilled], attackEffects.attacker, 1, 0);
                }
            }
            // The crit multiplier applies to damage that already includes any overcrit and
            // Absolute Zero additions.
            damage *= attackerStats.getCritDamage();
            impactForce *= 1.2f;
        }

        if(attackEffects.attacker.artifactController.HasArtifact("Marching Rations") && attackEffects.attacker.statusHandler.HasBuff(StatusHandler.Buff.Inspire))
        {
            impactForce *= 1.5f;
        }

        // The impact reduction applies to every hit; the damage halving applies only to non-true
        // damage, and the removed half is what goes into defenseReduction.
        if(_dwarfCombat.isUltimateTimerActive("Shieldwall")) //reduce damage taken by 50% and make attacks stagger resistant
        {
            impactForce /= 4;
            if(!attackEffects.isTrueDamage)
            {
                damage /= 2;
                _combatStats.battleStats.defenseReduction += damage;
            }
        }

        // Resistance is in percentage points for the hit's damage type; buffs, penetration and
        // debuffs below change it before it is clamped.
        float resistance = _dwarfStats.resistances[attackEffects.damageType];
        if(_statusHandler.HasBuff(StatusHandler.Buff.ResistAllUp))
        {
            resistance += _statusHandler.buffs[StatusHandler.Buff.ResistAllUp].quantity;
        }

        if(attackEffects.damageType == DamageType.Physical)
        {
            if(_statusHandler.HasBuff(StatusHandler.Buff.LastStand))
            {
                resistance += 25;
            }
            // Armor penetration is a percentage capped at 100%: resistance 40 with 25 penetration
            // gives 30.
            float armorPen = Mathf.Min(1, attackerStats.GetSecondaryStatValue(SecondaryStat.armorPenetration)/100);
            resistance *= (1 - armorPen);

            // Black Hole sets physical resistance to 90, overriding Last Stand and armor
            // penetration.
            if(_dwarfCombat.isUltimateTimerActive("Black Hole"))
            {
                resistance = 90;
            }
        }
        else
        {
            // Poison ignores magic penetration. The other non-physical types combine the
            // attacker's percentage stat with the container's fractional value, capped at 1.
            if(attackEffects.damageType != DamageType.Poison)
            {
                float magicPen = Mathf.Min(1, (attackerStats.GetSecondaryStatValue(SecondaryStat.magicPenetration) / 100) + attackEffects.magicPenetration);
                resistance *= (1 - magicPen);
            }
        }

        if(_statusHandler.HasDebuff(StatusHandler.Debuff.Fractured))
        {
            // Fractured's quantity is a fraction: 0.25 turns a resistance of 40 into 30.
            resistance *= (1-_statusHandler.debuffs[StatusHandler.Debuff.Fractured].quantity);
        }

        float chilledResistRemoval = attackEffects.attacker.teamManager.persistentEffects.GetRuneStat(GlobalRuneStat.chilledResistShred);
        if(chilledResistRemoval > 0 && _statusHandler.HasDebuff(StatusHandler.Debuff.Chilled))
        {
            // Shred scales with Chilled stacks: a rune value of 10 with 3 stacks multiplies
            // resistance by 0.7. Results below zero are handled by the clamp that follows.
            resistance *= (1 - (chilledResistRemoval/100)*_statusHandler.debuffs[StatusHandler.Debuff.Chilled].numStacks);
        }

        // Clamped to 0..95. This same value then scales impact, feeds the status resist rolls, and
        // reduces damage near the end.
        resistance = Mathf.Min(Mathf.Max(0, resistance),95);
        // Resistance 60 leaves 40% of the impact force.
        impactForce *= (1 - resistance/100);

        //impact force regardless, because we still want uppercuts
        _dwarfCombat.ApplyImpact(impactForce);

        // Blocked, dodged, immune or sacrificed hits stop here after impact is applied. The report
        // goes back unchanged, and no status effects, thorns or lifesteal happen.
        if(damage == 0)
        {
            return damageReport;
        }

        //bleh certain ultimates are true damage
        if(!attackEffects.isExecute && !attackEffects.isTrueDamage)
        {
            if(_dwarfStats.oakenLog > 0)
            {
                // Oaken Log does not reduce the hit; it only builds up its pool. Its rate drops 5
                // points for each wave trigger beyond the first, with a floor of 10%: a stat of 30
                // with 3 triggers gives 20%.
                int artifactTriggersPerWave = _dwarfCombat.artifactController.GetArtifactTriggersPerWave("Oaken Log") - 1;
                float percReduction = Mathf.Max(10, _dwarfStats.oakenLog - (artifactTriggersPerWave * 5));
                percReduction /= 100;
                _oakenLogAmount += damage * percReduction;
                if(_oakenLogAmount >= _combatStats.GetCurrentMaxHealth()*1)
                {
                    _dwarfCombat.OnBattleStartEffects();
                    _oakenLogAmount = 0;
                }
            }

            if(attackEffects.damageType != DamageType.Physical)
            {
                if(_dwarfStats.darkCrystal > 0)
                {
                    // DoT ticks still convert damage to the crystal but don't advance its stack
                    // count.
                    if(attackEffects.source != "DoT")
                    {
                        _darkCrystalStacks++;
                    }
                    // A dark crystal of 20 on a 100 hit moves 20 into the explosion pool and
                    // leaves 80.
                    float manaAmnt = damage * _dwarfStats.darkCrystal/100;
                    _darkCrystalAmount += manaAmnt;
                    damage -= manaAmnt;
                    if(_darkCrystalStacks == 5)
                    {
                        _dwarfCombat.specialCombat.DarkCrystalExplosion(_darkCrystalAmount);
                        _darkCrystalStacks = 0;
                        _darkCrystalAmount = 0;
                    }
                }
                if(_dwarfStats.holyCrystal > 0)
                {
                    if(attackEffects.source != "DoT")
                    {
                        _holyCrystalStacks++;
                    }
                    // Holy crystal takes its share from what is left after the dark crystal; that
                    // share is removed from damage but not stored. The explosion is sized from max
                    // health instead.
                    float healAmnt = damage * _dwarfStats.holyCrystal/100;
                    damage -= healAmnt;
                    if(_holyCrystalStacks == 5)
                    {
                        _holyCrystalAmount = _combatStats.GetCurrentMaxHealth() * .25f;
                        _dwarfCombat.specialCombat.HolyCrystalExplosion(_holyCrystalAmount);
                        _holyCrystalStacks = 0;
                    }
                }

                // Void Slash swallows all remaining non-physical damage into its pool and shows it
                // as a block.
                if(_dwarfCombat.isUltimateTimerActive("Void Slash"))
                {
                    _voidSlashAmount += damage;
                    _dwarfCombat.BlockEffects(damage);
                    damage = 0;
                }
            }
        }

        // Alcoholic heals 20% of max health on a 10% roll; the 5-second Drunk buff stops it from
        // firing again until the buff ends. This happens even if Void Slash has just zeroed the
        // hit.
        if(_dwarfStats.specialItems.Contains("Alcoholic"))
        {
            if(!_statusHandler.HasBuff(StatusHandler.Buff.Drunk) && Random.value < 0.1f)
            {
                _dwarfCombat.BeerEffects();
                float healAmnt = _combatStats.GetCurrentMaxHealth() * 0.2f;
                _dwarfCombat.ReceiveHealing(healAmnt,false,_dwarfCombat,"Regeneration");
                _statusHandler.ApplyBuff(StatusHandler.Buff.Drunk, 5, _dwarfCombat, 0);
            }
        }
        if(attackEffects.source != "DoT")
        {
            // Reflected hits never cause thorns, so two thorn holders can't bounce damage back and
            // forth.
            if(_dwarfStats.GetSecondaryStatValue(SecondaryStat.thornDamage) > 0 && attackEffects.source != "Reflected")
            {
                bool addThorns = false;
                if(isMeleeAttack)
                {
                    addThorns = true;
                }
                else
                {
                    // Ranged hits cause thorns only on a thornward roll, a percentage; a success
                    // also grants a 10-second shield equal to the thorn percentage of max health.
                    float thornwardChance = _dwarfCombat.teamManager.persistentEffects.GetRuneStat(GlobalRuneStat.thornwardChance);
                    if(thornwardChance > 0 && Random.value < thornwardChance/100)
                    {
                        addThorns = true;
                        float shieldValue = _combatStats.GetCurrentMaxHealth() * _dwarfStats.GetSecondaryStatValue(SecondaryStat.thornDamage) / 100;
                        _statusHandler.ApplyBuff(StatusHandler.Buff.Shield, 10f, _dwarfCombat, shieldValue);
                    }
                }

                if(addThorns)
                {
                    // Thorns scale with the defender's own max health and damage multiplier: max
                    // health 1000, thorns 5 and multiplier 1.2 give 60.
                    float reflectedDamage = _combatStats.GetCurrentMaxHealth() * _dwarfStats.GetSecondaryStatValue(SecondaryStat.thornDamage) / 100 * _combatStats.GetDamageMultiplier();
                    DamageAndEffectContainer reflectedDamageContainer = new DamageAndEffectContainer(_dwarfCombat, reflectedDamage);
                    reflectedDamageContainer.impactForce = Vector2.zero;
                    reflectedDamageContainer.source = "Reflected";
                    reflectedDamageContainer.info = "Thorns";
                    reflectedDamageContainer.ultimate = "None";
                    if(_dwarfStats.chanceToBleedOnReflect > 0)
                    {
                        // chanceToBleedOnReflect goes in as the bleed chance as it stands, with
                        // the standard bleeding duration.
                        reflectedDamageContainer.debuffs.Add(StatusHandler.Debuff.Bleeding,new List<float>(){_dwarfStats.chanceToBleedOnReflect, StatusHandler.DebuffStandardDuration[StatusHandler.Debuff.Bleeding]});
                    }
                    attackEffects.attacker.ReceiveDamage(reflectedDamageContainer,true,false,false);
                }
            }
            //shouldn't be any damage types that need random resistances since this happens before
            AddStatusEffects(attackEffects, resistance);

            if(attackerStats.race == Race.Spider && attackEffects.source == "BasicAttack")
            {
                _dwarfCombat.specialCombat.PoisonFang(attackEffects);
            }
            else if(attackerStats.race == Race.Demon)
            {
                // Two independent 25% rolls: one strips a random buff from the target, the other
                // fractures it with quantity 0.5.
                if(Random.value < 0.25f)
                {
                    _dwarfCombat.statusHandler.RemoveRandomBuff();
                }
                if(Random.value < 0.25f)
                {
                    _dwarfCombat.statusHandler.ApplyDebuff(StatusHandler.Debuff.Fractured, StatusHandler.DebuffStandardDuration[StatusHandler.Debuff.Fractured], attackEffects.attacker, 1, 0.5f);
                }
            }
        }

        // Sharp turns a crit into an execute when the target had under 10% health when the hit
        // arrived.
        if(healthPercAtStart < 0.1f)
        {
            if(isCrit)
            {
                if(attackerStats.specialItems.Contains("Sharp"))
                {
                    attackEffects.isExecute = true;
                }
            }
        }

        if(!attackEffects.isExecute)
        {
            if(!attackEffects.isTrueDamage)
            {
                // Example: 200 damage at resistance 50 gives 100; a damage reduction of 20 gives
                // 80. Flat reduction is capped at 95%.
                damage *= (1 - resistance/100);
                float flatDamageReduction = _dwarfStats.GetSecondaryStatValue(SecondaryStat.damageReduction)/100;
                damage *= (1 - Mathf.Min(0.95f,flatDamageReduction));

                if(_statusHandler.HasDebuff(StatusHandler.Debuff.Frozen))
                {
                    damage *= 0.75f;
                }

                if(_dwarfStats.specialItems.Contains("Heart of Darkness"))
                {
                    // Heart of Darkness cuts damage by half the missing health fraction: at 40%
                    // health the factor is 1 - 0.6*0.5 = 0.7.
                    damage *= (1 - ((1- _combatStats.GetHealthPerc())*.5f));
                }
            }

            // Read before DamageAdjustmentsFromStatus, which can clear all debuffs through Doom.
            bool wasBurning = _statusHandler.HasDebuff(StatusHandler.Debuff.Burning);
            // Besides the multiplier, this may set isExecute on attackEffects, which the execute
            // step further down reads.
            float statusBasedMultiplier = DamageAdjustmentsFromStatus(attackEffects);
            if(attackerStats.formations.ContainsKey(ClanHelpers.Formation.BludgeonCompany))
            {
                float scaling = ClanHelpers.GetScalingNumberForFormation(ClanHelpers.Formation.BludgeonCompany, attackerStats.formations[ClanHelpers.Formation.BludgeonCompany]);
                // Bludgeon Company adds scaling * missing health * 20: scaling 0.01 at 50% health
                // adds 0.1.
                statusBasedMultiplier += scaling * (1 - _dwarfCombat.combatStats.GetHealthPerc()) * 20;
            }
            if(wasBurning && attackEffects.damageType == DamageType.Fire && attackerStats.formations.ContainsKey(ClanHelpers.Formation.SquiresOfFires))
            {
                // Squires of Fires is subtracted for fire hits on Burning targets, which offsets the same bonus that
                // DamageAdjustmentsFromStatus adds against Burning targets.
                statusBasedMultiplier -= ClanHelpers.GetScalingNumberForFormation(ClanHelpers.Formation.SquiresOfFires, attackerStats.formations[ClanHelpers.Formation.SquiresOfFires]);
            }

            damage *= statusBasedMultiplier;

            //limit damage
            if(_dwarfStats.heartOfIron > 0)
            {
                // heartOfIron is the percentage of max health that one hit may take: 20 with 1000
                // max health caps the hit at 200.
                float maxDamage = (_dwarfStats.heartOfIron/100)*_combatStats.GetCurrentMaxHealth();
                if(damage > maxDamage)
                {
                    damage = maxDamage;
                    _dwarfCombat.artifactController.CheckArtifacts("Heart of Iron", _dwarfStats);
                }
            }
            else if(_dwarfStats.GetSecondaryStatValue(SecondaryStat.shieldOnSpawn) > 0)
            {
                // Without Heart of Iron, shieldOnSpawn caps one hit at 99% of max health.
                float maxDamage = 0.99f * _combatStats.GetCurrentMaxHealth();
                if(damage > maxDamage)
                {
                    damage = maxDamage;
                }
            }

            //damage to shield
            if(_statusHandler.HasBuff(StatusHandler.Buff.Shield))
            {
                // The shield absorbs what it can and returns the part that goes through to health.
                damage = _statusHandler.ApplyDamageToShield(damage);
            }

            // The three lethal-hit saves are tried in order, and the first that succeeds cancels
            // the damage: Mug of Everlasting Bock, then the team's killing-blow signal, then a 50%
            // Fast Reflexes dodge.
            if(_dwarfStats.wouldKill(damage))
            {
                if(_dwarfCombat.artifactController.CheckArtifacts("Mug of Everlasting Bock", _dwarfStats))
                {
                    _dwarfCombat.BeerEffects();
                    float healAmnt = _combatStats.GetCurrentMaxHealth() * _dwarfStats.bockBeerHealPerc;
                    _dwarfCombat.ReceiveHealing(healAmnt, false, _dwarfCombat, "Regeneration");
                    _statusHandler.ApplyBuff(StatusHandler.Buff.Drunk, 10, _dwarfCombat, 0);
                    damage = 0;
                }
                else if(_dwarfCombat.teamManager.SignalPotentialKillingBlow(_dwarfCombat))
                {
                    damage = 0;
                }
                else if(_dwarfStats.specialItems.Contains("Fast Reflexes") && Random.value < 0.5f)
                {
                    _dwarfCombat.DodgeEffects(damage);
                    damage = 0;
                }
            }
        }

        // Lifesteal is a percentage turned into a fraction. Bloodseeker adds 0.5, plus another 0.5
        // against Bleeding, and always heals; other attacks heal only against Bleeding targets.
        // Both use damage before the execute replacement below.
        float lifesteal = attackEffects.attacker.dwarfStats.GetSecondaryStatValue(SecondaryStat.lifeSteal)/100;
        if(attackEffects.ultimate == "Bloodseeker")
        {
            lifesteal += 0.5f;
            if (_statusHandler.HasDebuff(StatusHandler.Debuff.Bleeding))
            {
                lifesteal += 0.5f;
            }
            attackEffects.attacker.ReceiveHealing(damage * lifesteal,false,attackEffects.attacker,"lifeSteal");
        }
        else if (_statusHandler.HasDebuff(StatusHandler.Debuff.Bleeding) && lifesteal > 0)
        {
            attackEffects.attacker.ReceiveHealing(damage * lifesteal,false,attackEffects.attacker,"lifeSteal");
        }

        if(attackerStats.itemSet == "Centurion Set")
        {
            // Centurion Set heals allies based on the damage left before any execute replacement.
            attackEffects.attacker.HealAlliesInArea(damage,0.5f,"Centurion Set");
        }

        if(attackEffects.isExecute)
        {
            // An execute deals current health plus 10 whatever came before. Because it is
            // relabelled with no ultimate and source "Execute", the stats below book it under
            // damageOther.
            damage = _dwarfStats.getCurrentHealth() + 10;
            attackEffects.info = "Execute";
            attackEffects.ultimate = "None";
            attackEffects.source = "Execute";
        }

        //should return true if it gets too injured
        (bool gotKilled, float damageTaken) = _dwarfStats.reduceHealth(damage);
        _combatStats.battleStats.defenseTaken += damageTaken;

        string sourceString = attackEffects.source;
        // Extra damage-source tracking on the attacker applies only to Dwarf or Boar attackers.
        bool isDwarfOrBoarAttacker = attackEffects.attacker.dwarfStats.race == Race.Dwarf || attackEffects.attacker.dwarfStats.race == Race.Boar;
        // Ultimate damage is booked under the ultimate and names the log entry; the source switch
        // is used only when there is no ultimate.
        if(attackEffects.ultimate != "None")
        {
            attackEffects.attacker.combatStats.battleStats.damageUltimate += damageTaken;
            sourceString = attackEffects.ultimate;
        }
        else
        {
            switch(attackEffects.source)
            {
                case "Reflected":
                    attackEffects.attacker.combatStats.battleStats.damageReflected += damageTaken;
                    if(isDwarfOrBoarAttacker)
                    {
                        attackEffects.attacker.combatStats.battleStats.AddAdditionalDamageSource(attackEffects.info, damageTaken);
                    }
                    break;
                case "DoT":
                    attackEffects.attacker.combatStats.battleStats.damageDoT += damageTaken;
                    if(isDwarfOrBoarAttacker)
                    {
                        attackEffects.attacker.combatStats.battleStats.AddAdditionalDamageSource(attackEffects.info, damageTaken);
                    }
                    break;
                case "Battlerune":
                    attackEffects.attacker.combatStats.battleStats.damageBattlerune += damageTaken;
                    break;
                case "BasicAttack":
                    attackEffects.attacker.combatStats.battleStats.damageAutoAttack += damageTaken;
                    // The rune's basic-attack extras get the original container, not the edited
                    // copy.
                    attackEffects.attacker.teamManager.persistentEffects.ExtraEffectsForBasicAttacks(attackEffectsOrig, _dwarfCombat);
                    break;
                default:
                    attackEffects.attacker.combatStats.battleStats.damageOther += damageTaken;
                    if(isDwarfOrBoarAttacker)
                    {
                        attackEffects.attacker.combatStats.battleStats.AddAdditionalDamageSource(attackEffects.info, damageTaken);
                    }
                    break;
            }
        }

        if(attackEffects.attacker.dwarfStats.race == Race.Dragon)
        {
            // Assumes that any attacker of the Dragon race is a DragonCombat. The three switches
            // are independent, so one hit can add to a source total and, through its ultimate,
            // also to ultimateDamage.
            DragonCombat attacker = (DragonCombat)attackEffects.attacker;
            switch(attackEffects.source)
            {
                case "Meteor":
                    attacker.curseOfTheDragonDamage += damageTaken;
                    attackEffects.info = "dragoncurse";
                    break;
                case "Tornado":
                    attacker.dragonStormDamage += damageTaken;
                    attackEffects.info = "dragonstorm";
                    break;
                case "StormBite":
                    attacker.stormBiteDamage += damageTaken;
                    attackEffects.info = "stormbite";
                    break;
            }
            // Reads info after the source switch has possibly overwritten it; the info set here
            // also names the log entry below.
            switch(attackEffects.info)
            {
                case "Frostbringer Ring":
                    attacker.frozenTombDamage += damageTaken;
                    attackEffects.info = "frozentomb";
                    break;
                case "Stormbringer Ring":
                    attacker.manaBurnDamage += damageTaken;
                    attackEffects.info = "manaburn";
                    break;
            }
            switch(attackEffects.ultimate)
            {
                case "Eruption":
                case "Avalanche":
                case "Thunderstorm":
                    attacker.ultimateDamage += damageTaken;
                    break;
            }
        }
        else if(attackEffects.attacker.dwarfStats.race == Race.Spider)
        {
            // Assumes a Spider-race attacker is a SpiderCombat; DoT damage from spiders counts as
            // poison domain.
            SpiderCombat attacker = (SpiderCombat)attackEffects.attacker;
            switch(attackEffects.source)
            {
                case "DoT":
                    attacker.poisonDomainDamage += damageTaken;
                    break;
                case "Web":
                    attacker.arachnidDamage += damageTaken;
                    attackEffects.info = "arachnid";
                    break;
                case "BasicAttack":
                case "PoisonFang":
                    attacker.poisonFangsDamage += damageTaken;
                    break;
            }
            if(attackEffects.ultimate != "None")
            {
                attacker.ultimateDamage += damageTaken;
            }
        }
        else if(attackEffects.attacker.dwarfStats.race == Race.Demon)
        {
            // Assumes a Demon-race attacker is a DemonCombat.
            DemonCombat attacker = (DemonCombat)attackEffects.attacker;
            switch(attackEffects.source)
            {
                case "Disintegrate":
                    attacker.disintegrateDamage += damageTaken;
                    attackEffects.info = "disintegrate";
                    break;
                case "LivingFlame":
                    attacker.livingFlameDamage += damageTaken;
                    attackEffects.info = "living_flame";
                    break;
            }
            if(attackEffects.ultimate != "None")
            {
                attacker.ultimateDamage += damageTaken;
            }
        }

        // Only Dwarf or Boar victims log damage, and only when health was actually lost. Any info
        // other than "other" replaces the source or ultimate name, and the amount is rounded up.
        if(_dwarfStats.race == Race.Dwarf || _dwarfStats.race == Race.Boar)
        {
            if(damageTaken > 0)
            {
                _combatStats.battleStats.AddDefenseTakenByElement(attackEffects.damageType.ToString(),damageTaken);
                if(attackEffects.info != "other")
                {
                    sourceString = attackEffects.info;
                }
                logger?.LogDamage(new DamageLogContainer(){damageSource = sourceString, damageType = attackEffects.damageType.ToString(), damageAmount = Mathf.CeilToInt(damageTaken), timestamp = BattleManager.Instance.GetBattleDuration()});
            }
        }


        if(!gotKilled)
        {
            // Health is read again after the hit. Below 50% both threshold checks run, and they
            // run again on every later surviving hit below the threshold.
            healthPercAtStart = _combatStats.GetHealthPerc();
            if(healthPercAtStart < .5f)
            {
                CheckHalfHealthEffects();
            }
            if(healthPercAtStart < .75f)
            {
                CheckThreeQuartersHealthEffects();
            }
        }

        damageReport.gotKilled = gotKilled;
        damageReport.isCrit = isCrit;
        // Reflects every path that set isExecute: container input, Sharp, or a fatality threshold
        // in DamageAdjustmentsFromStatus.
        damageReport.gotExecuted = attackEffects.isExecute;
        damageReport.damageAmount = damageTaken;
        return damageReport;
    }

    private void CheckHalfHealthEffects()
    {
        _dwarfCombat.teamManager.SignalHalfHealth(_dwarfCombat);
    }

    private void CheckThreeQuartersHealthEffects()
    {
        // Dragon Bacon heals up to full max health and grants a 10-second ResistAllUp worth
        // dragonBacon, which later hits add to their resistance.
        if(_dwarfCombat.artifactController.CheckArtifacts("Dragon Bacon", _dwarfStats))
        {
            float heal = _combatStats.GetCurrentMaxHealth() - _dwarfStats.getCurrentHealth();
            _dwarfCombat.ReceiveHealing(heal,false,_dwarfCombat,"Regeneration");
            _statusHandler.ApplyBuff(StatusHandler.Buff.ResistAllUp, 10, _dwarfCombat, _dwarfStats.dragonBacon);
        }
    }

    /// <summary>
    /// Starts at 1, adds bonuses for each debuff on the target, then applies the multiplicative
    /// reductions, and floors the result at 0. On the way it may set isExecute on the passed
    /// container and start Frostfire, Conductor, Black Lotus or Doom.
    /// </summary>
    private float DamageAdjustmentsFromStatus(DamageAndEffectContainer attackEffects)
    {
        float damageMult = 1f;
        DwarfStats attackerStats = attackEffects.attacker.dwarfStats;
        float healthPerc = _combatStats.GetHealthPerc();
        if(_statusHandler.HasDebuff(StatusHandler.Debuff.Bleeding))
        {
            float total = attackerStats.GetSecondaryStatValue(SecondaryStat.fatalityOnBleed);
            // Fatality stats are percentages of health: with fatalityOnBleed 15, a physical hit on
            // a Bleeding target at 10% health becomes an execute and gets no bleed bonus.
            if (healthPerc < total/100 && attackEffects.damageType == DamageType.Physical)
            {
                attackEffects.isExecute = true;
            }
            else
            {
                damageMult += attackerStats.GetSecondaryStatValue(SecondaryStat.damageAgainstBleeding)/100;
            }
        }
        if(_statusHandler.HasDebuff(StatusHandler.Debuff.Burning))
        {
            float total = attackerStats.GetSecondaryStatValue(SecondaryStat.fatalityOnBurn);
            if (healthPerc < total/100 && attackEffects.damageType == DamageType.Fire)
            {
                attackEffects.isExecute = true;
            }
            else
            {
                if(attackerStats.specialItems.Contains("Heart of Fire"))
                {
                    damageMult += 1f;
                }
                if(attackerStats.formations.ContainsKey(ClanHelpers.Formation.SquiresOfFires))
                {
                    damageMult += ClanHelpers.GetScalingNumberForFormation(ClanHelpers.Formation.SquiresOfFires, attackerStats.formations[ClanHelpers.Formation.SquiresOfFires]);
                }
            }
        }

        if(_statusHandler.HasDebuff(StatusHandler.Debuff.Frozen))
        {
            float total = attackerStats.GetSecondaryStatValue(SecondaryStat.fatalityOnFreeze);
            if (healthPerc < total/100 && attackEffects.damageType == DamageType.Ice)
            {
                attackEffects.isExecute = true;
            }
            else
            {
                if(attackEffects.ultimate == "Blizzard")
                {
                    damageMult += 1.5f;
                }
                if(attackerStats.formations.ContainsKey(ClanHelpers.Formation.Icebreakers))
                {
                    damageMult += ClanHelpers.GetScalingNumberForFormation(ClanHelpers.Formation.Icebreakers, attackerStats.formations[ClanHelpers.Formation.Icebreakers]);
                }
            }

            // The fire bonus and Frostfire roll against Frozen targets run whether or not the
            // freeze execute triggered.
            if(attackEffects.damageType == DamageType.Fire)
            {
                damageMult += attackerStats.GetSecondaryStatValue(SecondaryStat.fireDamageAgainstFrozen)/100;
                float frostfireChance = attackEffects.attacker.teamManager.persistentEffects.GetRuneStat(GlobalRuneStat.frostfireChance)/100;
                if(frostfireChance > 0 && Random.Range(0f,1f) < frostfireChance)
                {
                    DamageAndEffectContainer otherDamage = new DamageAndEffectContainer(attackEffects);
                    otherDamage.ultimate = "None";
                    otherDamage.source = "Rune";
                    otherDamage.info = "Frostfire";
                    otherDamage.impactForce = Vector2.zero;
                    _dwarfCombat.specialCombat.IceExplosion(otherDamage);
                    // A Frostfire proc removes Frozen, so later Frozen checks on following hits no
                    // longer see it.
                    _dwarfCombat.statusHandler.RemoveDebuff(StatusHandler.Debuff.Frozen);
                }
            }
        }

        if(_statusHandler.HasDebuff(StatusHandler.Debuff.Chilled))
        {
            damageMult += (attackerStats.GetSecondaryStatValue(SecondaryStat.damageAgainstChilled)/100) * _statusHandler.debuffs[StatusHandler.Debuff.Chilled].numStacks;
        }

        if(_statusHandler.HasDebuff(StatusHandler.Debuff.Shocked))
        {
            if(attackEffects.damageType == DamageType.Thunder)
            {
                // Unlike the other fatality checks, a shock execute does not skip the thunder
                // bonus on the next line.
                float total = attackerStats.GetSecondaryStatValue(SecondaryStat.fatalityOnShock);
                if(healthPerc < total/100)
                {
                    attackEffects.isExecute = true;
                }

                damageMult += attackerStats.GetSecondaryStatValue(SecondaryStat.thunderDamageAgainstShocked)/100;

                //safety to make sure if a conductored thunderbolt hits this, it doesnt cause much more conductors
                float conductorChance = attackEffects.attacker.teamManager.persistentEffects.GetRuneStat(GlobalRuneStat.conductorChance)/100;
                if(conductorChance > 0 && attackEffects.info != "Conductor" && Random.Range(0f,1f) < conductorChance)
                {
                    DamageAndEffectContainer otherDamage = new DamageAndEffectContainer(attackEffects);
                    otherDamage.ultimate = "None";
                    otherDamage.source = "Rune";
                    otherDamage.info = "Conductor";
                    otherDamage.impactForce = Vector2.zero;
                    attackEffects.attacker.specialCombat.Kugelblitz(otherDamage,this._dwarfCombat.transform.position,_dwarfCombat, 5);
                }
            }

            // Soldiers of Heaven adds 0.2 against any Shocked target, whatever the damage type.
            if(attackerStats.formations.ContainsKey(ClanHelpers.Formation.SoldiersOfHeaven))
            {
                damageMult += 0.2f;
            }
        }

        if(_statusHandler.HasDebuff(StatusHandler.Debuff.Poisoned))
        {
            float total = attackerStats.GetSecondaryStatValue(SecondaryStat.fatalityOnPoison);
            if (healthPerc < total/100 && attackEffects.damageType == DamageType.Poison)
            {
                attackEffects.isExecute = true;
            }
            else
            {
                // The poison bonus scales per stack; at 5 or more stacks an attacker with
                // poisonBurst also starts the Black Lotus effect.
                damageMult += (attackerStats.GetSecondaryStatValue(SecondaryStat.damageAgainstPoison)/100) * _statusHandler.debuffs[StatusHandler.Debuff.Poisoned].numStacks;
                if(_statusHandler.debuffs[StatusHandler.Debuff.Poisoned].numStacks >= 5 && attackEffects.attacker.dwarfStats.poisonBurst > 0)
                {
                    _dwarfCombat.specialCombat.BlackLotusEffect(attackEffects);
                }
            }
        }

        if(_statusHandler.HasDebuff(StatusHandler.Debuff.Feared))
        {
            if(attackerStats.itemSet == "Night Set")
            {
                // Night Set adds 5% per Feared stack, for any damage type.
                damageMult += _statusHandler.debuffs[StatusHandler.Debuff.Feared].numStacks * 0.05f; 
            }

            if(attackEffects.damageType == DamageType.Dark)
            {
                damageMult += (attackerStats.GetSecondaryStatValue(SecondaryStat.darkDamageAgainstFear)/100) * _statusHandler.debuffs[StatusHandler.Debuff.Feared].numStacks;
            }
        }

        int numDebuffs = _statusHandler.GetTotalNumberOfDebuffs();
        if(numDebuffs > 0)
        {
            if(attackerStats.GetSecondaryStatValue(SecondaryStat.damageIncreasePerDebuff) > 0)
            {
                // damageIncreasePerDebuff adds its percentage once per debuff on the target: 4
                // debuffs at 5 add 0.2.
                damageMult += (float)(_statusHandler.GetTotalNumberOfDebuffs() * attackerStats.GetSecondaryStatValue(SecondaryStat.damageIncreasePerDebuff)/100);
            }

            float elementalistChance = 0;
            if(attackEffects.attacker.dwarfStats.countsAsMage)
            {
                elementalistChance = attackEffects.attacker.teamManager.persistentEffects.GetRuneStat(GlobalRuneStat.elementalistValue)/100;
            }

            // With 5 or more debuffs, Doom starts on a Cursed Amulet check or, for mage attackers,
            // an elementalist roll. Its damage is 0.5 * debuffs * damage multiplier *
            // (intelligence + strength + dexterity), so 5 debuffs with multiplier 1 and a stat sum
            // of 100 give 250.
            if(numDebuffs >= 5)
            {
                if(attackEffects.attacker.artifactController.CheckArtifacts("Cursed Amulet", attackEffects.attacker.dwarfStats) || (elementalistChance > 0 && Random.value < elementalistChance))
                {
                    //clear all debuffs, make next hit true damage with magically high scaling that kills unless secondary stat that resists it
                    _statusHandler.RemoveAllDebuffs();
                    DamageAndEffectContainer doom = new DamageAndEffectContainer(attackEffects.attacker,0);
                    doom.dmg = 0.5f * (float)numDebuffs * attackEffects.attacker.combatStats.GetDamageMultiplier() * (attackerStats.intelligence + attackerStats.strength + attackerStats.dexterity);
                    doom.impactForce = Vector2.zero;
                    doom.isBlockable = false;
                    doom.isDodgeable = false;
                    doom.isTrueDamage = true;
                    doom.source = "Doom";
                    doom.info = "Doom";
                    _dwarfCombat.Doom(attackEffects.attacker, doom);
                }
            }
        }

        if(_dwarfCombat.HasAxeEmbeddedInTheirNervousSystem() && attackerStats.itemSet == "Dwarven Set")
        {
            damageMult += 0.25f;
        }
        
        if(attackEffects.attacker.statusHandler.HasDebuff(StatusHandler.Debuff.Feared))
        {
            // A Feared attacker loses 5% per stack: 3 stacks leave 0.85 of the multiplier.
            damageMult *= (1 - (0.05f * attackEffects.attacker.statusHandler.debuffs[StatusHandler.Debuff.Feared].numStacks));
        }
        // Here the defender's own Soldiers of Heaven cuts damage by 20% when the attacker is
        // Shocked.
        if (_dwarfCombat.dwarfStats.formations.ContainsKey(ClanHelpers.Formation.SoldiersOfHeaven) && attackEffects.attacker.statusHandler.HasDebuff(StatusHandler.Debuff.Shocked))
        {
            damageMult *= 0.8f;
        }
        if (!attackEffects.isTrueDamage && _statusHandler.HasBuff(StatusHandler.Buff.BlessingOfProtection))
        {
            // Blessing of Protection's quantity is the fraction of damage removed; true damage
            // ignores it.
            damageMult *= (1 - _statusHandler.buffs[StatusHandler.Buff.BlessingOfProtection].quantity);
        }

        if(damageMult < 0)
        {
            Debug.LogError("Damage multiplier below 0!");
            damageMult = 0;
        }

        return damageMult;
    }

    /// <summary>
    /// Lowers the clamped resistance by the attacker's percentage stat (50 with 40 gives 30) and
    /// merges the attacker's chance stats into the copy's debuff list. Each entry then rolls to
    /// apply, and a success can still be resisted.
    /// </summary>
    private void AddStatusEffects(DamageAndEffectContainer attackEffects, float resistance)
    {
        DwarfStats attackerStats = attackEffects.attacker.dwarfStats;
        resistance *= (1-attackerStats.GetSecondaryStatValue(SecondaryStat.reduceDebuffResistChance)/100);
        AddEffectsFromSecondaryStats(attackEffects, SecondaryStat.chanceToPoison, StatusHandler.Debuff.Poisoned);
        AddEffectsFromSecondaryStats(attackEffects, SecondaryStat.chanceToBleed, StatusHandler.Debuff.Bleeding);
        AddEffectsFromSecondaryStats(attackEffects, SecondaryStat.chanceToBurn, StatusHandler.Debuff.Burning);
        AddEffectsFromSecondaryStats(attackEffects, SecondaryStat.chanceToShock, StatusHandler.Debuff.Shocked);
        AddEffectsFromSecondaryStats(attackEffects, SecondaryStat.chanceToFreeze, StatusHandler.Debuff.Frozen);
        AddEffectsFromSecondaryStats(attackEffects, SecondaryStat.chanceToFear, StatusHandler.Debuff.Feared);
        AddEffectsFromSecondaryStats(attackEffects, SecondaryStat.chanceToChill, StatusHandler.Debuff.Chilled);
        AddEffectsFromSecondaryStats(attackEffects, SecondaryStat.chanceToFracture, StatusHandler.Debuff.Fractured);

        if(attackEffects.debuffs.Count > 0)
        {
            foreach(KeyValuePair<StatusHandler.Debuff, List<float>> kvp in attackEffects.debuffs)
            {
                float chanceToApply = kvp.Value[0];
                // With Icebreakers, each Chilled stack raises the freeze chance by 10%: 3 stacks
                // turn 0.4 into 0.52.
                if(kvp.Key == StatusHandler.Debuff.Frozen && attackerStats.formations.ContainsKey(ClanHelpers.Formation.Icebreakers))
                {
                    if(_statusHandler.HasDebuff(StatusHandler.Debuff.Chilled))
                    {
                        chanceToApply *= 1 + _statusHandler.debuffs[StatusHandler.Debuff.Chilled].numStacks * 0.1f;
                    }
                }
                if(Random.Range(0f,1f) < chanceToApply)
                {
                    // Resistance is rolled as a percentage only after the apply roll succeeds; a
                    // resisted debuff plays the resist effects instead.
                    if(Random.Range(0f,1f) < resistance/100)
                    {
                        _dwarfCombat.ResistEffects();
                    }
                    else
                    {
                        // The entry's second value is the base duration, which the attacker's
                        // combat stats then adjust for that debuff.
                        float statusDuration = attackEffects.attacker.combatStats.GetAdjustedDurationForDebuff(kvp.Key, kvp.Value[1]);
                        _statusHandler.ApplyDebuff(kvp.Key, statusDuration, attackEffects.attacker,1,0.0f);
                        if(kvp.Key == StatusHandler.Debuff.Shocked)
                        {
                            // bleedOnShock is a percentage; a success adds a 5-second Bleeding.
                            if(Random.Range(0f, 1f) < attackEffects.attacker.dwarfStats.GetSecondaryStatValue(SecondaryStat.bleedOnShock)/100)
                            {
                                _statusHandler.ApplyDebuff(StatusHandler.Debuff.Bleeding,5f,attackEffects.attacker,1,0f);
                            }
                        }
                    }
                }
            }
        }

        // Poison Vial poisons single-target ultimate hits for 10 seconds, with no chance or
        // resistance roll.
        if(attackEffects.ultimate != "None" && attackerStats.specialItems.Contains("Poison Vial") && attackerStats.isUltimateSingleTarget)
        {
            _statusHandler.ApplyDebuff(StatusHandler.Debuff.Poisoned, 10f, attackEffects.attacker,1,0.0f);
        }
    }

    /// <summary>
    /// Turns a percentage stat into a fraction. A new entry gets that chance with the standard
    /// duration; an existing entry only has the chance added, so 0.3 plus a stat of 20 becomes 0.5.
    /// </summary>
    private void AddEffectsFromSecondaryStats(DamageAndEffectContainer attackEffects, SecondaryStat secondaryStat, StatusHandler.Debuff debuff)
    {
        float statusChance = attackEffects.attacker.dwarfStats.GetSecondaryStatValue(secondaryStat)/100;

        if(statusChance > 0)
        {
            if(!attackEffects.debuffs.ContainsKey(debuff))
            {
                attackEffects.debuffs.Add(debuff,new List<float>(){statusChance,StatusHandler.DebuffStandardDuration[debuff]});
            }
            else
            {
                attackEffects.debuffs[debuff][0] += statusChance;
            }
        }
    }

    /// <summary>
    /// Returns the Void Slash pool and clears it; a second call with no new absorbed damage returns
    /// 0.
    /// </summary>
    public float UseVoidSlashAmount()
    {
        float amnt = _voidSlashAmount;
        _voidSlashAmount = 0;
        return amnt;
    }
}

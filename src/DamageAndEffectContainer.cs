/*
 * Carries one hit from an attacker to its target: the raw damage, flags for which defenses and
 * crits apply, lifesteal, knockback force, magic penetration and the debuffs to inflict. The first
 * constructor fills defaults from the attacker's current combat stats. The copy constructor makes
 * a clone whose debuff lists and force vector can be changed without affecting the source.
 */
using System.Collections.Generic;
using UnityEngine;

public class DamageAndEffectContainer
{
    public bool canCrit;
    public bool isDodgeable;
    public bool isBlockable;
    public bool isParryable;
    public bool isExecute;
    public bool isTrueDamage;

    public string source;
    public float dmg;
    public float lifesteal;
    public float critChance;
    public Vector2 impactForce;
    public string ultimate;
    public DwarfCombat attacker;
    public string info;
    public float magicPenetration;

    public bool displayDmg = true;
    /// <summary>
    /// Each debuff maps to a list of float parameters; the constructor leaves it empty.
    /// </summary>
    public Dictionary<StatusHandler.Debuff, List<float>> debuffs = new Dictionary<StatusHandler.Debuff, List<float>>();
    public DamageType damageType;

    /// <summary>
    /// Defaults describe a dodgeable, blockable, parryable, critable basic attack; crit chance,
    /// impact force and damage type are snapshotted from the attacker, so attacker must be
    /// non-null.
    /// </summary>
    public DamageAndEffectContainer(DwarfCombat attacker, float dmg) 
    {
        this.attacker = attacker;
        this.dmg = dmg;
        this.isDodgeable = true;
        this.isBlockable = true;
        this.isParryable = true;
        this.isTrueDamage = false;
        this.source = "BasicAttack";
        this.lifesteal = 0;
        this.ultimate = "None";
        this.canCrit = true;
        this.critChance = attacker.combatStats.GetCurrentCritChance();
        this.impactForce = attacker.dwarfStats.getImpactForce();
        this.damageType = attacker.dwarfStats.damageType;
        this.displayDmg = true;
        this.info = "other";
        this.magicPenetration = 0f;
    }

    /// <summary>
    /// Copies every field; the debuff dictionary is rebuilt list by list, while attacker stays a
    /// shared reference.
    /// </summary>
    public DamageAndEffectContainer(DamageAndEffectContainer copy) 
    { 
        this.canCrit = copy.canCrit;
        this.critChance = copy.critChance;
        this.source = copy.source;
        this.dmg = copy.dmg;
        this.lifesteal = copy.lifesteal;
        this.impactForce = new Vector2(copy.impactForce.x, copy.impactForce.y);
        this.ultimate = copy.ultimate;
        this.damageType = copy.damageType;
        this.debuffs = DeepCopy(copy.debuffs);
        this.attacker = copy.attacker;
        this.isExecute = copy.isExecute;
        this.isDodgeable = copy.isDodgeable;
        this.isBlockable = copy.isBlockable;
        this.isParryable = copy.isParryable;
        this.isTrueDamage = copy.isTrueDamage;
        this.displayDmg = copy.displayDmg;
        this.info = copy.info;
        this.magicPenetration = copy.magicPenetration;
    }

    /// <summary>
    /// Builds a new list for each key, so adding to or changing a copied list leaves the original
    /// untouched.
    /// </summary>
    private static Dictionary<StatusHandler.Debuff, List<float>> DeepCopy(Dictionary<StatusHandler.Debuff, List<float>> original)
    {
        Dictionary<StatusHandler.Debuff, List<float>> copy = new Dictionary<StatusHandler.Debuff, List<float>>();
        foreach (var kvp in original)
        {
            List<float> originalList = kvp.Value;
            List<float> newList = new List<float>(originalList);
            copy.Add(kvp.Key, newList);
        }
        return copy;
    }
}

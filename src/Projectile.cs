/*
 * Base type for the projectiles, holding the caster, stuck-in-helmet flag and type tag that hit
 * handlers read, plus default damage and removal that subclasses override.
 */
using UnityEngine;
public class Projectile : MonoBehaviour
{
    public enum ProjectileType
    {
        Arrow = 0,
        PiercingArrow = 1,
        Fireball = 2,
        Phoenix = 3,
        HealOrb = 4,
        ThrowingAxe = 5,
        StaggeringShot = 6,
        Arrowgance = 7,
        Raven = 8,
        Cannonball = 9,
        Grenade = 10,
        Tornado = 11,
        RimuBerry = 12,
        Frostbolt = 13,
        Chakram = 14,
        FlaskToxic = 15,
        Bolt = 16,
        IronArrow = 17,
        Shuriken = 18,
        Thunderwave = 19,
    }
    

    public DwarfCombat combatOrigin;
    public bool isStuckInHelmet = false;

    public ProjectileType projectileType;

    /// <summary>
    /// Builds a fresh container from the caster's base attack on every call, so combatOrigin must
    /// be set first.
    /// </summary>
    public virtual DamageAndEffectContainer GetDamageAndEffects()
    {
        var stats = combatOrigin.dwarfStats;
        return new DamageAndEffectContainer(combatOrigin, combatOrigin.combatStats.GetBaseAttackAmount(false));
    }

    public virtual void DestroyGracefully()
    {
        Destroy(this.gameObject);
    }

    void Start()
    {
    }

    void Update()
    {
    }
}

/*
 * A tornado that lives for duration seconds and hits each combat dummy it touches, on entry and
 * while overlapping, with a throttle per target. Its effect deals a fifth of the origin's magic
 * damage and doubles the horizontal magic impact force. It is tagged as an ultimate or as the Sky
 * Set bonus, and uses thunder damage for dragon origins.
 */
using UnityEngine;

public class TornadoBehaviour : Projectile
{
    private Rigidbody2D _rb;
    private Animator _animator;
    private SpriteRenderer _renderer;

    [HideInInspector] public float duration = 1.5f;

    private DamageAndEffectContainer _attackEffects;

    private void Awake()
    {

    }

    private void Start()
    {
        _rb = GetComponent<Rigidbody2D>();
        _animator = GetComponent<Animator>();
        _renderer = GetComponent<SpriteRenderer>();

        // Because duration is public, a value set before Start replaces the 1.5-second default.
        Destroy(gameObject, duration);

        InitAttackEffects();
    }

    private void InitAttackEffects()
    {
        projectileType = ProjectileType.Tornado;

        DwarfStats dwarfStats = combatOrigin.dwarfStats;

        // For example, magic damage of 50 gives 10 per hit.
        _attackEffects = new DamageAndEffectContainer(combatOrigin, combatOrigin.combatStats.GetMagicDamage() * 0.2f);

        _attackEffects.source = "Tornado";
        // Origins wearing the Sky Set mark the hit with set info instead of an ultimate name.
        if (dwarfStats.itemSet != "Sky Set")
        {
            _attackEffects.ultimate = "Tornado";
        }
        else
        {
            _attackEffects.info = "Sky Set";
        }

        Vector2 impactForce = dwarfStats.getImpactForceMagic();
        impactForce.x *= 2f;
        _attackEffects.impactForce = impactForce;

        if (dwarfStats.race == Race.Dragon)
        {
            _attackEffects.damageType = DamageType.Thunder;
        }
    }

    public override DamageAndEffectContainer GetDamageAndEffects()
    {
        return _attackEffects;
    }

    private void OnTriggerEnter2D(Collider2D collider)
    {
        CombatDummy dummy = collider.GetComponent<CombatDummy>();
        if (dummy == null) return;

        DwarfCombat dwarfCombat = dummy.GetAvailableDwarfCombat();
        if (dwarfCombat == null) return;

        if (_attackEffects == null) InitAttackEffects();

        OnTargetHit(dwarfCombat);
    }

    private void OnTriggerStay2D(Collider2D collider)
    {
        CombatDummy dummy = collider.GetComponent<CombatDummy>();
        if (dummy == null) return;

        DwarfCombat dwarfCombat = dummy.GetAvailableDwarfCombat();
        if (dwarfCombat == null) return;

        OnTargetHit(dwarfCombat);
    }

    private void OnTargetHit(DwarfCombat target)
    {
        // The timer is stored on the target, so all tornadoes share it. For example, with the last
        // hit at 10.00, a contact at 10.04 compares 10.00 with 9.99 and is skipped, while one at
        // 10.06 compares it with 10.01 and hits.
        if (target.GetTornadoTimer() < Time.time - 0.05f)
        {
            target.SetTornadoTimer(Time.time);
            target.OnProjectileCollision(this);
        }
    }
}

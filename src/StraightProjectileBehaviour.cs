/*
 * A fireball pushed by a constant force each physics step, carrying a base attack with a burning
 * debuff. When it touches a combat dummy with an available combatant, it stops, plays its
 * explosion, reports the hit and is destroyed once the explosion clip ends. Otherwise it is
 * destroyed after five seconds.
 */
using UnityEngine;

public class StraightProjectileBehaviour : Projectile
{
    private Rigidbody2D _rb;
    private Animator _animator;
    private SpriteRenderer _renderer;

    private Vector2 _forceVector;
    private DamageAndEffectContainer _attackEffects;

    private float _ground;
    private bool _hit_obstacle;

    private void Awake()
    {
        projectileType = ProjectileType.Fireball;
        _forceVector = new Vector2(0.1f, 0f);
    }

    private void Start()
    {
        _rb = GetComponent<Rigidbody2D>();
        _animator = GetComponent<Animator>();
        _ground = Random.Range(-0.55f, -0.7f);
        _hit_obstacle = false;
        _renderer = GetComponent<SpriteRenderer>();

        // Enemy-layer fireballs reverse the force, so they travel toward negative x.
        if (gameObject.layer == LayerMask.NameToLayer("ArrowEnemy"))
        {
            _forceVector *= -1f;
        }

        // Without a combat origin, no effect container is built and GetDamageAndEffects returns
        // null.
        if (combatOrigin != null)
        {
            DwarfStats dwarfStats = combatOrigin.dwarfStats;

            _attackEffects = new DamageAndEffectContainer(combatOrigin, combatOrigin.combatStats.GetBaseAttackAmount());
            _attackEffects.impactForce = dwarfStats.getImpactForceMagic();

            _attackEffects.debuffs.Add(StatusHandler.Debuff.Burning, new System.Collections.Generic.List<float>() { 0.3f, StatusHandler.DebuffStandardDuration[StatusHandler.Debuff.Burning] });
        }

        Destroy(gameObject, 5f);
    }

    private void FixedUpdate()
    {
        _rb.AddForce(_forceVector);
    }

    public override DamageAndEffectContainer GetDamageAndEffects()
    {
        return _attackEffects;
    }

    private void OnTriggerEnter2D(Collider2D collider)
    {
        // Only the first qualifying contact counts.
        if (_hit_obstacle) return;

        CombatDummy dummy = collider.GetComponent<CombatDummy>();
        if (dummy == null) return;

        DwarfCombat dwarfCombat = dummy.GetAvailableDwarfCombat();
        if (dwarfCombat == null) return;

        if (_rb == null) return;
        _rb.linearVelocity = Vector2.zero;
        _rb.bodyType = RigidbodyType2D.Kinematic;

        _animator.Play("explosion", 0);
        // Evaluating the animator now makes the explosion the current state, so DestroyGracefully
        // reads the explosion's length instead of the flight clip's.
        _animator.Update(0f);
        gameObject.layer = LayerMask.NameToLayer("IgnoreCollision");
        _hit_obstacle = true;

        dwarfCombat.OnProjectileCollision(this);
        DestroyGracefully();
    }

    public override void DestroyGracefully()
    {
        Destroy(gameObject, _animator.GetCurrentAnimatorStateInfo(0).length);
    }
}

/*
 * Drives a spinning thrown blade that flies out, is pulled back toward its thrower, and is removed
 * once it passes the thrower's x position. Its damage data is built once from the thrower's
 * ultimate amount. A struck dwarf reads that data through GetDamageAndEffects when
 * OnProjectileCollision is called, and contacts after removal has begun are ignored.
 */
using UnityEngine;

public class ChakramBehaviour : Projectile
{
    private float _direction = 1f;

    private Rigidbody2D _rb;

    private DamageAndEffectContainer _attackEffects;

    private float _returnTimer;

    private Vector2 _forceVectorX;

    private bool _has_returned;
    private AudioSource _audioSource;

    private void Awake()
    {
        _rb = GetComponent<Rigidbody2D>();
        projectileType = ProjectileType.Chakram;
        _audioSource = GetComponent<AudioSource>();
        _audioSource.volume = SoundManager.Instance.soundVolume;
    }

    private void Start()
    {
        InitAttackEffects();
    }

    private void InitAttackEffects()
    {
        DwarfStats dwarfStats = combatOrigin.dwarfStats;
        _attackEffects = new DamageAndEffectContainer(combatOrigin, combatOrigin.combatStats.GetUltimateAmount());
        _attackEffects.ultimate = "Chakram Throw";
        _attackEffects.impactForce = dwarfStats.getImpactForceMelee();
        // Zeroing y keeps the melee impact force purely horizontal.
        _attackEffects.impactForce.y = 0f;
        // The blade flies freely for 0.25 s before FixedUpdate starts applying the return force.
        _returnTimer = 0.25f;
        _forceVectorX = new Vector2(-4f, 0f);
        // Enemy throws fly leftward, so the spin and the return force both flip sign: a player's
        // return force is (-4, 0) and an enemy's is (4, 0).
        if (gameObject.layer == LayerMask.NameToLayer("ArrowEnemy"))
        {
            _direction = -1f;
            _forceVectorX *= _direction;
        }
    }

    private void FixedUpdate()
    {
        //rotate
        transform.Rotate(Vector3.forward * -730f * _direction * Time.deltaTime);
        //move
        _returnTimer -= Time.deltaTime;
        if (_returnTimer < 0f)
        {
            _rb.AddForce(_forceVectorX);
            // Multiplying both sides by _direction turns this into a "behind the thrower" test for
            // either side. For example, a player blade whose thrower stands at x 2 is removed once
            // its x drops below 2.
            if (transform.position.x * _direction < combatOrigin.transform.position.x * _direction)
            {
                _has_returned = true;
                Destroy(gameObject);
            }
        }
    }

    public override DamageAndEffectContainer GetDamageAndEffects()
    {
        return _attackEffects;
    }

    private void OnTriggerEnter2D(Collider2D collider)
    {
        if (_has_returned)
        {
            return;
        }
        // Covers a trigger contact that arrives before Start has built the damage data.
        if (_attackEffects == null)
        {
            InitAttackEffects();
        }
        CombatDummy component = collider.GetComponent<CombatDummy>();
        if (component == null)
        {
            return;
        }
        DwarfCombat availableDwarfCombat = component.GetAvailableDwarfCombat();
        if (availableDwarfCombat == null)
        {
            return;
        }
        availableDwarfCombat.OnProjectileCollision(this);
        availableDwarfCombat.GetHit();
    }
}

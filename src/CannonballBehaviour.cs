/*
 * Runs a cannonball projectile whose hit effects come from the shooter's stats when Start runs, so
 * combatOrigin must already be set by then. Each hit on a CombatDummy target either triggers an
 * area explosion (Explosive shells only, 20% per hit) or passes the hit to the target. A life
 * counter lets one ball hit several targets before it stops. A 5-second countdown in Update
 * removes a ball that never runs out of life, and DestroyDelayed makes sure removal starts only
 * once.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
public class CannonballBehaviour : Projectile {
    public enum Shell {
        Standard = 0,
        Corrosive = 1,
        Disruptor = 2,
        Explosive = 3,
        Galvanic = 4,
        Incendiary = 5,
        Shattering = 6,
        Shrapnel = 7,
        Subzero = 8
    }
    /// <summary>
    /// Shared 20% value: the chance of each shell debuff and the per-hit explosion chance of
    /// Explosive shells.
    /// </summary>
    private static float SHELL_EFFECT_CHANCE = 0.2f;
    /// <summary>
    /// Number of targets the ball can still hit before it stops.
    /// </summary>
    private int _life = 1;
    private bool _isPlayer = true;
    private Rigidbody2D _rb;
    private Animator _animator;
    private SpriteRenderer _renderer;
    private Collider2D _collider;
    private DamageAndEffectContainer _attackEffects;
    private DamageAndEffectContainer _explosionEffects;
    private Shell _shellType;
    private bool _destroyInitiated;
    private AudioSource _audioSource;
    private AudioClip _audioClip;
    private bool _isExplosive;
    private bool _hit_obstacle;
    private float _destroyTimer;

    void Start() {
        InitAttackEffects();
    }

    /// <summary>
    /// Also called from OnTriggerEnter2D when a trigger arrives before Start, so all effects exist
    /// before the first hit is applied.
    /// </summary>
    private void InitAttackEffects() {
        projectileType = ProjectileType.Cannonball;

        _rb = GetComponent<Rigidbody2D>();
        _animator = GetComponent<Animator>();
        _renderer = GetComponent<SpriteRenderer>();
        _audioSource = GetComponent<AudioSource>();
        _collider = GetComponent<Collider2D>();

        _audioSource.volume = SoundManager.Instance.soundVolume;

        _destroyTimer = 5f;

        DwarfStats dwarfStats = combatOrigin.dwarfStats;

        _isPlayer = combatOrigin.isPlayer;
        _attackEffects = new DamageAndEffectContainer(combatOrigin, combatOrigin.combatStats.GetBaseAttackAmount(false));
        // Impact pushes only horizontally and is scaled up, e.g. a base x of 5 becomes 5 × 8 + 100
        // = 140.
        _attackEffects.impactForce.y = 0F;
        _attackEffects.impactForce.x = (_attackEffects.impactForce.x * 8f) + 100f;

        // One hit plus the rounded stat, e.g. 1.4 rounds to 1, so the ball passes through the
        // first target and stops at the second.
        _life = 1 + Mathf.RoundToInt(dwarfStats.GetSecondaryStatValue(SecondaryStat.secondArrowNumber));
        _shellType = dwarfStats.shellType;
        _isExplosive = false;
        switch (_shellType) {
            case Shell.Standard: _animator.Play("cannonball"); break;
            case Shell.Corrosive:
                _animator.Play("cannonball_corrosive");
                // Each debuff entry is a list of two numbers: the 20% apply chance, then that
                // debuff's standard duration.
                _attackEffects.debuffs.Add(StatusHandler.Debuff.Poisoned, new List<float>{SHELL_EFFECT_CHANCE, StatusHandler.DebuffStandardDuration[StatusHandler.Debuff.Poisoned]});
                break;

            case Shell.Disruptor:
                _animator.Play("cannonball_disruptor");
                _attackEffects.debuffs.Add(StatusHandler.Debuff.Silenced, new List<float>{SHELL_EFFECT_CHANCE, StatusHandler.DebuffStandardDuration[StatusHandler.Debuff.Silenced]});
                break;

            case Shell.Explosive:
                _animator.Play("cannonball_explosive");
                _audioClip = Resources.Load("Sounds/explosion_arrow") as AudioClip;
                _audioSource.clip = _audioClip;

                _explosionEffects = new DamageAndEffectContainer(_attackEffects);
                // Explosion damage is dexterity × damage multiplier × 0.7 on a copy of the hit
                // effects, e.g. 10 × 2 × 0.7 = 14.
                _explosionEffects.dmg = dwarfStats.dexterity * combatOrigin.combatStats.GetDamageMultiplier() * 0.7f;
                _isExplosive = true;
                break;

            case Shell.Galvanic:
                _animator.Play("cannonball_galvanic");
                _attackEffects.debuffs.Add(StatusHandler.Debuff.Shocked, new List<float>{SHELL_EFFECT_CHANCE, StatusHandler.DebuffStandardDuration[StatusHandler.Debuff.Shocked]});
                break;

            case Shell.Incendiary:
                _animator.Play("cannonball_incendiary");
                _attackEffects.debuffs.Add(StatusHandler.Debuff.Burning, new List<float>{SHELL_EFFECT_CHANCE, StatusHandler.DebuffStandardDuration[StatusHandler.Debuff.Burning]});
                _attackEffects.isBlockable = false;
                break;

            case Shell.Shattering:
                _animator.Play("cannonball_shattering");
                _attackEffects.debuffs.Add(StatusHandler.Debuff.Fractured, new List<float>{SHELL_EFFECT_CHANCE, StatusHandler.DebuffStandardDuration[StatusHandler.Debuff.Fractured]});
                break;

            case Shell.Shrapnel:
                _animator.Play("cannonball_shrapnel");
                _attackEffects.debuffs.Add(StatusHandler.Debuff.Bleeding, new List<float>{SHELL_EFFECT_CHANCE, StatusHandler.DebuffStandardDuration[StatusHandler.Debuff.Bleeding]});
                break;

            case Shell.Subzero:
                _animator.Play("cannonball_subzero");
                _attackEffects.debuffs.Add(StatusHandler.Debuff.Frozen, new List<float>{SHELL_EFFECT_CHANCE, StatusHandler.DebuffStandardDuration[StatusHandler.Debuff.Frozen]});
                // With Order of Frost, subzero shells also roll a separate Chilled debuff at the
                // same chance.
                if (dwarfStats.formations.ContainsKey(ClanHelpers.Formation.OrderOfFrost)) {
                    _attackEffects.debuffs.Add(StatusHandler.Debuff.Chilled, new List<float>{SHELL_EFFECT_CHANCE, StatusHandler.DebuffStandardDuration[StatusHandler.Debuff.Chilled]});
                }
                _attackEffects.isDodgeable = false;
                break;
        }

    }


    public override DamageAndEffectContainer GetDamageAndEffects() {
        return _attackEffects;
    }

    void OnTriggerEnter2D(Collider2D collider) {
        if (_hit_obstacle) {
            return;
        }

        CombatDummy combatDummy = collider.GetComponent<CombatDummy>();
        if (combatDummy == null) {
            return;
        }

        DwarfCombat target = combatDummy.GetAvailableDwarfCombat();
        
        if (target == null) {
            return;
        }

        if (_attackEffects == null) {
            InitAttackEffects();
        }

        // The 20% roll is made on each target hit. On success the explosion replaces the direct
        // hit and ends the ball, whatever life it has left.
        if (_isExplosive && Random.value < SHELL_EFFECT_CHANCE) {
            _hit_obstacle = true;
            _collider.enabled = false;    
            Explode();
            return;
        }

        OnTargetHit(target);

        // Life is spent only after the hit is applied, so a ball with life 1 still damages its
        // first target.
        _life--;
        if (_life > 0) {
            return;
        }

        _hit_obstacle = true;
        _collider.enabled = false;       
        DestroyGracefully();
    }

    private void OnTargetHit(DwarfCombat target) {
        target.OnProjectileCollision(this);
    }

    private void Explode() {
        _isExplosive = false;
        _rb.linearVelocity = Vector2.zero;
        _animator.Play("arrow_explosion_effect");

        _audioSource.pitch = Random.Range(0.7f, 1f);
        _audioSource.Play();

        // Same area rule as arrow explosions: opposing-layer colliders within 0.48 units take
        // _explosionEffects.
        DwarfCombat dwarfCombat = null;
        int targetMask = _isPlayer ? (1 << LayerMask.NameToLayer("Enemy")) : (1 << LayerMask.NameToLayer("Player"));
        Collider2D[] hits = Physics2D.OverlapCircleAll(transform.position, 0.48f, targetMask);
        foreach (Collider2D hit in hits) {
            dwarfCombat = hit.GetComponent<DwarfCombat>();
            if (dwarfCombat != null) {
                dwarfCombat.ReceiveDamage(_explosionEffects, true);
            }
        }

        StartCoroutine(DestroyDelayed(1.1F));
    }

    /// <summary>
    /// The _destroyInitiated flag makes later calls end at once, so the explosion delay and the
    /// timeout cannot both start a destroy.
    /// </summary>
    public IEnumerator DestroyDelayed(float delaySeconds) {
        if (_destroyInitiated) {
            yield break;
        }
        _destroyInitiated = true;
        yield return new WaitForSeconds(delaySeconds);
        DestroyGracefully();
    }

    /// <summary>
    /// Counts down 5 seconds from initialisation; setting _hit_obstacle here also stops later
    /// triggers from applying hits.
    /// </summary>
    void Update() {
        if (!_hit_obstacle) {
            if (_destroyTimer > 0) {
                _destroyTimer -= Time.deltaTime;
                if (_destroyTimer <= 0) {
                    _hit_obstacle = true;
                    StartCoroutine(DestroyDelayed(0f));
                }
            }
        }
    } 
}

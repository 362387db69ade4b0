/*
 * Drives a pooled ice bolt that tilts toward a random downward aim, then accelerates along it and
 * freezes any dwarf it hits. Init caches components once, and SetCaster rearms the bolt for each
 * throw by resetting timers, choosing the aim and building fresh damage data with Frozen and
 * optional Chilled debuffs. FixedUpdate rotates the bolt during a random start delay, then pushes
 * it with a growing force. A hit, a four-second lifetime or DestroyGracefully all go through one
 * coroutine that hides the bolt and later deactivates it instead of destroying it.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class FrostboltBehaviour : Projectile
{
    private float _direction = 1f;

    private Rigidbody2D _rb;

    private Animator _animator;

    private SpriteRenderer _renderer;

    private DamageAndEffectContainer _attackEffects;

    private Vector2 _forceVector;

    private float _timer;

    private float _startTimer;

    private float _targetAngle;

    private ParticleSystem _icePS;
    
    private Collider2D _collider;

    private bool _isDisappearing;

    public void Init()
    {
        if (gameObject.layer == LayerMask.NameToLayer("ArrowEnemy"))
        {
            _direction = -1f;
        }
        _collider = GetComponent<Collider2D>();
        projectileType = ProjectileType.Frostbolt;
        // SetCaster overwrites both components before any force is applied.
        _forceVector = new Vector2(0.1f, 0f);
        _rb = GetComponent<Rigidbody2D>();
        _animator = GetComponent<Animator>();
        _renderer = GetComponent<SpriteRenderer>();
        _icePS = GetComponentInChildren<ParticleSystem>();
    }

    public void SetCaster(DwarfCombat dwarfCombat, float frontlineDistance)
    {
        _isDisappearing = false;
        _timer = 0f;
        transform.rotation = Quaternion.identity;
        // The bolt turns for 0.5 to 1.5 s before it is pushed.
        _startTimer = Random.Range(0.5f, 1.5f);
        frontlineDistance = Mathf.Min(frontlineDistance, 5f);
        // Closer frontlines allow steeper aims. Distance is capped at 5, so 0 allows up to 70
        // degrees, 2.5 allows 50, and 5 or more allows 30.
        float aimDifference = Mathf.Lerp(70f, 30f, frontlineDistance / 5f);
        // Player bolts get a negative angle and enemy bolts a positive one; combined with the
        // sign-flipped force below, both point downward toward the opponent.
        _targetAngle = -1f * _direction * Random.Range(10f, aimDifference);
        // The force has magnitude 5 along the aim. For example, a player aim of -30 degrees gives
        // about (4.33, -2.5).
        float forceMagnitude = _direction * 5f;
        _forceVector.x = forceMagnitude * Mathf.Cos(_targetAngle * Mathf.Deg2Rad);
        _forceVector.y = forceMagnitude * Mathf.Sin(_targetAngle * Mathf.Deg2Rad); 
        _renderer.enabled = true;
        _collider.enabled = true;
        _icePS.Play();
        
        // Starting at a random frame keeps bolts from animating in step.
        _animator.Play("frostbolt", 0, Random.Range(0f, 1f));
        combatOrigin = dwarfCombat;
        DwarfStats dwarfStats = combatOrigin.dwarfStats;
        _attackEffects = new DamageAndEffectContainer(combatOrigin, combatOrigin.combatStats.GetUltimateAmount());
        // The container is new for each throw, so adding these keys cannot collide with an
        // existing entry.
        _attackEffects.debuffs.Add(StatusHandler.Debuff.Frozen, new List<float>
        {
            0.1f,
            StatusHandler.DebuffStandardDuration[StatusHandler.Debuff.Frozen],
        });
        // Chill strength stacks: 0.1 from the formation plus 0.5 from the set, up to 0.6. With
        // neither, no Chilled debuff is added.
        float chillStrength = 0f;
        if (dwarfStats.formations.ContainsKey(ClanHelpers.Formation.OrderOfFrost))
        {
            chillStrength += 0.1f;
        }
        if (dwarfCombat.dwarfStats.itemSet.Contains("Frost Set"))
        {
            chillStrength += 0.5f;
        }
        if (chillStrength > 0f)
        {
            _attackEffects.debuffs.Add(StatusHandler.Debuff.Chilled, new List<float>
            {
                chillStrength,
                StatusHandler.DebuffStandardDuration[StatusHandler.Debuff.Chilled]
            });
        }

        _attackEffects.ultimate = "Blizzard";
    }

    private void FixedUpdate()
    {
        _timer += Time.deltaTime;
        if (_timer < _startTimer)
        {
            AdjustRotation();
        }
        else
        {
            // The force scales with elapsed time, so the bolt's acceleration keeps growing after
            // the delay.
            _rb.AddForce(_forceVector * _timer);
        }
        // An unhit bolt starts disappearing four seconds after SetCaster.
        if (_timer > 4f && !_isDisappearing)
        {
            StartCoroutine(StopParticleSystemAndDisable());
        }
    }

    private void AdjustRotation()
    {
        // Rotation moves linearly from 0 to the target angle across the start delay.
        float angle = _targetAngle * _timer / _startTimer;
        transform.rotation = Quaternion.AngleAxis(angle, Vector3.forward);
    }

    public override DamageAndEffectContainer GetDamageAndEffects()
    {
        return _attackEffects;
    }

    private void OnTriggerEnter2D(Collider2D collider)
    {
        CombatDummy combatDummy = collider.GetComponent<CombatDummy>();
        if (combatDummy == null)
        {
            return;
        }
        DwarfCombat availableDwarfCombat = combatDummy.GetAvailableDwarfCombat();
        if (availableDwarfCombat == null)
        {
            return;
        }
        availableDwarfCombat.OnProjectileCollision(this);
        StartCoroutine(StopParticleSystemAndDisable());
    }

    private IEnumerator StopParticleSystemAndDisable()
    {
        // This guard makes the hide sequence run once per throw, even if a hit, the timeout and
        // DestroyGracefully overlap. SetCaster clears it for the next throw.
        if (_isDisappearing)
        {
            yield break;
        }
        _isDisappearing = true;

        // The collider and renderer switch off at once, so no second hit lands while the particles
        // fade for 2 s. Deactivating keeps the object, and SetCaster re-enables the renderer,
        // collider and particles.
        _icePS.Stop();
        _collider.enabled = false;
        _renderer.enabled = false;
        
        yield return new WaitForSeconds(2f);
        gameObject.SetActive(false);
    }

    public override void DestroyGracefully()
    {
        StartCoroutine(StopParticleSystemAndDisable());
    }
}

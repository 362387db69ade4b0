/*
 * Drives the phoenix ultimate, a piercing projectile that applies a burning debuff and loses 20%
 * of its damage with each target it passes. After its last allowed target it plays a burst, stops
 * colliding and is pushed back. Start schedules removal after 1.5 seconds regardless of hits, so
 * the 0.4 second removal matters only when the hit budget runs out first.
 */
using UnityEngine;
using System.Collections.Generic;

public class PiercingProjectileBehaviour : Projectile
{
    Rigidbody2D _rb;
    Animator _animator;
    SpriteRenderer _renderer;
    DamageAndEffectContainer _attackEffects;
    int _life;

    void Awake()
    {
       projectileType = ProjectileType.Phoenix;
    }
    
    void Start()
    {
        _rb = GetComponent<Rigidbody2D>();
        _animator = GetComponent<Animator>();
        _renderer = GetComponent<SpriteRenderer>();

        Destroy(this.gameObject, 1.5f);
        
        if(combatOrigin != null)
        {
            DwarfStats attacker = combatOrigin.dwarfStats;
            _life = attacker.numTargets;
            
            _attackEffects = new DamageAndEffectContainer(combatOrigin, combatOrigin.combatStats.GetUltimateAmount());
            _attackEffects.ultimate = "Phoenix";
            _attackEffects.impactForce.y = 0f;
            _attackEffects.debuffs.Add(StatusHandler.Debuff.Burning, new List<float>(){0.5f, 10f});
        }


    }

    void Update()
    {
        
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

        DwarfCombat otherDwarfCombat = combatDummy.GetAvailableDwarfCombat();

        // With numTargets 0 no hit is ever applied.
        if (otherDwarfCombat == null || _life <= 0)
        {
            return;
        }
        
        otherDwarfCombat.OnProjectileCollision(this);
        _life--;
        // The reduction follows the hit, so damage 100 gives 100, 80 and 64 to the first three
        // targets.
        _attackEffects.dmg *= 0.8f;


        if (_life == 0)
        {
            _animator.Play("phoenix_explosion", 0);
            // Moving to the IgnoreCollision layer stops further triggers while the burst plays.
            gameObject.layer = LayerMask.NameToLayer("IgnoreCollision");
            
            // Push against the direction of flight
            Vector2 forceVector = new Vector2(10f, 0.0f);
            // A force of 10 opposite to the current horizontal velocity slows the projectile
            // during the burst.
            if (_rb.linearVelocity.x > 0f)
            {
                forceVector.x *= -1f;
            }

            _rb.AddForce(forceVector);
            Destroy(this.gameObject, 0.4f);
        }
    }
}

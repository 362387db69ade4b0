/*
 * Drives one arrow ultimate that passes through targets until its hit budget runs out or one
 * second elapses. When the attacker carries the explosive item, it then blows up in an area;
 * otherwise it despawns. Start reads the attacker's stats and items to build the hit payload, pick
 * at most one elemental particle trail, and scale trail density to the effect-detail setting. Hits
 * arrive through OnTriggerEnter2D and go to the target's DwarfCombat, which gets the payload from
 * GetDamageAndEffects. The _isExploding flag links Explode, DestroyAfterExplosion and
 * DestroyGracefully, so a blast runs once and the object survives its 1.1 second animation.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Collections;

public class PiercingArrowBehaviour : Projectile
{
    public ParticleSystem poisonPS;
    public ParticleSystem firePS;
    public ParticleSystem icePS;

    /// <summary>
    /// Set only for fire, ice or poison arrows; explosive arrows leave it null, so
    /// DestroyGracefully skips the particle hand-off for them.
    /// </summary>
    ParticleSystem _activePS;
    Rigidbody2D _rb;
    Animator _animator;
    SpriteRenderer _renderer;
    DamageAndEffectContainer _attackEffects;
    DamageAndEffectContainer _explosionEffects;
    /// <summary>
    /// Remaining targets this arrow may hit, seeded from the attacker's numTargets; at zero every
    /// further trigger is ignored.
    /// </summary>
    int _life;
    bool _isExplosiveArrow;

    
    AudioSource _audioSource;
    AudioClip _audioClip;
    
    bool _isPlayer;
    float _aliveTime;
    /// <summary>
    /// True from the start of Explode until DestroyAfterExplosion runs; while set, both Explode and
    /// DestroyGracefully return at once.
    /// </summary>
    bool _isExploding;
    
    private void Awake()
    {
        projectileType = ProjectileType.PiercingArrow;   
        _audioSource = GetComponent<AudioSource>();
        _audioSource.volume = SoundManager.Instance.soundVolume;
    }

    /// <summary>
    /// combatOrigin must be assigned before this first frame, since the payload is built from it
    /// only here.
    /// </summary>
    private void Start()
    {
        _rb = GetComponent<Rigidbody2D>();
        _animator = GetComponent<Animator>();
        _renderer = GetComponent<SpriteRenderer>();
        
        _aliveTime = 1f;
        
        if(combatOrigin != null)
        {
            _isPlayer = combatOrigin.isPlayer;
            DwarfStats attacker = combatOrigin.dwarfStats;
            _life = attacker.numTargets;
            
            _attackEffects = new DamageAndEffectContainer(combatOrigin, combatOrigin.combatStats.GetUltimateAmount());
            _attackEffects.ultimate = "Piercing Arrow";
            _attackEffects.impactForce.y = 0f;

            // The item checks are tried in order fire, ice, poison, explosive, and only the first
            // match applies. Fire and ice add the attacker's magic damage on top of the ultimate
            // amount; poison only switches the trail.
            if(attacker.specialItems.Contains("Fire Arrows"))
            {
                firePS.gameObject.SetActive(true);
                _attackEffects.dmg += combatOrigin.combatStats.GetMagicDamage();
                _activePS = firePS;
            }
            else if(attacker.specialItems.Contains("Ice Arrows"))
            {
                icePS.gameObject.SetActive(true);
                _attackEffects.dmg += combatOrigin.combatStats.GetMagicDamage();
                _activePS = icePS;
            }
            else if (attacker.specialItems.Contains("Poison Arrows"))
            {
                poisonPS.gameObject.SetActive(true);
                _activePS = poisonPS;
            }
            else if (attacker.specialItems.Contains("Explosive Arrows"))
            {
                _isExplosiveArrow = true;
                _audioClip = Resources.Load("Sounds/explosion_arrow") as AudioClip;
                _audioSource.clip = _audioClip;
                
                // Explosion damage replaces the copied value, e.g. dexterity 10 and multiplier 1.5
                // give 10 * 1.5 * 0.7 = 10.5.
                _explosionEffects = new DamageAndEffectContainer(_attackEffects);
                _explosionEffects.dmg = attacker.dexterity * combatOrigin.combatStats.GetDamageMultiplier() * 0.7f;
            }
        }
        else
        {
            Debug.LogError("No combatOrigin found for projectile: " + projectileType.ToString());
        }
        
        //particle emission rate depends on effect detail setting
        float emissionRate = 8f;
        // "high" returns and keeps the prefab emission rates, while any unlisted value falls
        // through with 8. For "medium", poison and fire get 4 per unit of distance and ice gets 2,
        // since ice runs at half the chosen rate.
        switch(SaveDataManager.Instance.playerSettings.effectDetails)
        {
            case "high":
                return;
            case "medium":
                emissionRate = 4f;
                break;
            case "low":
                emissionRate = 1f;
                break;
        }
        
        ParticleSystem.EmissionModule emission = poisonPS.emission;
        emission.rateOverDistance = emissionRate;
        
        emission = firePS.emission;
        emission.rateOverDistance = emissionRate;
        
        emission = icePS.emission;
        emission.rateOverDistance = emissionRate/2f;
    }

    void Update()
    {
        _aliveTime -= Time.deltaTime;
        // Once expired this branch runs every frame until the object is gone; the _isExploding
        // guard keeps Explode from repeating.
        if (_aliveTime <= 0f)
        {
            if (_isExplosiveArrow)
            {
                Explode();
            }
            else
            {
                DestroyGracefully();
            }
        }
    }

    public override DamageAndEffectContainer GetDamageAndEffects()
    {
        return _attackEffects;
    }

    private void OnTriggerEnter2D(Collider2D collider)
    {
        if (_life <= 0)
        {
            return;
        }

        CombatDummy combatDummy = collider.GetComponent<CombatDummy>();
        if (combatDummy == null)
        {
            return;
        }

        DwarfCombat otherDwarfCombat = combatDummy.GetAvailableDwarfCombat();
        if (otherDwarfCombat == null)
        {
            return;
        }

        // The budget drops before the hit is applied, so with numTargets 3 the third target both
        // takes damage and ends the arrow.
        _life--;
        otherDwarfCombat.OnProjectileCollision(this);
        if (_life == 0)
        {
            if (_isExplosiveArrow)
            {
                Explode();
            }
            else
            {
                DestroyGracefully();
            }

        }
    }

    private IEnumerator DestroyAfterExplosion(float delaySeconds)
    {
        yield return new WaitForSeconds(delaySeconds);
        _isExploding = false;
        DestroyGracefully();
    }

    public override void DestroyGracefully()
    {
        if (_isExploding)
        {
            return;
        }
        if (_activePS != null)
        {
            _activePS.Stop();
            // Unparenting lets the stopped trail outlive the arrow, with its own object removed
            // two seconds later.
            _activePS.gameObject.transform.parent = null;
            Destroy(_activePS.gameObject, 2f);
        }

        Destroy(this.gameObject);
    }

    void Explode()
    {
        if (_isExploding)
        {
            return;
        }
        _isExploding = true;

        _animator.Play("arrow_explosion_effect", 0);
        _audioSource.pitch = UnityEngine.Random.Range(0.7f, 1f);
        _audioSource.Play();
        // Freeze movement
        _rb.linearVelocity = Vector2.zero;

        DwarfCombat dwarfCombat = null;
        int layerMask;
        // Only colliders on the opposing side's layer are queried; without a combatOrigin
        // _isPlayer stays false and the Player layer is used.
        if (_isPlayer)
        {
            layerMask = 1 << LayerMask.NameToLayer("Enemy");
        }
        else
        {
            layerMask = 1 << LayerMask.NameToLayer("Player");
        }
        
        var targets = Physics2D.OverlapCircleAll(transform.position, 0.48f, layerMask);
        
        foreach(var target in targets)
        {
            // Unlike trigger hits, the blast looks for DwarfCombat directly on each overlapping
            // collider and skips those without one.
            dwarfCombat = target.GetComponent<DwarfCombat>();
            if (dwarfCombat != null)
            {
                dwarfCombat.ReceiveDamage(_explosionEffects, true, false, false);
            }
        }
        
        // Destroy after the explosion has played
        StartCoroutine(DestroyAfterExplosion(1.1f));
    }
}

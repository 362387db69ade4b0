/*
 * Drives a pooled arrow projectile from launch to disposal. Init caches components and sets side
 * and trail density once; SetOrigin then resets every per-shot field, picks damage and trail from
 * the shooter's stats and applies the launch impulse. Update steers the sprite along its velocity
 * until a ground check, a trigger hit or a countdown stops it. Hits are settled in
 * OnTriggerEnter2D and OnTargetHit. Every path ends in DestroyGracefully, which deactivates the
 * object rather than destroying it, so SetOrigin can relaunch it.
 */
using System.Collections;
using UnityEngine;
public class ArrowBehaviour : Projectile {
    public ParticleSystem poisonPS, firePS, icePS;
    /// <summary>
    /// Tile the arrow is parented to when it lands, so a stuck shaft stays with that ground tile.
    /// </summary>
    private Transform _groundTileTransform;
    private ParticleSystem _activePS;
    private Rigidbody2D _rb;
    private Animator _animator;
    private SpriteRenderer _renderer;
    private DamageAndEffectContainer _attackEffects;
    private DamageAndEffectContainer _explosionEffects;
    private Collider2D _collider;
    private AudioSource _audioSource;
    private AudioClip _audioClip;
    /// <summary>
    /// World y at which the arrow counts as having hit the ground; rolled per shot in SetOrigin.
    /// </summary>
    private float _ground;
    private bool _hit_obstacle;
    private float _destroyTimer;
    private int _originalLayer;
    private float _arrowDestroyDelay;
    private bool _isExplosiveArrow;
    private bool _isPlayer;
    /// <summary>
    /// Chance from 0 to 1 that a staggering shot passes through a target instead of stopping; 0
    /// disables the roll.
    /// </summary>
    private float _staggeringShotPenetrationChance;
    /// <summary>
    /// Guards DestroyDelayed so only the first delayed destroy per shot runs; SetOrigin clears it.
    /// </summary>
    private bool _destroyInitiated;

    /// <summary>
    /// Must run before SetOrigin, which uses the components cached here.
    /// </summary>
    public void Init(bool isPlayer, Transform groundTileTransform) {
        if (isPlayer) {
            _originalLayer = LayerMask.NameToLayer("ArrowPlayer");
        } else {
            _originalLayer = LayerMask.NameToLayer("ArrowEnemy");
        }

        _rb = GetComponent<Rigidbody2D>();
        _animator = GetComponent<Animator>();
        _renderer = GetComponent<SpriteRenderer>();
        _collider = GetComponent<Collider2D>();

        _isPlayer = isPlayer;
        _groundTileTransform = groundTileTransform;

        _audioSource = GetComponent<AudioSource>();
        _audioSource.volume = SoundManager.Instance.soundVolume;

        float emissionRate = 8;
        switch (SaveDataManager.Instance.playerSettings.effectDetails) {
            // For "high" the method returns here, so all three trails keep the emission rates they
            // already had.
            case "high": return;
            case "medium":
                emissionRate = 4;
                break;
            case "low":
                emissionRate = 1;
                break;
        }

        var emission = poisonPS.emission;
        emission.rateOverDistance = emissionRate;

        
        emission = firePS.emission;
        emission.rateOverDistance = emissionRate;

        emission = icePS.emission;
        // Ice trails emit at half rate: "medium" gives 2 and "low" gives 0.5 per unit of distance.
        emission.rateOverDistance = emissionRate / 2f;
    }

    /// <summary>
    /// Relaunches a pooled arrow from the shooter's position, so every field a previous shot may
    /// have changed is reset before the impulse is applied.
    /// </summary>
    public void SetOrigin(DwarfCombat dwarfCombat, Projectile.ProjectileType pt, Vector2 launchForce, Quaternion rotation) {   
        transform.parent = null;
        // The arrow lands once its y falls to a random height between -1 and -0.75, so grounded
        // arrows do not all line up.
        _ground = Random.Range(-0.75f, -1f);
        _hit_obstacle = false;
        _destroyInitiated = false;
        _destroyTimer = 0;
        _staggeringShotPenetrationChance = 0f;

        isStuckInHelmet = false;

        _rb.linearVelocity = Vector3.zero;
        _arrowDestroyDelay = ObjectPoolingManager.Instance.getArrowDestroyDelay();

        _renderer.enabled = true;
        _animator.enabled = true;
        _collider.enabled = true;

        gameObject.layer = _originalLayer;
        _hit_obstacle = false;
        _rb.bodyType = RigidbodyType2D.Dynamic;

        _rb.constraints = RigidbodyConstraints2D.FreezeRotation;

        _rb.simulated = true;
        combatOrigin = dwarfCombat;
        projectileType = pt;

        firePS.gameObject.SetActive(false);
        icePS.gameObject.SetActive(false);
        poisonPS.gameObject.SetActive(false);


        transform.position = combatOrigin.transform.position;

        DwarfStats dwarfStats = combatOrigin.dwarfStats;
        // Starts from the shooter's base attack; a staggering shot replaces this damage, and fire
        // or ice arrows add to it below.
        _attackEffects = new DamageAndEffectContainer(combatOrigin, combatOrigin.combatStats.GetBaseAttackAmount(false));

        _isExplosiveArrow = false;
        
        switch (projectileType) {
            
            case Projectile.ProjectileType.StaggeringShot:
                // Flat shots keep their height and lower the ground by 2, so the ground check only
                // fires if they are launched at or below that line; otherwise the 5-second timer
                // ends them.
                _rb.constraints |= RigidbodyConstraints2D.FreezePositionY;
                _ground -= 2f;
                Vector2 newPos = combatOrigin.transform.position;
                newPos.y -= 0.15F;
                transform.position = newPos;
                _attackEffects.dmg = combatOrigin.combatStats.GetUltimateAmount();
                _attackEffects.ultimate = "Staggering Shot";
                _attackEffects.isDodgeable = false;
                _destroyTimer = 5;

                if (dwarfStats.specialItems.Contains("Explosive Arrows")) {
                    _isExplosiveArrow = true;
                }

                if (dwarfStats.itemSet.Contains("Moonlight Set")) {
                    _staggeringShotPenetrationChance = 0.35f;
                }

                break;

            case Projectile.ProjectileType.Bolt:
                _rb.constraints |= RigidbodyConstraints2D.FreezePositionY;
                _ground -= 2f;
                Vector2 pos = combatOrigin.transform.position;
                pos.y -= 0.15F;
                transform.position = pos;
                _destroyTimer = 5;
                break;

            case Projectile.ProjectileType.Arrowgance:                
                _attackEffects.ultimate = "Arrowgance";
                if (dwarfStats.specialItems.Contains("Explosive Arrows")) {
                    _isExplosiveArrow = true;
                } 
                break;

            case Projectile.ProjectileType.IronArrow:                
                _attackEffects.ultimate = "Iron Storm";
                if (dwarfStats.specialItems.Contains("Explosive Arrows")) {
                    _isExplosiveArrow = true;
                } 
                break;

        }

        // Only one element applies, checked fire, then ice, then poison. Fire and ice add magic
        // damage; poison only turns on its trail here.
        if (dwarfStats.specialItems.Contains("Fire Arrows")) {
            _attackEffects.dmg += combatOrigin.combatStats.GetMagicDamage();
            firePS.gameObject.SetActive(true);
            _activePS = firePS;

        } else if (dwarfStats.specialItems.Contains("Ice Arrows")) {
            _attackEffects.dmg += combatOrigin.combatStats.GetMagicDamage();
            icePS.gameObject.SetActive(true);
            _activePS = icePS;

        } else if (dwarfStats.specialItems.Contains("Poison Arrows")) {
            poisonPS.gameObject.SetActive(true);
            _activePS = poisonPS;

        }

        if (_isExplosiveArrow) {
            _animator.Play("arrow_explosive");
            _audioClip = Resources.Load("Sounds/explosion_arrow") as AudioClip;                
            _audioSource.clip = _audioClip;

            _explosionEffects = new DamageAndEffectContainer(_attackEffects);
            // The explosion copies the hit effects but gets its own damage, e.g. dexterity 20 with
            // multiplier 1.5 gives 20 × 1.5 × 0.7 = 21.
            _explosionEffects.dmg = dwarfStats.dexterity * dwarfCombat.combatStats.GetDamageMultiplier() * 0.7f;
        } else {
            _animator.Play("arrow");
        }

        // The rotation is set before the impulse. Update overwrites it from the velocity each
        // frame.
        transform.rotation = rotation;
        _rb.AddForce(launchForce, ForceMode2D.Impulse);
    }

    void Update() {
        if (!_hit_obstacle) {
            trackMovement();
            checkGroundHit();

            // Only the flat shots get a timer; SetOrigin clears _destroyTimer for other types.
            if (_destroyTimer > 0) {
                _destroyTimer -= Time.deltaTime;
                if (_destroyTimer <= 0) {
                    DestroyGracefully();
                }
            }

        }
    }

    /// <summary>
    /// Returns true once the arrow reaches _ground. The arrow is then frozen and parented to the
    /// tile, and either explodes or shows a shaft that is removed after the pooled delay.
    /// </summary>
    private bool checkGroundHit() {
        if (transform.position.y <= _ground) {
            ObstacleHit(true);
            if (_isExplosiveArrow) {
                Explode();
            } else {
                _animator.Play("arrow_shaft");
                StartCoroutine(DestroyDelayed(_arrowDestroyDelay));
            }
            return true;
        }

        return false;
    }

    /// <summary>
    /// Stops physics, moves the arrow to a layer named IgnoreCollision and disables the collider,
    /// so no further triggers reach OnTriggerEnter2D. Setting _hit_obstacle also stops Update. Only
    /// ground hits reparent; body hits are attached to the target by OnTriggerEnter2D.
    /// </summary>
    private void ObstacleHit(bool hitGround) {
        _rb.linearVelocity = Vector2.zero;
        _rb.bodyType = RigidbodyType2D.Kinematic;
        _rb.simulated = false;
        gameObject.layer = LayerMask.NameToLayer("IgnoreCollision");
        _hit_obstacle = true;
        _collider.enabled = false;

        if (hitGround) {
            transform.parent = _groundTileTransform;
        }

        if (_activePS != null) {
            _activePS.Stop();
        }
    }

    public override DamageAndEffectContainer GetDamageAndEffects() {
        return _attackEffects;
    }

    /// <summary>
    /// Points the sprite along its velocity, e.g. a velocity of (1, 1) gives 45°. A zero velocity
    /// gives Atan2(0, 0) = 0, so the arrow faces right.
    /// </summary>
    private void trackMovement() {
        Vector2 vel = _rb.linearVelocity;
        float angle = Mathf.Atan2(vel.y, vel.x) * Mathf.Rad2Deg;
        transform.rotation = Quaternion.AngleAxis(angle, Vector3.forward);
    }

    private void Explode() {
        // Cleared first so the same shot cannot explode twice.
        _isExplosiveArrow = false;
        _animator.Play("arrow_explosion_effect");

        _audioSource.pitch = Random.Range(0.7f, 1f);
        _audioSource.Play();

        DwarfCombat dwarfCombat = null;
        // Only colliders on the opposing side's layer, within a radius of 0.48, take explosion
        // damage.
        int targetMask = _isPlayer ? (1 << LayerMask.NameToLayer("Enemy")) : (1 << LayerMask.NameToLayer("Player"));
        Collider2D[] hits = Physics2D.OverlapCircleAll(transform.position, 0.48f, targetMask);
        foreach (Collider2D hit in hits) {
            dwarfCombat = hit.GetComponent<DwarfCombat>();
            if (dwarfCombat != null) {
                dwarfCombat.ReceiveDamage(_explosionEffects, true);
            }
        }

        // The 1.1-second wait leaves time for the explosion animation and sound before the arrow
        // is deactivated.
        StartCoroutine(DestroyDelayed(1.1F));
    }

    /// <summary>
    /// Only objects with a CombatDummy count as targets; other triggers are ignored. Once
    /// _hit_obstacle is set, later triggers do nothing.
    /// </summary>
    private void OnTriggerEnter2D(Collider2D collider) {
        CombatDummy combatDummy = collider.GetComponent<CombatDummy>();
        if (combatDummy == null) {
            return;
        }

        if (!_hit_obstacle) {
            DwarfCombat target = combatDummy.GetAvailableDwarfCombat();

            if (target == null || target.dwarfStats.isDead) {
                return;
            }

            // Moonlight Set gives a 35% roll per target: on success the arrow hits and keeps
            // flying without calling ObstacleHit.
            if (_staggeringShotPenetrationChance > 0f && Random.Range(0f,1f) < _staggeringShotPenetrationChance) {
                OnTargetHit(target, true, false);
                return;
            }

            ObstacleHit(false);

            // An explosive arrow explodes where it hit and skips the direct hit, so damage comes
            // only from the explosion radius.
            if (_isExplosiveArrow) {
                Explode();
                return;
            }


            _animator.Play("arrow_shaft");

            // Moves the arrow into the target's character sorting layer so the stuck shaft draws
            // with that character.
            _renderer.sortingLayerID = SortingLayer.NameToID("Char " + target.GetDrawingLayer().ToString());

            target.AttachProjectileToTransform(this, combatDummy.dummyPosition);
            // Against demons the hit still lands, but the arrow is removed instead of staying
            // stuck.
            if (target.dwarfStats.race == Race.Demon) {
                OnTargetHit(target, false, true);
            } else {
                OnTargetHit(target, false, false);
            }

        }
    }

    /// <summary>
    /// Applies the hit through target.OnProjectileCollision. Its result decides whether the arrow
    /// sticks: piercing arrows keep flying and call GetHit only when it returns true, while other
    /// arrows are removed unless it returns true and destroyArrow is false.
    /// </summary>
    private void OnTargetHit(DwarfCombat target, bool isPiercing, bool destroyArrow = false) {
        bool arrowStick = target.OnProjectileCollision(this);

        // Staggering shots halt the target's advance even when they pierce.
        if (projectileType == ProjectileType.StaggeringShot) {
            target.StopForwardMovement();
        }

        if (isPiercing) {
            if (arrowStick) {
                target.GetHit();
            }
            return;
        }

        if ((!arrowStick) | destroyArrow) {
            DestroyGracefully();
            return;
        }

        target.GetHit();

        // Registers the stuck arrow with the target's status handler, which holds it while it
        // stays attached.
        target.statusHandler.AddArrow(gameObject);
    }

    public IEnumerator DestroyDelayed(float delaySeconds) {
        if (_destroyInitiated) {
            yield break;
        }
        _destroyInitiated = true;
        yield return new WaitForSeconds(delaySeconds);
        DestroyGracefully();
    }

    public override void DestroyGracefully() {
        transform.parent = null;
        // StartCoroutine needs an active object. When a trail is active, the sprite is hidden and
        // the particles get 2 seconds to fade before deactivation.
        if (_activePS != null && isActiveAndEnabled) {
            StartCoroutine(StopParticleSystemAndDestroy());
            return;
        }

        gameObject.SetActive(false);
    }

    private IEnumerator StopParticleSystemAndDestroy() {
        _activePS.Stop();
        _renderer.enabled = false;
        yield return new WaitForSeconds(2F);
        gameObject.SetActive(false);
    }

}

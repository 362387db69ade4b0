/*
 * Simulates a thrown gas grenade or toxic flask that flies under physics, faces along its velocity
 * and bursts when it falls to a randomly chosen ground height. The burst poisons and damages each
 * living opponent within a small circle, using damage data built in Start from the thrower's
 * dexterity. The object is then removed after a short delay, while its particle trail fades on its
 * own. projectileType and combatOrigin must be set before Start runs; source and info are used
 * only by the flask.
 */
using System.Collections;
using UnityEngine;

public class GrenadeBehaviour : Projectile
{
    public ParticleSystem poisonPS;
    public ParticleSystem firePS;
    public ParticleSystem icePS;

    private ParticleSystem _activePS;

    private Rigidbody2D _rb;

    private Animator _animator;

    private SpriteRenderer _renderer;

    private DamageAndEffectContainer _attackEffects;

    private AudioSource _audioSource;

    private AudioClip _clipExplosion;

    private float _ground;

    private bool _hit_obstacle;

    private bool _isPlayer;

    [HideInInspector]
    public string source = "";

    [HideInInspector]
    public string info = "other";

    private void Awake()
    {
        _audioSource = GetComponent<AudioSource>();
        _audioSource.volume = SoundManager.Instance.soundVolume;
        _clipExplosion = Resources.Load("Sounds/grenade_gas") as AudioClip;
        _rb = GetComponent<Rigidbody2D>();
        _animator = GetComponent<Animator>();
        // Each grenade lands at its own height between -0.9 and -0.75.
        _ground = Random.Range(-0.75f, -0.9f);
        _hit_obstacle = false;
        _renderer = GetComponent<SpriteRenderer>();
    }

    private void Start()
    {
        // The layer decides the side: only the ArrowEnemy layer marks an enemy throw, and the side
        // chooses which layer the burst hits.
        _isPlayer = true;
        if (gameObject.layer == LayerMask.NameToLayer("ArrowEnemy"))
        {
            _isPlayer = false;
        }
        DwarfStats dwarfStats = combatOrigin.dwarfStats;
        // Damage is dexterity times the damage multiplier and never crits. For example, dexterity
        // 10 with multiplier 1.5 deals 15 to each dwarf caught.
        _attackEffects = new DamageAndEffectContainer(combatOrigin, dwarfStats.dexterity * combatOrigin.combatStats.GetDamageMultiplier());
        _attackEffects.canCrit = false;
        // Both projectile types use the poison trail.
        poisonPS.gameObject.SetActive(true);
        _activePS = poisonPS;
        switch (projectileType)
        {
            case ProjectileType.Grenade:
                _animator.Play("grenade_gas", 0);
                _attackEffects.ultimate = "Gas Grenade";
                break;
            case ProjectileType.FlaskToxic:
                _animator.Play("flask_toxic", 0);
                _attackEffects.source = source;
                _attackEffects.info = info;
                // The flask applies no knockback.
                _attackEffects.impactForce = new Vector2(0f, 0f);
                break;
        }
    }

    private void Update()
    {
        // Once the grenade has burst, _hit_obstacle stops the rotation and ground checks, so the
        // burst happens only once.
        if (!_hit_obstacle)
        {
            trackMovement();
            checkGroundHit();
        }
    }

    private bool checkGroundHit()
    {
        if (transform.position.y <= _ground)
        {
            // Landing freezes the grenade in place: the kinematic body ignores gravity, rotation
            // resets to upright, and the sprite is lifted 0.32 so the explosion animation sits
            // above the landing point.
            _rb.linearVelocity = Vector2.zero;
            _rb.bodyType = RigidbodyType2D.Kinematic;
            _rb.freezeRotation = true;
            transform.rotation = Quaternion.identity;
            Vector2 position = transform.position;
            position.y += 0.32f;
            transform.position = position;
            _animator.Play("explosion_gas", 0);
            // Moving to the IgnoreCollision layer keeps the landed grenade out of further
            // contacts.
            gameObject.layer = LayerMask.NameToLayer("IgnoreCollision");
            _hit_obstacle = true;
            if (_activePS != null)
            {
                _activePS.Stop();
            }
            Explosion();
            StartCoroutine(DestroyDelayed(1.2f));
            return true;
        }
        return false;
    }

    private void Explosion()
    {
        _audioSource.clip = _clipExplosion;
        _audioSource.Play();
        int layerMask;
        if (_isPlayer)
        {
            layerMask = 1 << LayerMask.NameToLayer("Enemy");
        }
        else
        {
            layerMask = 1 << LayerMask.NameToLayer("Player");
        }
        // The search is a circle of radius 0.8 around the landing point, on the opposing layer
        // only.
        Collider2D[] colliders = Physics2D.OverlapCircleAll(transform.position, 0.8f, layerMask);
        for (int i = 0; i < colliders.Length; i++)
        {
            CombatDummy combatDummy = colliders[i].GetComponent<CombatDummy>();
            if (combatDummy == null)
            {
                continue;
            }
            DwarfCombat availableDwarfCombat = combatDummy.GetAvailableDwarfCombat();
            // Dead dwarves are skipped, so they receive neither the debuff nor the damage.
            if (availableDwarfCombat == null || availableDwarfCombat.dwarfStats.isDead)
            {
                continue;
            }
            // Poison uses its standard duration and names the thrower as its source.
            availableDwarfCombat.statusHandler.ApplyDebuff(StatusHandler.Debuff.Poisoned, StatusHandler.DebuffStandardDuration[StatusHandler.Debuff.Poisoned], combatOrigin, 1, 0f);
            availableDwarfCombat.ReceiveDamage(_attackEffects);
        }
    }

    public override DamageAndEffectContainer GetDamageAndEffects()
    {
        return _attackEffects;
    }

    private void trackMovement()
    {
        Vector2 velocity = _rb.linearVelocity;
        // 57.29578 converts radians to degrees, so the sprite points along its flight; falling
        // straight down gives -90.
        float angle = Mathf.Atan2(velocity.y, velocity.x) * 57.29578f;
        transform.rotation = Quaternion.AngleAxis(angle, Vector3.forward);
    }

    private IEnumerator DestroyDelayed(float delaySeconds)
    {
        yield return new WaitForSeconds(delaySeconds);
        DestroyGracefully();
    }

    public override void DestroyGracefully()
    {
        if (_activePS != null)
        {
            _activePS.Stop();
            // Detaching the particle system lets it outlive the grenade and keep fading for 3 s
            // before it is removed itself.
            _activePS.gameObject.transform.parent = null;
            Destroy(_activePS.gameObject, 3f);
        }
        Destroy(gameObject);
    }
}

/*
 * A thrown axe that spins while flying. On reaching a combat dummy with an available combatant, it
 * sticks at a random angle, attaches to the dummy, plays its impact sound and reports the hit. Its
 * unblockable, undodgeable ultimate effect carries a bleeding debuff and 1.5 times the melee
 * horizontal impact force. An axe that hits nothing is destroyed after five seconds of flight, and
 * a stuck one ten seconds after impact.
 */
using UnityEngine;

public class ThrowingAxeBehaviour : Projectile
{
    private Rigidbody2D _rb;
    private Animator _animatorAxe;
    public Animator _animatorThrowEffect;
    public SpriteRenderer _rendererThrowEffect;
    public AudioClip impactClip;
    private SpriteRenderer _renderer;

    private DamageAndEffectContainer _attackEffects;

    private bool _hit_obstacle;

    private AudioSource _audioSource;
    private Collider2D _collider;

    private float _flyingTimer;

    private void Awake()
    {
        _rb = GetComponent<Rigidbody2D>();
        _animatorAxe = GetComponent<Animator>();
        _hit_obstacle = false;
        _renderer = GetComponent<SpriteRenderer>();
        projectileType = ProjectileType.ThrowingAxe;

        _audioSource = GetComponent<AudioSource>();
        _audioSource.volume = SoundManager.Instance.soundVolume;
        _audioSource.pitch = Random.Range(0.8f, 1.1f);

        _collider = GetComponent<Collider2D>();
    }

    private void Start()
    {
        InitAttackEffects();
    }

    private void InitAttackEffects()
    {
        DwarfStats dwarfStats = combatOrigin.dwarfStats;

        _attackEffects = new DamageAndEffectContainer(combatOrigin, combatOrigin.combatStats.GetUltimateAmount());
        _attackEffects.ultimate = "Axe Throw";
        _attackEffects.isDodgeable = false;
        _attackEffects.isBlockable = false;

        _attackEffects.debuffs.Add(StatusHandler.Debuff.Bleeding, new System.Collections.Generic.List<float>() { 1f, 10f });

        Vector2 impactForce = dwarfStats.getImpactForceMelee();
        // For example, a melee force of (2, 1) becomes (3, 1).
        impactForce.x = impactForce.x * 1.5f;
        _attackEffects.impactForce = impactForce;
    }

    private void Update()
    {
        if (_hit_obstacle == false)
        {
            // Spins at 730 degrees per second, clockwise when moving toward positive x and
            // counter-clockwise otherwise. The spin and the flight timer stop once the axe has
            // hit.
            float sign = Mathf.Sign(_rb.linearVelocity.x);
            transform.Rotate(Vector3.forward * -730f * sign * Time.deltaTime);

            _flyingTimer += Time.deltaTime;
            if (_flyingTimer > 5f)
            {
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
        if (_hit_obstacle) return;
        // The trigger can fire before Start, so the effect container is built here if it is still
        // missing.
        if (_attackEffects == null) InitAttackEffects();

        CombatDummy dummy = collider.GetComponent<CombatDummy>();
        if (dummy == null) return;

        DwarfCombat dwarfCombat = dummy.GetAvailableDwarfCombat();
        if (dwarfCombat == null) return;

        if (_rb == null) return;
        _rb.linearVelocity = Vector2.zero;
        // The integer Random.Range excludes its maximum, so the stuck angle lies between -10 and
        // -169 degrees.
        _rb.SetRotation(-Random.Range(10, 170));
        _rb.bodyType = RigidbodyType2D.Kinematic;

        _animatorAxe.Play("axe_stuck", 0);
        _rendererThrowEffect.enabled = false;
        _animatorThrowEffect.enabled = false;

        gameObject.layer = LayerMask.NameToLayer("IgnoreCollision");

        // Using the target's character sorting layer draws the stuck axe together with the target.
        _renderer.sortingLayerID = SortingLayer.NameToID("Char " + dwarfCombat.GetDrawingLayer());
        dwarfCombat.AttachProjectileToTransform(this, dummy.dummyPosition);

        _audioSource.clip = impactClip;
        _audioSource.Play();

        OnTargetHit(dwarfCombat);

        _hit_obstacle = true;

        _collider.enabled = false;
        Destroy(gameObject, 10f);
    }

    private void OnTargetHit(DwarfCombat target)
    {
        // If the target rejects the projectile, it is removed through DestroyGracefully; otherwise
        // the target takes a hit and records when the axe was embedded.
        if (target.OnProjectileCollision(this) == false)
        {
            DestroyGracefully();
            return;
        }
        else
        {
            target.GetHit();
            target.SetAxeEmbedded(Time.time);
        }
    }
}

/*
 * A lingering wave that strikes each combat dummy it overlaps, but only on pulses every 0.2
 * seconds. It stops once it has struck as many times as the origin's target count, or after four
 * seconds. Its unblockable, undodgeable ultimate effect carries a shocked debuff and a quarter of
 * the origin's impact force.
 */
using UnityEngine;


public class ThunderwaveBehaviour : Projectile
{
    private Rigidbody2D _rb;
    private Animator _animator;
    private SpriteRenderer _renderer;

    private DamageAndEffectContainer _attackEffects;

    protected bool _isPlayer;

    protected float _impactTimer;
    private float _durationTimer;

    private int _life;

    private AudioSource _audioSource;

    private void Awake()
    {
        _rb = GetComponent<Rigidbody2D>();
        _animator = GetComponent<Animator>();
        _renderer = GetComponent<SpriteRenderer>();

        _audioSource = GetComponent<AudioSource>();
        _audioSource.volume = SoundManager.Instance.soundVolume;
        _audioSource.pitch = Random.Range(0.9f, 1.1f);
    }

    private void Start()
    {
        InitAttackEffects();
    }

    private void Update()
    {
        _impactTimer += Time.deltaTime;
        _durationTimer += Time.deltaTime;
        // The timer is zero only between the Update that resets it and the next Update, and that
        // is the window in which OnTriggerStay2D may strike.
        if (_impactTimer > 0.2f) _impactTimer = 0f;

        if (_durationTimer > 4f) DestroyGracefully();
    }

    private void InitAttackEffects()
    {
        projectileType = ProjectileType.Thunderwave;

        DwarfStats dwarfStats = combatOrigin.dwarfStats;

        _attackEffects = new DamageAndEffectContainer(combatOrigin, combatOrigin.combatStats.GetUltimateAmount());
        _attackEffects.ultimate = "Thunderwave";
        _attackEffects.isDodgeable = false;
        _attackEffects.isBlockable = false;
        _attackEffects.debuffs.Add(StatusHandler.Debuff.Shocked, new System.Collections.Generic.List<float>() { 0.2f, StatusHandler.DebuffStandardDuration[StatusHandler.Debuff.Shocked] });

        _isPlayer = combatOrigin.isPlayer;

        Vector2 impactForce = dwarfStats.getImpactForce() * 0.25f;
        _attackEffects.impactForce = impactForce;
        // Sets the strike budget: for example, numTargets 3 allows three strikes before removal.
        _life = dwarfStats.numTargets;
    }

    public override DamageAndEffectContainer GetDamageAndEffects()
    {
        return _attackEffects;
    }

    private void OnTriggerStay2D(Collider2D collider)
    {
        // Steps outside a pulse and an exhausted budget are ignored.
        if (_impactTimer != 0) return;
        if (_life <= 0) return;

        CombatDummy dummy = collider.GetComponent<CombatDummy>();
        if (dummy == null) return;
        if (_attackEffects == null) InitAttackEffects();

        DwarfCombat dwarfCombat = dummy.GetAvailableDwarfCombat();
        if (dwarfCombat == null) return;

        dwarfCombat.OnProjectileCollision(this);

        // Every strike uses one life, including several dummies struck in the same pulse.
        _life--;
        if (_life == 0)
        {
            DestroyGracefully();
        }
    }

    public override void DestroyGracefully()
    {
        Destroy(gameObject);
    }
}

/*
 * Drives the thundering shuriken, a short-lived spinning projectile that shocks targets and may
 * pass through each one at random. Its sound plays on Awake, and the hit payload is built lazily
 * on the first trigger. DestroyGracefully hides the shuriken and stops its behaviour, then removes
 * it one second later.
 */
using UnityEngine;

public class ShurikenBehaviour : Projectile
{
    public ParticleSystem thunderPS;
    public Transform shurikenSpriteTransform;
    public Rigidbody2D rigidBody;
    public AudioSource audioSource;
    public Collider2D projectileCollider;

    private DamageAndEffectContainer _attackEffects;
    private float _penetrationChance = 0.5f;
    private float _flyingTimer;
    private bool _hit_obstacle;
    private bool _isPlayer = true;

    void Awake()
    {
        AdjustSound();
    }

    void AdjustSound()
    {
        audioSource.volume = SoundManager.Instance.soundVolume;
        audioSource.pitch = UnityEngine.Random.Range(0.9f, 1.1f);
        audioSource.Play();
    }

    void InitAttackEffects()
    {
        projectileType = ProjectileType.Shuriken;
        
        var dwarfStats = combatOrigin.dwarfStats;
        _attackEffects = new DamageAndEffectContainer(combatOrigin, combatOrigin.combatStats.GetUltimateAmount());
        _attackEffects.ultimate = "Thundering Shuriken";
        _attackEffects.isDodgeable = true;
        _attackEffects.debuffs.Add(StatusHandler.Debuff.Shocked, new(){0.1f, StatusHandler.DebuffStandardDuration[StatusHandler.Debuff.Shocked]});
        _isPlayer = combatOrigin.isPlayer;
        Vector2 impactForce = dwarfStats.getImpactForceProjectile();
        impactForce.y = 0f;
        _attackEffects.impactForce = impactForce;
    }

    void Update()
    {
        if (_hit_obstacle) return;

        // Spins at 900 degrees per second, direction following horizontal velocity; it is retired
        // after half a second of flight.
        var rotationSign = Mathf.Sign(rigidBody.linearVelocity.x);
        shurikenSpriteTransform.Rotate(Vector3.forward * -900f * rotationSign * Time.deltaTime);

        _flyingTimer += Time.deltaTime;
        if (_flyingTimer > 0.5f)
        {
            DestroyGracefully();
        }
    }

    public override DamageAndEffectContainer GetDamageAndEffects()
    {
        return _attackEffects;
    }

    private void OnTriggerEnter2D(Collider2D collider)
    {
        if (_hit_obstacle) return;
        
        // Built here rather than in Awake because combatOrigin is assigned after spawning.
        if (_attackEffects == null)
        {
            InitAttackEffects();
        }
        
        CombatDummy combatDummy = collider.GetComponent<CombatDummy>();
        if (combatDummy == null)
        {
            return;
        }
        
        DwarfCombat otherDwarfCombat = combatDummy.GetAvailableDwarfCombat();
        if (otherDwarfCombat == null) return;
        otherDwarfCombat.OnProjectileCollision(this);

        float penetrationModifier = 1f;
        // Shock status is read after OnProjectileCollision has run for this hit.
        if (otherDwarfCombat.statusHandler.HasDebuff(StatusHandler.Debuff.Shocked))
        {
            penetrationModifier = 1.5f;
        }

        // The shuriken keeps flying when the roll is at most 0.5, or 0.75 against a shocked
        // target; a roll of 0.6 ends it only on an unshocked target.
        if (Random.value > _penetrationChance * penetrationModifier)
        {
            DestroyGracefully();
        }
    }

    public override void DestroyGracefully()
    {
        thunderPS.Stop();
        thunderPS.gameObject.transform.parent = null;
        Destroy(thunderPS.gameObject, 1f);

        shurikenSpriteTransform.gameObject.SetActive(false);
        // Setting the flag stops the spin, timer and triggers, so the object lingers inert until
        // the delayed destroy.
        projectileCollider.enabled = false;
        
        _hit_obstacle = true;
        
        Destroy(gameObject, 1f);
    }
}

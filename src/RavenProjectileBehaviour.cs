/*
 * Drives a pooled raven summon that drifts sideways, bobs above a floor set from the caster's
 * ground, fears targets it touches and flashes a red outline on contact. Init fixes the direction
 * from the layer, and SetCaster resets timers, material and payload for each launch. Removal only
 * deactivates the object, so it can be reused. FixedUpdate ramps the push, keeps the raven aloft
 * and retires it after six seconds.
 */
using UnityEngine;
using System.Collections.Generic;

public class RavenProjectileBehaviour : Projectile
{
    private Rigidbody2D _rb;
    private Animator _animator;
    private SpriteRenderer _renderer;
    private DamageAndEffectContainer _attackEffects;

    private Vector2 _forceVectorX;
    private Vector2 _forceVectorY;
    private float _timer;
    private float _hitTimer;
    private float _direction = 1f;
    private float _startPosY;

    [SerializeField] private Material _outlineMaterialPrefab;
    private Material _origMaterial;
    private Material _outlineMaterial;

    void Awake()
    {
       projectileType = ProjectileType.Raven;
       _forceVectorX = new Vector2(0.1f, 0.0f);
       
        _rb = GetComponent<Rigidbody2D>();
        _animator = GetComponent<Animator>();
        _renderer = GetComponent<SpriteRenderer>();

       // A per-instance copy, so setting size and colour leaves the shared outline asset
       // untouched.
       _outlineMaterial = Instantiate(_outlineMaterialPrefab);
       _outlineMaterial.SetVector("_SpriteSize", new Vector2(128, 192));
       _outlineMaterial.SetColor("_OutlineColor", Color.red);
       _origMaterial = _renderer.material;

    }

    /// <summary>
    /// Must run before SetCaster, which multiplies the random push by _direction; ravens on the
    /// ArrowEnemy layer fly toward negative x.
    /// </summary>
    public void Init()
    {
        if (gameObject.layer == LayerMask.NameToLayer("ArrowEnemy"))
        {
            _direction = -1f;
        }
    }
    

    public void SetCaster(DwarfCombat dwarfCombat, string source = "BasicAttack", string info = "other")
    {
        _timer = 0f;
        _forceVectorX.x = _direction * Random.Range(0.05f, 0.15f);
        // Used once below as an upward launch of 0 to 15, then replaced by a small lift of 0.4 to
        // 1.2 for FixedUpdate.
        _forceVectorY = new Vector2(0f, Random.Range(0f, 15f));
        
        _renderer.material = _origMaterial;
        _startPosY = dwarfCombat.dwarfStats.GetGround() + 0.2f;
        _animator.Play("raven", 0, Random.Range(0f,1f));
        
        combatOrigin = dwarfCombat;
        
        var dwarfStats = combatOrigin.dwarfStats;
        _attackEffects = new DamageAndEffectContainer(combatOrigin, combatOrigin.combatStats.GetBaseAttackAmount(false));
        _attackEffects.source = source;
        _attackEffects.info = info;
        _attackEffects.impactForce = Vector2.zero;
        _attackEffects.debuffs.Add(StatusHandler.Debuff.Feared, new List<float>(){1f, 10f});
        
        _rb.AddForce(_forceVectorY);
        _forceVectorY.y = Random.Range(0.4f, 1.2f);
    }

    void FixedUpdate()
    {
        _timer += Time.deltaTime;
        // The push scales with elapsed time capped at 3, e.g. half the base force at 0.5 seconds
        // and three times it from 3 seconds on.
        _rb.AddForce(_forceVectorX * Mathf.Min(3f, _timer));

        // Lift is added only below the floor, 0.2 above the caster's ground, which makes the raven
        // bob around it.
        if (transform.position.y < _startPosY)
        {
            _rb.AddForce(_forceVectorY);
        }

        if (_hitTimer > 0f)
        {
            _hitTimer -= Time.deltaTime;
            if (_hitTimer <= 0f)
            {
                _renderer.material = _origMaterial;
            }
        }
        
        if (_timer > 6f)
        {
            gameObject.SetActive(false);
        }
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
        
        // The flash shows on any dummy contact, even when no DwarfCombat is available to hit.
        _renderer.material = _outlineMaterial;
        _hitTimer = 0.25f;

        
        DwarfCombat otherDwarfCombat = combatDummy.GetAvailableDwarfCombat();
        if (otherDwarfCombat == null)
        {
            return;
        }

        OnTargetHit(otherDwarfCombat);
    }

    private void OnTargetHit(DwarfCombat dwarfCombat)
    {
        // Read before the hit lands, so a raven touching an already feared target keeps flying,
        // while one that applies a new fear is retired.
        var isAlreadyFeared = dwarfCombat.statusHandler.HasDebuff(StatusHandler.Debuff.Feared);
        dwarfCombat.OnProjectileCollision(this);

        if (!isAlreadyFeared)
        {
            DestroyGracefully();
        }
    }

    public override void DestroyGracefully()
    {
        gameObject.SetActive(false);
    }
}

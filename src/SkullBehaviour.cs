/*
 * Drives a falling skull, not a Projectile subtype, that points along its velocity while airborne.
 * On reaching a random ground height it explodes, damaging every collider the caster's enemy
 * filter matches within 0.64. Initialize must run before landing, because the blast uses the
 * supplied container and its attacker. After landing the skull freezes, plays its explosion
 * animation and sound, and flashes its glow material from white to black. It then removes itself
 * about 0.9 seconds later, detaching its stopped dark particles.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;

public class SkullBehaviour : MonoBehaviour
{
    public ParticleSystem darkPS;
    public Material glowMaterialBase;
        
    ParticleSystem _activePS;
    
    Rigidbody2D _rb;
    Animator _animator;
    SpriteRenderer _renderer;
    DamageAndEffectContainer _attackEffects;
    private DamageAndEffectContainer _attackEffectsDoom;
    
    AudioSource _audioSource;

    AudioClip _clipExplosion;

    float _ground;
    bool _hit_obstacle;

    DwarfCombat _caster;
    
    private Material _glowMaterial;
    
    void Awake()
    {
        _audioSource = GetComponent<AudioSource>();
        _audioSource.volume = SoundManager.Instance.soundVolume;
        _clipExplosion = Resources.Load("Sounds/grenade_gas") as AudioClip;
        
        _rb = GetComponent<Rigidbody2D>();
        _animator = GetComponent<Animator>();

        // A height between -0.95 and -0.8.
        _ground = Random.Range(-0.8f, -0.95f);
        _hit_obstacle = false;
        _renderer = GetComponent<SpriteRenderer>();
        // Instantiated so colour changes and tweens affect only this skull.
        _glowMaterial = Instantiate(glowMaterialBase);
        _glowMaterial.color = Color.white;
    }

    void Start()
    {
        _renderer.material = _glowMaterial;
        _renderer.material.SetColor("_Color", Color.white * 0.3f);
    }

    private IEnumerator DelayedEffects()
    {
        // Waits 0.1 seconds, tweens the shader's _Color from white to black over 0.2 seconds, then
        // removes the skull 0.8 seconds later.
        yield return new WaitForSeconds(0.1f);
        _renderer.material.DOColor(Color.black, "_Color", 0.2f).From(Color.white);
        yield return new WaitForSeconds(0.8f);
        DestroyGracefully();
    }

    public void Initialize(DamageAndEffectContainer attackEffects)
    {
        _caster = attackEffects.attacker;
        _attackEffects = attackEffects;
        
        // Skulls cast by non-players go to the ArrowEnemy layer.
        if(!_caster.isPlayer)
        {
            gameObject.layer = LayerMask.NameToLayer("ArrowEnemy");
        }

        darkPS.gameObject.SetActive(true);
        _activePS = darkPS;
    }

    void Update()
    {
        if (!_hit_obstacle)
        {
            trackMovement();
            checkGroundHit();
        }
    }

    /// <summary>
    /// Returns true on the landing frame; setting _hit_obstacle stops both tracking and further
    /// checks.
    /// </summary>
    private bool checkGroundHit()
    {
        if (transform.position.y<=_ground)
        {
            _rb.linearVelocity = Vector2.zero;
            _rb.bodyType = RigidbodyType2D.Kinematic;
            _rb.freezeRotation = true;
            transform.rotation = Quaternion.identity;
            
            Vector2 pos = transform.position;
            transform.position = pos;
            
            _animator.Play("explosion_skull", 0);
            gameObject.layer = LayerMask.NameToLayer("IgnoreCollision");
            _hit_obstacle = true;
            if (_activePS != null)
            {
                _activePS.Stop();
            }
            
            Explosion();
            return true;
        }

        return false;
    }

    private void Explosion()
    {
        _audioSource.clip = _clipExplosion;
        _audioSource.Play();
        StartCoroutine(DelayedEffects());
        
        DwarfCombat dwarfCombat = null;

        const float radius = 0.64f;
        // The pooled array is valid only up to size and is handed back after the loop, so results
        // must not be kept beyond it.
        var (size, results) = ColliderArrayPool.CheckCollisionsCircle(transform.position, radius,
            _attackEffects.attacker.contactFilterEnemy);

        for (int i = 0; i < size; i++)
        {
            var hit = results[i];
            var targetDummy = hit.GetComponent<CombatDummy>();
            if (targetDummy == null) continue;
            dwarfCombat = targetDummy.GetAvailableDwarfCombat();
            if (dwarfCombat == null) continue;
            dwarfCombat.ReceiveDamage(_attackEffects, true, false, false);
        }
        
        ColliderArrayPool.Return(results);
    }
    
    void trackMovement() {
        Vector2 velocity = _rb.linearVelocity;
        // Atan2 of the velocity gives the heading, e.g. velocity (1, -1) yields -45 degrees.
        float angle = Mathf.Atan2(velocity.y, velocity.x)*Mathf.Rad2Deg;
        transform.rotation = Quaternion.AngleAxis(angle, Vector3.forward);
    }

    void OnCollisionEnter2D(Collision2D col)
    {
        
    }

    public void DestroyGracefully()
    {
        if (_activePS != null)
        {
            _activePS.Stop();
            _activePS.gameObject.transform.parent = null;
        }

        Destroy(this.gameObject);
    }
}

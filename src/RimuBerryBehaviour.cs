/*
 * Drives a thrown healing berry that falls until it crosses a random ground height or touches a
 * target. It heals that target on behalf of the caster, then bursts in place and is removed 0.7
 * seconds later.
 */
using UnityEngine;

public class RimuBerryBehaviour : Projectile
{
    public Transform target;
    
    Rigidbody2D _rb;
    Animator _animator;
    SpriteRenderer _renderer;

    float _ground;
    bool _hit_obstacle;
    float _healAmount;

    private float _initTimer = 0.2f;
    
    void Awake()
    {
        _rb = GetComponent<Rigidbody2D>();
        _animator = GetComponent<Animator>();

        // A height between -1 and -0.75, so berries land at slightly different depths.
        _ground = Random.Range(-0.75f, -1f);
        _renderer = GetComponent<SpriteRenderer>();
        projectileType = ProjectileType.RimuBerry;
    }

    /// <summary>
    /// Must be called after spawning, otherwise the heal amount stays 0.
    /// </summary>
    public void InitRimuBerry(float healAmount)
    {
        _healAmount = healAmount;
    }

    // Update is called once per frame
    void Update()
    {
        if (_initTimer > 0f)
        {
            _initTimer -= Time.deltaTime;
        }
        
        if (!_hit_obstacle)
        {
            checkGroundHit();
        }

    }
    
    void checkGroundHit()
    {
        if (transform.position.y<=_ground)
        {
            HitObstacle();
        }
    }
    
    void HitObstacle()
    {
        _rb.linearVelocity = Vector2.zero;
        _rb.bodyType = RigidbodyType2D.Kinematic;
        _animator.Play("heal_explosion", 0);
        gameObject.layer = LayerMask.NameToLayer("IgnoreCollision");
        // The flag stops the ground check and further triggers, so a berry heals at most once.
        _hit_obstacle = true;
        Destroy(this.gameObject, 0.7f);
    }

    private void OnTriggerEnter2D(Collider2D collider)
    {
        // Contacts in the first 0.2 seconds after spawning are ignored.
        if (_initTimer > 0f)
        {
            return;
        }
        
        if (_hit_obstacle)
        {
            return;
        }
        
        CombatDummy combatDummy = collider.GetComponent<CombatDummy>();
        if (combatDummy == null)
        {
            return;
        }
        
        DwarfCombat otherDwarfCombat = combatDummy.GetAvailableDwarfCombat();
        if (otherDwarfCombat == null) return;


        otherDwarfCombat.ReceiveRimuBerry(combatOrigin, _healAmount);
        HitObstacle();
    }
}

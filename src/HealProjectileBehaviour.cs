/*
 * Shows a one-second healing burst attached to a target. Start parents it to target, so target
 * must be set before then, plays the animation, takes it out of collisions and schedules its
 * removal.
 */
using UnityEngine;

public class HealProjectileBehaviour : Projectile
{
    private Animator _animator;

    private SpriteRenderer _renderer;

    public Transform target;

    private void Awake()
    {
        _animator = GetComponent<Animator>();
        _renderer = GetComponent<SpriteRenderer>();
        projectileType = ProjectileType.HealOrb;
    }

    private void Start()
    {
        transform.parent = target;
        _animator.Play("heal_explosion", 0);
        gameObject.layer = LayerMask.NameToLayer("IgnoreCollision");
        Destroy(gameObject, 1f);
    }

    private void Update()
    {
    }
}

/*
 * A body variant with no arm motion: Attack only sets a cooldown end time that CanAttack waits
 * for, frame updates do nothing, and the helmet anchor is the object itself at a fixed offset of
 * 1000.
 */
using UnityEngine;

public class BodyAnimationBoar : BodyAnimation
{
    protected float					_attackTimer;

    public override void UpdateBodyAnimationFrame ( int frameNum )
    {
    }

    public override BodyAnimation.AttackType Attack ( float attackSpeed, bool displayVisualEffect = false )
    {
        _attackTimer				= Time.time + attackSpeed;

        return BodyAnimation.AttackType.None;
    }

    public override float GetCurrentHelmetOffset()
    {
        return 1000.0f;
    }

    public override Transform GetHelmetTransform()
    {
        return transform;
    }

    public override bool CanAttack()
    {
        if (Time.time < _attackTimer)
        {
            return false;
        }

        return true;
    }
}

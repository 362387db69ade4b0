/*
 * A demon body variant where arm rotation is disabled and an attack is a vertical jab of the main
 * hand. The hand is moved up at once, then eased back down by its own Update over the attack time,
 * and finally snapped to rest. Ultimates swap the hand animator's clip instead of using the charge
 * overlay.
 */
using UnityEngine;

public class BodyAnimationDemon : BodyAnimation
{
    private DemonOutfitter	_demonOutfitter;

    private float           _attackTranslationY		    = 0.1f;
    private AudioClip		_clipBasicAttack;

    /// <summary>
    /// Runs the base lookups first, then moves the pivot to (-0.25, 0.25) and requires the
    /// outfitter to be a DemonOutfitter; the cast throws otherwise.
    /// </summary>
    protected override void Awake ()
    {
        base.Awake ( );

        _shoulderRotationPoint.x    = -0.25f;
        _shoulderRotationPoint.y    = 0.25f;

        _demonOutfitter			    = (DemonOutfitter) _dwarfOutfitter;
        _clipBasicAttack		    = Resources.Load ( "Sounds/spider_fang" ) as AudioClip;
    }

    public override float GetCurrentHelmetOffset()
    {
        return 1000.0f;
    }

    public override void RotateShoulder ( float angle )
    {
        return;
    }

    /// <summary>
    /// Ignored, so _targetAngle stays 0 and the rotation step in Update is always 0.
    /// </summary>
    public override void RotateArms ( float targetAngle, float targetTime, bool resetRotation )
    {
        return;
    }

    public override BodyAnimation.AttackType Attack ( float attackSpeed, bool displayVisualEffect = false )
    {
        // Example: a timeScale of 0.5 and a speed of 0.4 give a 0.2 s motion.
        attackSpeed				    *= Time.timeScale;

        AttackType attackType       = AttackType.None;

        // The jab goes straight up in the hand's local space with no facing mirror, and Update
        // carries it back down.
        Mainhand.transform.Translate ( _attackTranslationY * Vector3.up );
        _targetTranslationShoulder	= -1.0f * _attackTranslationY;

        _targetTime				    = attackSpeed;
        _restoreTime			    = Time.time + _targetTime;
        _resetPosition			    = true;

        return attackType;
    }

    public void Update ( )
    {
        if ( Time.time < _restoreTime )
        {
            float targetFramerate       = 1.0f / Time.deltaTime;
            Vector3 rotationAxis        = new Vector3 ( 0.0f, 0.0f, 1.0f );

            Vector3 rotationCenter      = ShoulderPoint.transform.position;
            rotationCenter.x            += _shoulderRotationPoint.x * _direction;
            rotationCenter.y            += _shoulderRotationPoint.y;

            // Rotate the right arm
            float angle                 = _direction * _targetAngle / ( targetFramerate * _targetTime );
            Mainhand.transform.RotateAround ( rotationCenter, rotationAxis, angle );
            
            // Translate the right arm
            float translationMainhand	= _targetTranslationShoulder / ( targetFramerate * _targetTime );
            Mainhand.transform.Translate ( Vector3.up * translationMainhand );
        }
        else if ( _resetPosition )
        {
            ResetPosition ( );
        }
    }

    /// <summary>
    /// Only records the frame; no anchors are moved.
    /// </summary>
    public void UpdateDemonBodyAnimationFrame ( int frameNum )
    {
        _frameNum					= frameNum;
    }

    public Vector2 GetHeadPosition ( )
    {
        return Helmet.transform.position;
    }

    public override Vector2 GetCenterOffset ( )
    {
        return new Vector2 ( -0.2f, -0.73f );
    }
		
	/// <summary>
	/// Restarts the activated arm clip from its beginning on the hand animator;
	/// StopUltimateAnimation plays the plain arm clip.
	/// </summary>
	public override void StartUltimateAnimation ( string ultimate )
	{
		_dwarfOutfitter.ActivateOutlineMaterial ( );

		_demonOutfitter.GetAnimator ( DwarfOutfitter.AnimatorRole.Hand ).Play ( "forge_demon_arm_activated", 0, 0.0f );
	}	
	
	public override void StopUltimateAnimation ( )
	{
		_dwarfOutfitter.RemoveOutlineMaterial ( );

		_demonOutfitter.GetAnimator ( DwarfOutfitter.AnimatorRole.Hand ).Play ( "forge_demon_arm", 0, 0.0f );
	}
}

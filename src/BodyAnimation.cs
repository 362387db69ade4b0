    /*
     * Drives the procedural limb motion of a character's sprite rig, and forwards status and
     * effect visuals to the outfitter found on a parent. Init reads the weapon string once and
     * picks an attack type with a jump distance, a swing angle and a hit effect. Attack or
     * AttackCannon then snaps the arms away from rest and sets targets. Update eases the arms back
     * in per-frame steps until _restoreTime passes, after which ResetPosition snaps them to their
     * rest or command-charge pose. UpdateBodyAnimationFrame bobs the anchor points for each body
     * frame, and the remaining methods toggle overlay animators, tints and pooled effects.
     */
    using UnityEngine;
    using UnityEngine.Rendering.Universal;

    public class BodyAnimation : MonoBehaviour
    {
        /// <summary>
        /// Callers read these values from Attack's return. Init never picks None, Ranged or
        /// Underhand, and a weapon string that matches no branch leaves the default first value,
        /// OneHand.
        /// </summary>
        public enum AttackType
        {
            OneHand,
            Dagger,
            Shield,
            Sword,
            Axe,
            Hammer,
            Staff,
            Scythe,
            Twinblade,
            Fist,
            Claw,
            None,
            Ranged,
            Underhand
        }
        
        public GameObject               ShoulderPoint;
        public GameObject               Mainhand;
        public GameObject               Helmet;
        public GameObject               OffhandPoint;
        public GameObject               Offhand;
        public GameObject               Shoulder;
    
        public GameObject               Head;

        /// <summary>
        /// Both are found on this object or a parent in Awake; most effect methods use
        /// _dwarfOutfitter without a null check, so they need it to be present.
        /// </summary>
        protected DwarfOutfitter		_dwarfOutfitter;
        protected DwarfStats			_dwarfStats;

        /// <summary>
        /// Time.time at which the current timed motion ends; Update steps the arms only before it,
        /// and CanAttack refuses until it passes.
        /// </summary>
        protected float					_restoreTime;
        /// <summary>
        /// When set, the first Update after _restoreTime snaps the arms back through ResetPosition;
        /// RotateArms can leave it false so the end pose is kept.
        /// </summary>
        protected bool                  _resetPosition;
        /// <summary>
        /// Total rotation in degrees and total local x shifts that Update spreads over _targetTime
        /// seconds; ResetPosition sets them back to zero.
        /// </summary>
        protected float					_targetAngle;
        protected float					_targetTime;
        protected float					_targetTranslationShoulder;
        protected float					_targetTranslationOffhand;

        /// <summary>
        /// Last body frame index, used to read the offset arrays; it stays 0 until the first frame
        /// update.
        /// </summary>
        protected int					_frameNum;

        protected AttackType                 _attackType;
        /// <summary>
        /// Set by Init. A nonzero translation makes Attack jab and a nonzero rotation makes it
        /// swing. Twinblade, Axe, Hammer, Staff and Scythe set only a rotation; the other matched
        /// weapons set only a translation.
        /// </summary>
        protected float					_attackTranslation;
        protected float					_attackRotation;

        /// <summary>
        /// While true, ResetPosition restores the main-hand pose captured by ChangeStance instead
        /// of the identity rotation at the local origin.
        /// </summary>
        protected bool                  _commandChargeStance    = false;
        protected Quaternion            _commandChargeRotation;
        protected Vector3               _commandChargePosition;

        protected bool                   _isDwarf                = false;
        protected ObjectPoolingManager.SpecialEffect _attackEffect;

        /// <summary>
        /// Vertical bob for each body frame, per anchor, with eight frames indexed 0 to 7; a frame
        /// number outside that range throws IndexOutOfRangeException in UpdateBodyAnimationFrame.
        /// </summary>
        private float[]					            _offsetShoulder		= new float[]{ 0.0f, 0.04f, 0.06f, 0.04f, 0.0f, 0.04f, 0.06f, 0.04f };
        private float[]					            _offsetOffhand      = new float[]{ 0.0f, 0.04f, 0.06f, 0.04f, 0.0f, 0.04f, 0.06f, 0.04f };
        private float[]					            _offsetHelmet       = new float[]{ 0.0f, 0.04f, 0.07f, 0.07f, 0.0f, 0.04f, 0.07f, 0.06f };
        private float[]					            _offsetHead         = new float[]{ 0.0f, 0.04f, 0.06f, 0.04f, 0.0f, 0.04f, 0.06f, 0.04f };

        /// <summary>
        /// Facing, 1 or -1; it mirrors every x offset, rotation angle and translation step.
        /// </summary>
        protected int                                _direction          = 1;
        /// <summary>
        /// Pivot of arm rotations relative to ShoulderPoint, with x mirrored by _direction: when
        /// facing -1 the pivot sits at (+0.22, -0.15).
        /// </summary>
        protected Vector2				            _shoulderRotationPoint   = new Vector2 ( -0.22f, -0.15f );
        /// <summary>
        /// World offset added to this object's position where the weapon's hit effect spawns; it is
        /// zero unless Init sets it.
        /// </summary>
        protected Vector2				            _offsetAttackEffect		= new Vector2 ( 0.0f, 0.0f );

        /// <summary>
        /// Looks up the stats and outfitter on this object or its parents so Init and the effect
        /// methods can use them; subclasses extend it after calling this base version.
        /// </summary>
        protected	virtual	void Awake ( )
        {
            _dwarfStats					= GetComponentInParent < DwarfStats > ( );
            _dwarfOutfitter				= GetComponentInParent < DwarfOutfitter > ( );

            _targetAngle				= 0.0f;
            _targetTranslationShoulder	= 0.0f;
            _targetTranslationOffhand	= 0.0f;
        }

        /// <summary>
        /// Must run before the first attack. It fixes the facing and picks attack parameters by
        /// substring tests on the weapon string. The first match wins, so a string containing both
        /// "Shield" and "(1H)" counts as a shield. The effect offsets use the direction passed
        /// here, and later Flip calls do not recompute them.
        /// </summary>
        public void Init ( DwarfStats dwarfStats, int direction )
        {
            _direction                  = direction;

            if ( dwarfStats.race == Race.Dwarf )
            {
                _isDwarf                    = true;
            }

            // Default effect, kept for Claw and for a weapon that matches no branch.
            _attackEffect               = ObjectPoolingManager.SpecialEffect.HitPunch;

            if ( dwarfStats.weaponType.Contains ( "Shield" ) )
            {
                _attackTranslation		= 0.08f;
                _attackType				= AttackType.Shield;
                _attackEffect           = ObjectPoolingManager.SpecialEffect.HitPunch;
            }
            else if ( dwarfStats.weaponType.Contains ( "(1H)" ) )
            {
                _attackTranslation		= 0.10f;
                _attackType				= AttackType.OneHand;
                _attackEffect           = ObjectPoolingManager.SpecialEffect.HitPunch;

                // A one-handed spear keeps the jab motion but shows a stab effect.
                if ( dwarfStats.weaponType.Contains ( "Spear" ) )
                {
                    _attackEffect       = ObjectPoolingManager.SpecialEffect.HitStab;
                }
            }
            else if ( dwarfStats.weaponType.Contains ( "Dagger" ) )
            {
                _attackTranslation		= 0.10f;
                _attackType				= AttackType.Dagger;
                _attackEffect           = ObjectPoolingManager.SpecialEffect.HitStab;
            }
            else if ( dwarfStats.weaponType.Contains ( "Twinblade" ) )
            {
                _attackRotation			= -90.0f;
                _attackType				= AttackType.Twinblade;
                _attackEffect           = ObjectPoolingManager.SpecialEffect.HitTwinblade;
            }
            else if ( dwarfStats.weaponType.Contains ( "Sword (2H)" ) )
            {
                _attackTranslation		= 0.12f;
                _attackType				= AttackType.Sword;
                _attackEffect           = ObjectPoolingManager.SpecialEffect.HitSword;

                // Facing 1 gives (0.1, 0) and facing -1 gives (-0.1, 0), so the effect lands on
                // the side the character faces.
                _offsetAttackEffect     = new Vector2 ( _direction * 0.1f, 0.0f );
            }
            else if ( dwarfStats.weaponType.Contains ( "Axe (2H)" ) )
            {
                _attackRotation			= 50.0f;
                _attackType				= AttackType.Axe;
                _attackEffect           = ObjectPoolingManager.SpecialEffect.HitAxe;

                _offsetAttackEffect     = new Vector2 ( _direction * 0.05f, 0.0f );
            }
            else if ( dwarfStats.weaponType.Contains ( "Hammer (2H)" ) )
            {
                _attackRotation			= 90.0f;
                _attackType				= AttackType.Hammer;
                _attackEffect           = ObjectPoolingManager.SpecialEffect.HitHammer;

                _offsetAttackEffect     = new Vector2 ( _direction * 0.04f, -0.1f );
            }
            else if ( dwarfStats.weaponType.Contains ( "Staff (2H)" ) || _dwarfStats.weaponType.Contains ( "Banner (2H)" ) )
            {
                _attackRotation			= 30.0f;
                _attackType				= AttackType.Staff;
                _attackEffect           = ObjectPoolingManager.SpecialEffect.HitPunch;
            }
            else if ( dwarfStats.weaponType.Contains ( "Scythe (2H)" ) )
            {
                _attackRotation			= 120.0f;
                _attackType				= AttackType.Scythe;
                _attackEffect           = ObjectPoolingManager.SpecialEffect.None;
            }
            else if ( dwarfStats.weaponType.Contains ( "None" ) )
            {
                _attackTranslation		= 0.10f;
                _attackType				= AttackType.Fist;
                _attackEffect           = ObjectPoolingManager.SpecialEffect.HitPunch;
            }
            else if ( dwarfStats.weaponType.Contains ( "Claw" ) )
            {
                _attackTranslation		= 0.10f;
                _attackType				= AttackType.Claw;

                _offsetAttackEffect     = new Vector2 ( _direction * 0.20f, -0.15f );
            }

            // Dual wielding overrides whatever effect the weapon branch chose.
            if ( dwarfStats.isDualWielding )
            {
                _attackEffect           = ObjectPoolingManager.SpecialEffect.HitDualWielded;
            }

            // Makes the helmet array the same array object as the head array, so from then on the
            // helmet bobs exactly with the head.
            if ( dwarfStats.hasBlindfold )
            {
                _offsetHelmet           = _offsetHead;
            }
        }

        /// <summary>
        /// Unsigned angle in degrees, 0 to 180, between the off hand's world rotation and this
        /// object's; it does not tell which way the hand turned.
        /// </summary>
        public float GetOffhandRotation ( )
        {
            return Quaternion.Angle ( Offhand.transform.rotation, transform.rotation );
        }

        public void Update ( )
        {
            // While a timed motion runs, each frame applies deltaTime / _targetTime of every
            // target. Example: an angle of 50 over 0.5 s at 50 fps gives 50 / (50 * 0.5) = 2
            // degrees per frame, and 25 frames sum to 50. Frame-rate changes make the sum inexact,
            // which is why the motion ends with ResetPosition snapping to the exact rest pose.
            if ( Time.time < _restoreTime )
            {
                // If deltaTime is 0 this value is infinity, and every step below becomes 0.
                float targetFramerate				= 1.0f / Time.deltaTime;
                Vector3 rotationAxis				= new Vector3 ( 0.0f, 0.0f, 1.0f );

                Vector3 rotationCenter				= ShoulderPoint.transform.position;
                rotationCenter.x					+= _shoulderRotationPoint.x * _direction;
                rotationCenter.y					+= _shoulderRotationPoint.y;

                // Rotate the right arm
                float angle							= _direction * _targetAngle / ( targetFramerate * _targetTime );
                Mainhand.transform.RotateAround ( rotationCenter, rotationAxis, angle );

                // The off hand follows the swing. A twinblade turns it half as far the opposite
                // way, which undoes the half angle set in Attack; fists do not rotate it.
                if ( _attackType == AttackType.Twinblade )
                {
                    Offhand.transform.RotateAround ( rotationCenter, rotationAxis, -angle / 2.0f );
                }
                else if ( _attackType != AttackType.Fist )
                {
                    Offhand.transform.RotateAround ( rotationCenter, rotationAxis, angle );
                }

                // Translate the right arm
                float translationShoulder			= _direction * _targetTranslationShoulder / ( targetFramerate * _targetTime );
                // Main hand and shoulder move together by the same step in their own local x,
                // since Translate defaults to Space.Self.
                Mainhand.transform.Translate ( Vector3.right * translationShoulder );
                Shoulder.transform.Translate ( Vector3.right * translationShoulder );

                // Translate the left arm
                float translationOffhand			= _direction * _targetTranslationOffhand / ( targetFramerate * _targetTime );
                if ( _attackType != AttackType.Twinblade )
                {
                    Offhand.transform.Translate ( Vector3.right * translationOffhand );
                }
            }
            else if ( _resetPosition )
            {
                ResetPosition ( );
            }
        }

        /// <summary>
        /// Snaps the three arm objects to the rest local pose and clears the motion targets, so a
        /// later RotateArms, which sets only the angle, does not replay an old translation. Arm
        /// objects that are null are skipped.
        /// </summary>
        public void ResetPosition ( )
        {
            Quaternion rotation     = Quaternion.identity;
            Vector3 position        = Vector3.zero;

            if ( _commandChargeStance )
            {
                rotation            = _commandChargeRotation;
                position            = _commandChargePosition;
            }

            if ( Mainhand != null )
            {
                Mainhand.transform.localRotation		= rotation;
                Mainhand.transform.localPosition		= position;
            }

            if ( Shoulder != null )
            {
                Shoulder.transform.localRotation		= rotation;
                Shoulder.transform.localPosition		= position;
            }

            if ( Offhand != null )
            {
                Offhand.transform.localRotation			= rotation;
                Offhand.transform.localPosition			= position;
            }
            
            _resetPosition			= false;
            _targetAngle			= 0.0f;
            _targetTranslationShoulder	= 0.0f;
            _targetTranslationOffhand	= 0.0f;
        }

        /// <summary>
        /// Shows the charge overlay and the outline, then picks the charge clip on layer 0 by
        /// ultimate name; unknown names get the generic magic clip. The alpha a case sets is
        /// applied once at the end. The four names under Execute turn the overlay off again.
        /// StopUltimateAnimation undoes all of it.
        /// </summary>
        public virtual void StartUltimateAnimation ( string ultimate )
        {
            _dwarfOutfitter.GetChargeAnimator ( ).GetComponent < SpriteRenderer > ( ).enabled    = true;
            _dwarfOutfitter.GetChargeAnimator ( ).enabled                                       = true;
            _dwarfOutfitter.ActivateOutlineMaterial ( );

            Color color                 = Color.white;
            switch ( ultimate )
            {
                case "Dancing Dagger":
                case "Gas Grenade":
                    _dwarfOutfitter.GetChargeAnimator ( ).Play ( "dagger_charge", 0 );
                    break;
                case "Bloodseeker":
                case "Thundering Shuriken":
                    _dwarfOutfitter.GetChargeAnimator ( ).Play ( "bloodseeker_charge", 0 );
                    break;
                case "Meteor Strike":
                    _dwarfOutfitter.GetChargeAnimator ( ).Play ( "emberstrike_charge", 0 );
                    break;
                case "Shatter":
                case "Earthquake":
                case "Harvest":
                case "Deliverance":
                case "Summon Boar":
                    _dwarfOutfitter.GetChargeAnimator ( ).Play ( "hammer_charge", 0 );
                    break;
                case "Arrowgance":
                case "Piercing Arrow":
                case "Iron Storm":
                case "Staggering Shot":
                case "Axe Throw":
                case "Chakram Throw":
                    _dwarfOutfitter.GetChargeAnimator ( ).Play ( "arrow_charge", 0 );
                    break;
                case "Shieldwall":
                    _dwarfOutfitter.GetChargeAnimator ( ).Play ( "shieldwall", 0 );
                    color.a             = 0.8f;
                    break;
                case "Black Hole":
                    _dwarfOutfitter.GetChargeAnimator ( ).Play ( "effect_black_hole", 0 );
                    break;
                case "Blade Dance":
                    _dwarfOutfitter.GetChargeAnimator ( ).Play ( "blade_dance", 0 );
                    color.a             = 0.8f;
                    break;
                case "Barrier":
                    _dwarfOutfitter.GetChargeAnimator ( ).Play ( "barrier", 0 );
                    color.a             = 0.7f;
                    break;
                case "Avalanche":
                case "Blizzard":
                case "Nightfall":
                    _dwarfOutfitter.GetChargeAnimator ( ).Play ( "ice_charge", 0 );
                    break;
                case "Pyromaniac":
                    _dwarfOutfitter.GetChargeAnimator ( ).Play ( "staff_serpent_charge", 0 );
                    color.a             = 0.8f;
                    break;
                case "Avatar of Fire":
                    _dwarfOutfitter.GetChargeAnimator ( ).Play ( "staff_dragon_charge", 0 );
                    color.a             = 0.8f;
                    break;
                case "Execute":
                case "Leap of Faith":
                case "Void Slash":
                case "Thunderwave":
                    _dwarfOutfitter.GetChargeAnimator ( ).GetComponent < SpriteRenderer > ( ).enabled   = false;
                    _dwarfOutfitter.GetChargeAnimator ( ).enabled = false;
                    break;
                case "Nightmare":
                    _dwarfOutfitter.GetChargeAnimator ( ).Play ( "charge_darkstaff", 0 );
                    color.a             = 0.8f;
                    _dwarfOutfitter.GetChargeAnimator ( ).GetComponent < SpriteRenderer > ( ).color	= color;
                    break;
                default:
                    _dwarfOutfitter.GetChargeAnimator ( ).Play ( "magic_charge", 0 );
                    break;
            }

            _dwarfOutfitter.GetChargeAnimator ( ).GetComponent < SpriteRenderer > ( ).color	= color;
        }

        public virtual void StopUltimateAnimation ( )
        {
            _dwarfOutfitter.RemoveOutlineMaterial ( );

            _dwarfOutfitter.GetChargeAnimator ( ).GetComponent < SpriteRenderer > ( ).enabled	= false;
            _dwarfOutfitter.GetChargeAnimator ( ).GetComponent < SpriteRenderer > ( ).color		= Color.white;
            _dwarfOutfitter.GetChargeAnimator ( ).enabled                           			= false;
        }

        /// <summary>
        /// Plays the healing clip at 75% opacity; StopHealOverTimeAnimation restores full opacity
        /// and returns to the Idle clip.
        /// </summary>
        public void StartHealOverTimeAnimation ( )
        {
            Color color                     = Color.white;
            color.a                         = 0.75f;
            _dwarfOutfitter.GetHealEffectAnimator ( ).GetComponent < SpriteRenderer > ( ).color	= color;
            _dwarfOutfitter.GetHealEffectAnimator ( ).Play ( "healing_rain", 0 );
        }

        public void StopHealOverTimeAnimation ( )
        {
            _dwarfOutfitter.GetHealEffectAnimator ( ).GetComponent < SpriteRenderer > ( ).color	= Color.white;
            _dwarfOutfitter.GetHealEffectAnimator ( ).Play ( "Idle", 0 );
        }

        /// <summary>
        /// Starts a timed rotation with no initial jump: in Update the arm turns by targetAngle
        /// over targetTime seconds. With resetRotation false it stays at the new angle, though the
        /// next ResetPosition still returns it to rest.
        /// </summary>
        public virtual void RotateArms ( float targetAngle, float targetTime, bool resetRotation = true )
        {
            _targetTime		                = targetTime;
            _targetAngle	                = targetAngle;
            _restoreTime	                = Time.time + _targetTime;
            _resetPosition	                = resetRotation;
        }

        /// <summary>
        /// Moves the hit animator to a random point 0.05 to 0.25 below its parent and 0.05 to 0.25
        /// behind it, with behind taken from this character's own facing; the argument's sign only
        /// chooses between the two blood clips.
        /// </summary>
        public void GetHit ( int direction )
        {
            if ( _dwarfOutfitter.GetHitAnimator ( ) != null )
            {
                Vector3 newPosArrowHit	        = _dwarfOutfitter.GetHitAnimator ( ).transform.parent.transform.position;
                newPosArrowHit.x		        -= _direction * UnityEngine.Random.Range ( 0.05f, 0.25f );
                newPosArrowHit.y		        -= UnityEngine.Random.Range ( 0.05f, 0.25f );
                _dwarfOutfitter.GetHitAnimator ( ).transform.position	= newPosArrowHit;

                if ( direction > 0 )
                {
                    _dwarfOutfitter.GetHitAnimator ( ).Play ( "blood_hit", 0 );
                }
                else
                {
                    _dwarfOutfitter.GetHitAnimator ( ).Play ( "blood_hit_green", 0 );
                }
            }
        }

        /// <summary>
        /// Flashes the renderers green and plays the heal ultimate clip on the heal effect
        /// animator.
        /// </summary>
        public void Stossgebet ( )
        {
            Flash ( Color.green );

            _dwarfOutfitter.GetHealEffectAnimator ( ).Play ( "heal_ultimate", 0 );
        }

        /// <summary>
        /// Detaches the heal effect object so its death clip plays at the current spot, destroys
        /// that object after one second, and then lets the outfitter run its own death handling.
        /// </summary>
        public void DeathAnimation ( )
        {
            _dwarfOutfitter.GetHealEffectAnimator ( ).gameObject.transform.parent	        = null;
            _dwarfOutfitter.GetHealEffectAnimator ( ).Play ( "death_animation", 0 );
            Destroy ( _dwarfOutfitter.GetHealEffectAnimator ( ).gameObject, 1.0f );

            _dwarfOutfitter.Death ( );
        }

        /// <summary>
        /// Refuses while a timed motion is still running, and refuses at all times for weapon names
        /// containing Bow, Cannon or Crossbow.
        /// </summary>
        public virtual bool CanAttack ( )
        {
            if ( Time.time < _restoreTime )
            {
                return false;
            }

            if ( _dwarfStats.weaponType.Contains ( "Bow" ) || _dwarfStats.weaponType.Contains ( "Cannon" ) || _dwarfStats.weaponType.Contains ( "Crossbow" ) )
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Jumps the arms to the start of the strike and sets the targets Update uses to carry them
        /// back to rest over attackSpeed seconds. The hit effect spawns when displayVisualEffect is
        /// false, which is the default; passing true skips it. Returns the type chosen in Init.
        /// </summary>
        public virtual AttackType Attack ( float attackSpeed, bool displayVisualEffect = false )
        {
            if ( _attackTranslation > 0.0f )
            {
                // A fist first pulls the off hand back and then punches it forward; other weapons
                // jump it forward and then pull it back. Example, facing 1 with 0.1: the fist
                // starts at local x -0.1, and Update moves it +0.1 over attackSpeed.
                if ( _attackType == AttackType.Fist )
                {
                    Offhand.transform.Translate ( -1.0f * _attackTranslation * _direction * Vector3.right );
                    _targetTranslationOffhand			= _attackTranslation;
                }
                else
                {
                    Offhand.transform.Translate ( _attackTranslation * _direction * Vector3.right );
                    _targetTranslationOffhand			= -1.0f * _attackTranslation;
                }

                // One-handed weapons move only the off hand, so the main hand and shoulder stay
                // still and their target keeps the value ResetPosition left, normally 0.
                if ( _attackType != AttackType.OneHand )
                {
                    Mainhand.transform.Translate ( _attackTranslation * _direction * Vector3.right );
                    Shoulder.transform.Translate ( _attackTranslation * _direction * Vector3.right );
                    _targetTranslationShoulder	= -1.0f * _attackTranslation;
                }
            }

            // The swing starts rotated back by the full angle and Update turns it forward again:
            // an axe at 50 degrees starts at -50 and returns to 0. A twinblade also turns its off
            // hand the other way by half the angle.
            if ( _attackRotation != 0.0f )
            {
                RotateShoulder ( -1.0f * _attackRotation );
                _targetAngle			= _attackRotation;

                if ( _attackType == AttackType.Twinblade )
                {
                    RotateOffhand ( _attackRotation / 2.0f );
                }
            }

            _targetTime					= attackSpeed;
            // Replaces the timing of any running motion; its remaining steps are dropped and the
            // new targets apply from the current pose.
            _restoreTime				= Time.time + _targetTime;
            _resetPosition				= true;

            if ( displayVisualEffect == false )
            {
                DisplayVisualEffect ( );
            }
            
            return _attackType;
        }

        /// <summary>
        /// Spawns nothing for the None effect. A Beastmaster gets an upward or a downward slash,
        /// each with even odds, instead of the weapon's own effect.
        /// </summary>
        private void DisplayVisualEffect ( )
        {
            if ( _attackEffect == ObjectPoolingManager.SpecialEffect.None )
            {
                return;
            }

            Vector2 pos     = transform.position;
            pos             += _offsetAttackEffect;
            
            if ( _dwarfStats.profession == Profession.Beastmaster )
            {
                if ( Random.value < 0.5f )
                {
                    VisualEffect ( ObjectPoolingManager.SpecialEffect.SlashUp, pos );
                }
                else
                {
                    VisualEffect ( ObjectPoolingManager.SpecialEffect.SlashDown, pos );
                }
            }
            else
            {
                VisualEffect ( _attackEffect, pos );
            }
        }

        /// <summary>
        /// Takes a pooled effect, passing the stats' player flag, and places it unrotated at pos; a
        /// null result from the pool is ignored.
        /// </summary>
        private void VisualEffect ( ObjectPoolingManager.SpecialEffect specialEffect, Vector2 pos )
        {
            GameObject go               = ObjectPoolingManager.Instance.GetPooledSpecialEffect ( specialEffect, _dwarfStats.isPlayer, 0.0f );

            if ( go != null )
            {
                go.transform.position   = pos;
                go.transform.rotation   = Quaternion.identity;
            }
        }

        public AttackType GetAttackType ( )
        {
            return _attackType;
        }

        /// <summary>
        /// A recoil: every arm jumps 0.02 back against the facing, then Update moves it forward
        /// 0.02 over attackSpeed and ResetPosition snaps it to rest.
        /// </summary>
        public void AttackCannon ( float attackSpeed )
        {
            Mainhand.transform.Translate ( _direction * -0.02f * Vector3.right );
            Shoulder.transform.Translate ( _direction * -0.02f * Vector3.right );

            _targetTranslationShoulder	                = 0.02f;

            Offhand.transform.Translate ( _direction * -0.02f * Vector3.right );
            _targetTranslationOffhand	                = 0.02f;

            _targetTime					                = attackSpeed;
            _restoreTime				                = Time.time + _targetTime;
            _resetPosition				                = true;
        }

        /// <summary>
        /// Turns only the main hand, at once, about the mirrored shoulder pivot; the angle's sign
        /// is flipped by facing so the motion looks the same both ways.
        /// </summary>
        public virtual void RotateShoulder ( float angle )
        {
            Vector3 rotationCenter		= ShoulderPoint.transform.position;
            rotationCenter.x			+= _shoulderRotationPoint.x * _direction;
            rotationCenter.y			+= _shoulderRotationPoint.y;

            Mainhand.transform.RotateAround ( rotationCenter, new Vector3 ( 0.0f, 0.0f, 1.0f ), angle * _direction );
        }

        /// <summary>
        /// Uses the same pivot and mirroring as RotateShoulder, applied to the off hand.
        /// </summary>
        public void RotateOffhand ( float angle )
        {
            Vector3 rotationCenter		= ShoulderPoint.transform.position;
            rotationCenter.x			+= _shoulderRotationPoint.x * _direction;
            rotationCenter.y			+= _shoulderRotationPoint.y;

            Offhand.transform.RotateAround ( rotationCenter, new Vector3 ( 0.0f, 0.0f, 1.0f ), angle * _direction );
        }

        /// <summary>
        /// Places each anchor at this object's position raised by that frame's bob, so each
        /// anchor's x is reset to the body's x as well; the head moves only for dwarves. Example:
        /// frame 2 lifts the helmet 0.07 and the shoulder 0.06.
        /// </summary>
        public virtual void UpdateBodyAnimationFrame ( int frameNum )
        {
            Vector3 newPosShoulder          = transform.position;
            newPosShoulder.y		        += _offsetShoulder[ frameNum ];
            ShoulderPoint.transform.position	= newPosShoulder;

            Vector3 newPosHelmet            = transform.position;
            newPosHelmet.y		            += _offsetHelmet[ frameNum ];
            Helmet.transform.position		= newPosHelmet;

            Vector3 posOffhand              = transform.position;
            posOffhand.y                    += _offsetOffhand[ frameNum ];
            OffhandPoint.transform.position	= posOffhand;

            if ( _isDwarf )
            {
                Vector3 newPosHead          = transform.position;
                newPosHead.y                += _offsetHead[ frameNum ];
                Head.transform.position     = newPosHead;
            }

            _frameNum					            = frameNum;
        }

        /// <summary>
        /// Reads the helmet offset for the frame last passed to UpdateBodyAnimationFrame, 0 before
        /// the first call; GetCurrentShoulderOffset works the same way.
        /// </summary>
        public virtual float GetCurrentHelmetOffset()
        {
            return _offsetHelmet[ _frameNum ];
        }

        public virtual Transform GetHelmetTransform()
        {
            return Helmet.transform;
        }

        public float GetCurrentShoulderOffset ( )
        {
            return _offsetShoulder[ _frameNum ];
        }

        public void Flash ( Color color )
        {
            _dwarfOutfitter.Flash ( color );
        }

        public void FlashFadeIn ( float duration )
        {
            _dwarfOutfitter.FlashFadeIn ( duration );   
        }

        /// <summary>
        /// Creates a new effect instance flipped by facing, places it at the shoulder point plus
        /// GetCenterOffset, and parents it there so it follows the bob. Its sorting layer name is
        /// built from the drawing layer, so layer 3 gives "Char 3". The returned component is null
        /// if the object has none.
        /// </summary>
        public SpecialEffectBehavior StartEffectAnimation ( ObjectPoolingManager.SpecialEffect specialEffect, float duration, float alpha = 1.0f )
        {
            Color color                     = Color.white;
            color.a                         = alpha;
            Vector2 pos                     = ShoulderPoint.transform.position;

            GameObject go                   = ObjectPoolingManager.Instance.CreateNewSpecialEffectInstance ( specialEffect, _direction > 0, duration );
            go.transform.position           = pos + GetCenterOffset ( );
            go.transform.rotation           = Quaternion.identity;
            go.transform.parent             = ShoulderPoint.transform;
            
            SpriteRenderer renderer         = go.GetComponent < SpriteRenderer > ();
            renderer.sortingLayerID         = SortingLayer.NameToID ( "Char " + _dwarfOutfitter.GetDrawingLayer ( ).ToString ( ) );
            renderer.color                  = color;

            return go.GetComponent < SpecialEffectBehavior > ( );
        }

        /// <summary>
        /// Bleed and Chill write the same renderer tint, so the last call wins: Chill(false) also
        /// clears a bleeding tint.
        /// </summary>
        public void Bleed ( bool isBleeding )
        {
            if ( isBleeding )
            {
                _dwarfOutfitter.SetRendererColor ( new Color ( 1.0f, 0.25f, 0.25f ) );
            }
            else
            {
                _dwarfOutfitter.SetRendererColor ( Color.white );
            }
        }
        
        public void Chill ( bool isChilled )
        {
            if ( isChilled )
            {
                _dwarfOutfitter.SetRendererColor ( new Color ( 0.3647059f, 0.5647059f, 0.69411767f ) );
            }
            else
            {
                _dwarfOutfitter.SetRendererColor ( Color.white );
            }
        }

        /// <summary>
        /// Starting a burn also calls StartFadeFromColor with 0.5 and red; both starting and
        /// stopping switch the burn overlay's renderer and animator together.
        /// </summary>
        public void Burn ( bool isBurning )
        {
            if ( isBurning )
            {
                _dwarfOutfitter.GetBurnAnimator ( ).GetComponent < FadingScript > ( ).StartFadeFromColor ( 0.5f, Color.red );
            }
            _dwarfOutfitter.GetBurnAnimator ( ).GetComponent < SpriteRenderer > ( ).enabled	= isBurning;
            _dwarfOutfitter.GetBurnAnimator ( ).enabled                                   	= isBurning;
        }

        /// <summary>
        /// Shows or hides the ice overlay and freezes or unfreezes the body animation;
        /// FreezeBodyAnimation does only the second part.
        /// </summary>
        public void Freeze ( bool isFrozen )
        {
            _dwarfOutfitter.GetFreezeAnimator ( ).GetComponent < SpriteRenderer > ( ).enabled	= isFrozen;
            _dwarfOutfitter.GetFreezeAnimator ( ).enabled									= isFrozen;

            _dwarfOutfitter.Freeze ( isFrozen );
        }

        public void FreezeBodyAnimation ( bool isFrozen )
        {
            _dwarfOutfitter.Freeze ( isFrozen );
        }

        public void Shock ( bool isShocked )
        {
            _dwarfOutfitter.GetShockAnimator ( ).GetComponent < SpriteRenderer > ( ).enabled	= isShocked;
            _dwarfOutfitter.GetShockAnimator ( ).enabled 										= isShocked;
        }

        /// <summary>
        /// Zero stops the poison particles. Any other count emits 1 + 2n particles per second,
        /// capped at 50, so 3 gives 7 and 25 or more gives 50; the system is played again on each
        /// call.
        /// </summary>
        public void Poison ( int poisonNum )
        {
            if ( poisonNum == 0 )
            {
                _dwarfOutfitter.GetPoisonEffectPS ( ).Stop ( );
            }
            else
            {
                ParticleSystem.EmissionModule emission			= _dwarfOutfitter.GetPoisonEffectPS ( ).emission;
                emission.rateOverTime                           = Mathf.Min ( 50, 1 + poisonNum * 2  );
                _dwarfOutfitter.GetPoisonEffectPS ( ).Play ( );
            }
        }

        public int GetDrawingLayer ( )
        {
            return _dwarfOutfitter.GetDrawingLayer ( );
        }

        /// <summary>
        /// Offset from the shoulder point where StartEffectAnimation places effects; it is zero
        /// here and subclasses override it.
        /// </summary>
        public virtual Vector2 GetCenterOffset ( )
        {
            return new Vector2 ( 0.0f, 0.0f );
        }

        /// <summary>
        /// True faces -1 and false faces 1. When the facing actually changes, both hands are
        /// snapped onto the shoulder point's world pose, discarding the current arm pose; the
        /// renderers are flipped on every call.
        /// </summary>
        public void Flip ( bool flip )
        {
            int lastDirection       = _direction;

            if ( flip )
            {
                _direction          = -1;
            }
            else
            {
                _direction          = 1;
            }

            if ( lastDirection != _direction )
            {
                Mainhand.transform.rotation  = ShoulderPoint.transform.rotation;
                Mainhand.transform.position  = ShoulderPoint.transform.position;

                Offhand.transform.rotation   = ShoulderPoint.transform.rotation;
                Offhand.transform.position   = ShoulderPoint.transform.position;
            }

            _dwarfOutfitter.FlipAllRenderers ( flip );
        }

        /// <summary>
        /// Normal drops the stored stance and snaps to the default rest at once. CommandCharge
        /// captures the main hand's current local pose, and every later ResetPosition applies it to
        /// all three arm objects until Normal is set again; other stances are ignored.
        /// </summary>
        public void ChangeStance ( DwarfCombat.BattleStance battleStance )
        {
            switch ( battleStance )
            {
                case DwarfCombat.BattleStance.Normal:
                {
                    _commandChargeStance                = false;
                    ResetPosition ( );
                }
                break;

                case DwarfCombat.BattleStance.CommandCharge:
                {
                    _commandChargeStance                = true;
                    _commandChargeRotation              = Mainhand.transform.localRotation;
                    _commandChargePosition              = Mainhand.transform.localPosition;
                }
                break;
            }
        }
    }

/*
 * Runs one combatant's ranged weapon and spell attacks. Init reads the DwarfCombat's stats: weapon
 * type, race, item set, name and ultimate name. From these it loads the clips and prefabs it needs
 * and binds two delegates, _standardAttack and _ultimateAttack. Attack can be called repeatedly:
 * it acts only when its range, cooldown, drunk and silence checks pass, and then it fires the
 * ultimate, starts the ultimate's wind-up through StartUltimatePrep, or plays the standard attack.
 * UseUltimate runs the bound ultimate and restarts the cooldown. Multi-hit effects run as
 * coroutines started on the DwarfCombat, and every sound goes through the single shared
 * _attackAudio source.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Holds per-combatant state that only exists after Init, because every method reads the
/// DwarfCombat, stats and animator captured there; call Init before anything else.
/// </summary>
public class RangedCombat : ScriptableObject
{
    private DwarfCombat _dwarfCombat;
    private DwarfStats _dwarfStats;
    private CombatStats _combatStats;
    private BodyAnimation _bodyAnimator;
    /// <summary>
    /// +1 when the owner is tagged Player and -1 otherwise; it multiplies every horizontal force
    /// and offset so enemy shots mirror player shots.
    /// </summary>
    private int _direction = 1;
    /// <summary>
    /// Selects which side's object pools, opponent team and projectile layers are used; it is false
    /// exactly when _direction is -1.
    /// </summary>
    private bool isPlayer = true;

    /// <summary>
    /// Time.time at which Attack may fire next. Attack, StartUltimatePrep, ResetShootTimer and the
    /// Iron Storm routine all push it forward.
    /// </summary>
    private float _nextShootTime;
    /// <summary>
    /// Launch angle in degrees for arcing arrows, normally drawn from 10 to 50. Some bow ultimates
    /// set it to 60 or 70. A value of 0 makes ShootBolt play the cannon recoil animation instead of
    /// aiming the arms.
    /// </summary>
    private float _nextBowAngle;

    private GameObject _phoenix;
    private GameObject _fireball;
    private GameObject _piercingArrow;
    private GameObject _tornado;
    private GameObject _cannonball;
    private GameObject _grenade;

    /// <summary>
    /// Ultimate prefab loaded by InitializeUltimateAttackResources; ChainHeal instantiates it.
    /// </summary>
    private GameObject _ultimateProjectile;

    /// <summary>
    /// The one AudioSource under the DwarfCombat, shared by every sound in this class. Methods
    /// assign .clip right before Play because another method may have swapped it.
    /// </summary>
    private AudioSource _attackAudio;
    private AudioClip _clipNightmare;
    private AudioClip _clipTornado;
    private AudioClip _clipEruption;
    private AudioClip _clipMeteor;
    private AudioClip _clipUltimate;
    private AudioClip _clipAutoAttack;
    private AudioClip _clipHealingRain;

    /// <summary>
    /// Bound by Init: the standard attack comes from the weapon type and may then be replaced for
    /// wyverns; the ultimate comes from the ultimate name, with DoNothing as the fallback.
    /// </summary>
    private System.Action _standardAttack;
    private System.Action _ultimateAttack;
    /// <summary>
    /// Shared by every meteor this combatant drops; each MeteorRoutine overwrites dmg before
    /// dealing damage. It is created only for dragons and for the Avatar of Fire or Meteor Strike
    /// ultimates, so ShootMeteor relies on one of those having run.
    /// </summary>
    private DamageAndEffectContainer _meteorAttackContainer;

    /// <summary>
    /// Ally healed last by BasicHeal or its delayed heals. Flow of Chi grants regeneration only
    /// when the same ally is healed twice in a row.
    /// </summary>
    private DwarfCombat _flowOfChiTarget;

    /// <summary>
    /// The order of steps matters. Standard resources are bound before the dragon branch so wyvern
    /// names can replace both delegates. The dragon meteor container is built before its ultimate
    /// tag and knockback are overwritten.
    /// </summary>
    public void Init(DwarfCombat dwarfCombat, BodyAnimation bodyAnimation)
    {
        _dwarfCombat = dwarfCombat;
        _bodyAnimator = bodyAnimation;
        _dwarfStats = dwarfCombat.dwarfStats;
        _combatStats = dwarfCombat.combatStats;
        // The first shot waits one full attack period; with attack speed 1.2 at time 10, it fires
        // at 11.2 at the earliest.
        _nextShootTime = Time.time + _combatStats.GetCurrentAttackSpeed();

        // Must be found before InitializeStandardAttackResources, which writes its clip.
        _attackAudio = _dwarfCombat.GetComponentInChildren<AudioSource>();

        // Only two-handed bows start with a random aim; the first ShootArrow then uses this angle.
        if (_dwarfStats.weaponType.Contains("Bow (2H)"))
        {
            _nextBowAngle = Random.Range(10f, 50f);
            _bodyAnimator.RotateArms(_nextBowAngle, _combatStats.GetCurrentAttackSpeed(), false);
        }

        // Anything not tagged Player counts as the enemy side and fires in the negative x
        // direction.
        if (dwarfCombat.tag != "Player")
        {
            _direction = -1;
            isPlayer = false;
        }

        InitializeStandardAttackResources();
        InitializeUltimateAttackResources();

        // ShootMeteor is public and plays this clip, so the clip is loaded whatever the race or
        // ultimate.
        _clipMeteor = Resources.Load("Sounds/meteor") as AudioClip;

        if (_dwarfStats.race == Race.Troll)
        {
            // Nightmare is public and plays _clipNightmare, so trolls get the clip even when their
            // ultimate is something else.
            _clipNightmare = Resources.Load("Sounds/nightmare") as AudioClip;
        }

        if (_dwarfStats.race == Race.Dragon || _dwarfStats.itemSet == "Sky Set" || _dwarfStats.itemSet == "Dragon Set")
        {
            _clipTornado = Resources.Load("Sounds/tornado") as AudioClip;
            _clipEruption = Resources.Load("Sounds/eruption") as AudioClip;
            _tornado = Resources.Load("Combat/Prefabs/Tornado") as GameObject;
            // Dragons reuse the meteor container with no ultimate tag and a fixed (±1000, 1000)
            // knockback; this overwrites the values InitializeMeteorAttackContainer set a line
            // earlier.
            if (_dwarfStats.race == Race.Dragon)
            {
                InitializeMeteorAttackContainer();
                _meteorAttackContainer.ultimate = "None";
                _meteorAttackContainer.impactForce = new Vector2(_direction * 1000, 1000);
            }

            // Wyvern names override the delegates bound earlier. A Storm Wyvern replaces only its
            // standard attack and keeps the ultimate chosen by the switch.
            if (_dwarfStats.dwarfName.Contains("Ice Wyvern"))
            {
                _standardAttack = UseAvalancheIceWyvernStandard;
                _ultimateAttack = UseAvalancheIceWyvernUltimate;
            }

            if (_dwarfStats.dwarfName.Contains("Storm Wyvern"))
            {
                _standardAttack = UseThunderWyvern;
            }
        }
    }

    /// <summary>
    /// Builds the container with the current magic damage; MeteorRoutine later replaces dmg for
    /// each meteor. Burning is attached with the list values 0.25 and 10.
    /// </summary>
    private void InitializeMeteorAttackContainer()
    {
        _meteorAttackContainer = new DamageAndEffectContainer(_dwarfCombat, _combatStats.GetMagicDamage());
        _meteorAttackContainer.ultimate = _dwarfStats.ultimate;
        _meteorAttackContainer.impactForce = _dwarfStats.getImpactForceMagic();
        _meteorAttackContainer.source = "Meteor";
        _meteorAttackContainer.debuffs.Add(StatusHandler.Debuff.Burning, new List<float> { 0.25f, 10f });
    }

    /// <summary>
    /// Binds _ultimateAttack and loads the clip and prefabs for the ultimate name. Healing Rain,
    /// Eruption and the default case leave _clipUltimate null, which makes UseUltimate skip its
    /// sound. Tornado and Avatar of Fire bind DoNothing because Attack's close-range branch and
    /// ShootFireball trigger their effects instead.
    /// </summary>
    private void InitializeUltimateAttackResources()
    {
        switch (_dwarfStats.ultimate)
        {
            case "Arrowgance":
                _clipUltimate = Resources.Load("Sounds/shoot_arrow") as AudioClip;
                _ultimateAttack = ShootArrowgance;
                break;
            case "Piercing Arrow":
                _piercingArrow = Resources.Load("Combat/Prefabs/PiercingArrow") as GameObject;
                _clipUltimate = Resources.Load("Sounds/piercing_shot") as AudioClip;
                _ultimateAttack = ShootPiercingArrow;
                break;
            case "Staggering Shot":
                _clipUltimate = Resources.Load("Sounds/shoot_arrow") as AudioClip;
                _ultimateAttack = StaggeringShot;
                break;
            case "Iron Storm":
                _clipUltimate = Resources.Load("Sounds/crossbow_load") as AudioClip;
                _ultimateAttack = IronStorm;
                break;
            case "Call of the Rimu":
                _clipUltimate = Resources.Load("Sounds/heal_big") as AudioClip;
                _ultimateAttack = CallOfTheRimu;
                break;
            case "Stossgebet":
                _clipUltimate = Resources.Load("Sounds/stossgebet") as AudioClip;
                _ultimateAttack = Stossgebet;
                break;
            case "Healing Rain":
                _clipUltimate = null;
                _ultimateAttack = HealingRain;
                break;
            case "Guardian":
                _clipUltimate = Resources.Load("Sounds/shield") as AudioClip;
                _ultimateAttack = Guardian;
                break;
            case "Phoenix":
                _phoenix = Resources.Load("Combat/Prefabs/Phoenix") as GameObject;
                _clipUltimate = Resources.Load("Sounds/phoenix") as AudioClip;
                _ultimateAttack = ShootPhoenix;
                break;
            case "Pyromaniac":
                _clipUltimate = Resources.Load("Sounds/pyromaniac") as AudioClip;
                _ultimateAttack = Pyromaniac;
                break;
            case "Nightmare":
                _clipUltimate = Resources.Load("Sounds/nightmare") as AudioClip;
                // Nightmare() plays _clipNightmare, so both fields are pointed at the same clip
                // here.
                _clipNightmare = _clipUltimate;
                _ultimateAttack = Nightmare;
                break;
            case "Thunderstorm":
                _clipUltimate = Resources.Load("Sounds/thunder") as AudioClip;
                _ultimateAttack = Thunderstorm;
                break;
            case "Avalanche":
                _clipUltimate = Resources.Load("Sounds/ice_spike") as AudioClip;
                _ultimateAttack = UseAvalanche;
                break;
            case "Blizzard":
                _clipUltimate = Resources.Load("Sounds/freeze") as AudioClip;
                _ultimateAttack = UseBlizzard;
                break;
            case "Kugelblitz":
                _clipUltimate = Resources.Load("Sounds/kugelblitz_release") as AudioClip;
                _ultimateAttack = Kugelblitz;
                _ultimateProjectile = Resources.Load("Combat/Prefabs/Kugelblitz") as GameObject;
                break;
            case "Chain Heal":
                _clipUltimate = Resources.Load("Sounds/heal_big") as AudioClip;
                _ultimateAttack = ChainHeal;
                _ultimateProjectile = Resources.Load("Combat/Prefabs/ChainHeal") as GameObject;
                break;
            case "Eruption":
                _clipEruption = Resources.Load("Sounds/eruption") as AudioClip;
                _ultimateAttack = UseEruption;
                break;
            case "Inspire":
                _clipUltimate = Resources.Load("Sounds/inspire") as AudioClip;
                _ultimateAttack = Inspire;
                break;
            case "Command: Charge":
                _clipUltimate = Resources.Load("Sounds/war_drums") as AudioClip;
                _ultimateAttack = CommandCharge;
                break;
            case "Terrify":
                _clipUltimate = Resources.Load("Sounds/nightmare") as AudioClip;
                _ultimateAttack = Terrify;
                break;
            case "Encouragement":
                _clipUltimate = Resources.Load("Sounds/inspire") as AudioClip;
                _ultimateAttack = Encouragement;
                break;
            case "Gas Grenade":
                _grenade = Resources.Load("Combat/Prefabs/Grenade") as GameObject;
                _clipUltimate = Resources.Load("Sounds/grenade_launch") as AudioClip;
                _ultimateAttack = ShootGasGrenade;
                break;
            case "Last Prayer":
                _clipUltimate = Resources.Load("Sounds/last_prayer") as AudioClip;
                _ultimateAttack = LastPrayerCast;
                break;
            case "Last Stand":
                _clipUltimate = Resources.Load("Sounds/dramatic_horn") as AudioClip;
                _ultimateAttack = LastStandCast;
                break;
            case "Avatar of Fire":
            case "Meteor Strike":
                _clipUltimate = Resources.Load("Sounds/meteor") as AudioClip;
                _ultimateAttack = DoNothing;
                InitializeMeteorAttackContainer();
                break;
            case "Tornado":
                _clipUltimate = Resources.Load("Sounds/tornado") as AudioClip;
                _tornado = Resources.Load("Combat/Prefabs/Tornado") as GameObject;
                _ultimateAttack = DoNothing;
                break;
            default:
                _ultimateAttack = DoNothing;
                break;
        }
    }

    /// <summary>
    /// Bound for ultimates whose effect is triggered elsewhere, so _ultimateAttack is assigned for
    /// every ultimate name.
    /// </summary>
    private void DoNothing()
    {

    }

    /// <summary>
    /// Matches substrings of weaponType in order, and the first match wins. Contains is
    /// case-sensitive, so a "Crossbow" weapon does not fall into the "Bow" branch. Combatants with
    /// no ranged weapon but with hasWisdomOverPower fall back to BasicHeal.
    /// </summary>
    private void InitializeStandardAttackResources()
    {
        if (_dwarfStats.weaponType.Contains("Bow"))
        {
            _clipAutoAttack = Resources.Load("Sounds/shoot_arrow") as AudioClip;
            _standardAttack = ShootStandardArrow;
        }
        else if (_dwarfStats.weaponType.Contains("Crossbow"))
        {
            _clipAutoAttack = Resources.Load("Sounds/crossbow_bolt") as AudioClip;
            _standardAttack = ShootBolt;
        }
        else if (_dwarfStats.weaponType.Contains("Cannon"))
        {
            _cannonball = Resources.Load("Combat/Prefabs/Cannonball") as GameObject;
            _clipAutoAttack = Resources.Load("Sounds/cannon") as AudioClip;
            _standardAttack = ShootCannon;
        }
        else if (_dwarfStats.weaponType.Contains("Banner"))
        {
            _clipAutoAttack = Resources.Load("Sounds/banner") as AudioClip;
            _standardAttack = BannerHeal;
        }
        else if (_dwarfStats.weaponType.Contains("Staff"))
        {
            // The staff's element is matched by substring as well. Holy staffs heal, Dark ones
            // summon ravens, Fire ones shoot fireballs (or pillars of fire for demons), and Ember,
            // Thunder and Ice each have their own spell.
            if (_dwarfStats.weaponType.Contains("Holy"))
            {
                _clipAutoAttack = Resources.Load("Sounds/heal") as AudioClip;
                _standardAttack = BasicHeal;
            }
            else if (_dwarfStats.weaponType.Contains("Dark"))
            {
                _clipAutoAttack = Resources.Load("Sounds/raven") as AudioClip;
                _standardAttack = SummonCrow;
            }
            else if (_dwarfStats.weaponType.Contains("Fire"))
            {
                _fireball = Resources.Load("Combat/Prefabs/Fireball") as GameObject;
                _clipAutoAttack = Resources.Load("Sounds/fireball") as AudioClip;
                if (_dwarfStats.race == Race.Demon)
                {
                    _standardAttack = DemonAttack;
                }
                else
                {
                    _standardAttack = ShootFireball;
                }
            }
            else if (_dwarfStats.weaponType.Contains("Ember"))
            {
                _clipAutoAttack = Resources.Load("Sounds/fireball") as AudioClip;
                _standardAttack = UseEmberStaff;
            }
            else if (_dwarfStats.weaponType.Contains("Thunder"))
            {
                _clipAutoAttack = Resources.Load("Sounds/thunder") as AudioClip;
                _standardAttack = UseThunder;
            }
            else if (_dwarfStats.weaponType.Contains("Ice"))
            {
                _clipAutoAttack = Resources.Load("Sounds/ice_spike") as AudioClip;
                _standardAttack = UseIceSpike;
            }
        }
        else if (_dwarfStats.hasWisdomOverPower)
        {
            _clipAutoAttack = Resources.Load("Sounds/heal") as AudioClip;
            _standardAttack = BasicHeal;
        }

        // Sets the default clip. Attack assigns it again before every shot because ultimates and
        // routines swap it.
        _attackAudio.clip = _clipAutoAttack;
    }

    /// <summary>
    /// Fires only when no enemy is within minimum range. When an enemy is that close, the only
    /// possible action is the Tornado ultimate with full mana.
    /// </summary>
    public void Attack()
    {
        if (!_dwarfCombat.IsEnemyInRange(_dwarfStats.getMinRange()))
        {
            if (Time.time >= _nextShootTime && !_dwarfStats.isDead)
            {
                // The cooldown restarts before any failure check, so a drunk fail still costs a
                // full attack period.
                _nextShootTime = Time.time + GetCurrentAttackSpeed();

                // Being Drunk without the Alcoholic item gives a 25% chance to waste the shot; the
                // shot only shows a red "fail" popup.
                if (_dwarfCombat.statusHandler.HasBuff(StatusHandler.Buff.Drunk) && !_dwarfStats.specialItems.Contains("Alcoholic"))
                {
                    if(Random.Range(0f, 1.0f) < 0.25f)
                    {
                        _dwarfCombat.popupHandler.DisplayText(_dwarfCombat.transform.position, "fail", Color.red);
                        return;
                    }
                }


                // Silence skips both ultimate paths but not the standard attack. With full mana
                // the wind-up starts and the standard attack below still fires on this call. A
                // later call for which isUltimateActive reports true runs UseUltimate and returns
                // without a standard shot.
                if (!_dwarfCombat.statusHandler.HasDebuff(StatusHandler.Debuff.Silenced))
                {
                    if (_dwarfCombat.isUltimateActive(_dwarfStats.ultimate))
                    {
                        UseUltimate();
                        return;
                    }
                    else if (_dwarfCombat.dwarfStats.isManaFull())
                    {
                        StartUltimatePrep();
                    }
                }

                // Gauntlet of Swiftness makes the shooter hop back when an enemy is within 70% of
                // max range. The impulse is (-direction × mass, 1.5 × mass); mass 2 for a player
                // gives (-2, 3).
                if (_dwarfCombat.artifactController.HasArtifact("Gauntlet of Swiftness") && _dwarfCombat.IsEnemyInRange(_dwarfStats.getMaxRange() * 0.7f))
                {
                    _dwarfCombat.artifactController.CheckArtifacts("Gauntlet of Swiftness", _dwarfStats);
                    float mass = _dwarfStats.getMass();
                    Vector2 force = new Vector2(-_direction * (mass * 1f), mass * 1.5f);
                    _dwarfCombat.ApplyImpact(force, ForceMode2D.Impulse);
                }
                

                // Pitch is jittered by ±10% so repeated shots don't sound identical.
                _attackAudio.clip = _clipAutoAttack;
                _attackAudio.pitch = Random.Range(0.9f, 1.1f);
                _attackAudio.Play();

                _standardAttack();
            }
        }
        else if (_dwarfStats.ultimate == "Tornado" && _dwarfStats.isManaFull())
        {
            // Close-range escape for Tornado users. It casts at once with no wind-up, empties
            // mana, signals the ultimate and restarts the cooldown.
            ShootTornado(1.5f);
            _bodyAnimator.RotateShoulder(30);
            _bodyAnimator.RotateArms(-30, GetCurrentAttackSpeed() - 0.25f, true);
            ResetShootTimer();

            _dwarfStats.SetCurrentMana(0);
            _dwarfCombat.SignalUltimateUse();
        }
    }

    /// <summary>
    /// Aims at the opponent's frontline, and launch force grows with distance: 0.2 + |dx|/10, so a
    /// gap of 5 gives 0.7. Extra arrows come from secondArrowNumber rounded to an int, so 1.6 gives
    /// 2 extra. Outside an active ultimate each ShootArrow rerolls the angle, so the extra arrows
    /// fly at different angles.
    /// </summary>
    private void ShootStandardArrow()
    {
        DwarfCombat target = BattleManager.Instance.GetTeamManagerOpponent(isPlayer).FindFrontline();
        if (target == null)
        {
            return;
        }
        float distance = 0.2f + Mathf.Abs(_dwarfCombat.transform.position.x - target.transform.position.x) / 10;
        ShootArrow(distance);

        int numArrows = Mathf.RoundToInt(_dwarfStats.GetSecondaryStatValue(SecondaryStat.secondArrowNumber));
        for (int i = 0; i < numArrows; i++)
        {
            ShootArrow(distance, Projectile.ProjectileType.Arrow, numArrows);
        }
    }

    /// <summary>
    /// Launches numTargets berries, all carrying the ultimate amount as healing. The distance is
    /// measured to the caster's own team frontline, not to the enemy.
    /// </summary>
    private void CallOfTheRimu()
    {
        _bodyAnimator.RotateArms(-45, 0.1f, true);
        var target = _dwarfCombat.teamManager.FindFrontline();
        float distance = Mathf.Abs(_dwarfCombat.transform.position.x - target.transform.position.x);
        float healAmount = _combatStats.GetUltimateAmount();
        for (int i = 0; i < _dwarfStats.numTargets; i++)
        {
            LaunchRimuBerry(distance, healAmount);
        }
    }

    /// <summary>
    /// The angle is random between 45 and 135 degrees, so a berry can fly forwards or backwards.
    /// Force is 0.5 + CalculateForceScale(distance), then scaled by a random factor from 0.8 to
    /// 1.2.
    /// </summary>
    private void LaunchRimuBerry(float distance, float healAmount)
    {
        float angle = Random.Range(45f, 135f);
        float forceScale = 0.5f + CombatHelpers.CalculateForceScale(distance);
        forceScale *= Random.Range(0.8f, 1.2f);
        _dwarfCombat.specialCombat.ShootRimu(angle, forceScale, healAmount);
    }

    /// <summary>
    /// All numTargets arrows share _nextBowAngle (StartUltimatePrep sets it to 60) as long as
    /// isUltimateActive reports true, because ShootArrow rerolls the angle only otherwise. Passing
    /// numTargets as arrowCount widens each arrow's random spread. Afterwards the aim returns to a
    /// random angle from 10 to 50.
    /// </summary>
    private void ShootArrowgance()
    {
        DwarfCombat target = BattleManager.Instance.GetTeamManagerOpponent(isPlayer).FindFrontline();
        if (target == null)
        {
            return;
        }
        float distance = 0.2f + CombatHelpers.CalculateForceScale(Mathf.Abs(_dwarfCombat.transform.position.x - target.transform.position.x));

        for (int i = 0; i < _dwarfStats.numTargets; i++)
        {
            ShootArrow(distance, Projectile.ProjectileType.Arrowgance, _dwarfStats.numTargets);
        }

        _nextBowAngle = Random.Range(10f, 50f);
        float offsetBowAngle = _nextBowAngle - _bodyAnimator.GetOffhandRotation();
        _bodyAnimator.RotateArms(offsetBowAngle, GetCurrentAttackSpeed(), false);
    }

    /// <summary>
    /// Splits forceScale into x and y from _nextBowAngle, adds 0.1 upward, then adds random jitter
    /// of up to 0.1 + forceScale × arrowCount / 25 on each axis. With angle 30, forceScale 0.7 and
    /// no extra arrows, x ≈ 0.61 and y = 0.45, each plus up to 0.1. With arrowCount 2 the jitter
    /// limit becomes 0.156.
    /// </summary>
    private void ShootArrow(float forceScale, Projectile.ProjectileType projectileType = Projectile.ProjectileType.Arrow, int arrowCount = 0)
    {
        Vector3 axis = new Vector3(0, 0, 1);
        Quaternion rotation = Quaternion.AngleAxis(_nextBowAngle, axis);
        Vector2 force;
        force.x = _direction * forceScale * Mathf.Cos(_nextBowAngle * Mathf.Deg2Rad);
        force.y = forceScale * Mathf.Sin(_nextBowAngle * Mathf.Deg2Rad) + 0.1f;
        float offset = 0.1f + (forceScale * arrowCount / 25);
        force.x += _direction * Random.Range(0, offset);
        force.y += Random.Range(0, offset);

        // Takes a pooled arrow for this side; SetOrigin hands it the owner, projectile type,
        // launch force and sprite rotation.
        ObjectPoolingManager.Instance.GetPooledArrow(isPlayer).GetComponent<ArrowBehaviour>().SetOrigin(_dwarfCombat, projectileType, force, rotation);


        // The angle stays fixed during an active ultimate so volleys share it. The arms then
        // rotate by the difference from the current offhand rotation, so the bow ends at the new
        // angle rather than turning by it.
        if (!_dwarfCombat.isUltimateActive(_dwarfStats.ultimate))
        {
            _nextBowAngle = Random.Range(10f, 50f);
        }
        float offsetBowAngle = _nextBowAngle - _bodyAnimator.GetOffhandRotation();
        _bodyAnimator.RotateArms(offsetBowAngle, GetCurrentAttackSpeed(), false);
    }

    /// <summary>
    /// Lobs the grenade at a fixed 70 degrees. Force is 0.75 plus CalculateForceScale of the gap to
    /// the enemy frontline, or only 0.75 when there is no frontline. Each axis is then scaled by a
    /// random factor from 0.8 to 1.2.
    /// </summary>
    private void ShootGasGrenade()
    {
        float angle = 70f;
        var target = BattleManager.Instance.GetTeamManagerOpponent(isPlayer).FindFrontline();
        float forceScale = 0.75f;
        if (target != null)
        {
            float distance = Mathf.Abs(_dwarfCombat.transform.position.x - target.transform.position.x);
            forceScale += CombatHelpers.CalculateForceScale(distance);
        }

        Vector3 axis = new Vector3(0, 0, 1);
        Quaternion rotation = Quaternion.AngleAxis(angle, axis);

        GameObject grenade = Object.Instantiate(_grenade, _dwarfCombat.transform.position, rotation);

        Vector2 force;
        force.x = _direction * forceScale * Mathf.Cos(angle * Mathf.Deg2Rad);
        force.y = forceScale * Mathf.Sin(angle * Mathf.Deg2Rad);
        force.x *= Random.Range(0.8f, 1.2f);
        force.y *= Random.Range(0.8f, 1.2f);

        // Enemy-side grenades move to the ArrowEnemy layer so they collide as the enemy's
        // projectiles.
        if (_direction < 0)
        {
            grenade.layer = LayerMask.NameToLayer("ArrowEnemy");
        }
        GrenadeBehaviour sp = grenade.GetComponent<GrenadeBehaviour>();
        sp.combatOrigin = _dwarfCombat;
        sp.projectileType = Projectile.ProjectileType.Grenade;
        grenade.GetComponent<Rigidbody2D>().AddForce(force, ForceMode2D.Impulse);
    }

    /// <summary>
    /// StartCoroutine is a MonoBehaviour method, so the routine runs on the DwarfCombat rather than
    /// on this ScriptableObject.
    /// </summary>
    private void IronStorm()
    {
        _dwarfCombat.StartCoroutine(IronStormRoutine());
    }

    /// <summary>
    /// Loads for 0.5 s, then fires numTargets iron arrows at 70 degrees across 1.5 s. The spacing
    /// is 1.5/(n+1), so 4 arrows come 0.3 s apart.
    /// </summary>
    private IEnumerator IronStormRoutine()
    {
        float throwAngle = 70f;
        float currentAttackSpeed = GetCurrentAttackSpeed();
        float duration = 1.5f;
        float loadTime = 0.5f;

        // Reports the ultimate as running for the load time plus the volley, 2 s in total.
        _dwarfCombat.ultimateActiveTimer = duration + loadTime;

        Vector3 axis = new Vector3(0, 0, 1);
        Quaternion rotation = Quaternion.AngleAxis(throwAngle, axis);

        int numArrows = _dwarfStats.numTargets;
        float shootArrowInterval = duration / (numArrows + 1);
        float forceScale = 1.2f;
        float forceScaleMin = 0.1f;

        // StartCoroutine runs this routine up to its first yield while still inside UseUltimate,
        // which then calls ResetShootTimer. Waiting one frame lets the longer cooldown below
        // replace that reset instead of being overwritten by it.
        yield return null;

        // Blocks normal shots until the load time, the volley and one attack period have all
        // passed.
        _nextShootTime = Time.time + duration + loadTime + currentAttackSpeed;

        yield return new WaitForSeconds(loadTime);

        _attackAudio.clip = _clipAutoAttack;

        for (int i = 0; i < numArrows; i++)
        {
            Vector2 force;
            force.x = _direction * forceScale * Mathf.Cos(throwAngle * Mathf.Deg2Rad);
            force.y = forceScale * Mathf.Sin(throwAngle * Mathf.Deg2Rad);


            ObjectPoolingManager.Instance.GetPooledArrow(isPlayer).GetComponent<ArrowBehaviour>().SetOrigin(_dwarfCombat, Projectile.ProjectileType.IronArrow, force, rotation);

            // Each arrow after the first is weaker, because the force closes a growing share of
            // the gap to forceScaleMin. With 4 arrows starting from 1.2, the first step removes
            // (1.2 − 0.1)/4^1.3 ≈ 0.18, leaving ≈ 1.02. The step after the last arrow would reach
            // exactly 0.1, but no arrow follows it.
            float forceScaleMod = 1f / Mathf.Pow(numArrows - i, 1.3f);
            float forceScaleOffset = (forceScale - forceScaleMin) * forceScaleMod;
            forceScale -= forceScaleOffset;

            _attackAudio.pitch = Random.Range(0.9f, 1.1f);
            _attackAudio.Play();
            yield return new WaitForSeconds(shootArrowInterval);
        }

        // Lowers the aim to 0, which ShootBolt reads as the cannon-style animation, over 70% of
        // the time left before the next allowed shot.
        _nextBowAngle = 0;
        float offsetBowAngle = _nextBowAngle - _bodyAnimator.GetOffhandRotation();
        float duration2 = Mathf.Abs(_nextShootTime - Time.time);
        _bodyAnimator.RotateArms(offsetBowAngle, duration2 * 0.7f, true);
    }

    /// <summary>
    /// An angle of 0 plays the cannon recoil instead of aiming the arms; the bolts themselves fly
    /// flat whatever the angle.
    /// </summary>
    private void ShootBolt()
    {
        if (_nextBowAngle == 0)
        {
            _bodyAnimator.AttackCannon(GetCurrentAttackSpeed());
        }
        else
        {
            _bodyAnimator.RotateArms(_nextBowAngle, GetCurrentAttackSpeed(), false);
        }

        _dwarfCombat.StartCoroutine(StraightArrowRoutine(Projectile.ProjectileType.Bolt));
    }

    /// <summary>
    /// Public re-aim to the stored angle over one attack period; it does not subtract the offhand
    /// rotation as the other aiming calls do.
    /// </summary>
    public void AdjustBowAngle()
    {
        _bodyAnimator.RotateArms(_nextBowAngle, GetCurrentAttackSpeed(), false);
    }

    /// <summary>
    /// StraightArrowRoutine plays whatever clip _attackAudio holds, so the ultimate sound is set
    /// first. The new random bow angle is applied only after the volley.
    /// </summary>
    private void StaggeringShot()
    {
        float bowAngleAfter = Random.Range(10f, 50f);
        _attackAudio.clip = _clipUltimate;
        _dwarfCombat.StartCoroutine(StraightArrowRoutine(Projectile.ProjectileType.StaggeringShot, bowAngleAfter));
    }

    /// <summary>
    /// Fires 1 + round(secondArrowNumber) flat arrows with force (direction, 0), spaced by attack
    /// speed/(n+1). Attack speed 1.5 with 2 arrows gives 0.5 s between them. There is no wait after
    /// the last arrow. The default bowAngleAfter of 0 leaves the aim unchanged.
    /// </summary>
    private IEnumerator StraightArrowRoutine(Projectile.ProjectileType projectileType, float bowAngleAfter = 0)
    {
        int numArrows = 1 + Mathf.RoundToInt(_dwarfCombat.dwarfStats.GetSecondaryStatValue(SecondaryStat.secondArrowNumber));

        float shootArrowInterval = _dwarfCombat.combatStats.GetCurrentAttackSpeed() / (numArrows + 1);
        float forceScale = 1f;

        

        Vector2 launchForce = new Vector2(_direction * forceScale, 0);
        for (int i = 0; i < numArrows; i++)
        {
            Vector2 spawnPos = _dwarfCombat.transform.position;
            spawnPos.y -= 0.15f;

            ObjectPoolingManager.Instance.GetPooledArrow(isPlayer).GetComponent<ArrowBehaviour>().SetOrigin(_dwarfCombat, projectileType, launchForce, Quaternion.identity);
            if (i < numArrows - 1)
            {
                yield return new WaitForSeconds(shootArrowInterval);
            }

            _attackAudio.Play();
        }

        if (bowAngleAfter != 0)
        {
            _nextBowAngle = bowAngleAfter;
            float offsetBowAngle = _nextBowAngle - _bodyAnimator.GetOffhandRotation();
            _bodyAnimator.RotateArms(offsetBowAngle, GetCurrentAttackSpeed(), false);
        }
    }

    /// <summary>
    /// The arm animation plays only when no ultimate is active, so it doesn't override the ultimate
    /// pose. Then the weakest ally is healed, followed by the Flow of Chi and Elemental Equilibrium
    /// rune checks.
    /// </summary>
    private void BasicHeal()
    {
        if (!_dwarfCombat.isUltimateActive(_dwarfStats.ultimate))
        {
            if (_dwarfStats.hasWisdomOverPower)
            {
                _bodyAnimator.ResetPosition();
                _bodyAnimator.RotateShoulder(70);
                _bodyAnimator.RotateArms(-70, GetCurrentAttackSpeed(), true);
            }
            else
            {
                _bodyAnimator.RotateShoulder(-20);
                _bodyAnimator.RotateArms(20, GetCurrentAttackSpeed(), true);
            }
        }


        var target = HealLowestAlly();
        if(target == null)
        {
            return;
        }

        CheckFlowOfChiTarget(target);

        // The rune stat is a percent, so 15 gives a 0.15 chance. The bonus depends on the healer's
        // damage type; any type other than Fire, Ice or Thunder gets no bonus and no particle.
        float elementalEquilibriumChance = _dwarfCombat.teamManager.persistentEffects.GetRuneStat(GlobalRuneStat.elementalEquilibriumChance) / 100f;
        if(elementalEquilibriumChance > 0f && Random.Range(0f, 1f) < elementalEquilibriumChance)
        {
            bool showParticle = false;
            switch (_dwarfStats.damageType)
            {
                case DamageType.Fire:
                    // Fire: clears every debuff and every stuck arrow from the healed ally.
                    target.statusHandler.RemoveAllDebuffs();
                    target.statusHandler.RemoveAllArrows();
                    GameObject fireCleanse = ObjectPoolingManager.Instance.GetPooledSpecialEffect(ObjectPoolingManager.SpecialEffect.FireCleanse, isPlayer);
                    if (fireCleanse != null)
                    {
                        Vector2 position = target.transform.position;
                        position += new Vector2(-0.12f, -0.2f);

                        fireCleanse.transform.position = position;
                        fireCleanse.transform.parent = target.transform;
                    }
                    showParticle = true;
                    break;
                case DamageType.Ice:
                    // Ice: a 10 s shield worth wisdom × 3, so wisdom 40 gives 120.
                    target.statusHandler.ApplyBuff(StatusHandler.Buff.Shield, 10, _dwarfCombat, _dwarfStats.wisdom * 3);
                    showParticle = true;
                    break;
                case DamageType.Thunder:
                    // Thunder: three more heals 0.2 s apart, each picking the lowest-health ally
                    // again.
                    _dwarfCombat.StartCoroutine(HealLowestAllyDelayed(0.2f, 3));
                    showParticle = true;
                    break;
            }

            if (showParticle)
            {
                GameObject spawnParticle = ObjectPoolingManager.Instance.GetPooledSpecialEffect(ObjectPoolingManager.SpecialEffect.DwarfSpawn, isPlayer);
                if (spawnParticle != null)
                {
                    Vector2 position = _dwarfCombat.transform.position;
                    position += new Vector2(-0.12f, -0.2f);

                    spawnParticle.transform.position = position;
                    spawnParticle.transform.parent = _dwarfCombat.transform;
                }
            }
        }
    }

    /// <summary>
    /// Regeneration needs both a repeat target and a successful chance roll. The target is
    /// remembered whatever the roll, but only while the rune chance is above 0. The amount is
    /// wisdom × 0.4 × heal multiplier; wisdom 50 with multiplier 1 gives 20, as a 5 s buff.
    /// </summary>
    private void CheckFlowOfChiTarget(DwarfCombat target)
    {
        float flowOfChiChance = _dwarfCombat.teamManager.persistentEffects.GetRuneStat(GlobalRuneStat.flowOfChiChance) / 100f;
        if (flowOfChiChance > 0)
        {
            if(_flowOfChiTarget == target && Random.Range(0f, 1f) < flowOfChiChance)
            {
                float healAmount = _dwarfStats.wisdom * 0.4f;
                healAmount *= _combatStats.GetHealMultiplier();
                target.statusHandler.ApplyBuff(StatusHandler.Buff.Regeneration, 5f, _dwarfCombat, healAmount);
            }
            _flowOfChiTarget = target;
        }
    }

    /// <summary>
    /// Each pass may heal a different ally, since the lowest-health search runs again every time; a
    /// pass that finds nobody skips the Flow of Chi check.
    /// </summary>
    private IEnumerator HealLowestAllyDelayed(float delay, int times)
    {
        for (int i = 0; i < times; i++)
        {
            yield return new WaitForSeconds(delay);
            var target = HealLowestAlly();
            if (target != null)
            {
                CheckFlowOfChiTarget(target);
            }
        }
    }

    /// <summary>
    /// Returns null without healing when no ally qualifies. The heal is the base amount with a crit
    /// roll. The effect is parented to the target and shifted 0.1 against the healer's facing
    /// direction.
    /// </summary>
    private DwarfCombat HealLowestAlly()
    {
        var target = _dwarfCombat.teamManager.FindLowestHealthAlly(false, false, true);
        if (target == null)
        {
            return null;
        }

        float healAmount = _combatStats.GetBaseHealAmount();

        target.ReceiveHealing(healAmount, _combatStats.IsCriticalHit(), _dwarfCombat);

        Vector2 position = target.transform.position;
        position.x -= 0.1f * _direction;

        GameObject clone = ObjectPoolingManager.Instance.GetPooledSpecialEffect(ObjectPoolingManager.SpecialEffect.HolyHeal, isPlayer);
        if (clone != null)
        {
            clone.transform.position = position;
            clone.transform.rotation = Quaternion.identity;

            clone.transform.parent = target.transform;
        }

        return target;
    }

    /// <summary>
    /// Demons with a Fire staff raise a pillar of fire at the frontline chosen by
    /// FindFrontline(true) instead of throwing fireballs.
    /// </summary>
    private void DemonAttack()
    {
        DwarfCombat target = BattleManager.Instance.GetTeamManagerOpponent(isPlayer).FindFrontline(true);
        float attackAmount = _combatStats.GetBaseAttackAmount();
        _dwarfCombat.specialCombat.PillarOfFire(target, attackAmount, _dwarfCombat, "None", "BasicAttack");
    }

    /// <summary>
    /// While the Avatar of Fire timer runs, each standard attack becomes a meteor volley. Otherwise
    /// one fireball spawns 0.1 below the caster with a horizontal force from 10 to 14.
    /// </summary>
    private void ShootFireball()
    {
        bool isAvatarOfFire = _dwarfCombat.isUltimateTimerActive("Avatar of Fire");
        if (isAvatarOfFire)
        {
            _bodyAnimator.RotateShoulder(-20);
            _bodyAnimator.RotateArms(20, GetCurrentAttackSpeed(), true);
            _dwarfCombat.StartCoroutine(AvatarOfFireRoutine());
        }
        else
        {
            if (!_dwarfCombat.isUltimateActive(_dwarfStats.ultimate))
            {
                _bodyAnimator.RotateShoulder(-20);
                _bodyAnimator.RotateArms(20, GetCurrentAttackSpeed(), true);
            }

            float force = 10f;
            Vector2 position = _dwarfCombat.transform.position;
            Vector2 launchForce = new Vector2(_direction * force, 0);
            launchForce.x += _direction * Random.Range(0f, 4f);
            position.y -= 0.1f;

            GameObject fireball = Object.Instantiate(_fireball, position, _dwarfCombat.transform.rotation);
            // Enemy fireballs switch to the ArrowEnemy layer and flip the sprite to face their
            // flight direction.
            if (_direction < 0)
            {
                fireball.layer = LayerMask.NameToLayer("ArrowEnemy");
                fireball.GetComponent<SpriteRenderer>().flipX = true;
            }
            fireball.GetComponent<StraightProjectileBehaviour>().combatOrigin = _dwarfCombat;
            fireball.GetComponent<Rigidbody2D>().AddForce(launchForce);
        }
    }

    /// <summary>
    /// Drops numTargets meteors 0.2 s apart, each one 0.7 further forward. With 3 meteors and a
    /// player's frontline target at x = 2, impacts land at 2, 2.7 and 3.4. Each meteor deals the
    /// ultimate amount.
    /// </summary>
    private IEnumerator AvatarOfFireRoutine()
    {
        var target = BattleManager.Instance.GetTeamManagerOpponent(isPlayer).FindFrontline();
        if (target == null)
        {
            yield break;
        }
        Vector2 pos = target.transform.position;
        // The aim uses the target's ground height plus its center offset, so it doesn't depend on
        // where the target is mid-jump or knockback.
        pos.y = target.dwarfStats.GetGround();
        pos += target.GetCenterOffset();
        float movementX = 0.7f * _direction;

        float damage = _combatStats.GetUltimateAmount();

        for(int i = 0; i < _dwarfStats.numTargets; i++)
        {
            ShootMeteor(pos, damage);
            yield return MeteorDelay;
            pos.x += movementX;
        }
    }

    /// <summary>
    /// The loop re-reads the stat on every pass and compares i with stat + 1 as a float. A stat of
    /// 1 gives 2 ravens, and a stat of 1.5 gives 3 (i = 0, 1, 2).
    /// </summary>
    public void SummonCrow()
    {
        if (!_dwarfCombat.isUltimateActive(_dwarfStats.ultimate))
        {
            _bodyAnimator.RotateShoulder(-20);
            _bodyAnimator.RotateArms(20, GetCurrentAttackSpeed(), true);
        }

        Vector2 position = _dwarfCombat.transform.position;
        position.y -= 0.1f;

        for (int i = 0; i < _dwarfStats.GetSecondaryStatValue(SecondaryStat.secondArrowNumber) + 1f; i++)
        {
            GameObject raven = ObjectPoolingManager.Instance.GetPooledRaven(isPlayer);
            raven.transform.position = position;
            raven.transform.rotation = _dwarfCombat.transform.rotation;
            raven.GetComponent<RavenProjectileBehaviour>().SetCaster(_dwarfCombat, "BasicAttack");

        }
    }

    /// <summary>
    /// Recoil animation, then a cannonball spawned 0.16 ahead and 0.24 below the caster, pushed
    /// with a horizontal force of 25.
    /// </summary>
    public void ShootCannon()
    {
        _bodyAnimator.AttackCannon(GetCurrentAttackSpeed());

        Vector2 position = _dwarfCombat.transform.position;
        Vector2 launchForce = new Vector2(_direction * 25, 0);
        position.y -= 0.24f;
        position.x += _direction * 0.16f;

        GameObject cannonball = Object.Instantiate(_cannonball, position, _dwarfCombat.transform.rotation);
        if (_direction < 0)
        {
            cannonball.layer = LayerMask.NameToLayer("ArrowEnemy");
            cannonball.GetComponent<SpriteRenderer>().flipX = true;
        }
        cannonball.GetComponent<CannonballBehaviour>().combatOrigin = _dwarfCombat;
        cannonball.GetComponent<Rigidbody2D>().AddForce(launchForce);
    }

    /// <summary>
    /// Heals every ally within 0.5 of the bearer by a share of that ally's own max health, not by a
    /// flat amount.
    /// </summary>
    private void BannerHeal()
    {
        if (!_dwarfCombat.isUltimateActive(_dwarfStats.ultimate))
        {
            _bodyAnimator.RotateShoulder(20);
            _bodyAnimator.RotateArms(-20, GetCurrentAttackSpeed(), true);
        }


        // The share is 0.03 + wisdom/10000, so wisdom 100 gives 0.04, then it is multiplied by the
        // heal multiplier. The Agile item doubles it 20% of the time.
        float healPercentage = 0.03f + _dwarfStats.wisdom / 10000f;
        healPercentage *= _combatStats.GetHealMultiplier();
        if (_dwarfStats.specialItems.Contains("Agile") && Random.value < 0.2f)
        {
            healPercentage *= 2;
        }

        GameObject bannerAbility = ObjectPoolingManager.Instance.GetPooledSpecialEffect(ObjectPoolingManager.SpecialEffect.BannerHeal, isPlayer);
        if (bannerAbility != null)
        {
            bannerAbility.transform.position = _dwarfCombat.transform.position;
            bannerAbility.transform.rotation = Quaternion.identity;
        }


        int numHit;
        Collider2D[] cols;
        (numHit, cols) = ColliderArrayPool.CheckCollisionsCircle((Vector2)_dwarfCombat.transform.position, 0.5f, _dwarfCombat.contactFilterAlly);
        // At most 10 colliders are processed, even when the circle query found more.
        numHit = Mathf.Min(numHit, 10);
        for (int i = 0; i < numHit; i++)
        {
            CombatDummy actor = cols[i].GetComponent<CombatDummy>();
            if (actor != null)
            {
                DwarfCombat target = actor.GetAvailableDwarfCombat();
                if (target != null)
                {
                    float healAmount = target.combatStats.GetCurrentMaxHealth() * healPercentage;
                    target.ReceiveHealing(healAmount, false, _dwarfCombat);
                }
            }
        }
        // The pooled array goes back only after the loop has finished reading it.
        ColliderArrayPool.Return(cols);
    }

    /// <summary>
    /// FindEmberTarget picks the target; with no target nothing happens, including the animation.
    /// </summary>
    private void UseEmberStaff()
    {

        DwarfCombat target = BattleManager.Instance.GetTeamManagerOpponent(isPlayer).FindEmberTarget(_dwarfCombat);

        if (target == null)
        {
            return;
        }

        

        // Dragons strip buffs and apply Burning to a first target, then search again and do the
        // same to the second target found. If the second search finds nobody, the method returns
        // before the dragon's ranged animation. Other races only apply Burning, without removing
        // buffs.
        if (_dwarfStats.race == Race.Dragon)
        {
            target.statusHandler.RemoveAllBuffs();
            target.statusHandler.ApplyDebuff(StatusHandler.Debuff.Burning, 10f, _dwarfCombat, 1);

            target = BattleManager.Instance.GetTeamManagerOpponent(isPlayer).FindEmberTarget(_dwarfCombat);
            if (target == null)
            {
                return;
            }

            ((BodyAnimationDragon)_bodyAnimator).AttackRanged();

            target.statusHandler.RemoveAllBuffs();
            target.statusHandler.ApplyDebuff(StatusHandler.Debuff.Burning, 10f, _dwarfCombat, 1);
        }
        else
        {
            target.statusHandler.ApplyDebuff(StatusHandler.Debuff.Burning, 10f, _dwarfCombat, 1);
            if (!_dwarfCombat.isUltimateActive(_dwarfStats.ultimate))
            {
                _bodyAnimator.RotateShoulder(-20);
                _bodyAnimator.RotateArms(20, GetCurrentAttackSpeed(), true);
            }
        }
    }

    /// <summary>
    /// Strikes the target from FindThunderTarget with the base attack amount through specialCombat.
    /// </summary>
    private void UseThunder()
    {
        if (!_dwarfCombat.isUltimateActive(_dwarfStats.ultimate))
        {
            _bodyAnimator.RotateShoulder(-20);
            _bodyAnimator.RotateArms(20, GetCurrentAttackSpeed(), true);
        }

        var target = BattleManager.Instance.GetTeamManagerOpponent(isPlayer).FindThunderTarget();

        _dwarfCombat.specialCombat.Thunder(target, _dwarfCombat.combatStats.GetBaseAttackAmount());
    }
    /// <summary>
    /// Bound only for Storm Wyvern dragons in Init; the cast assumes the animator is a
    /// BodyAnimationDragon.
    /// </summary>
    private void UseThunderWyvern()
    {
        ((BodyAnimationDragon)_bodyAnimator).AttackRanged();

        var target = BattleManager.Instance.GetTeamManagerOpponent(isPlayer).FindThunderTarget();

        _dwarfCombat.specialCombat.Thunder(target, _dwarfCombat.combatStats.GetBaseAttackAmount());
    }

    /// <summary>
    /// The team manager performs the effect; this method only passes the caster and snaps the arms
    /// down quickly.
    /// </summary>
    private void Stossgebet()
    {
        _dwarfCombat.teamManager.Stossgebet(_dwarfCombat);
        _bodyAnimator.RotateArms(-45, 0.1f, true);
    }

    /// <summary>
    /// The clip is loaded on first use. PlayOneShot leaves _attackAudio.clip untouched, and
    /// UseUltimate plays nothing here because _clipUltimate is null for this ultimate.
    /// </summary>
    private void HealingRain()
    {
        if (_clipHealingRain == null)
        {
            _clipHealingRain = Resources.Load("Sounds/healing_rain") as AudioClip;
        }
        _attackAudio.PlayOneShot(_clipHealingRain);

        _dwarfCombat.teamManager.HealingRain(_dwarfCombat);
        _bodyAnimator.RotateArms(-45, 0.1f, true);
    }

    private void Thunderstorm()
    {
        _dwarfCombat.StartCoroutine(ThunderstormRoutine());
        _bodyAnimator.RotateArms(-45, 0.1f, true);
    }

    /// <summary>
    /// Creates a fresh container with the ultimate amount, no knockback and Shocked at its standard
    /// duration. Spawns from the caster toward the enemy frontline.
    /// </summary>
    private void Kugelblitz()
    {
        DamageAndEffectContainer attackContainer = new DamageAndEffectContainer(_dwarfCombat, _dwarfCombat.combatStats.GetUltimateAmount());
        attackContainer.ultimate = "Kugelblitz";
        attackContainer.impactForce = Vector2.zero;
        attackContainer.debuffs.Add(StatusHandler.Debuff.Shocked, new List<float> { 0.3f, StatusHandler.DebuffStandardDuration[StatusHandler.Debuff.Shocked] });

        _dwarfCombat.specialCombat.Kugelblitz(attackContainer, _dwarfCombat.transform.position, BattleManager.Instance.GetTeamManagerOpponent(isPlayer).FindFrontline());
        _bodyAnimator.RotateArms(-45, 0.1f, true);
    }

    /// <summary>
    /// The chain starts at the caster and is aimed at the caster's own team frontline.
    /// </summary>
    private void ChainHeal()
    {
        _attackAudio.clip = _clipUltimate;
        _attackAudio.Play();

        Vector2 position = _dwarfCombat.transform.position;
        GameObject ultimatePrefab = Object.Instantiate(_ultimateProjectile, position, _dwarfCombat.transform.rotation);

        ChainHealBehaviour ultimateBehaviour = ultimatePrefab.GetComponent<ChainHealBehaviour>();
        ultimateBehaviour.SetCasterAndTarget(_dwarfCombat, _dwarfCombat.teamManager.FindFrontline());

        _bodyAnimator.RotateArms(-45, 0.1f, true);
    }

    /// <summary>
    /// Strikes numTargets times across about 1 s in total (interval 1/numTargets), re-picking the
    /// target before each strike.
    /// </summary>
    private IEnumerator ThunderstormRoutine()
    {
        float thunderstormInterval = 1f / _dwarfStats.numTargets;
        float soundTimer = 0f;
        _attackAudio.clip = _clipAutoAttack;

        DwarfCombat previousTarget = null;
        float magicPenetration = 0f;
        float damageMultiplier = 1f;
        float sameTargetMagicPenetration = 0;
        float sameTargetDamageMultiplier = 0.25f;
        // Dragons lose nothing on repeated hits and gain 0.5 magic penetration. Other casters deal
        // only 25% damage when the same target is struck twice in a row.
        if(_dwarfStats.race == Race.Dragon)
        {
            sameTargetMagicPenetration = 0.5f;
            sameTargetDamageMultiplier = 1f;
        }
        for (int i = 0; i < _dwarfStats.numTargets; i++)
        {
            // find target front to back
            DwarfCombat target = BattleManager.Instance.GetTeamManagerOpponent(isPlayer).FindThunderstormTarget(_dwarfCombat);
            if (target == null)
            {
                // if no target found, start from back
                target = BattleManager.Instance.GetTeamManagerOpponent(isPlayer).FindThunderstormTarget(_dwarfCombat, false);
            }
            if (target == null)
            {
                // if still no target found, stop
                break;
            }
            // play 10 thunder sounds maximum
            soundTimer += thunderstormInterval;
            // With 4 targets each 0.25 s step exceeds 0.1, so every strike makes a sound; with
            // many targets the short steps have to add up before the next sound.
            if(soundTimer > 0.1f)
            {
                soundTimer = 0f;
                _attackAudio.pitch = Random.Range(0.9f, 1.1f);
                _attackAudio.Play();
            }

            // The penalty or bonus applies only to back-to-back strikes on one target; a different
            // target resets it to full damage with no penetration.
            if(target == previousTarget)
            {
                magicPenetration = sameTargetMagicPenetration;
                damageMultiplier = sameTargetDamageMultiplier;
            }
            else
            {
                magicPenetration = 0;
                damageMultiplier = 1f;
            }
            previousTarget = target;

            _dwarfCombat.specialCombat.Thunder(target, (_dwarfCombat.combatStats.GetUltimateAmount() * damageMultiplier), _dwarfCombat, "Thunderstorm", "", 0f, magicPenetration);
            yield return new WaitForSeconds(thunderstormInterval);
        }
    }

    /// <summary>
    /// Plays the meteor sound and effect at once; the damage lands 0.2 s later in MeteorRoutine.
    /// </summary>
    public void ShootMeteor(Vector2 pos, float damage)
    {
        _attackAudio.clip = _clipMeteor;
        _attackAudio.Play();

        GameObject particle = ObjectPoolingManager.Instance.GetPooledSpecialEffect(ObjectPoolingManager.SpecialEffect.Meteor, isPlayer);
        if (particle != null)
        {
            particle.transform.position = pos;
            particle.transform.rotation = Quaternion.identity;
        }

        _dwarfCombat.StartCoroutine(MeteorRoutine(pos, damage));
    }

    /// <summary>
    /// One cached wait object shared by all instances for every 0.2 s meteor and spike delay, so
    /// these waits create no new objects.
    /// </summary>
    private static readonly WaitForSeconds MeteorDelay = new WaitForSeconds(0.2f);

    /// <summary>
    /// Hits every enemy within 0.4 of the impact point. Because the container is shared, dmg is set
    /// here, immediately before the hits, so overlapping meteors each use their own damage.
    /// </summary>
    private IEnumerator MeteorRoutine(Vector2 pos, float damage)
    {
        yield return MeteorDelay;

        _meteorAttackContainer.dmg = damage;

        DwarfCombat target = null;

        (int numHit, Collider2D[] cols) = ColliderArrayPool.CheckCollisionsCircle(pos, 0.4f, _dwarfCombat.contactFilterEnemy);
        for (int i = 0; i < numHit; i++)
        {
            CombatDummy actor = cols[i].GetComponent<CombatDummy>();
            if (actor != null)
            {
                target = actor.GetAvailableDwarfCombat();
                if (target != null)
                {
                    target.ReceiveDamage(_meteorAttackContainer);
                }
            }
        }
        ColliderArrayPool.Return(cols);
    }

    /// <summary>
    /// Hits only enemies within 0.16 of a point 0.32 below the effect position, so the hit sits
    /// near ground level under the frontline target. Struck enemies stop moving forward.
    /// </summary>
    private void UseIceSpike()
    {
        if (!_dwarfCombat.isUltimateActive(_dwarfStats.ultimate))
        {
            _bodyAnimator.RotateShoulder(-20);
            _bodyAnimator.RotateArms(20, GetCurrentAttackSpeed(), true);
        }

        DwarfCombat target = BattleManager.Instance.GetTeamManagerOpponent(isPlayer).FindFrontline(true);
        if (target == null)
        {
            return;
        }
        Vector2 pos = target.transform.position;
        pos.y = target.dwarfStats.GetGround();
        pos += target.GetCenterOffset();



        GameObject particle = ObjectPoolingManager.Instance.GetPooledSpecialEffect(ObjectPoolingManager.SpecialEffect.IceSpike, isPlayer);
        if (particle != null)
        {
            particle.transform.position = pos;
            particle.transform.rotation = Quaternion.identity;
        }
        pos.y -= 0.32f;


        DamageAndEffectContainer attackContainer = new DamageAndEffectContainer(_dwarfCombat, _combatStats.GetBaseAttackAmount());

        // The null check lets team-wide ranged effects be added only when persistent effects
        // exist.
        _dwarfCombat.teamManager.persistentEffects?.AddRangedAttackEffects(attackContainer);

        int numHit;
        Collider2D[] cols;
        (numHit, cols) = ColliderArrayPool.CheckCollisionsCircle(pos, 0.16f, _dwarfCombat.contactFilterEnemy);
        for (int i = 0; i < numHit; i++)
        {
            CombatDummy actor = cols[i].GetComponent<CombatDummy>();
            if (actor != null)
            {
                target = actor.GetAvailableDwarfCombat();
                if (target != null)
                {
                    target.StopForwardMovement();
                    target.ReceiveDamage(attackContainer);
                }
            }
        }
        ColliderArrayPool.Return(cols);
    }

    /// <summary>
    /// Standard attack for Ice Wyverns: 3 spikes with no ultimate tag, but their damage still comes
    /// from GetUltimateAmount inside AvalancheRoutine.
    /// </summary>
    private void UseAvalancheIceWyvernStandard()
    {
        var target = BattleManager.Instance.GetTeamManagerOpponent(isPlayer).FindFrontline(true);
        if(target != null)
        {
            ((BodyAnimationDragon)_bodyAnimator).AttackRanged();

            Vector2 pos = target.transform.position;
            pos.y = target.dwarfStats.GetGround();
            pos += target.GetCenterOffset();
            _dwarfCombat.StartCoroutine(AvalancheRoutine(pos, 3, false));
        }
    }

    /// <summary>
    /// Ice Wyvern ultimate: a fixed 10 spikes instead of numTargets.
    /// </summary>
    private void UseAvalancheIceWyvernUltimate()
    {
        var target = BattleManager.Instance.GetTeamManagerOpponent(isPlayer).FindFrontline(true);
        if (target != null)
        {
            Vector2 pos = target.transform.position;
            pos.y = target.dwarfStats.GetGround();
            pos += target.GetCenterOffset();
            _dwarfCombat.StartCoroutine(AvalancheRoutine(pos, 10));
        }
        _bodyAnimator.RotateArms(-45, 0.1f, true);
    }

    /// <summary>
    /// The sound plays once for the whole blizzard, and frostbolts then spawn over 1.5 s.
    /// </summary>
    private void UseBlizzard()
    {
        _attackAudio.clip = _clipUltimate;
        _attackAudio.Play();

        _dwarfCombat.StartCoroutine(BlizzardRoutine());
        _bodyAnimator.RotateArms(-45, 0.1f, true);
    }

    /// <summary>
    /// Spawns numTargets frostbolts spaced over 1.5 s. x is fixed at the caster's position when the
    /// routine starts, and y is random from 0 to 2 above the caster's current height. With no
    /// frontline, the distance defaults to 5.
    /// </summary>
    private IEnumerator BlizzardRoutine()
    {
        Vector2 startPos = _dwarfCombat.transform.position;
        float waitTime = 1.5f / _dwarfStats.numTargets;

        var frontlineTarget = BattleManager.Instance.GetTeamManagerOpponent(isPlayer).FindFrontline();
        float distanceToFrontline = 5f;
        if(frontlineTarget != null)
        {
            distanceToFrontline = Mathf.Abs(_dwarfCombat.transform.position.x - frontlineTarget.transform.position.x);
        }

        for (int i = 0; i < _dwarfStats.numTargets; i++)
        {
            GameObject frostball = ObjectPoolingManager.Instance.GetPooledFrostbolt(isPlayer);
            startPos.y = _dwarfCombat.transform.position.y + Random.Range(0f, 2f);
            frostball.transform.position = startPos;
            frostball.GetComponent<FrostboltBehaviour>().SetCaster(_dwarfCombat, distanceToFrontline);
            yield return new WaitForSeconds(waitTime);
        }
    }

    /// <summary>
    /// Without a frontline no spikes spawn, but the arm animation still plays.
    /// </summary>
    private void UseAvalanche()
    {
        var target = BattleManager.Instance.GetTeamManagerOpponent(isPlayer).FindFrontline(true);
        if (target != null)
        {
            Vector2 pos = target.transform.position;
            pos.y = target.dwarfStats.GetGround();
            pos += target.GetCenterOffset();

            _dwarfCombat.StartCoroutine(AvalancheRoutine(pos, _dwarfStats.numTargets, true));
        }

        _bodyAnimator.RotateArms(-45, 0.1f, true);
    }

    /// <summary>
    /// Spikes march 0.24 forward, 0.2 s apart: 3 spikes from x = 1 for a player land at 1, 1.24 and
    /// 1.48. Each spike hits enemies within 0.2 of a point 0.32 below it. One container serves all
    /// spikes.
    /// </summary>
    private IEnumerator AvalancheRoutine(Vector2 pos, int numSpikes, bool isUltimate = true)
    {
        DwarfCombat target = null;

        DamageAndEffectContainer attackContainer = new DamageAndEffectContainer(_dwarfCombat, _combatStats.GetUltimateAmount());
        if (isUltimate)
        {
            attackContainer.ultimate = "Avalanche";
        }
        attackContainer.debuffs.Add(StatusHandler.Debuff.Bleeding, new List<float> { 0.1f, 2.5f });
        // The Order of Frost formation adds Chilled at its standard duration.
        if (_dwarfStats.formations.ContainsKey(ClanHelpers.Formation.OrderOfFrost))
        {
            attackContainer.debuffs.Add(StatusHandler.Debuff.Chilled, new List<float> { 0.1f, StatusHandler.DebuffStandardDuration[StatusHandler.Debuff.Chilled] });
        }
        _dwarfCombat.teamManager.persistentEffects?.AddRangedAttackEffects(attackContainer);
        for (int i = 0; i < numSpikes; i++)
        {
            int numHit;
            Collider2D[] cols;
            (numHit, cols) = ColliderArrayPool.CheckCollisionsCircle(new Vector2(pos.x, pos.y - 0.32f), 0.2f, _dwarfCombat.contactFilterEnemy);
            for (int j = 0; j < numHit; j++)
            {
                CombatDummy actor = cols[j].GetComponent<CombatDummy>();
                if (actor != null)
                {
                    target = actor.GetAvailableDwarfCombat();
                    if (target != null)
                    {
                        target.StopForwardMovement();
                        target.ReceiveDamage(attackContainer);
                    }
                }
            }
            ColliderArrayPool.Return(cols);

            _attackAudio.clip = _clipUltimate;
            _attackAudio.pitch = Random.Range(0.9f, 1.1f);
            _attackAudio.Play();


            GameObject particle = ObjectPoolingManager.Instance.GetPooledSpecialEffect(ObjectPoolingManager.SpecialEffect.IceSpike, isPlayer);
            if (particle != null)
            {
                particle.transform.position = pos;
                particle.transform.rotation = Quaternion.identity;
            }
            pos.x += _direction * 0.24f;
            yield return MeteorDelay;
        }
    }

    /// <summary>
    /// Aims at the frontline plus its center offset but ignores the ground height, unlike the ice
    /// and meteor spells.
    /// </summary>
    private void UseEruption()
    {
        DwarfCombat target = BattleManager.Instance.GetTeamManagerOpponent(isPlayer).FindFrontline(true);
        if (target != null)
        {
            Vector2 pos = target.transform.position;
            pos += target.GetCenterOffset();

            _dwarfCombat.StartCoroutine(EruptionRoutine(pos));
        }

        _bodyAnimator.RotateArms(-45, 0.1f, true);
    }

    /// <summary>
    /// Five bursts 0.4 apart and 0.25 s apart. The visual sits 0.25 above the collision center.
    /// Each burst builds a fresh container.
    /// </summary>
    private IEnumerator EruptionRoutine(Vector2 pos)
    {
        DwarfCombat target = null;
        Vector2 collisionPos = new Vector2(pos.x, pos.y);
        pos.y += 0.25f;
        for (int i = 0; i < 5; i++)
        {
            Vector2 impactForce = _dwarfStats.getImpactForceMagic();
            // Doubles the vertical knockback and adds 200, so a y of 100 becomes 400.
            impactForce.y = impactForce.y * 2 + 200;

            DamageAndEffectContainer attackContainer = new DamageAndEffectContainer(_dwarfCombat, _combatStats.GetUltimateAmount());
            attackContainer.ultimate = "Eruption";
            attackContainer.debuffs.Add(StatusHandler.Debuff.Burning, new List<float> { 0.3f, 10f });
            attackContainer.impactForce = impactForce;

            _dwarfCombat.teamManager.persistentEffects?.AddRangedAttackEffects(attackContainer);

            int numHit;
            Collider2D[] cols;
            (numHit, cols) = ColliderArrayPool.CheckCollisionsCircle(collisionPos, 0.25f, _dwarfCombat.contactFilterEnemy);
            for (int j = 0; j < numHit; j++)
            {
                CombatDummy actor = cols[j].GetComponent<CombatDummy>();
                if (actor != null)
                {
                    target = actor.GetAvailableDwarfCombat();
                    if (target != null)
                    {
                        target.StopForwardMovement();
                        target.ReceiveDamage(attackContainer);
                    }
                }
            }
            ColliderArrayPool.Return(cols);

            // UseUltimate plays nothing for Eruption because _clipUltimate is left null, so each
            // burst plays its own sound here.
            _attackAudio.clip = _clipEruption;
            _attackAudio.Play();

            GameObject particle = ObjectPoolingManager.Instance.GetPooledSpecialEffect(ObjectPoolingManager.SpecialEffect.Eruption, isPlayer);
            if (particle != null)
            {
                particle.transform.position = pos;
                particle.transform.rotation = Quaternion.identity;
            }
            pos.x += _direction * 0.4f;
            collisionPos.x += _direction * 0.4f;
            yield return new WaitForSeconds(0.25f);
        }
    }

    /// <summary>
    /// A piercing projectile with horizontal force 20; enemy copies switch layer and flip the
    /// sprite.
    /// </summary>
    private void ShootPhoenix()
    {
        Vector2 spawnPos = _dwarfCombat.transform.position;
        Vector2 launchForce = new Vector2(_direction * 20, 0);

        GameObject phoenix = Object.Instantiate(_phoenix, spawnPos, _dwarfCombat.transform.rotation);
        if (_direction < 0)
        {
            phoenix.layer = LayerMask.NameToLayer("ArrowEnemy");
            phoenix.GetComponent<SpriteRenderer>().flipX = true;
        }
        phoenix.GetComponent<PiercingProjectileBehaviour>().combatOrigin = _dwarfCombat;
        phoenix.GetComponent<Rigidbody2D>().AddForce(launchForce);

        _bodyAnimator.RotateArms(-45, 0.1f, true);
    }

    /// <summary>
    /// Public so other code can cast it with its own lifetime. Launch force is 8, much slower than
    /// the other projectiles.
    /// </summary>
    public void ShootTornado(float duration = 1.5f)
    {
        _attackAudio.clip = _clipTornado;
        _attackAudio.Play();

        Vector2 spawnPos = _dwarfCombat.transform.position;
        Vector2 launchForce = new Vector2(_direction * 8, 0);

        GameObject tornado = Object.Instantiate(_tornado, spawnPos, _dwarfCombat.transform.rotation);
        if (_direction < 0)
        {
            tornado.layer = LayerMask.NameToLayer("ArrowEnemy");
            tornado.GetComponent<SpriteRenderer>().flipX = true;
        }
        TornadoBehaviour tornadoSc = tornado.GetComponent<TornadoBehaviour>();
        tornadoSc.combatOrigin = _dwarfCombat;
        tornadoSc.duration = duration;
        tornado.GetComponent<Rigidbody2D>().AddForce(launchForce);
    }

    /// <summary>
    /// A flat shot with horizontal force 35 from 0.15 below the caster, followed by a return to a
    /// random 10–50 aim.
    /// </summary>
    private void ShootPiercingArrow()
    {
        Vector2 spawnPos = _dwarfCombat.transform.position;
        spawnPos.y -= 0.15f;
        Vector2 launchForce = new Vector2(_direction * 35, 0);

        GameObject arrow = Object.Instantiate(_piercingArrow, spawnPos, _dwarfCombat.transform.rotation);
        if (_direction < 0)
        {
            arrow.layer = LayerMask.NameToLayer("ArrowEnemy");
            arrow.GetComponent<SpriteRenderer>().flipX = true;
        }
        arrow.GetComponent<PiercingArrowBehaviour>().combatOrigin = _dwarfCombat;
        arrow.GetComponent<Rigidbody2D>().AddForce(launchForce);

        _nextBowAngle = Random.Range(10f, 50f);
        float offsetBowAngle = _nextBowAngle - _bodyAnimator.GetOffhandRotation();
        _bodyAnimator.RotateArms(offsetBowAngle, GetCurrentAttackSpeed(), false);
    }

    /// <summary>
    /// Starts the wind-up: it raises the ultimate flag, resets the pose and delays the next shot by
    /// cast speed × castSpeedModifier (1.2 × 1 gives 1.2 s). Bow ultimates and Gas Grenade use the
    /// attack speed instead, and the bow ones preset the aim angle.
    /// </summary>
    public void StartUltimatePrep(float castSpeedModifier = 1f)
    {
        if (_dwarfStats.isDead || _dwarfCombat.statusHandler.HasDebuff(StatusHandler.Debuff.Silenced))
        {
            return;
        }

        _dwarfCombat.ultimateAttack = true;
        _bodyAnimator.ResetPosition();
        float attackSpeed = _combatStats.GetCurrentCastSpeedModifier() * castSpeedModifier;
        _nextShootTime = Time.time + attackSpeed;

        switch (_dwarfStats.ultimate)
        {
            case "Arrowgance":
                _nextBowAngle = 60f;
                _nextShootTime = Time.time + _combatStats.GetCurrentAttackSpeed();
                break;
            case "Iron Storm":
                _nextBowAngle = 70f;
                _nextShootTime = Time.time + _combatStats.GetCurrentAttackSpeed();
                break;
            case "Piercing Arrow":
                _nextBowAngle = 0;
                _nextShootTime = Time.time + _combatStats.GetCurrentAttackSpeed();
                break;
            case "Staggering Shot":
                _nextBowAngle = 0;
                _nextShootTime = Time.time + _combatStats.GetCurrentAttackSpeed();
                break;
            case "Inspire":
            case "Encouragement":
            case "Terrify":
                _bodyAnimator.RotateArms(30, attackSpeed);
                break;
            case "Command: Charge":
                _bodyAnimator.RotateArms(-75, attackSpeed);
                break;
            case "Call of the Rimu":
            case "Stossgebet":
            case "Healing Rain":
            case "Phoenix":
            case "Thunderstorm":
            case "Avalanche":
            case "Blizzard":
            case "Guardian":
            case "Pyromaniac":
            case "Eruption":
            case "Kugelblitz":
            case "Chain Heal":
                _bodyAnimator.RotateArms(35, attackSpeed);
                break;
            case "Nightmare":
                _bodyAnimator.RotateArms(70, attackSpeed);
                break;
            case "Gas Grenade":
                _nextShootTime = Time.time + _combatStats.GetCurrentAttackSpeed();
                break;
            // Avatar of Fire starts at once: a 5 s timer, with the flag cleared and the use
            // signalled here, since UseUltimate returns without doing anything for it.
            case "Avatar of Fire":
                _dwarfCombat.ultimateActiveTimer = 5f;
                _dwarfCombat.ultimateAttack = false;
                _dwarfCombat.SignalUltimateUse();
                break;
            // Ultimates without a case here, such as Tornado, Last Prayer or Last Stand, return
            // before mana is reset. They keep full mana, and Tornado, LastPrayer and LastStand
            // each check for full mana themselves.
            default:
                _dwarfCombat.ultimateAttack = false;
                _nextShootTime = Time.time + GetCurrentAttackSpeed();
                return;
        }
        _bodyAnimator.StartUltimateAnimation(_dwarfStats.ultimate);

        _dwarfStats.SetCurrentMana(0);
    }

    /// <summary>
    /// Runs the bound ultimate unless CheckBattlerunes returns true; in that case only the arm
    /// animation plays, and there is no effect and no use signal. Either way the animation stops,
    /// the flag clears and a normal cooldown begins.
    /// </summary>
    public void UseUltimate()
    {
        if (_dwarfStats.ultimate == "Avatar of Fire")
        {
            return;
        }
        if (_dwarfCombat.teamManager.CheckBattlerunes(_dwarfCombat))
        {
            _bodyAnimator.RotateArms(-90, 0.1f, true);
        }
        else
        {
            if (_clipUltimate != null)
            {
                _attackAudio.clip = _clipUltimate;
                _attackAudio.pitch = Random.Range(0.9f, 1.1f);
                _attackAudio.Play();
            }
            _ultimateAttack();
            _dwarfCombat.SignalUltimateUse();
        }

        _bodyAnimator.StopUltimateAnimation();
        _dwarfCombat.ultimateAttack = false;
        ResetShootTimer();
    }

    /// <summary>
    /// Prefers the ally found by FindLowestMaxHealthAlly(true), falling back to the same search
    /// without the argument. The shield lasts 30 s and is worth the ultimate amount.
    /// </summary>
    private void Guardian()
    {
        DwarfCombat target = _dwarfCombat.teamManager.FindLowestMaxHealthAlly(true);
        if(target == null)
        {
            target = _dwarfCombat.teamManager.FindLowestMaxHealthAlly();
        }
        if(target == null)
        {
            Debug.Log("Could not find any target for Guardian!");
            return;
        }
        target.statusHandler.ApplyBuff(StatusHandler.Buff.Shield, 30, _dwarfCombat, _combatStats.GetUltimateAmount());
        _bodyAnimator.RotateArms(-45, 0.1f, true);
    }

    /// <summary>
    /// For each opponent already Burning: extends Burning by 5 s, poisons when the caster wears the
    /// Serpent Set, and deals damage that cannot be dodged, blocked or crit.
    /// </summary>
    private void Pyromaniac()
    {
        bool hasSerpentSet = false;
        if(_dwarfStats.itemSet == "Serpent Set")
        {
            hasSerpentSet = true;
        }

        var targets = BattleManager.Instance.GetTeamManagerOpponent(isPlayer).FindAlliesWithDebuff(StatusHandler.Debuff.Burning);
        foreach (var target in targets)
        {
            target.statusHandler.ExtendDebuff(StatusHandler.Debuff.Burning, 5f);
            if (hasSerpentSet)
            {
                target.statusHandler.ApplyDebuff(StatusHandler.Debuff.Poisoned, StatusHandler.DebuffStandardDuration[StatusHandler.Debuff.Poisoned], _dwarfCombat, 1);
            }

            DamageAndEffectContainer attackContainer = new DamageAndEffectContainer(_dwarfCombat, _combatStats.GetUltimateAmount());
            attackContainer.ultimate = "Pyromaniac";
            attackContainer.isDodgeable = false;
            attackContainer.isBlockable = false;
            attackContainer.canCrit = false;

            target.ReceiveDamage(attackContainer);

            Vector2 position = target.GetShoulderPoint().transform.position;
            position += target.GetCenterOffset();
            position.x += _direction * 0.2f;

            GameObject particleObject = ObjectPoolingManager.Instance.GetPooledSpecialEffect(ObjectPoolingManager.SpecialEffect.Pyromaniac, isPlayer);
            if (particleObject != null)
            {

                particleObject.transform.position = position;
                particleObject.transform.parent = target.transform;
                particleObject.transform.rotation = Quaternion.identity;
            }
        }
        _bodyAnimator.RotateArms(-45, 0.1f, true);
    }

    /// <summary>
    /// Affects only opponents that are already Feared, each after its own random delay. Trolls
    /// return before the arm animation.
    /// </summary>
    public void Nightmare()
    {
        _attackAudio.clip = _clipNightmare;
        _attackAudio.Play();

        DamageAndEffectContainer attackContainer = new DamageAndEffectContainer(_dwarfCombat, _combatStats.GetUltimateAmount());
        attackContainer.impactForce = Vector2.zero;
        attackContainer.ultimate = "Nightmare";
        attackContainer.isDodgeable = false;
        attackContainer.isBlockable = false;
        attackContainer.debuffs.Add(StatusHandler.Debuff.Feared, new List<float> { 1.0f, 10f });
        _dwarfCombat.teamManager.persistentEffects?.AddRangedAttackEffects(attackContainer);

        var targets = BattleManager.Instance.GetTeamManagerOpponent(isPlayer).FindAlliesWithDebuff(StatusHandler.Debuff.Feared);
        foreach (var target in targets)
        {
            _dwarfCombat.StartCoroutine(NightmareEffectRoutine(target, attackContainer));
        }

        if(_dwarfStats.race == Race.Troll)
        {
            return;
        }
        _bodyAnimator.RotateArms(-90, 0.1f, true);
    }

    /// <summary>
    /// All targets share one container, so dmg is set right before each ReceiveDamage.
    /// </summary>
    private IEnumerator NightmareEffectRoutine(DwarfCombat target, DamageAndEffectContainer attackContainer)
    {
        // affect each target with ~0.25s delay
        yield return new WaitForSeconds(Random.Range(0f, 0.5f));

        // Damage scales with the target's Feared stacks: an ultimate amount of 50 with 3 stacks
        // gives 150.
        attackContainer.dmg = _combatStats.GetUltimateAmount() * target.statusHandler.debuffs[StatusHandler.Debuff.Feared].numStacks;
        target.ReceiveDamage(attackContainer);


        Vector2 position = target.GetShoulderPoint().transform.position;

        GameObject particle = ObjectPoolingManager.Instance.GetPooledSpecialEffect(ObjectPoolingManager.SpecialEffect.Nightmare, isPlayer);
        if (particle != null)
        {
            particle.transform.position = position;
            particle.transform.rotation = Quaternion.identity;
        }
    }

    /// <summary>
    /// Gives every living teammate, the caster included, the Inspire buff for the supporter
    /// ultimate duration.
    /// </summary>
    private void Inspire()
    {
        foreach (var dwarfCombat in _dwarfCombat.teamManager.teamMembersCombat)
        {
            if (!dwarfCombat.dwarfStats.isDead)
            {
                dwarfCombat.statusHandler.ApplyBuff(StatusHandler.Buff.Inspire, _dwarfStats.GetSupporterUltimateDuration(), _dwarfCombat);
            }
        }
        _bodyAnimator.RotateShoulder(-60);
        _bodyAnimator.RotateArms(30, 1f, true);
    }

    /// <summary>
    /// Only sets the ultimate timer and switches stance; DwarfCombat's Command Charge stance does
    /// the rest.
    /// </summary>
    private void CommandCharge()
    {
        _dwarfCombat.ultimateActiveTimer = _dwarfStats.GetSupporterUltimateDuration();
        _dwarfCombat.ChangeStance(DwarfCombat.BattleStance.CommandCharge);
    }

    /// <summary>
    /// Fears every enemy within 3 for 10 s and pushes it away with a plain force. Wisdom 60 gives
    /// (160 × direction, 30).
    /// </summary>
    private void Terrify()
    {
        _attackAudio.clip = _clipUltimate;
        _attackAudio.Play();

        Collider2D[] colliders = Physics2D.OverlapCircleAll(_dwarfCombat.transform.position, 3f, _dwarfCombat.layerMaskEnemy);

        int force = _dwarfStats.wisdom;

        foreach (Collider2D collider in colliders)
        {
            CombatDummy actor = collider.GetComponent<CombatDummy>();
            if (actor != null)
            {
                DwarfCombat target = actor.GetAvailableDwarfCombat();
                if (target != null)
                {
                    target.statusHandler.ApplyDebuff(StatusHandler.Debuff.Feared, 10f, _dwarfCombat, 1);
                    target.ApplyImpact(new Vector2(_direction * (force + 100f), force / 2f), ForceMode2D.Force);
                }
            }
        }
        _dwarfCombat.StartCoroutine(TerrifyCrowRoutine());
    }

    /// <summary>
    /// Three pulses 0.5 s apart, each pushing opposing projectiles tagged "Raven" within 2 of the
    /// caster.
    /// </summary>
    private IEnumerator TerrifyCrowRoutine()
    {
        int layerMask;
        if (isPlayer)
        {
            layerMask = 1 << LayerMask.NameToLayer("ArrowEnemy");
        }
        else
        {
            layerMask = 1 << LayerMask.NameToLayer("ArrowPlayer");
        }

        for (int i = 0; i < 3; i++)
        {
            Collider2D[] colliders = Physics2D.OverlapCircleAll(_dwarfCombat.transform.position, 2f, layerMask);
            foreach (Collider2D collider in colliders)
            {
                if (collider.gameObject.tag == "Raven")
                {
                    Vector2 force = collider.transform.position - _dwarfCombat.transform.position;
                    // Ravens are pushed away from the caster, more weakly the farther away they
                    // are: dx = 1 gives 0.5 × 5 = 2.5. Ravens in front of the caster (dx > 0 for a
                    // player) get 5 times that, 12.5.
                    force.x = Mathf.Abs(1f - Mathf.Abs(force.x) / 2f) * Mathf.Sign(force.x) * 5;
                    if (isPlayer && force.x > 0) { force.x *= 5; }
                    if (!isPlayer && force.x < 0) { force.x *= 5; }

                    force.y = Mathf.Abs(1f - Mathf.Abs(force.y) / 2f) * 1.5f;
                    collider.gameObject.GetComponent<Rigidbody2D>().AddForce(force);
                }
            }
            yield return new WaitForSeconds(0.5f);
        }
    }

    /// <summary>
    /// Every living teammate first loses one random debuff and then gains Encouragement.
    /// </summary>
    private void Encouragement()
    {
        _attackAudio.clip = _clipUltimate;
        _attackAudio.Play();

        foreach (var combat in _dwarfCombat.teamManager.teamMembersCombat)
        {
            if (!combat.dwarfStats.isDead)
            {
                combat.statusHandler.RemoveRandomDebuff();
                combat.statusHandler.ApplyBuff(StatusHandler.Buff.Encouragement, _dwarfStats.GetSupporterUltimateDuration(), _dwarfCombat);
            }
        }
        _bodyAnimator.RotateShoulder(-60);
        _bodyAnimator.RotateArms(30, 1f, true);
    }

    /// <summary>
    /// The mana is refilled first so that LastPrayer's full-mana check passes when it runs as the
    /// bound ultimate.
    /// </summary>
    private void LastPrayerCast()
    {
        _dwarfStats.restoreMana(1000);
        LastPrayer();
    }

    /// <summary>
    /// Fires only at full mana; the 0.9999 threshold allows for float rounding. The prayer costs
    /// the caster 5 s of Silence and returns whether it fired.
    /// </summary>
    public bool LastPrayer()
    {
        if (_dwarfStats.getManaPerc() > 0.9999f)
        {
            _attackAudio.clip = _clipUltimate;
            _attackAudio.Play();

            _bodyAnimator.RotateShoulder(30);
            _bodyAnimator.RotateArms(-30, GetCurrentAttackSpeed() - 0.25f, true);
            ResetShootTimer();

            _dwarfStats.SetCurrentMana(0);
            _dwarfCombat.SignalUltimateUse();
            _dwarfCombat.statusHandler.ApplyDebuff(StatusHandler.Debuff.Silenced, 5f, _dwarfCombat, 1);
            return true;
        }
        return false;
    }

    /// <summary>
    /// The mana is refilled first so that LastStand's full-mana check passes when it runs as the
    /// bound ultimate.
    /// </summary>
    private void LastStandCast()
    {
        _dwarfStats.restoreMana(1000);
        LastStand();
    }

    /// <summary>
    /// Shields every living teammate with 30% of the caster's max health, as both Shield and
    /// LastStand buffs, for the supporter ultimate duration.
    /// </summary>
    public bool LastStand()
    {
        if (_dwarfStats.getManaPerc() > 0.9999f)
        {
            _attackAudio.clip = _clipUltimate;
            _attackAudio.Play();

            _bodyAnimator.RotateShoulder(30);
            _bodyAnimator.RotateArms(-30, GetCurrentAttackSpeed() - 0.25f, true);

            TeamManager myTeamManager = _dwarfCombat.teamManager;
            // This return comes after the sound and animation have started but before mana is
            // spent, so the caster keeps full mana.
            if (myTeamManager == null)
            {
                return false;
            }
            foreach (var dwarfCombat in myTeamManager.teamMembersCombat)
            {
                if (!dwarfCombat.dwarfStats.isDead)
                {
                    float shieldDuration = _dwarfStats.GetSupporterUltimateDuration();
                    dwarfCombat.statusHandler.ApplyBuff(StatusHandler.Buff.Shield, shieldDuration, _dwarfCombat, _combatStats.GetCurrentMaxHealth() * 0.3f);
                    dwarfCombat.statusHandler.ApplyBuff(StatusHandler.Buff.LastStand, shieldDuration, _dwarfCombat);
                }
            }

            ResetShootTimer();

            _dwarfStats.SetCurrentMana(0);
            _dwarfCombat.SignalUltimateUse();
            return true;
        }
        return false;
    }

    /// <summary>
    /// Starts a cooldown of one attack period from now.
    /// </summary>
    public void ResetShootTimer()
    {
        _nextShootTime = Time.time + GetCurrentAttackSpeed();
    }

    /// <summary>
    /// Reads the value live, so buffs applied to combatStats after Init take effect on the next
    /// shot.
    /// </summary>
    public float GetCurrentAttackSpeed()
    {
        return _combatStats.GetCurrentAttackSpeed();
    }
}

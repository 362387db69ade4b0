/*
 * Drives one fighter's melee behaviour: it picks the swing sound and ultimate assets, builds the
 * damage container for each attack, and runs every melee ultimate, from single hits to timed area
 * effects and thrown projectiles. Init must run first, because it binds the owning DwarfCombat,
 * stats and animator and then loads the resources. Each Attack call either makes a basic swing,
 * which may start ultimate prep once mana is full, or resolves an ultimate that
 * StartMeleeUltimatePrep has already armed through DwarfCombat.ultimateAttack. Timed effects run
 * as coroutines on the DwarfCombat component. Every area check borrows an array from
 * ColliderArrayPool and returns it after the loop.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// A ScriptableObject cannot run coroutines, so every delayed effect here is started through
/// _dwarfCombat.StartCoroutine and depends on that component staying active.
/// </summary>
public class MeleeCombat : ScriptableObject
{
    // ****************** GENERAL **********************
    private DwarfCombat _dwarfCombat;
    private DwarfStats _dwarfStats;
    private CombatStats _combatStats;
    private BodyAnimation _bodyAnimator;
    private GameObject _throwingAxe, _chakram, _boar, _thunderingShuriken, _thunderwave;
    /// <summary>
    /// +1 for the Player-tagged side and -1 otherwise. It multiplies every x offset and force, so
    /// effects land in front of the fighter and projectiles fly toward the other team.
    /// </summary>
    private int _direction = 1;
    private AudioSource _attackAudio;
    /// <summary>
    /// _clipUltimate starts as a copy of _clipAutoAttack and is only replaced when the hammer type
    /// or the ultimate name has its own sound.
    /// </summary>
    private AudioClip _clipAutoAttack, _clipUltimate;
    /// <summary>
    /// Passed to the object pool and to BattleManager so that pooled effects and opponent lookups
    /// use the correct side.
    /// </summary>
    private bool _isPlayer = true;

    // ITEM SETS
    private bool _hasRimuHarvest;

    public void Init(DwarfCombat dwarfCombat, BodyAnimation bodyAnimation, AudioSource attackAudio)
    {
        _dwarfCombat = dwarfCombat;
        _bodyAnimator = bodyAnimation;
        // Stats are read from the DwarfCombat passed in, so both objects always describe the same
        // fighter.
        _dwarfStats = dwarfCombat.dwarfStats;
        _combatStats = dwarfCombat.combatStats;
        _attackAudio = attackAudio;
        // LoadResources reads _bodyAnimator, _dwarfStats and _attackAudio, so it must run after
        // the assignments above.
        LoadResources();

        // Cached once, so a special item added after Init has no effect on the Rimu Harvest roll
        // in Attack.
        _hasRimuHarvest = _dwarfStats.specialItems.Contains("Rimu Harvest");

        // Any tag other than "Player" counts as the enemy side. This flips _direction and makes
        // spawned projectiles use the enemy layer.
        if (dwarfCombat.tag != "Player")
        {
            _direction = -1;
            _isPlayer = false;
        }
    }
    
    
    private void LoadResources()
    {
        // Load sounds and attack prefabs
        BodyAnimation.AttackType attackType = _bodyAnimator.GetAttackType();
        // V.1 Base auto-attack-soundType
        switch (attackType)
        {
            case BodyAnimation.AttackType.Scythe:
                // The base clip depends on the animator's attack type. Sword and Axe share the
                // two-handed swing, and any type not listed gets the one-handed swing.
                _clipAutoAttack = Resources.Load("Sounds/swing_2h") as AudioClip;
                break;
            case BodyAnimation.AttackType.Sword:
            case BodyAnimation.AttackType.Axe:
                _clipAutoAttack = Resources.Load("Sounds/swing_2h") as AudioClip;
                break;
            case BodyAnimation.AttackType.Hammer:
                _clipAutoAttack = Resources.Load("Sounds/swing_hammer") as AudioClip;
                break;
            case BodyAnimation.AttackType.Shield:
                _clipAutoAttack = Resources.Load("Sounds/shield_impact") as AudioClip;
                break;
            case BodyAnimation.AttackType.Dagger:
                _clipAutoAttack = Resources.Load("Sounds/dagger") as AudioClip;
                break;
            case BodyAnimation.AttackType.Twinblade:
                _clipAutoAttack = Resources.Load("Sounds/twinblade") as AudioClip;
                break;
            case BodyAnimation.AttackType.Fist:
                _clipAutoAttack = Resources.Load("Sounds/punch_classic") as AudioClip;
                break;
            default:
                _clipAutoAttack = Resources.Load("Sounds/swing_1h") as AudioClip;
                break;
        }
        // Race-specific
        if (_dwarfStats.race == Race.Troll)
        {
            // Race overrides the weapon choice: a Troll or Boar always uses its race clip,
            // whatever its attack type.
            _clipAutoAttack = Resources.Load("Sounds/troll_sword_attack") as AudioClip;
        }
        else if (_dwarfStats.race == Race.Boar)
        {
            _clipAutoAttack = Resources.Load("Sounds/pig_grunt") as AudioClip;
        }
        
        // The ultimate clip falls back to the final auto-attack clip. Hammer users then get the
        // shatter sound, and the ultimate switch below can override both.
        _clipUltimate = _clipAutoAttack;
        // V.1 Ultimates soundType and attack-prefab
        if (attackType == BodyAnimation.AttackType.Hammer)
        {
            _clipUltimate = Resources.Load("Sounds/shatter") as AudioClip;
        }
        switch (_dwarfStats.ultimate)
        {
            case "Execute":
                _clipUltimate = Resources.Load("Sounds/execute") as AudioClip;
                break;
            case "Sacrifice":
                _clipUltimate = Resources.Load("Sounds/war_cry") as AudioClip;
                break;
            case "Summon Boar":
                _clipUltimate = Resources.Load("Sounds/pig_oink") as AudioClip;
                _boar = Resources.Load("Combat/Prefabs/Boar") as GameObject;
                // With the Boar Set, a boar is also summoned 0.1 s after loading, close behind the
                // caster (distance 0.2), before any ultimate is used.
                if (_dwarfStats.itemSet == "Boar Set")
                {
                    _dwarfCombat.StartCoroutine(SummonBoarDelayed(0.1f));
                }
                break;
            case "Axe Throw":
                _throwingAxe = Resources.Load("Combat/Prefabs/ThrowingAxe") as GameObject;
                break;
            case "Thundering Shuriken":
                _thunderingShuriken = Resources.Load("Combat/Prefabs/Shuriken") as GameObject;
                break;
            case "Thunderwave":
                _thunderwave = Resources.Load("Combat/Prefabs/Thunderwave") as GameObject;
                break;
            case "Chakram Throw":
                _chakram = Resources.Load("Combat/Prefabs/Chakram") as GameObject;
                break;
            case "Black Hole":
                _clipUltimate = Resources.Load("Sounds/black_hole") as AudioClip;
                break;
            case "Nightfall":
                _clipUltimate = Resources.Load("Sounds/nightfall_slice") as AudioClip;
                break;
            case "Earthquake":
                _clipUltimate = Resources.Load("Sounds/earthquake") as AudioClip;
                break;
        }

        // Sets the default clip so the audio source has a sound before the first Attack.
        _attackAudio.clip = _clipAutoAttack;
    }

    /// <summary>
    /// Builds the result of one attack call. Paths that must not hit keep the container but set dmg
    /// to 0, so callers always receive a non-null result.
    /// </summary>
    public DamageAndEffectContainer Attack()
    {
        DamageAndEffectContainer attackEffects = new DamageAndEffectContainer(_dwarfCombat, _combatStats.GetBaseAttackAmount());
        attackEffects.source = "BasicAttack";
        
        // Frozen units deal no damage
        if (_dwarfCombat.statusHandler.HasDebuff(StatusHandler.Debuff.Frozen))
        {
            // The frozen check runs before any animation or ultimate logic, so a frozen fighter
            // neither swings nor spends an armed ultimate.
            attackEffects.dmg = 0;
            return attackEffects;
        }
        
        // WarlordUltimate: Next auto attack gets Shocked
        if (_dwarfCombat.isUltimateTimerActive("Command: Charge"))
        {
            // While the "Command: Charge" timer runs, each swing adds Shocked with a value of 1
            // and the standard Shocked duration.
            attackEffects.debuffs.Add(StatusHandler.Debuff.Shocked, new List<float> { 1, StatusHandler.DebuffStandardDuration[StatusHandler.Debuff.Shocked] });
        }

        // An ultimate is resolved on this call only if DwarfCombat reports it active. Dragons and
        // silenced fighters are always forced back to basic swings.
        bool isValidUltimate = _dwarfCombat.isUltimateActive(_dwarfStats.ultimate);
        if (_dwarfStats.race == Race.Dragon)
        {
            isValidUltimate = false;
        }
        
        // Cannot use ultimates while silenced
        if (_dwarfCombat.statusHandler.HasDebuff(StatusHandler.Debuff.Silenced))
        {
            isValidUltimate = false;
        }

        
        // If the animator cannot start a new swing, nothing is played and the container carries
        // zero damage.
        if (_bodyAnimator.CanAttack())
        {
            if (!isValidUltimate)
            {
                // The attack type returned by the animator chooses which persistent team effects
                // are added to this swing's container.
                BodyAnimation.AttackType attackType = _bodyAnimator.Attack(_combatStats.GetCurrentAttackSpeed());
                _dwarfCombat.teamManager.persistentEffects.AddMeleeAttackEffects(attackEffects, attackType);

                // The sound only restarts when the previous one has finished, so fast attack
                // speeds do not cut off each other. Pitch varies from 0.6 to 1.3.
                if (!_attackAudio.isPlaying)
                {
                    _attackAudio.clip = _clipAutoAttack;
                    _attackAudio.pitch = Random.Range(0.6f, 1.3f);
                    _attackAudio.Play();
                }

                if (_dwarfStats.profession == Profession.Warpriest)
                {
                    UseWarpriestBasicAttack();
                }
                else if (_dwarfStats.profession == Profession.Reaper)
                {
                    // The scythe hit uses a separate container built from attackEffects with magic
                    // damage. Radius is 0.75, or 0.9375 with the Crimson Set.
                    DamageAndEffectContainer scytheEffect = new DamageAndEffectContainer(attackEffects);
                    scytheEffect.dmg = _dwarfCombat.combatStats.GetMagicDamage();
                    Vector2 reaperPosition = _dwarfCombat.transform.position;

                    float magicRadius = 0.75f;
                    if (_dwarfStats.itemSet == "Crimson Set")
                    {
                        magicRadius *= 1.25f;
                    }
                    _dwarfCombat.StartCoroutine(UseAoE(reaperPosition, scytheEffect, magicRadius, ObjectPoolingManager.SpecialEffect.Scythe));
                }

                // Rimu Item Set
                if (_hasRimuHarvest && Random.value < 0.15f)
                {
                    // Fires with a 15% chance per basic swing. The integer Random.Range excludes
                    // its maximum, so the first argument falls between 70 and 109 and the second
                    // between 0.3 and 0.5.
                    _dwarfCombat.specialCombat.ShootRimu(90 + Random.Range(-20, 20), 0.3f + Random.Range(0f, 0.2f), _combatStats.GetHealAmount());
                }

                // V.Extra Crusade status
                if (_dwarfStats.formations.ContainsKey(ClanHelpers.Formation.Crusade)) 
                {
                    // The Crusade hammer deals weight × 0.1 × damage multiplier: weight 50 with
                    // multiplier 1.2 gives 6. It lands after a 0.1 s delay.
                    DamageAndEffectContainer magicDamage = new DamageAndEffectContainer(attackEffects);
                    magicDamage.dmg =  _dwarfStats.weight * 0.1f * _combatStats.GetDamageMultiplier();
                    UseCrusadeHammer(magicDamage, 0.75f, 0.1f, ObjectPoolingManager.SpecialEffect.CrusadeHammer);
                }

                // V.8 RACE SPECIFIC ATTACKS
                if (_dwarfStats.race == Race.Troll)
                {
                    // Trolls add an area swing on top of the returned hit. A two-handed sword
                    // centres it 0.15 ahead with radius 0.5; any other weapon uses 0.1 ahead with
                    // radius 0.75.
                    _dwarfCombat.ShakeCamera(0.2f, 0.04f);

                    Vector2 swingPos = _dwarfCombat.transform.position;
                    if (_dwarfStats.weaponType == "Sword (2H)")
                    {
                        swingPos.x += _direction * 0.15f;
                        _dwarfCombat.StartCoroutine(UseAoE(swingPos, attackEffects, 0.5f, ObjectPoolingManager.SpecialEffect.TrollSword));
                    }
                    else
                    {
                        swingPos.x += _direction * 0.1f;
                        _dwarfCombat.StartCoroutine(UseAoE(swingPos, attackEffects, 0.75f, ObjectPoolingManager.SpecialEffect.TrollSpear));
                    }
                }
                else if (_dwarfStats.race == Race.Dragon)
                {
                    // UseStormBite adds Shocked to attackEffects itself and passes a new container
                    // to the area coroutine. The impact force is set afterwards, on the returned
                    // container.
                    attackEffects.source = "StormBite";
                    UseStormBite(attackEffects, 1.36f, 0.2f, ObjectPoolingManager.SpecialEffect.DragonBite);
                    attackEffects.impactForce = new Vector2(-1000, 1000);
                }

                if (!_dwarfCombat.IsRanged()) 
                {
                    bool prepUltimate = true;
                    // A drunk fighter without the Alcoholic item misses 25% of melee swings. A
                    // miss zeroes the damage and skips ultimate prep for this swing only.
                    if (_dwarfCombat.statusHandler.HasBuff(StatusHandler.Buff.Drunk) && !_dwarfStats.specialItems.Contains("Alcoholic") && Random.Range(0f, 1f) < 0.25f) 
                    {
                        prepUltimate = false;
                        attackEffects.dmg = 0;
                        _dwarfCombat.popupHandler.DisplayText(_dwarfCombat.transform.position, "miss", Color.red);
                    }
                    // Prep only starts from a basic melee swing while mana is full. The ultimate
                    // itself resolves on a later Attack, once isUltimateActive reports it.
                    if (prepUltimate && _dwarfCombat.dwarfStats.isManaFull())
                    {
                        StartMeleeUltimatePrep();
                    }
                }
            }
            else if (!_dwarfCombat.IsRanged()) 
            {
                // Only melee fighters resolve ultimates here. A ranged fighter takes neither
                // branch and returns base damage with no animation.
                UseMeleeUltimate(attackEffects);
            }
        }
        else
        {
            attackEffects.dmg = 0;
        }
        
        return attackEffects;
    }


    /// <summary>
    /// A strict greater-than decides the branch, so equal team health percentages heal. The
    /// self-heal after the branch always follows, so a Warpriest who is also the lowest ally is
    /// healed twice.
    /// </summary>
    private void UseWarpriestBasicAttack()
    {
        // Smites when the team is healthier than the opponent, heals otherwise
        float teamHealthPerc = _dwarfCombat.teamManager.GetCurrentTeamHealthPerc();
        float opponentHealthPerc = BattleManager.Instance.GetTeamManagerOpponent(_isPlayer).GetCurrentTeamHealthPerc();
        if (teamHealthPerc > opponentHealthPerc)
        {
            // FindLowestHealthAlly is called on the opponent's team manager, so the smite goes to
            // the weakest enemy. With the Holy Smite Set, a second smite hits a random enemy half
            // the time.
            DwarfCombat dwarfTarget = BattleManager.Instance.GetTeamManagerOpponent(_isPlayer).FindLowestHealthAlly(false, false, true);
            _dwarfCombat.specialCombat.Smite(dwarfTarget, "None", "BasicAttack", "other");

            // Holy Smite Set Item
            if (_dwarfStats.itemSet == "Holy Smite Set" && Random.Range(0f, 1f) < 0.5f)
            {
                dwarfTarget = BattleManager.Instance.GetTeamManagerOpponent(_isPlayer).FindRandomTarget(_dwarfCombat, true);
                _dwarfCombat.specialCombat.Smite(dwarfTarget, "None", "Set", "Holy Smite Set");
            }
        }
        else
        {
            HealTarget(_combatStats.GetHealAmount(), _dwarfCombat.teamManager.FindLowestHealthAlly(false, false, true), "autoAttack");
        }
        // Healing itself is a guaranteed outcome
        HealTarget(_combatStats.GetHealAmount(), _dwarfCombat, "autoAttack");
    }

    
    // V.3 Start ultimate attack animation, win the clash, then fire through Ultimate script.
    // If clash wasn't won, fire regular attack.
    // If clash was won, create an ultimate action script
    private void UseMeleeUltimate(DamageAndEffectContainer attackEffects)
    {
        // Damage starts at the ultimate amount, and each case may change it. Cases that reach the
        // end share one tail: signal use, play the ultimate clip, stop the ultimate animation and
        // clear ultimateAttack.
        attackEffects.dmg = _combatStats.GetUltimateAmount();

        // If CheckBattlerunes returns true, the ultimate becomes a plain basic attack: base
        // damage, a normal swing, the ultimate animation stopped and the flag cleared.
        if (_dwarfCombat.teamManager.CheckBattlerunes(_dwarfCombat)) 
        {
            attackEffects.source = "BasicAttack";
            attackEffects.dmg = _combatStats.GetBaseAttackAmount();
            _bodyAnimator.Attack(_combatStats.GetCurrentAttackSpeed());
            _bodyAnimator.StopUltimateAnimation();
            _dwarfCombat.ultimateAttack = false;
            return;
        }

        switch (_dwarfStats.ultimate)
        {
            case "Dancing Dagger":
                // Adds one to critChance, and the 0.25 s active timer keeps the ultimate state
                // briefly.
                attackEffects.critChance++;
                attackEffects.ultimate = "Dancing Dagger";
                _bodyAnimator.Attack(_combatStats.GetCurrentAttackSpeed());; 
                _dwarfCombat.ultimateActiveTimer = 0.25f;
                break;

            case "Bloodseeker":
                attackEffects.ultimate = "Bloodseeker";
                // Bloodseeker cannot be dodged or blocked, but keeps the normal ultimate damage.
                attackEffects.isDodgeable = false;
                attackEffects.isBlockable = false;  // Bypass shield block
                VisualEffect(ObjectPoolingManager.SpecialEffect.Bloodseeker, _dwarfCombat.transform.position);
                _bodyAnimator.Attack(_combatStats.GetCurrentAttackSpeed());
                break;
            
            case "Meteor Strike":
                attackEffects.ultimate = "Meteor Strike";
                _bodyAnimator.Attack(_combatStats.GetCurrentAttackSpeed());
                break;

            case "Summon Boar": 
                attackEffects.ultimate = "Summon Boar";
                // Bleeding with values 1 and 10 is added to the hit. SummonBoar(10) spawns the
                // boar 10 units behind the caster, or strengthens existing boars once the cap is
                // reached.
                attackEffects.debuffs.Add(StatusHandler.Debuff.Bleeding, new List<float> { 1, 10 });
                SummonBoar(10);
                _bodyAnimator.Attack(_combatStats.GetCurrentAttackSpeed());
                break;

            case "Leap of Faith":
                attackEffects.ultimate = "Leap of Faith";
                // Impact force is multiplied by four. With the Holy Authority Set, the same
                // weight-based Crusade hammer used for basic swings is added.
                attackEffects.impactForce *= 4;
                // Holy Authority Effects
                if (_dwarfStats.itemSet == "Holy Authority Set")
                {
                    DamageAndEffectContainer magicDamage = new DamageAndEffectContainer(attackEffects);
                    magicDamage.dmg =  _dwarfStats.weight * 0.1f * _combatStats.GetDamageMultiplier();
                    UseCrusadeHammer(magicDamage, 0.75f, 0.1f, ObjectPoolingManager.SpecialEffect.CrusadeHammer);
                }

                _bodyAnimator.Attack(_combatStats.GetCurrentAttackSpeed());
                break;

            case "Shatter":
                attackEffects.ultimate = "Shatter";
                _bodyAnimator.RotateShoulder(-45);
                _bodyAnimator.Attack(_combatStats.GetCurrentAttackSpeed());
                // Shatter() builds and applies its own area container at once; the returned
                // attackEffects still carries the plain ultimate damage for the main target.
                Shatter();
                break;
            
            case "Earthquake":
                attackEffects.ultimate = "Earthquake";
                _bodyAnimator.RotateShoulder(-45);
                _bodyAnimator.Attack(_combatStats.GetCurrentAttackSpeed());
                _dwarfCombat.StartCoroutine(Earthquake());
                break;

            case "Execute":  
                attackEffects.ultimate = "Execute";
                // Each kill adds 0.25 to the multiplier, capped at 10: 4 kills give 2×, and 36 or
                // more give the full 10×. The hit is also true damage, unblockable and
                // undodgeable, and adds bleeding.
                float multipier = Mathf.Min(10f, (1 + _combatStats.battleStats.killCount * 0.25f));
                attackEffects.dmg *= multipier;
                attackEffects.debuffs.Add(StatusHandler.Debuff.Bleeding, new List<float> { 1, 10 });
                attackEffects.isTrueDamage = true;
                attackEffects.isBlockable = false;
                attackEffects.isDodgeable = false;
                ExecuteEffect();
                break;
            
            case "Harvest":
                attackEffects.ultimate = "Harvest";
                _bodyAnimator.RotateShoulder(-45);
                // Harvest swings at 0.75 times the current attack speed value. It already cost a
                // quarter of current health during prep, and its per-target scaling happens in
                // UseAoE.
                _bodyAnimator.Attack(_combatStats.GetCurrentAttackSpeed() * 0.75f);
                Vector2 harvestPos = _dwarfCombat.transform.position;
                float harvestRadius = 0.75f;
                if (_dwarfStats.itemSet == "Crimson Set")
                {
                    harvestRadius *= 1.25f;
                    // The Crimson Set widens Harvest from 0.75 to 0.9375 and adds Silenced with
                    // value 0.5 and the standard duration.
                    attackEffects.debuffs.Add(StatusHandler.Debuff.Silenced, new List<float>() { 0.5f, StatusHandler.DebuffStandardDuration[StatusHandler.Debuff.Silenced] });
                }
                
                _dwarfCombat.StartCoroutine(UseAoE(harvestPos, attackEffects, harvestRadius, ObjectPoolingManager.SpecialEffect.Harvest));
                break;
            
            // V.1 Consecutive void slashes cancel active timer
            case "Void Slash":
                // Prep sets a 3.5 s Void Slash timer. While isUltimateTimerActive still reports
                // it, this swing returns base damage and leaves before the shared tail below.
                if (_dwarfCombat.isUltimateTimerActive("Void Slash"))
                {
                    attackEffects.source = "BasicAttack";
                    attackEffects.dmg = _combatStats.GetBaseAttackAmount();
                    return;
                }

                attackEffects.ultimate = "Void Slash";
                // Damage is scaled by DwarfCombat's Void Slash multiplier over a radius 2 area.
                // UseAoE also zeroes the mana of every enemy it hits.
                attackEffects.dmg *= _dwarfCombat.GetVoidSlashMultiplier();
                _bodyAnimator.RotateArms(-90, 0.05f, true);
                Vector2 voidSlashPos = _dwarfCombat.transform.position;
                _dwarfCombat.StartCoroutine(UseAoE(voidSlashPos, attackEffects, 2f, ObjectPoolingManager.SpecialEffect.VoidSlash));
                break;
           
            case "Deliverance": 
                Deliverance();
                break;

            case "Nightfall":
                _bodyAnimator.RotateShoulder(45);
                _bodyAnimator.Attack(_combatStats.GetCurrentAttackSpeed());
                _dwarfCombat.StartCoroutine(NightfallRoutine(attackEffects));
                break;
            
            // ****** NON-MELEE ULTIMATES ****** 
            case "Chakram Throw": 
                // ThrowChakram signals use, resets the flag and stops the animation itself, so the
                // shared tail is skipped.
                ThrowChakram();
                // Do nothing by exiting
                return;
            
            // The shuriken coroutine spawns the projectiles over time. Use is signalled and the
            // flag cleared here, before returning past the tail.
            case "Thundering Shuriken": 
                _dwarfCombat.StartCoroutine(ThrowShurikenRoutine());
                _dwarfCombat.SignalUltimateUse();
                _dwarfCombat.ultimateAttack = false;
                return;
            
            case "Thunderwave":
                UseThunderwave();
                break;
            
            // These ultimates are already resolved in StartMeleeUltimatePrep, or, for Axe Throw,
            // through the public ThrowAxe, so nothing happens here.
            case "Shieldwall":
            case "Black Hole":
            case "Vanguard":
            case "Barrier":
            case "Blade Dance":
            case "Axe Throw":
                // Do nothing
                return;
            default:
                break;
            
        }
        _dwarfCombat.SignalUltimateUse();

        // This is the only place a resolved melee ultimate plays its clip, with pitch from 0.9 to
        // 1.1.
        _attackAudio.clip = _clipUltimate;
        _attackAudio.pitch = Random.Range(0.9f, 1.1f);
        _attackAudio.Play();

        _bodyAnimator.StopUltimateAnimation();
        _dwarfCombat.ultimateAttack = false;
    }

    /// <summary>
    /// Execute uses a lowered shoulder and an attack animation at 0.75 times the attack speed
    /// value, plus the pooled Execute effect at the caster.
    /// </summary>
    private void ExecuteEffect()
    {
        _bodyAnimator.RotateShoulder(-90);
        _bodyAnimator.Attack(_combatStats.GetCurrentAttackSpeed() * 0.75f);
        Vector2 position = _dwarfCombat.transform.position;
        VisualEffect(ObjectPoolingManager.SpecialEffect.Execute, position);
    }

    /// <summary>
    /// The thunderwave spawns 0.18 above the caster and is pushed with force 6 along x, using
    /// AddForce's default force mode. ThunderwaveBehaviour gets the caster as combatOrigin.
    /// </summary>
    private void UseThunderwave()
    {
        _bodyAnimator.RotateArms(-90, 0.05f, true);
        Vector2 force = new Vector2((float)(_direction * 6), 0);
        Vector2 pos = _dwarfCombat.transform.position;
        pos.y += 0.18f;

        GameObject thunderwaveObj = Instantiate(_thunderwave, pos, _dwarfCombat.transform.rotation);
        // For the enemy side, the projectile moves to the ArrowEnemy layer and its sprites are
        // mirrored to face left.
        if (_direction < 0)
        {
            thunderwaveObj.layer = LayerMask.NameToLayer("ArrowEnemy");
            thunderwaveObj.GetComponent<SpriteRenderer>().flipX = true;
            thunderwaveObj.GetComponentInChildren<SpriteRenderer>().flipX = true;
        }

        thunderwaveObj.GetComponent<ThunderwaveBehaviour>().combatOrigin = _dwarfCombat;
        thunderwaveObj.GetComponent<Rigidbody2D>().AddForce(force);
    }
    // ****************** END MELEE COMBAT ******************



    // ****************** START MELEE ULTIMATE PREP ******************
    public void StartMeleeUltimatePrep()
    {
        // Arming is refused for dead fighters, for a fighter already preparing (so a second
        // full-mana swing cannot restart prep) and for silenced fighters.
        if (_dwarfStats.isDead) 
        {
            return;
        }
        // Is already preparing an ultimate
        if (_dwarfCombat.ultimateAttack) 
        {
            return;
        }

        if (_dwarfCombat.statusHandler.HasDebuff(StatusHandler.Debuff.Silenced))
        {
            return;
        }

        // The flag is set before the switch. Each case that resolves instantly, and the default,
        // clears it again.
        _dwarfCombat.ultimateAttack = true;
        _bodyAnimator.ResetPosition();

        // Arm-rotation timing uses 90% of the current attack speed value, so the pose settles
        // slightly faster than a swing.
        float attackSpeed = _dwarfCombat.combatStats.GetCurrentAttackSpeed() * 0.9f;

        // The cases chain with goto. Every animated ultimate ends in "Summon Boar", which starts
        // the ultimate animation and empties mana. Vanguard spends mana without animation, and an
        // unknown name only clears the flag and spends nothing.
        switch (_dwarfStats.ultimate)
        {
            // Shieldwall, Black Hole and Blade Dance take effect here: the flag is cleared and use
            // is signalled, yet they still chain on to the shared animation and mana reset.
            case "Shieldwall":
                _dwarfCombat.ultimateActiveTimer = 3.5f;
                _dwarfCombat.ultimateAttack = false;
                _dwarfCombat.SignalUltimateUse();
                goto case "Bloodseeker";

            case "Black Hole":
                BlackHole();
                _dwarfCombat.ultimateActiveTimer = 5f;
                _dwarfCombat.ultimateAttack = false;
                _dwarfCombat.SignalUltimateUse();
                goto case "Bloodseeker";

            case "Vanguard":
                Vanguard();
                _dwarfCombat.ultimateAttack = false;
                _dwarfCombat.SignalUltimateUse();
                // Vanguard is the only case that empties mana without starting the ultimate
                // animation.
                _dwarfStats.SetCurrentMana(0);
                break;

            case "Blade Dance":
                _dwarfCombat.ultimateActiveTimer = 3.5f;
                _dwarfCombat.ultimateAttack = false;
                _dwarfCombat.SignalUltimateUse();
                goto case "Bloodseeker";

            case "Void Slash":
                _dwarfCombat.ultimateActiveTimer = 3.5f;
                _bodyAnimator.RotateArms(90, attackSpeed);
                goto case "Bloodseeker";

            case "Leap of Faith":
                _dwarfCombat.chargeOnLand = true;
                goto case "Bloodseeker";
 
            case "Shatter": 
                goto case "Earthquake";
            
            case "Deliverance":
                goto case "Earthquake";

            case "Earthquake":
                _bodyAnimator.RotateArms(45, attackSpeed);
                goto case "Bloodseeker";

            case "Harvest":
                // Harvest costs a quarter of current health at prep time: 200 health drops to 150.
                _dwarfStats.reduceHealth(_dwarfStats.getCurrentHealth() * 0.25f);
                _bodyAnimator.RotateArms(45, attackSpeed);
                goto case "Bloodseeker";

            case "Execute":
                _bodyAnimator.RotateArms(90, attackSpeed);
                goto case "Bloodseeker";

            case "Axe Throw":
                _bodyAnimator.RotateArms(45, attackSpeed);
                // Axe Throw knocks the thrower back and up by 1 plus its mass as an impulse: mass
                // 2 gives (-3 × direction, 3).
                float pushBackForce = (1 + _dwarfStats.getMass());
                _dwarfCombat.ApplyImpact(new Vector2(-_direction * pushBackForce, pushBackForce), ForceMode2D.Impulse);
                goto case "Bloodseeker";
            
            case "Chakram Throw":
                goto case "Nightfall";
            
            case "Nightfall":
                _bodyAnimator.RotateArms(-45, attackSpeed);
                goto case "Bloodseeker";

            case "Thunderwave":
                _bodyAnimator.RotateArms(90, attackSpeed);
                goto case "Bloodseeker";

            case "Bloodseeker":
                goto case "Dancing Dagger";

            case "Dancing Dagger":
                goto case "Meteor Strike";

            case "Meteor Strike":
                goto case "Thundering Shuriken";
            
            case "Thundering Shuriken":
                goto case "Summon Boar";
            
            // Every animated ultimate ends here: the animation named after the ultimate starts and
            // mana is set to 0. The hit itself comes on a later Attack.
            case "Summon Boar":
                _bodyAnimator.StartUltimateAnimation(_dwarfStats.ultimate);
                _dwarfStats.SetCurrentMana(0);
                break; 

            // Names with no case, such as Sacrifice, are not armed here. The flag is cleared and
            // mana is kept.
            default:
                _dwarfCombat.ultimateAttack = false;
                break;
        }   
    }

    /// <summary>
    /// Vanguard first grants itself ResistAllUp (duration 3, value 25), then copies one random
    /// active buff, with its quantity, to each ally within 0.5, excluding itself.
    /// </summary>
    private void Vanguard()
    {
        _dwarfCombat.statusHandler.ApplyBuff(StatusHandler.Buff.ResistAllUp, 3, _dwarfCombat, 25);
        List<StatusHandler.Buff> activeBuffs = _dwarfCombat.statusHandler.GetActiveBuffs();
        // The random pick comes from every buff active after ResistAllUp is applied, so the shared
        // buff may differ from the one just granted.
        StatusHandler.Buff randomBuff = activeBuffs[Random.Range(0, activeBuffs.Count)];
        StatusHandler.EffectContainer buffEffect = _dwarfCombat.statusHandler.GetEffectContainerForBuff(randomBuff);

        // Apply to all nearby allies except self
        (int size, Collider2D[] array) = ColliderArrayPool.CheckCollisionsCircle(_dwarfCombat.transform.position, 0.5f, _dwarfCombat.contactFilterAlly);
        for (int i = 0; i < size; i++) 
        {
            CombatDummy combatDummy = array[i].GetComponent<CombatDummy>();
            if (combatDummy == null) 
            {
                continue;
            }
            DwarfCombat dwarfCombat = combatDummy.GetAvailableDwarfCombat();
            // GetAvailableDwarfCombat can return null, and the caster's own collider falls inside
            // the circle, so both cases are skipped.
            if (dwarfCombat != null && dwarfCombat != _dwarfCombat) 
            { 
                dwarfCombat.statusHandler.ApplyBuff(randomBuff, 3, _dwarfCombat, buffEffect.quantity);
            }
        }
        ColliderArrayPool.Return(array);
    }
    
    /// <summary>
    /// Black Hole adds a hundredth of maximum health to body mass: mass 3 with 500 max health
    /// becomes 8. Allies within 0.5, but not the caster, become Immune for 2.
    /// </summary>
    private void BlackHole()
    {
        _dwarfCombat.SetBodyMass(_dwarfStats.getMass() + (_combatStats.GetCurrentMaxHealth()/100));

        _attackAudio.clip = _clipUltimate;
        _attackAudio.Play();
        
        // Provide brief immunity to allies touched
        (int size, Collider2D[] array) = ColliderArrayPool.CheckCollisionsCircle(_dwarfCombat.transform.position, 0.5f, _dwarfCombat.contactFilterAlly);
        for (int i = 0; i < size; i++) 
        {
            CombatDummy combatDummy = array[i].GetComponent<CombatDummy>();
            if (combatDummy == null) 
            {
                continue;
            }
            DwarfCombat dwarfCombat = combatDummy.GetAvailableDwarfCombat();
            if (dwarfCombat != null && dwarfCombat != _dwarfCombat) 
            { 
                dwarfCombat.statusHandler.ApplyBuff(StatusHandler.Buff.Immune, 2, _dwarfCombat);
            }
        }
        ColliderArrayPool.Return(array);
    }

    /// <summary>
    /// The mana check uses a threshold just under 1, so a bar filled up to float rounding still
    /// counts as full. It returns true only when the blessing (duration 5, value 0.5) was granted
    /// and mana spent.
    /// </summary>
    public bool Sacrifice()
    {
        if (_dwarfStats.getManaPerc() > 0.9999f)
        {
            _dwarfCombat.statusHandler.ApplyBuff(StatusHandler.Buff.BlessingOfProtection, 5, _dwarfCombat, 0.5f);

            _attackAudio.clip = _clipUltimate;
            _attackAudio.Play();

            _dwarfCombat.SignalUltimateUse();
            _dwarfStats.SetCurrentMana(0);
            return true;
        }

        return false;
    }

    /// <summary>
    /// The chakram spawns 0.15 below the caster and gets an impulse of 1 along x. Because it is an
    /// impulse rather than a continuous force, the small value still launches it.
    /// </summary>
    private void ThrowChakram()
    {
        _bodyAnimator.ResetPosition();
        _dwarfCombat.SignalUltimateUse();

        Vector2 pos = _dwarfCombat.transform.position;
        pos.y -= 0.15f;
        Vector2 force = new Vector2((float)(_direction * 1), 0);

        GameObject chakramObj = Instantiate(_chakram, pos, _dwarfCombat.transform.rotation);
        if (_direction < 0)
        {
            chakramObj.layer = LayerMask.NameToLayer("ArrowEnemy");
            chakramObj.GetComponent<SpriteRenderer>().flipX = true;
            chakramObj.GetComponentInChildren<SpriteRenderer>().flipX = true;
        }

        chakramObj.GetComponent<ChakramBehaviour>().combatOrigin = _dwarfCombat;
        chakramObj.GetComponent<Rigidbody2D>().AddForce(force, ForceMode2D.Impulse);

        // The chakram does its own cleanup: the flag is cleared, the ultimate animation stopped
        // and the arms reset, because UseMeleeUltimate returns without the shared tail.
        _dwarfCombat.ultimateAttack = false;
        _bodyAnimator.StopUltimateAnimation();
        _bodyAnimator.RotateArms(0, 0.25f, true);
    }

    /// <summary>
    /// Signals use and clears the flag at once; the throwing itself continues in the coroutine.
    /// </summary>
    public void ThrowAxe()
    {
        _dwarfCombat.SignalUltimateUse();
        _dwarfCombat.StartCoroutine(ThrowAxeRoutine());
        _dwarfCombat.ultimateAttack = false;
    }

    private IEnumerator ThrowAxeRoutine()
    {
        // One axe per numTargets, spaced half an attack speed apart. With 3 axes and speed 1.0 the
        // interval is 0.5, and the active timer of 1.0 covers the time until the last throw.
        int numAxes = _dwarfStats.numTargets;
        float throwAxeInterval = _dwarfCombat.combatStats.GetCurrentAttackSpeed() * 0.5f;
        _dwarfCombat.ultimateActiveTimer = throwAxeInterval * (numAxes - 1);

        Vector2 force = new Vector2(_direction * 35, 0);
        for (int i = 0; i < numAxes; i++)
        {
            // Death stops the volley mid-way. The final animation reset below is then skipped as
            // well.
            if (_dwarfStats.isDead)
            {
                yield break;
            }

            Vector2 pos = _dwarfCombat.transform.position;
            pos.y -= 0.15f;
            
            GameObject axeObj = Instantiate(_throwingAxe, pos, _dwarfCombat.transform.rotation);
            if (_direction < 0)
            {
                axeObj.layer = LayerMask.NameToLayer("ArrowEnemy");
                axeObj.GetComponent<SpriteRenderer>().flipX = true;
                axeObj.GetComponentInChildren<SpriteRenderer>().flipX = true;
            }

            axeObj.GetComponent<ThrowingAxeBehaviour>().combatOrigin = _dwarfCombat;
            // Axes use the default force mode with 35 along x, so their speed depends on the
            // prefab's Rigidbody2D mass.
            axeObj.GetComponent<Rigidbody2D>().AddForce(force);

            // There is no wait after the last throw, so the arm reset follows the final axe at
            // once.
            if (i < numAxes - 1)
            {
                yield return new WaitForSeconds(throwAxeInterval);
            }
        }

        _bodyAnimator.StopUltimateAnimation();
        _bodyAnimator.RotateShoulder(-50);
        _bodyAnimator.RotateArms(0, 0.25f, true);
    }

    private IEnumerator ThrowShurikenRoutine()
    {
        int numShurikens = _dwarfStats.numTargets;
        // The shurikens are spread evenly over a fixed 3 s window: 4 shurikens are thrown 1 s
        // apart, at 0, 1, 2 and 3 s.
        float throwShurikenInterval = 3.0f / (numShurikens-1);
        _dwarfCombat.ultimateActiveTimer = 3.0f;

        Vector2 force = new Vector2(_direction * 35, 0);
        for (int i = 0; i < numShurikens; i++)
        {
            if (_dwarfStats.isDead)
            {
                yield break;
            }

            Vector2 pos = _dwarfCombat.transform.position;
            pos.y -= 0.15f;
            
            GameObject shurikenObj = Instantiate(_thunderingShuriken, pos, _dwarfCombat.transform.rotation);
            if (_direction < 0)
            {
                shurikenObj.layer = LayerMask.NameToLayer("ArrowEnemy");
                shurikenObj.GetComponent<SpriteRenderer>().flipX = true;
                shurikenObj.GetComponentInChildren<SpriteRenderer>().flipX = true;
            }

            shurikenObj.GetComponent<ShurikenBehaviour>().combatOrigin = _dwarfCombat;
            shurikenObj.GetComponent<Rigidbody2D>().AddForce(force);

            if (i < numShurikens - 1)
            {
                yield return new WaitForSeconds(throwShurikenInterval);
            }
        }
    }

    /// <summary>
    /// A strict comparison of team health percentages chooses the branch: harm when the team is
    /// healthier than the opponent, heal on a tie or when it is behind. Only targets under 75%
    /// health are affected.
    /// </summary>
    private void Deliverance()
    {
        _bodyAnimator.RotateShoulder(-30);
        _bodyAnimator.Attack(_combatStats.GetCurrentAttackSpeed());;

        bool useHarm = false;
        float teamHealthPerc = _dwarfCombat.teamManager.GetCurrentTeamHealthPerc();
        float opponentHealthPerc = BattleManager.Instance.GetTeamManagerOpponent(_isPlayer).GetCurrentTeamHealthPerc();
        if (teamHealthPerc > opponentHealthPerc)
        {
            useHarm = true;
        }

        if (useHarm)
        {
            // Each wounded enemy gets its own smite coroutine with a random 0–0.5 s delay, so the
            // hits land staggered.
            var list = BattleManager.Instance.GetTeamManagerOpponent(_isPlayer).teamMembersCombat;
            
            for (int i = 0; i < list.Count; i++)
            {
                DwarfCombat enemy = list[i];
                if (enemy.combatStats.GetHealthPerc () < 0.75f)
                {
                    _dwarfCombat.StartCoroutine(DeliveranceRoutine(enemy));
                }
            }
        }
        else
        {
            var list = _dwarfCombat.teamManager.teamMembersCombat;
            for (int i = 0; i < list.Count; i++)
            {
                DwarfCombat ally = list[i];
                if (ally.combatStats.GetHealthPerc () < 0.75f)
                {
                    // The heal grows as the ally's health drops: at 40% health the multiplier is
                    // 1.6, and just under 75% it is about 1.25.
                    float multiplier = 2 - ally.combatStats.GetHealthPerc();
                    float healAmount = _combatStats.GetHealAmount() * multiplier;
                    HealTarget(healAmount, ally, "ultimate");
                }
            }
        }
    }

    private IEnumerator DeliveranceRoutine(DwarfCombat enemy)
    {
        // The delay is rolled per enemy, so Deliverance smites do not land on the same frame.
        yield return new WaitForSeconds(Random.Range(0f, 0.5f));
        _dwarfCombat.specialCombat.Smite(enemy, "Deliverance", "Other", "other");
    }

    private void UseCrusadeHammer(DamageAndEffectContainer attackEffects, float radius, float delay, ObjectPoolingManager.SpecialEffect specialEffect = ObjectPoolingManager.SpecialEffect.None)
    {
        Vector2 crusadePos = _dwarfCombat.transform.position;
        // The hammer lands at the fighter's ground height rather than at its current y, so it hits
        // grounded enemies even while the fighter is airborne.
        crusadePos.y = _dwarfStats.GetGround();
        _dwarfCombat.StartCoroutine(UseAoE(crusadePos, attackEffects, radius, specialEffect, 1, delay));
    }
    
    private void UseStormBite(DamageAndEffectContainer attackEffects, float radius, float delay, ObjectPoolingManager.SpecialEffect specialEffect = ObjectPoolingManager.SpecialEffect.None)
    {
        _dwarfCombat.ShakeCamera(0.2f, 0.08f);
        attackEffects.debuffs.Add(StatusHandler.Debuff.Shocked, new List<float>() { 1, StatusHandler.DebuffStandardDuration[StatusHandler.Debuff.Shocked]});
        // The cast requires a BodyAnimationDragon animator. Attack only calls this for the Dragon
        // race, and the bite centres on the head position.
        Vector2 pos = ((BodyAnimationDragon)_bodyAnimator).GetHeadPosition();
        _dwarfCombat.StartCoroutine(UseAoE(pos, new DamageAndEffectContainer(attackEffects), radius, specialEffect, 0, delay));
    }

    // Generic function used for area-of-effect attacks that
    // do damage to enemies, without damaging allies
    private IEnumerator UseAoE(Vector2 pos, DamageAndEffectContainer attackEffects, float radius, ObjectPoolingManager.SpecialEffect specialEffect, float fadeTime = 1, float delay = 0)
    {
        // The visual effect spawns at once, while damage waits for the delay. The circle stays at
        // pos as given, even if the fighter moves during the delay.
        if (specialEffect != ObjectPoolingManager.SpecialEffect.None)
        {
            VisualEffect(specialEffect, pos);
        }

        if (delay > 0)
        {
            yield return new WaitForSeconds(delay);
        }

        // Each call works on its own container built from attackEffects. Harvest rewrites its dmg
        // and isExecute per target, so these values are set again before every DefendMelee.
        DamageAndEffectContainer localDamageContainer = new DamageAndEffectContainer(attackEffects);
        float baseDmg = localDamageContainer.dmg;
        (int size, Collider2D[] array) = ColliderArrayPool.CheckCollisionsCircle(pos, radius, _dwarfCombat.contactFilterEnemy);
        for (int i = 0; i < size; i++) 
        {
            CombatDummy combatDummy = array[i].GetComponent<CombatDummy>();
            if (combatDummy == null) 
            {
                continue;
            }

            DwarfCombat enemyDwarfCombat = combatDummy.GetAvailableDwarfCombat();
            if (enemyDwarfCombat == null)
            {
                continue;
            }

            // Harvest damage scales as base × (2 − enemy health fraction): an enemy at 30% takes
            // 1.7×, and one below 10% is also flagged as an execute.
            if (attackEffects.ultimate == "Harvest")
            {
                // Up to 2x damage as enemy health drops
                localDamageContainer.dmg = baseDmg * (1 + (1 * (1 - enemyDwarfCombat.combatStats.GetHealthPerc())));
                if (enemyDwarfCombat.combatStats.GetHealthPerc() < 0.1f)
                {
                    localDamageContainer.isExecute = true;
                }
                else
                {
                    localDamageContainer.isExecute = false;
                }
            }

            if (specialEffect == ObjectPoolingManager.SpecialEffect.VoidSlash)
            {
                enemyDwarfCombat.dwarfStats.SetCurrentMana(0);
            }

            // Only enemies that resolve to an available DwarfCombat are hit. Colliders without a
            // CombatDummy are skipped.
            enemyDwarfCombat.DefendMelee(localDamageContainer);
        }
        // The pooled array goes back to ColliderArrayPool after the loop. Every area check in this
        // class returns its array the same way.
        ColliderArrayPool.Return(array);
    }

    /// <summary>
    /// A null target is ignored, so callers can pass a failed lookup directly. Each heal rolls its
    /// own critical chance.
    /// </summary>
    private void HealTarget(float amount, DwarfCombat target, string source)
    {
        if (target == null) 
        {
            return;
        }
        target.ReceiveHealing(amount, _dwarfCombat.combatStats.IsCriticalHit(), _dwarfCombat, source);
        Vector2 pos = target.transform.position;
        // The heal effect is drawn 0.1 behind the target on the caster's facing axis.
        pos.x -= 0.1f * _direction;
        VisualEffect(ObjectPoolingManager.SpecialEffect.HolyHeal, pos);
    }

    /// <summary>
    /// Unlike Vanguard and Black Hole, HolyBlock does not exclude the caster, so the blocker heals
    /// itself along with allies within 0.5.
    /// </summary>
    public void HolyBlock()
    {
        VisualEffect(ObjectPoolingManager.SpecialEffect.BannerHeal, _dwarfCombat.transform.position);
        
        // Heal allies in a 0.5f radius. Includes self.
        (int size, Collider2D[] array) = ColliderArrayPool.CheckCollisionsCircle(_dwarfCombat.transform.position, 0.5f, _dwarfCombat.contactFilterAlly);
        for (int i = 0; i < size; i++) 
        {
            CombatDummy combatDummy = array[i].GetComponent<CombatDummy>();
            if (combatDummy == null) 
            {
                continue;
            }

            DwarfCombat dwarfCombat = combatDummy.GetAvailableDwarfCombat();
            if (dwarfCombat == null)
            {
                continue;
            }

            // Each ally receives the full heal amount with a separate critical roll. There is no
            // split between targets.
            float healAmount = this._combatStats.GetHealAmount();
            dwarfCombat.ReceiveHealing(healAmount, _dwarfCombat.combatStats.IsCriticalHit(), _dwarfCombat, "autoAttack");
        }
        ColliderArrayPool.Return(array);
    }

    public void ChargeEffect()
    {
        Vector2 pos = _dwarfCombat.transform.position;
        VisualEffect(ObjectPoolingManager.SpecialEffect.HolyCharge, pos);
    }

    /// <summary>
    /// Used only at load time for the Boar Set: it plays the ultimate clip, then summons a boar 0.2
    /// behind the caster.
    /// </summary>
    private IEnumerator SummonBoarDelayed(float delay)
    {        
        yield return new WaitForSeconds(delay);
        
        _attackAudio.clip = _clipUltimate;
        _attackAudio.pitch = Random.Range(0.9f, 1.1f);
        _attackAudio.Play();

        SummonBoar(0.2f);
    }

    // V.1 Summons boar with manually set dwarfStats instead of the dataSO
    private void SummonBoar(float distanceX = 10)
    {
        // Clean up dead boars and collect their stats
        for (int i = _dwarfCombat.summons.Count - 1; i >= 0; i--)
        {
            // The list is walked backwards so RemoveAt does not skip entries. Each dead boar's
            // battle stats are merged into the caster before the object is destroyed 10 s later.
            if (_dwarfCombat.summons[i].GetComponent<DwarfStats>().isDead)
            {
               DwarfCombat combat = _dwarfCombat.summons[i].GetComponent<DwarfCombat>();
               _dwarfCombat.combatStats.battleStats.AddSummonStats(combat.combatStats.battleStats);
               Destroy(_dwarfCombat.summons[i], 10);
               _dwarfCombat.summons.RemoveAt(i);
            }
        }

        // numTargets caps living boars. At the cap, no boar spawns and each existing boar with a
        // BoarCombat is set to charge on landing instead.
        if (_dwarfCombat.summons.Count >= _dwarfStats.numTargets)
        {
            // MAX BOARS REACHED. Instead, pump up the existing pigs!
            foreach (GameObject summon in _dwarfCombat.summons)
            {
                BoarCombat boarCombat = summon.GetComponent<BoarCombat>();
                if (boarCombat != null)
                {
                    boarCombat.chargeOnLand = true;
                }
            }
            return;
        }

        Vector2 summonPos = _dwarfCombat.transform.position;
        int drawingLayer = _dwarfCombat.GetDrawingLayer();
        // Integer Random.Range excludes its maximum, so the layer shift is -3 to 3, or 1 to 3 when
        // the caster's layer is below 20, keeping the boar's drawing layer positive.
        int randomNum = Random.Range(-3, 4);
        if (drawingLayer < 20)
        {
            randomNum = Random.Range(1, 4);
        }
        drawingLayer += randomNum;
        // Each layer step lowers the boar by 0.01, so a boar drawn in front also stands slightly
        // lower: a shift of 2 puts it 0.02 below the ground.
        summonPos.y = _dwarfStats.GetGround() - (randomNum * 0.01f);
        // The boar spawns behind the caster on its own facing axis: 10 units back for the
        // ultimate, 0.2 for the Boar Set spawn.
        summonPos.x -= distanceX * _direction;

        GameObject boar = Instantiate(_boar, summonPos, Quaternion.identity);
        // Parenting to the caster makes the boar follow the caster's transform.
        boar.transform.parent = _dwarfCombat.transform;
        
        DwarfStats boarStats = boar.GetComponent<DwarfStats>();
        // The boar's stats and look come from the caster's boarData. Its ground is set to the
        // spawn height so it keeps that offset.
        boarStats.SetFromData(_dwarfStats.boarData, true);
        boarStats.SetCurrentMana(0);
        boarStats.setGround(summonPos.y);

        BoarOutfitter boarOutfitter = boar.GetComponent<BoarOutfitter>();
        boarOutfitter.SetDrawingLayer(drawingLayer);
        boarOutfitter.CreateBoarFromData(_dwarfStats.boarData);

        _dwarfCombat.summons.Add(boar);

    }

    // NIGHTFALL ULTIMATE 
    private IEnumerator NightfallRoutine(DamageAndEffectContainer attackEffects)
    {
        // Works on a new container with a quarter of the impact force, tagged as Nightfall.
        DamageAndEffectContainer areaHitEffects = new DamageAndEffectContainer(attackEffects);
        areaHitEffects.ultimate = "Nightfall";
        areaHitEffects.impactForce *= 0.25f;

        Vector2 pos = _dwarfCombat.transform.position;
        
        bool hitUp = false;

        // Crescent Set Item. Spread further and add bleeding or poison per hit
        float distanceX = 0.15f;
        // The Crescent Set widens each step from 0.15 to 0.195 and gives each hit a fresh
        // container with an extra debuff.
        bool hasSet = false;
        if (_dwarfStats.itemSet == "Crescent Set")
        {
           distanceX *= 1.3f;
           hasSet = true;
        }

        // One slash per numTargets, each 0.1 s apart and one step further ahead: with 4 slashes
        // and no set, they land 0.15, 0.30, 0.45 and 0.60 in front.
        for (int i = 0; i < _dwarfStats.numTargets; i++)
        {
            pos.x += _direction * distanceX;

            GameObject vfx;
            // Slashes alternate down and up, starting with down. Only down slashes play the sound,
            // so it sounds every other slash.
            if (hitUp)
            {
                vfx = ObjectPoolingManager.Instance.GetPooledSpecialEffect(ObjectPoolingManager.SpecialEffect.NightfallUp, _isPlayer);
            }
            else
            {
                _attackAudio.clip = _clipUltimate;
                _attackAudio.pitch = Random.Range(0.9f, 1.1f);
                _attackAudio.Play();
                vfx = ObjectPoolingManager.Instance.GetPooledSpecialEffect(ObjectPoolingManager.SpecialEffect.NightfallDown, _isPlayer);
            }
            if (vfx != null) 
            {
                vfx.transform.position = pos;
                vfx.transform.rotation = Quaternion.identity;
            }

            (int size, Collider2D[] array) = ColliderArrayPool.CheckCollisionsCircle(pos, 0.4f, _dwarfCombat.contactFilterEnemy);
            for (int j = 0; j < size; j++)
            {
                CombatDummy combatDummy = array[j].GetComponent<CombatDummy>();
                if (combatDummy == null) 
                {
                    continue;
                }

                DwarfCombat enemyDwarfCombat = combatDummy.GetAvailableDwarfCombat();
                if (enemyDwarfCombat == null)
                {
                    continue;
                }
                
                // Without the set, the same areaHitEffects instance is passed to every hit. With
                // the set, each hit gets a new container with either Bleeding or Poisoned, 50/50,
                // with value 0.1.
                DamageAndEffectContainer localDamageContainer = areaHitEffects;
                // Increase effect chance if Crescent Set is equipped
                if (hasSet)
                {
                    localDamageContainer = new DamageAndEffectContainer(areaHitEffects);
                    if (Random.value < 0.5f)
                    {
                        localDamageContainer.debuffs.Add(StatusHandler.Debuff.Bleeding, new List<float>() { 0.1f, StatusHandler.DebuffStandardDuration[StatusHandler.Debuff.Bleeding]});
                    }
                    else
                    {
                         localDamageContainer.debuffs.Add(StatusHandler.Debuff.Poisoned, new List<float>() { 0.1f, StatusHandler.DebuffStandardDuration[StatusHandler.Debuff.Poisoned]});
                    }
    
                }
 
                enemyDwarfCombat.DefendMelee(localDamageContainer);
            }
            ColliderArrayPool.Return(array);

            hitUp = !hitUp;
            // The wait also follows the last slash, so the coroutine ends 0.1 s after the final
            // hit.
            yield return new WaitForSeconds(0.1f);
        }
    }

    // SHATTER MELEE ULTIMATE
    private void Shatter()
    {
        // Shatter hits every enemy within 0.5 of the caster right away, with its own container
        // separate from the one Attack returns.
        VisualEffect(ObjectPoolingManager.SpecialEffect.Shatter, _dwarfCombat.transform.position);
        
        Vector2 impactForce = _dwarfCombat.dwarfStats.getImpactForce();
        // Affect enemies within a 0.5 radius
        (int size, Collider2D[] array) = ColliderArrayPool.CheckCollisionsCircle(_dwarfCombat.transform.position, 0.5f, _dwarfCombat.contactFilterEnemy);

        // One container is reused for all targets. Damage and impact force are overwritten from
        // the stored base before each DefendMelee.
        DamageAndEffectContainer attackEffects = new DamageAndEffectContainer(_dwarfCombat, _dwarfCombat.combatStats.GetUltimateAmount());
        attackEffects.ultimate = "Shatter";
        float baseDmg = attackEffects.dmg;
        for (int i = 0; i < size; i++) 
        {
            CombatDummy combatDummy = array[i].GetComponent<CombatDummy>();
            if (combatDummy == null) 
            {
                continue;
            }

            DwarfCombat enemyDwarfCombat = combatDummy.GetAvailableDwarfCombat();
            if (enemyDwarfCombat == null)
            {
                continue;
            }

            // Heavier enemies take more: mass 5 gives 2×, and mass 10 or more caps at 4×.
            float massMultiplier = Mathf.Min(4f, enemyDwarfCombat.dwarfStats.getMass() / 2.5f);  // Mass 10 applies a 4x multiplier
            attackEffects.impactForce = impactForce * massMultiplier;
            attackEffects.dmg = baseDmg * massMultiplier;
            enemyDwarfCombat.DefendMelee(attackEffects);
        }
        ColliderArrayPool.Return(array);
    }

    // Earthquake Melee ultimate
    private IEnumerator Earthquake()
    {
        // The quake is centred 0.12 below and 0.5 in front of the caster.
        Vector2 pos = _dwarfCombat.transform.position;
        pos.y -= 0.12f;
        pos.x += 0.5f * _direction;  // Takes effect a little bit in front

        VisualEffect(ObjectPoolingManager.SpecialEffect.Earthquake, pos);
        
        Vector2 impactForce = _dwarfCombat.dwarfStats.getImpactForce();

        // Three impact points step forward and rise, hit 0.2 s apart. A collider inside more than
        // one circle is hit by each wave that covers it.
        Vector2 pos1 = pos + new Vector2(_direction * -0.08f, -0.14f);
        Vector2 pos2 = pos + new Vector2(_direction * 0.12f, -0.1f);
        Vector2 pos3 = pos + new Vector2(_direction * 0.38f, -0.04f);
        List<Vector2> positions = new List<Vector2>() { pos1, pos2, pos3 };

        // Earthquake uses its own undodgeable container. With the Titan Set, each hit also adds
        // Fractured with value 0.3.
        DamageAndEffectContainer attackEffects = new DamageAndEffectContainer(_dwarfCombat, _dwarfCombat.combatStats.GetUltimateAmount());
        attackEffects.isDodgeable = false;
        float baseDmg = attackEffects.dmg;

        attackEffects.ultimate = "Earthquake";
        // Titan Item Set
        if (_dwarfStats.itemSet == "Titan Set")
        {
            attackEffects.debuffs.Add(StatusHandler.Debuff.Fractured, new List<float>() { 0.3f, StatusHandler.DebuffStandardDuration[StatusHandler.Debuff.Fractured]});
        }

        // The wave multiplier grows by 1.5 per point: radii 0.12, 0.18 and 0.27, damage and force
        // ×1, ×1.5 and ×2.25.
        float multiplier = 1;
        foreach(Vector2 position in positions)
        {
            (int size, Collider2D[] array) = ColliderArrayPool.CheckCollisionsCircle(position, 0.12f * multiplier, _dwarfCombat.contactFilterEnemy);

            for (int i = 0; i < size; i++) 
            {
                CombatDummy combatDummy = array[i].GetComponent<CombatDummy>();
                if (combatDummy == null) 
                {
                    continue;
                }

                DwarfCombat enemyDwarfCombat = combatDummy.GetAvailableDwarfCombat();
                if (enemyDwarfCombat == null)
                {
                    continue;
                }
                
                // The mass bonus ranges from 1× to 2×: mass 4 gives 1.4×, and mass 10 or more
                // gives 2×. It combines with the wave multiplier, so the third wave on a mass 10
                // target deals 4.5× base damage.
                float massMultiplier = 1 + Mathf.Min(1f, enemyDwarfCombat.dwarfStats.getMass() / 10f);  // Mass 10 applies a 2x multiplier
                attackEffects.dmg = baseDmg * massMultiplier * multiplier;
                attackEffects.impactForce = impactForce * massMultiplier * multiplier;
                enemyDwarfCombat.DefendMelee(attackEffects);
            }
            ColliderArrayPool.Return(array);

            multiplier *= 1.5f;

            yield return new WaitForSeconds(0.2f);
        }
    }
    // ****************** END MELEE ULTIMATE PREP ******************


    // SPAWN EFFECT
    private void VisualEffect(ObjectPoolingManager.SpecialEffect specialEffect, Vector2 pos)
    {
        // Effects come from the pool for the caster's side. If the pool returns null, the effect
        // is skipped.
        GameObject vfx = ObjectPoolingManager.Instance.GetPooledSpecialEffect(specialEffect, _isPlayer);
        if (vfx != null) 
        {
            vfx.transform.position = pos;
            vfx.transform.rotation = Quaternion.identity;
        }
    }
}

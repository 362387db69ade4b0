/*
 * A dragon raid boss whose periodic attack and storm rules depend on the current raid title. Start
 * picks the timed action: CurseOfTheDragon by default, FrozenTomb with a storm threshold of 5 for
 * DragonIce, or MirrorScales with a threshold of 4 and a 10 second delay for DragonStorm.
 * FixedUpdate runs that action on its timer, counts down the mirror-scale window and drives the
 * same three-minute enrage count as other bosses. Damage hooks feed DragonStorm: positive melee
 * hits outside the DragonStorm title, or positive physical hits within it, while an active
 * mirror-scale window reflects non-physical damage.
 */
using UnityEngine;

public class DragonCombat : DwarfCombat
{
    /* VARIABLES */
    [HideInInspector] public double curseOfTheDragonDamage;
    [HideInInspector] public double dragonStormDamage;
    [HideInInspector] public double stormBiteDamage;
    [HideInInspector] public double ultimateDamage;
    [HideInInspector] public double frozenTombDamage;
    [HideInInspector] public double manaBurnDamage;

    /* COMPONENTS */
    protected AudioClip _clipDragonDeath;

    public AudioSource extraAudio;

    /* PROPERTIES */
    protected float _combatTimer;
    protected float _combatEffectDelay = 8f;

    protected float _snowstormTimer;
    protected float _snowstormDelay = 25f;

    protected float _mirrorScaleTimer;
    protected int _dragonStormThreshold = 6;
    /// <summary>
    /// Counts qualifying hits since the last tornado and is reset to zero each time one fires.
    /// </summary>
    protected int _counterDragonStorm = 0;

    protected RaidTitle _raidTitle;
    protected System.Action _combatAttack;

    protected int _secondIncrement = 0;
    protected float _secondIncrementTimer = 0f;

    /* UPDATE METHODS */
    protected override void Start()
    {
        base.Start();

        // Extra audio
        extraAudio = transform.Find("ExtraAudio").GetComponent<AudioSource>();
        extraAudio.volume = SoundManager.Instance.soundVolume;

        _clipDragonDeath = Resources.Load("Sounds/dragon_death") as AudioClip;

        /* SET VARIABLES */
        _combatEffectDelay = 8f;
        _raidTitle = MainManager.Instance.GetCurrentRaidTitle();
        // This default stays for any raid title other than the two checked below.
        _combatAttack = CurseOfTheDragon;

        if (_raidTitle == RaidTitle.DragonIce)
        {
            _combatAttack = FrozenTomb;
            _dragonStormThreshold = 5;
            _combatEffectDelay = 8f;

            _snowstormDelay = 25f;
            _snowstormTimer = Time.time + _snowstormDelay;
        }

        if (_raidTitle == RaidTitle.DragonStorm)
        {
            _combatAttack = MirrorScales;
            _dragonStormThreshold = 4;
            _combatEffectDelay = 10f;
        }

        // The first timed attack fires one delay after Start, 8 seconds or 10 for DragonStorm.
        _combatTimer = Time.time + _combatEffectDelay;

    }

    protected override void FixedUpdate()
    {
        base.FixedUpdate();

        if (dwarfStats.isDead)
        {
            return;
        }

        /* Normal time behaviour of Combat Effect */
        if (Time.time > _combatTimer)
        {
            _combatAttack();

            // The delegate runs first and the timer is rearmed afterwards, so the action repeats
            // every delay.
            _combatTimer = Time.time + _combatEffectDelay;
        }

        // The timer has three states: positive means the window is open and counting down, between
        // -10 and 0 means it just closed, and -20 means already handled. Starting from 0, the
        // first frame deactivates the scales once and parks the timer at -20.
        if (_mirrorScaleTimer > 0)
        {
            _mirrorScaleTimer -= Time.deltaTime;
        }
        else if (_mirrorScaleTimer > -10)
        {
            (_bodyAnimator as BodyAnimationDragon).DeactivateMirrorScales();
            _mirrorScaleTimer = -20f;
        }

        /* Second Timer - Enrage Effects */
        _secondIncrementTimer += Time.deltaTime;
        if (_secondIncrementTimer > 1)
        {
            _secondIncrementTimer--;
            _secondIncrement++;

            if (_secondIncrement > 180)
            {
                EnrageEffects(_secondIncrement - 180);
            }
        }

    }


    private void CurseOfTheDragon()
    {
        var getEnnemy = BattleManager.Instance.GetTeamManagerOpponent(isPlayer).FindFrontline();
        if (getEnnemy == null)
        {
            return;
        }

        Vector2 getPosition = getEnnemy.transform.position;
        // Aims at the target's ground level plus its centre offset, keeping the target's
        // horizontal position.
        getPosition.y = getEnnemy.dwarfStats.GetGround();
        getPosition += getEnnemy.GetCenterOffset();

        _rangedCombat.ShootMeteor(getPosition, combatStats.GetUltimateAmount());
    }

    private void FrozenTomb()
    {
        var getEnnemy = BattleManager.Instance.GetTeamManagerOpponent(isPlayer).FindRandomTarget(this);
        // If no target is found, the null-conditional skips the debuff.
        getEnnemy?.statusHandler.ApplyDebuff(StatusHandler.Debuff.FrozenTomb, 5, this);
    }

    private void MirrorScales()
    {
        // Opens a 3 second window that ReceiveDamage checks and FixedUpdate counts down.
        _mirrorScaleTimer = 3;

        (_bodyAnimator as BodyAnimationDragon).ActivateMirrorScales();
    }

    public override void DefendMelee(DamageAndEffectContainer attackEffects)
    {
        base.DefendMelee(attackEffects);

        // Outside DragonStorm, each damaging melee hit counts toward a 2 second tornado; in
        // DragonStorm, counting happens in ReceiveDamage instead.
        if (attackEffects.dmg > 0 && _raidTitle != RaidTitle.DragonStorm)
        {
            DragonStorm(2);
        }
    }

    public override bool ReceiveDamage(DamageAndEffectContainer attackEffects, bool showDmgNumber = true, bool gotKilled = false, bool isMeleeAttack = false)
    {
        // While the window is open, non-physical damage is sent back to the attacker at the same
        // amount, recorded as blocked, and the dragon takes nothing, so false is returned.
        if (_mirrorScaleTimer > 0 && attackEffects.damageType != DamageType.Physical)
        {
            // Return Damage
            DwarfCombat attacker = attackEffects.attacker;
            DamageAndEffectContainer effects = new (this, attackEffects.dmg);
            effects.impactForce = attackEffects.impactForce;
            // Negating x pushes the reflected hit back toward the attacker.
            effects.impactForce.x *= -1;
            effects.source = "Reflected";
            effects.info = "mirrorscales";
            attacker.ReceiveDamage(effects);

            combatStats.battleStats.defenseBlocked += attackEffects.dmg;
            return false;
        }

        if (_raidTitle == RaidTitle.DragonStorm && attackEffects.damageType == DamageType.Physical && attackEffects.dmg > 0)
        {
            // In DragonStorm, physical hits count toward a 3 second tornado.
            DragonStorm(3);
        }

        // isMeleeAttack is passed as false whatever the caller gave.
        return base.ReceiveDamage(attackEffects, showDmgNumber, gotKilled, false);
    }

    protected void DragonStorm(float duration)
    {
        _counterDragonStorm++;
        // With a threshold of 4, the fourth counted hit fires the tornado and the count restarts
        // at 0.
        if (_counterDragonStorm >= _dragonStormThreshold)
        {
            _rangedCombat.ShootTornado(duration);
            _counterDragonStorm = 0;
        }
    }

    public override void PlayDeathSound()
    {
        attackAudio.clip = _clipDragonDeath;
        attackAudio.pitch = Random.Range(0.9f, 1.1f);
        attackAudio.Play();
    }

    public override void AttachProjectileToTransform(Projectile projectile, CombatDummy.DummyPosition dummyPosition)
    {
        if (dummyPosition == CombatDummy.DummyPosition.Shoulder)
        {
            projectile.transform.parent = _bodyAnimator.Shoulder.transform;
            return;
        }

        if (dummyPosition == CombatDummy.DummyPosition.Head)
        {
            projectile.transform.parent = _bodyAnimator.Head.transform;
            return;
        }
        // Positions other than Shoulder and Head attach to the dragon's body.
        projectile.transform.parent = (_bodyAnimator as BodyAnimationDragon).Body.transform;
    }

    public override bool OnProjectileCollision(Projectile projectile)
    {
        var getEffects = projectile.GetDamageAndEffects();

        // Halve projectile damage
        getEffects.dmg *= 0.5f;
        return ReceiveDamage(getEffects);
    }
}

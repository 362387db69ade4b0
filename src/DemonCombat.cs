/*
 * A demon raid boss built on DwarfCombat that runs two timed abilities and a late-battle enrage.
 * Start loads its clips, sets absolute deadlines for Disintegrate and the orc spawn, and has
 * BattleManager prepare orc groups from the boss level. While alive, FixedUpdate fires each
 * ability when its deadline passes, and each ability rearms its own timer. Melee hits that deal
 * damage leave the attacker Burning, and the ultimate consumes Burning on opponents to drop
 * pillars of fire and grant an Overcharged buff scaled by how many were hit.
 */
using UnityEngine;

public class DemonCombat : DwarfCombat
{
    /* VARIABLES */
    [HideInInspector] public double disintegrateDamage;
    [HideInInspector] public double livingFlameDamage;
    [HideInInspector] public double ultimateDamage;

    /* COMPONENTS */
    protected AudioClip _clipTrialByFire;
    protected AudioClip _clipDemonDeath;

    public AudioSource extraAudio;

    /* PROPERTIES */
    protected float _disintegrateTimer;
    protected float _orcSpawnTimer;

    protected int _secondIncrement = 0;
    protected float _secondIncrementTimer = 0f;


    /* DELAYS */
    protected float _disintegrateDelay = 15f;
    protected float _orcSpawnDelay = 30f;

    /* UPDATE METHODS */
    protected override void Start()
    {
        base.Start();

        /* GET COMPONENTS */
        _clipTrialByFire = Resources.Load("Sounds/monster_roar_didgeridoo") as AudioClip;

        // Extra audio
        extraAudio = transform.Find("ExtraAudio").GetComponent<AudioSource>();
        // The volume is read once here, so this source keeps the value it had at Start.
        extraAudio.volume = SoundManager.Instance.soundVolume;

        _clipDemonDeath = Resources.Load("Sounds/demon_death") as AudioClip;

        /* SET VARIABLES */
        _disintegrateTimer = Time.time + _disintegrateDelay;
        // Both timers are absolute Time.time deadlines, so the first Disintegrate lands 15 seconds
        // and the first orc wave 30 seconds after Start.
        _orcSpawnTimer = Time.time + _orcSpawnDelay;

        /* ADDITIONAL STATEMENTS */
        BattleManager.Instance.InitializeDemonOrcGroups(dwarfStats.level);
    }

    protected override void FixedUpdate()
    {
        base.FixedUpdate();

        if (dwarfStats.isDead)
        {
            return;
        }

        /* Normal time behaviour of Combat Effect */
        if (Time.time > _disintegrateTimer){
            CastDisintegrate();
        }

        if (Time.time > _orcSpawnTimer){
            TrialByFire();
        }

        /* Second Timer - Enrage Effects */
        _secondIncrementTimer  += Time.deltaTime;
        // Subtracting one second instead of resetting to zero keeps the leftover fraction, so 1.02
        // becomes 0.02 and the count does not drift.
        if (_secondIncrementTimer > 1)
        {
            _secondIncrementTimer--;
            _secondIncrement++;

            if (_secondIncrement > 180)
            {
                // From the 181st counted second this passes 1, then 2, 3 and so on, so enrage
                // strength grows each second past three minutes.
                EnrageEffects(_secondIncrement - 180);
            }
        }

    }

    protected void TrialByFire()
    {
        extraAudio.pitch = Random.Range(0.8f, 1f);
        extraAudio.PlayOneShot(_clipTrialByFire);
        BattleManager.Instance.DeployRandomDemonOrcGroup();

        // The timer is rearmed only after the group is deployed, giving 30 seconds between waves.
        _orcSpawnTimer = Time.time + _orcSpawnDelay;
    }

    protected void CastDisintegrate()
    {
        _disintegrateTimer = Time.time + _disintegrateDelay;
        specialCombat.Disintegrate(10, 10);
    }

    public override void PlayDeathSound()
    {
        attackAudio.pitch = Random.Range(0.8f, 1f);
        attackAudio.PlayOneShot(_clipDemonDeath);
    }

    /* RECEIVED METHODS */
    public override bool ReceiveDamage(DamageAndEffectContainer attackEffects, bool showDmgNumber = true, bool gotKilled = false, bool isMeleeAttack = false)
    {
        return base.ReceiveDamage(attackEffects, showDmgNumber, gotKilled, isMeleeAttack);
    }

    public override void DefendMelee(DamageAndEffectContainer attackEffects)
    {
        base.DefendMelee(attackEffects);

        // GET ATTACK RESULTS & EFFECTS
        if (attackEffects.dmg > 0)
        {
            // Only hits that still deal positive damage after the base defence apply Burning, and
            // Burning is what the ultimate later looks for.
            attackEffects.attacker.statusHandler.ApplyDebuff(StatusHandler.Debuff.Burning, StatusHandler.DebuffStandardDuration[StatusHandler.Debuff.Burning], this);
        }
    }

    /* RECEIVED METHODS : ULTIMATE */
    public override void SignalUltimateUse(){
        UseConflagration();
    }

    private void UseConflagration()
    {
        var enemies = BattleManager.Instance.GetTeamManagerOpponent(isPlayer).FindAlliesWithDebuff(StatusHandler.Debuff.Burning);
        var amountEnemies = enemies.Count;
        // With no burning opponents, the ultimate does nothing and grants no buff.
        if (amountEnemies == 0)
        {
            return;
        }

        foreach (DwarfCombat enemy in enemies)
        {
            // Burning is removed before the pillar is cast, so each burning enemy is consumed
            // exactly once per ultimate.
            enemy.statusHandler.RemoveDebuff(StatusHandler.Debuff.Burning, true);

            specialCombat.PillarOfFire(enemy, combatStats.GetBaseAttackAmount(), this, "None", "LivingFlame", "living_flame");
        }

        // The buff lasts 5 and scales with targets hit, so three burning enemies give a strength
        // of 0.3.
        statusHandler.ApplyBuff(StatusHandler.Buff.Overcharged, 5, this, (float)amountEnemies / 10);
    }
}

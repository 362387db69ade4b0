/*
 * Drives a spider fighter on top of DwarfCombat. Each physics tick, unless it is dead, three
 * timers run: every six seconds it poisons each opposing team member; after five seconds without
 * direct damage it cleanses one debuff and heals; and a seconds counter starts enrage effects
 * after 180 seconds. ReceiveDamage resets the no-damage timer. The spider also plays its own death
 * sound and parents projectiles to its body or head.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class SpiderCombat : DwarfCombat
{
    // Damage Statistics
    [HideInInspector] public double poisonDomainDamage;
    [HideInInspector] public double poisonFangsDamage;
    [HideInInspector] public double arachnidDamage;
    [HideInInspector] public double ultimateDamage;

    // Audio
    protected AudioClip _clipPoisonDomain;
    protected AudioClip _clipSpiderDeath;
    public AudioSource extraAudio;

    // Attack Vars
    protected float _poisonDomainDelay = 6f;
    protected float _combatTimer;
    protected float _noDamageTakenTimer;

    // AI
    protected int _secondIncrement;
    protected float _secondIncrementTimer;
    protected static float TACTICAL_RETREAT_INTERVAL = 5f;

    protected override void Start()
    {
        base.Start();

        this.extraAudio = this.transform.Find("ExtraAudio").GetComponent<AudioSource>();
        this.extraAudio.volume = SoundManager.Instance.soundVolume;
        this._clipSpiderDeath = Resources.Load("Sounds/spider_death") as AudioClip;

        // The first poison pulse fires one full delay (6s) after Start, not at once.
        this._combatTimer = Time.time + this._poisonDomainDelay;
    }

    protected override void FixedUpdate()
    {
        base.FixedUpdate();
        if (this.dwarfStats.isDead)
            return;

        // Only ReceiveDamage resets this, and only for hits above zero damage whose source is not
        // "DoT", so poison ticks do not delay the retreat.
        this._noDamageTakenTimer += Time.deltaTime;
        if (this._noDamageTakenTimer > SpiderCombat.TACTICAL_RETREAT_INTERVAL)
        {
            this._noDamageTakenTimer = 0;
            this.TacticalRetreat();
        }

        if (Time.time > this._combatTimer)
        {
            this.PoisonDomain();
            this._combatTimer = Time.time + this._poisonDomainDelay;
        }


        this._secondIncrementTimer += Time.deltaTime;

        if (this._secondIncrementTimer > 1)
        {
            // Subtracting keeps the overshoot, so 1.02s becomes 0.02s and the count does not
            // drift.
            this._secondIncrementTimer--;
            this._secondIncrement++;
            // At second 181 EnrageEffects gets 1, and the argument grows by one each later second.
            if (this._secondIncrement > 180)
                this.EnrageEffects(this._secondIncrement - 180);
        }
    }

    protected void PoisonDomain()
    {
        List<DwarfCombat> targets = BattleManager.Instance.GetTeamManagerOpponent(this.isPlayer).teamMembersCombat;

        foreach (DwarfCombat combat in targets)
        {
            combat.statusHandler.ApplyDebuff(StatusHandler.Debuff.Poisoned, StatusHandler.DebuffStandardDuration[StatusHandler.Debuff.Poisoned], this, 1, 0f);
        }
    }

    protected void TacticalRetreat()
    {
        GameObject pooledSpecialEffect = ObjectPoolingManager.Instance.GetPooledSpecialEffect(ObjectPoolingManager.SpecialEffect.HolyHeal, this.isPlayer, 0f);

        if (pooledSpecialEffect != null)
        {
            Vector2 position = this.transform.position;
            // The effect sits at the center offset, moved 0.6 units against _direction and 0.1
            // units up.
            position += this.GetCenterOffset() + new Vector2(-0.6f * this._direction, 0.1f);
            pooledSpecialEffect.transform.position = position;
            pooledSpecialEffect.transform.rotation = Quaternion.identity;
            // Parenting to the spider makes the effect follow its movement.
            pooledSpecialEffect.transform.parent = this.transform;
        }

        // clears 1 debuff and heals 5% max health
        this.statusHandler.RemoveRandomDebuff();

        // For example, 2000 max health heals 100.
        float healingAmount = this.combatStats.GetCurrentMaxHealth() * 0.05f;
        this.ReceiveHealing(healingAmount, false, this, "regeneration");
    }

    public override void PlayDeathSound()
    {
        this.attackAudio.clip = _clipSpiderDeath;
        // A random pitch from 0.6 to 0.8 keeps each death sound low and slightly varied.
        this.attackAudio.pitch = UnityEngine.Random.Range(0.6f, 0.8f);
        this.attackAudio.Play();
    }

    public override bool ReceiveDamage(DamageAndEffectContainer attackEffects, bool showDmgNumber = true, bool gotKilled = false, bool isMeleeAttack = false)
    {
        if (attackEffects.dmg > 0 && attackEffects.source != "DoT")
            this._noDamageTakenTimer = 0;

        // isMeleeAttack is always passed on as false, whatever the caller gave.
        return base.ReceiveDamage(attackEffects, showDmgNumber, gotKilled, false);
    }

    public override void AttachProjectileToTransform(Projectile projectile, CombatDummy.DummyPosition dummyPosition)
    {
        // Any position other than Body goes to the head. The cast needs _bodyAnimator to be a
        // BodyAnimationSpider.
        if (dummyPosition == CombatDummy.DummyPosition.Body)
            projectile.transform.parent = ((BodyAnimationSpider)this._bodyAnimator).Body.transform;
        else
            projectile.transform.parent = ((BodyAnimationSpider)this._bodyAnimator).Head.transform;
    }
}

/// <summary>
/// Carries the status effect and debuff kind for an event.
/// </summary>
public class DebuffEventArgs : EventArgs
{
    public StatusHandler.EffectContainer effect;
    public StatusHandler.Debuff debuff;
}

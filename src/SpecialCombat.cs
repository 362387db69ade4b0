/*
 * Spawns and resolves one dwarf's special combat effects: thrown flasks, skulls and berries,
 * lightning and fire strikes, area explosions, webs, poison bursts, punches and disintegration.
 * Each instance belongs to one DwarfCombat and caches its stats, audio source, side and facing
 * direction; the constructor preloads only the prefabs that dwarf's raid, items, set or ultimate
 * can use. Many triggered effects run on the victim's instance rather than the caster's: they
 * target _dwarfCombat and use its ally filter to reach the victim's teammates, with the attacker
 * passed in for credit. Area effects query colliders through ColliderArrayPool, read only the
 * first count entries, resolve each collider to a DwarfCombat through CombatDummy, and hand the
 * array back with Return. Timed parts run as coroutines started on the owning DwarfCombat.
 */
using System;
using UnityEngine;
using System.Collections;

using System.Collections.Generic;

public class SpecialCombat
{
    /// <summary>
    /// The owning combatant; effects are positioned at it, its filters pick targets, and it runs
    /// every coroutine this class starts.
    /// </summary>
    private DwarfCombat _dwarfCombat;
    private DwarfStats _dwarfStats;
    /// <summary>
    /// Shared audio source of the owner; several methods set its clip and pitch directly before
    /// playing.
    /// </summary>
    private AudioSource _attackAudio;

    /// <summary>
    /// Each clip is loaded from Resources once and then reused: in the constructor for the flask
    /// launch sound, and on first use for the rest.
    /// </summary>
    private AudioClip _clipToxicFlaskLaunch;
    private AudioClip _clipSmite;
    private AudioClip _clipThunder;
    private AudioClip _clipPillarOfFire;
    private AudioClip _clipCrow;
    private AudioClip _clipKugelblitz;
    private AudioClip _clipFlurryOfFists;
    private AudioClip _clipExplosion;
    private AudioClip _clipFrostSpire;
    private AudioClip _clipIceShattering;

    /// <summary>
    /// Copied from the owner at construction; picks the side for pooled effects and opponent
    /// lookups.
    /// </summary>
    private bool _isPlayer;

    /// <summary>
    /// 1 for the player side and -1 for the enemy side; multiplies horizontal forces and offsets so
    /// effects lean towards the opposing team.
    /// </summary>
    private float _direction = 1.0f;

    /// <summary>
    /// Prefabs stay null unless the constructor's matching condition holds, so the methods that
    /// instantiate them rely on that setup.
    /// </summary>
    private GameObject _toxicFlask;
    private GameObject _disintegrateEffect;
    private GameObject _kugelblitz;
    private GameObject _skullPrefab;
    private GameObject _rimuBerry;
    
    /// <summary>
    /// Caches the owner's stats and audio, then preloads only the prefabs this dwarf's
    /// configuration can trigger, which keeps Resources.Load out of combat for those effects.
    /// </summary>
    public SpecialCombat(DwarfCombat dwarfCombat)
    {
        _dwarfCombat = dwarfCombat;
        _dwarfStats = dwarfCombat.dwarfStats;
        _attackAudio = dwarfCombat.attackAudio;
        _isPlayer = dwarfCombat.isPlayer;

        // Disintegrate is prepared for every dwarf in the DemonForge raid, or for any dwarf with a
        // positive disintegrate chance.
        if (MainManager.Instance.GetCurrentRaidTitle() == RaidTitle.DemonForge || _dwarfStats.chanceToDisintegrate > 0.0f)
        {
            _disintegrateEffect = Resources.Load("Combat/Prefabs/Disintegrate") as GameObject;
        }

        if (_dwarfStats.ultimate == "Kugelblitz")
        {
            _kugelblitz = Resources.Load("Combat/Prefabs/Kugelblitz") as GameObject;
        }

        if (_dwarfStats.specialItems.Contains("Rimu Harvest") || _dwarfStats.ultimate == "Call of the Rimu")
        {
            _rimuBerry = Resources.Load("Combat/Prefabs/RimuBerry") as GameObject;
        }

        if (_isPlayer)
        {
            // Toxic flasks are prepared only for the player side, with the Assassin Set or a
            // positive toxic flask chance on ultimate; the launch clip is loaded together with the
            // prefab.
            if (_dwarfStats.itemSet == "Assassin Set" ||
                (dwarfCombat.dwarfStats.onUltimateStats.ContainsKey(OnUltimateStat.chanceToToxicFlask) && dwarfCombat.dwarfStats.onUltimateStats[OnUltimateStat.chanceToToxicFlask] > 0.0f))
            {
                _toxicFlask = Resources.Load("Combat/Prefabs/Grenade") as GameObject;
                _clipToxicFlaskLaunch = Resources.Load("Sounds/grenade_launch") as AudioClip;
            }

            if (dwarfCombat.dwarfStats.onUltimateStats.ContainsKey(OnUltimateStat.chanceToSkull) && dwarfCombat.dwarfStats.onUltimateStats[OnUltimateStat.chanceToSkull] > 0.0f)
            {
                _skullPrefab = Resources.Load("Combat/Prefabs/Skull") as GameObject;
            }

            // The null check avoids a second load when the Kugelblitz ultimate already loaded the
            // same prefab above.
            if ((dwarfCombat.dwarfStats.damageType == DamageType.Thunder || _dwarfStats.specialItems.Contains("Stormbringer Ring")) && _kugelblitz == null)
            {
                _kugelblitz = Resources.Load("Combat/Prefabs/Kugelblitz") as GameObject;
            }
        }
        else
        {
            // Enemy-side instances face left; this is the only place _direction changes.
            _direction = -1.0f;
        }
    }

    /// <summary>
    /// Throws the toxic flask at a 70 degree angle towards the enemy frontline; needs _toxicFlask
    /// to have been loaded by the constructor.
    /// </summary>
    public void ThrowToxicFlask(string source, string info)
    {
        _dwarfCombat.PlayAudioWithCD(_clipToxicFlaskLaunch);

        float throwAngle = 70;
        // With no frontline target the throw keeps the base force scale of 0.75; otherwise the
        // distance to the target adds a scale from CombatHelpers.
        DwarfCombat target = BattleManager.Instance.GetTeamManagerOpponent(_isPlayer).FindFrontline(false);
        float forceScale = 0.75f;
        if (target != null)
        {
            float distance = Mathf.Abs(_dwarfCombat.transform.position.x - target.transform.position.x);
            forceScale += CombatHelpers.CalculateForceScale(distance);
        }

        Vector3 vector = new Vector3(0, 0, 1);
        Quaternion flaskQuaternion = Quaternion.AngleAxis(throwAngle, vector);

        GameObject toxicFlask = UnityEngine.Object.Instantiate(_toxicFlask, _dwarfCombat.transform.position, flaskQuaternion);
        
        Vector2 force;
        // Worked example with no target: cos 70° is about 0.342 and sin 70° about 0.940, so force
        // is about (0.257 × _direction, 0.705) before the random factors.
        force.x = _direction * forceScale * Mathf.Cos(throwAngle * Mathf.Deg2Rad);
        force.y = forceScale * Mathf.Sin(throwAngle * Mathf.Deg2Rad);
        // Each component is scaled independently by 0.8 to 1.2, so both range and arc vary from
        // throw to throw.
        force.x *= UnityEngine.Random.Range(0.8f, 1.2f);
        force.y *= UnityEngine.Random.Range(0.8f, 1.2f);

        if (_direction < 0)
        {
            // Enemy flasks are moved to the ArrowEnemy layer so their collisions follow the enemy
            // projectile layer rather than the prefab's default.
            toxicFlask.layer = LayerMask.NameToLayer("ArrowEnemy");
        }

        // Origin, source and info are set before the impulse is applied, so the flask carries its
        // attribution from its first physics step.
        GrenadeBehaviour grenadeBehaviour = toxicFlask.GetComponent<GrenadeBehaviour>();
        grenadeBehaviour.combatOrigin = _dwarfCombat;
        grenadeBehaviour.source = source;
        grenadeBehaviour.info = info;
        grenadeBehaviour.projectileType = Projectile.ProjectileType.FlaskToxic;
        toxicFlask.GetComponent<Rigidbody2D>().AddForce(force, ForceMode2D.Impulse);
    }

    /// <summary>
    /// Instantly strikes a living target with smite damage computed by the caster's combat stats;
    /// returns early on a null or dead target.
    /// </summary>
    public void Smite(DwarfCombat target, string ultimate = "None", string source = "Other", string info = "other")
    {
        if (target == null) { return; }
        if (target.dwarfStats.isDead) { return; }

        if (_clipSmite == null)
        {
            _clipSmite = Resources.Load("Sounds/thunder") as AudioClip;
        }

        // The sound plays only if the source is idle, so a strike does not cut off a clip already
        // playing; the hit still lands either way.
        if (!_attackAudio.isPlaying)
        {
            _attackAudio.clip = _clipSmite;
            _attackAudio.pitch = UnityEngine.Random.Range(0.9f, 1.1f);
            _attackAudio.Play();
        }

        // The target's forward movement is stopped before the damage is dealt.
        target.StopForwardMovement();

        Vector2 startPos = target.transform.position;

        // The pooled effect may be unavailable; then the strike happens without a visual.
        GameObject thunderBolt = ObjectPoolingManager.Instance.GetPooledSpecialEffect(ObjectPoolingManager.SpecialEffect.Smite, _isPlayer);
        if (thunderBolt != null)
        {
            thunderBolt.transform.position = startPos;
            thunderBolt.transform.rotation = Quaternion.identity;
        }

        DamageAndEffectContainer damageAndEffect = new DamageAndEffectContainer(_dwarfCombat, _dwarfCombat.combatStats.GetSmiteDamage(target));
        damageAndEffect.ultimate = ultimate;
        damageAndEffect.source = source;
        damageAndEffect.info = info;
        // Smite has no knockback and cannot be dodged.
        damageAndEffect.impactForce = Vector2.zero;
        damageAndEffect.isDodgeable = false;
        target.ReceiveDamage(damageAndEffect, true);
    }

    /// <summary>
    /// Returns a new list of every available combatant within radius of this dwarf, on the opposing
    /// side when targetEnemy is true or on its own side otherwise, always leaving out this dwarf
    /// itself.
    /// </summary>
    public List<DwarfCombat> GetAllTargetsInArea(float radius, bool targetEnemy)
    {
        List<DwarfCombat> dwarfCombatList = new List<DwarfCombat>();
        ContactFilter2D contactFilter2d = targetEnemy ? _dwarfCombat.contactFilterEnemy : _dwarfCombat.contactFilterAlly;

        (int, Collider2D[]) collisionResult = ColliderArrayPool.CheckCollisionsCircle(_dwarfCombat.transform.position, radius, contactFilter2d);
        // Only the first length entries of the pooled array hold results for this query.
        int length = collisionResult.Item1;
        Collider2D[] collisionArray = collisionResult.Item2;

        for (int i = 0; i < length; i++)
        {
            CombatDummy combatDummyComponent = collisionArray[i].GetComponent<CombatDummy>();
            if (combatDummyComponent == null) continue;

            DwarfCombat dwarfCombat = combatDummyComponent.GetAvailableDwarfCombat();
            if (dwarfCombat != null && dwarfCombat != _dwarfCombat)
            {
                dwarfCombatList.Add(dwarfCombat);
            }
        }
        // The array goes back to the pool only after the loop, since the loop still reads from it.
        ColliderArrayPool.Return(collisionArray);
        return dwarfCombatList;
    }

    /// <summary>
    /// Drops lightning on target for dmg damage. A null caster falls back to this dwarf; an empty
    /// source keeps the container's default source.
    /// </summary>
    public void Thunder(DwarfCombat target, float dmg, DwarfCombat caster = null, string ultimate = "None", string source = "", float additionalShockChance = 0.0f, float magicPenetration = 0.0f, string info = "other")
    {
        if (target == null) { return; }

        if (_clipThunder == null)
        {
            _clipThunder = Resources.Load("Sounds/thunder") as AudioClip;
        }

        if (!_attackAudio.isPlaying)
        {
            _attackAudio.clip = _clipThunder;
            _attackAudio.pitch = UnityEngine.Random.Range(0.9f, 1.1f);
            _attackAudio.Play();
        }

        if (caster == null)
        {
            caster = _dwarfCombat;
        }

        Vector2 targetCenter = target.transform.position;
        // The bolt is placed at the target's center offset rather than at its feet.
        targetCenter += target.GetCenterOffset();

        GameObject thunderBolt = ObjectPoolingManager.Instance.GetPooledSpecialEffect(ObjectPoolingManager.SpecialEffect.Lightning, caster.isPlayer);
        if (thunderBolt != null)
        {
            thunderBolt.transform.position = targetCenter;
            thunderBolt.transform.rotation = Quaternion.identity;
        }

        // The container is built for the caster, not the owner, so damage is credited to whoever
        // cast it even when it runs on another dwarf's instance.
        DamageAndEffectContainer damageAndEffect = new(caster, dmg);
        damageAndEffect.ultimate = ultimate;
        // Keeps a fifth of the container's default knockback.
        damageAndEffect.impactForce *= 0.2f;
        damageAndEffect.isDodgeable = false;
        damageAndEffect.info = info;

        if (source != "")
        {
            damageAndEffect.source = source;
        }

        // Call of thunder (passive)
        if (additionalShockChance > 0.0f)
        {
            // The debuff entry holds the chance followed by the duration, here the standard
            // Shocked duration.
            damageAndEffect.debuffs.Add(
                StatusHandler.Debuff.Shocked,
                new(){ additionalShockChance, StatusHandler.DebuffStandardDuration[StatusHandler.Debuff.Shocked] });
        }

        if (magicPenetration > 0.0f)
        {
            damageAndEffect.magicPenetration = magicPenetration;
        }

        target.ReceiveDamage(damageAndEffect);
    }

    /// <summary>
    /// Runs on the hit dwarf's instance: after 0.1 s it strikes this dwarf with lightning from the
    /// attacker, using the attacker's magic damage and a 0.25 shock chance, unless either of them
    /// has died during the wait.
    /// </summary>
    public IEnumerator CallOfThunderRoutine(DwarfCombat attacker)
    {
        yield return new WaitForSeconds(0.1f);

        if (_dwarfStats.isDead || attacker.dwarfStats.isDead) { yield break; }

        Thunder(
            _dwarfCombat, 
            attacker.combatStats.GetMagicDamage(),
            attacker,
            "None",
            "Passive",
            0.25f,
            info:"Call of Thunder");
    }

    /// <summary>
    /// Strikes every opponent that currently has Shocked, each with its own random delay from 0 to
    /// 0.5 s, so the bolts land spread out rather than all at once.
    /// </summary>
    public void HeartOfThunder()
    {
        TeamManager opponentTeam = BattleManager.Instance.GetTeamManagerOpponent(_isPlayer);

        foreach(DwarfCombat dwarf in opponentTeam.teamMembersCombat)
        {
            if (dwarf.statusHandler.HasDebuff(StatusHandler.Debuff.Shocked))
            {
                _dwarfCombat.StartCoroutine(DelayedThunderRoutine(dwarf, UnityEngine.Random.value / 2.0f));
            }
        }
    }

    /// <summary>
    /// Waits for the delay, then checks again that both this dwarf and the target are alive, since
    /// either can die while waiting.
    /// </summary>
    public IEnumerator DelayedThunderRoutine(DwarfCombat target, float delay)
    {
        yield return new WaitForSeconds(delay);

        if (_dwarfStats.isDead || target.dwarfStats.isDead) { yield break; }

        Thunder(
            target,
            _dwarfCombat.combatStats.GetMagicDamage(), 
            _dwarfCombat,
            "None",
            "Passive",
                info: "Heart of Thunder");
    }

    /// <summary>
    /// Erupts fire under target and damages every enemy of the caster within 0.25 of a point raised
    /// 0.25 above the target's position. A null caster falls back to this dwarf.
    /// </summary>
    public void PillarOfFire(DwarfCombat target, float dmg, DwarfCombat caster = null, string ultimate = "None", string source = "", string info = "other")
    {
        if (target == null) { return; }

        if (_clipPillarOfFire == null)
        {
            _clipPillarOfFire = Resources.Load("Sounds/eruption") as AudioClip;
        }

        if (!_attackAudio.isPlaying)
        {
            _attackAudio.clip = _clipPillarOfFire;
            _attackAudio.pitch = UnityEngine.Random.Range(0.9f, 1.1f);
            _attackAudio.Play();
        }

        if (caster == null)
        {
            caster = _dwarfCombat;
        }

        const float distance = 0.25f;
        // The spawn point doubles as the center of the damage circle.
        Vector2 centerOfTarget = new(target.transform.position.x, target.transform.position.y + distance);

        GameObject eruption = ObjectPoolingManager.Instance.GetPooledSpecialEffect(ObjectPoolingManager.SpecialEffect.Eruption, caster.isPlayer);
        if (eruption != null)
        {
            eruption.transform.position = centerOfTarget;
            eruption.transform.rotation = Quaternion.identity;
        }

        Vector2 impactForce = caster.dwarfStats.getImpactForceMagic();
        // Knockback is mostly upward: vertical magic impact force is doubled and raised by 200, so
        // (100, 50) becomes (100, 300).
        impactForce.y = impactForce.y * 2.0f + 200.0f;

        DamageAndEffectContainer damageAndEffect = new DamageAndEffectContainer(caster, dmg);
        damageAndEffect.source = source;
        damageAndEffect.info = info;
        damageAndEffect.impactForce = impactForce;

        // Demon casters add Burning with chance 0.3 for 10 s.
        if (caster.dwarfStats.race == Race.Demon)
        {
            damageAndEffect.debuffs.Add(
                StatusHandler.Debuff.Burning,
                new(){ 0.3f, 10f });
        }

        (int, Collider2D[]) collisionResult = ColliderArrayPool.CheckCollisionsCircle(centerOfTarget, 0.25f, caster.contactFilterEnemy);
        int length = collisionResult.Item1;
        Collider2D[] collisionArray = collisionResult.Item2;

        for (int i = 0; i < length; i++)
        {
            CombatDummy combatDummyComponent = collisionArray[i].GetComponent<CombatDummy>();
            if (combatDummyComponent == null) continue;

            // The target parameter is reused as the loop variable; the one passed in only chose
            // where the pillar appears, and it is hit only if it is inside the circle.
            target = combatDummyComponent.GetAvailableDwarfCombat();
            if (target != null)
            {
                target.StopForwardMovement();
                // The same container is passed to every combatant hit.
                target.ReceiveDamage(damageAndEffect);
            }
        }
        ColliderArrayPool.Return(collisionArray);
    }

    /// <summary>
    /// Runs on the hit dwarf's instance: after 0.1 s it raises a pillar of fire under this dwarf
    /// from the attacker, but only if the attacker is alive and this dwarf is grounded.
    /// </summary>
    public IEnumerator CallOfFireRoutine(DwarfCombat attacker)
    {
        yield return new WaitForSeconds(0.1f);

        if (attacker.dwarfStats.isDead || !_dwarfCombat.IsGrounded()) { yield break; }

        PillarOfFire(
            _dwarfCombat,
            attacker.combatStats.GetMagicDamage(),
            attacker,
            "None",
            "Passive",
            "Call of Fire");
    }

    /// <summary>
    /// Takes a raven from the pool at startPos and hands it the caster, source and info; all flight
    /// and damage are left to RavenProjectileBehaviour. The pooled raven is used without a null
    /// check.
    /// </summary>
    public void SummonCrow(Vector2 startPos, string source, string info)
    {
        if (_clipCrow == null)
        {
            _clipCrow = Resources.Load("Sounds/raven") as AudioClip;
        }

        if (!_attackAudio.isPlaying)
        {
            _attackAudio.clip = _clipCrow;
            _attackAudio.pitch = UnityEngine.Random.Range(0.9f, 1.1f);
            _attackAudio.Play();
        }

        GameObject raven = ObjectPoolingManager.Instance.GetPooledRaven(_isPlayer);
        raven.transform.position = startPos;
        raven.transform.rotation = Quaternion.identity;

        raven.GetComponent<RavenProjectileBehaviour>().SetCaster(_dwarfCombat, source, info);
    }

    /// <summary>
    /// Coroutine that applies one container to every available combatant within radius of this
    /// dwarf, on the opposing side if hitOpponent is true or on its own side otherwise, after an
    /// optional delay.
    /// </summary>
    public IEnumerator Explode(float radius, DamageAndEffectContainer attackEffects, bool hitOpponent, float delay = 0, DwarfCombat skipTarget = null)
    {
        if (delay > 0)
        {
            // The circle is tested after the wait, so it uses this dwarf's position at that
            // moment.
            yield return new WaitForSeconds(delay);
        }

        (int, Collider2D[]) collisionResult = ColliderArrayPool.CheckCollisionsCircle(_dwarfCombat.transform.position, radius, hitOpponent ? _dwarfCombat.contactFilterEnemy : _dwarfCombat.contactFilterAlly);
        int length = collisionResult.Item1;
        Collider2D[] collisionArray = collisionResult.Item2;
        for (int i = 0; i < length; i++)
        {
            CombatDummy combatDummyComponent = collisionArray[i].GetComponent<CombatDummy>();
            if (combatDummyComponent == null) continue;

            DwarfCombat dwarfCombat = combatDummyComponent.GetAvailableDwarfCombat();
            if (dwarfCombat != null)
            {
                // skipTarget lets the caller spare one combatant, such as the exploding dwarf
                // itself.
                if (skipTarget == null || dwarfCombat != skipTarget)
                {
                    dwarfCombat.ReceiveDamage(attackEffects);
                }
            }
        }
        ColliderArrayPool.Return(collisionArray);
    }

    /// <summary>
    /// Holy burst centered on this dwarf that damages this dwarf's own teammates but not this
    /// dwarf, crediting the attacker.
    /// </summary>
    public void HolyExplosion(DwarfCombat attacker)
    {
        GameObject explo = ObjectPoolingManager.Instance.GetPooledSpecialEffect(ObjectPoolingManager.SpecialEffect.HolyExplosion, _isPlayer);
        if (explo != null)
        {
            explo.transform.position = _dwarfCombat.transform.position;
            explo.transform.rotation = Quaternion.identity;
        }

        // Damage is the attacker's wisdom times the attacker's damage multiplier; for example 40
        // wisdom at 1.5 gives 60 holy damage.
        DamageAndEffectContainer damageAndEffect = new DamageAndEffectContainer(attacker, attacker.dwarfStats.wisdom * attacker.combatStats.GetDamageMultiplier());
        damageAndEffect.impactForce = new Vector2(300, 100);
        damageAndEffect.source = "Holy Explosion";
        damageAndEffect.info = "Inquisition";
        damageAndEffect.damageType = DamageType.Holy;

        _dwarfCombat.StartCoroutine(Explode(0.5f, damageAndEffect, false, 0, _dwarfCombat));
    }

    /// <summary>
    /// Webs this dwarf and its teammates within 0.24: every one is Pinned by the attacker, and they
    /// also take damage when the attacker has web damage.
    /// </summary>
    public void CreateWeb(DwarfCombat attacker, float dmg)
    {
        GameObject web = ObjectPoolingManager.Instance.GetPooledSpecialEffect(ObjectPoolingManager.SpecialEffect.SpiderWeb, _isPlayer);

        Vector2 centerOfDwarf = _dwarfCombat.transform.position;
        centerOfDwarf += _dwarfCombat.GetCenterOffset();
        // The web sprite is shifted 0.12 back against the facing direction and 0.12 down from the
        // center, then jittered up to 0.1 on each axis.
        centerOfDwarf += new Vector2(-0.12f * _direction, -0.12f);

        centerOfDwarf.x += UnityEngine.Random.Range(-0.1f, 0.1f);
        centerOfDwarf.y += UnityEngine.Random.Range(-0.1f, 0.1f);

        if (web != null)
        {
            web.transform.position = centerOfDwarf;
            web.transform.rotation = Quaternion.identity;
        }
        
        // The artifact check runs on the attacker's controller with this dwarf's stats.
        attacker.artifactController.CheckArtifacts("Spider Idol (Lower Half)", _dwarfStats);

        DamageAndEffectContainer damageAndEffect = null;
        // With no web damage the container stays null and the web only pins; for example dmg 40
        // with webDamage 0.5 deals 20.
        if (attacker.dwarfStats.webDamage > 0)
        {
            damageAndEffect = new DamageAndEffectContainer(attacker, dmg * attacker.dwarfStats.webDamage);
            damageAndEffect.impactForce = Vector2.zero;
            damageAndEffect.source = "Web";
            damageAndEffect.info = "Spider Idol (Upper Half)";
        }

        (int, Collider2D[]) collisionResult = ColliderArrayPool.CheckCollisionsCircle(_dwarfCombat.transform.position, 0.24f, _dwarfCombat.contactFilterAlly);
        int length = collisionResult.Item1;
        Collider2D[] collisionArray = collisionResult.Item2;
        for (int i = 0; i < length; i++)
        {
            CombatDummy combatDummyComponent = collisionArray[i].GetComponent<CombatDummy>();
            if (combatDummyComponent == null) continue;

            DwarfCombat dwarfCombat = combatDummyComponent.GetAvailableDwarfCombat();
            if (dwarfCombat == null) continue;

            dwarfCombat.statusHandler?.ApplyDebuff(StatusHandler.Debuff.Pinned, StatusHandler.DebuffStandardDuration[StatusHandler.Debuff.Pinned], attacker);

            if (damageAndEffect != null)
            {
                dwarfCombat.ReceiveDamage(damageAndEffect);
            }
        }
        ColliderArrayPool.Return(collisionArray);
    }

    /// <summary>
    /// Heals every available combatant on this dwarf's team within 0.5 by healAmount, credited to
    /// this dwarf; this dwarf itself is not excluded.
    /// </summary>
    public void HolyCrystalExplosion(float healAmount)
    {
        GameObject explo = ObjectPoolingManager.Instance.GetPooledSpecialEffect(ObjectPoolingManager.SpecialEffect.HolyExplosion, _isPlayer);
        if (explo != null)
        {
            explo.transform.position = _dwarfCombat.transform.position;
            explo.transform.rotation = Quaternion.identity;
        }

        _dwarfCombat.artifactController.CheckArtifacts("Holy Crystal", _dwarfStats);

        (int, Collider2D[]) collisionResult = ColliderArrayPool.CheckCollisionsCircle(_dwarfCombat.transform.position, 0.5f, _dwarfCombat.contactFilterAlly);
        int length = collisionResult.Item1;
        Collider2D[] collisionArray = collisionResult.Item2;
        for (int i = 0; i < length; i++)
        {
            CombatDummy combatDummyComponent = collisionArray[i].GetComponent<CombatDummy>();
            if (combatDummyComponent == null) continue;

            DwarfCombat dwarfCombat = combatDummyComponent.GetAvailableDwarfCombat();
            if (dwarfCombat != null)
            {
                dwarfCombat.ReceiveHealing(healAmount, false, _dwarfCombat, "Holy Crystal");
            }
        }
        ColliderArrayPool.Return(collisionArray);
    }

    /// <summary>
    /// Reflects amount back as damage to all opponents within 0.5 of this dwarf, with no delay.
    /// </summary>
    public void DarkCrystalExplosion(float amount)
    {
        GameObject explo = ObjectPoolingManager.Instance.GetPooledSpecialEffect(ObjectPoolingManager.SpecialEffect.DarkExplosion, _isPlayer);
        if (explo != null)
        {
            explo.transform.position = _dwarfCombat.transform.position;
            explo.transform.rotation = Quaternion.identity;
        }

        _dwarfCombat.artifactController.CheckArtifacts("Dark Crystal", _dwarfStats);

        DamageAndEffectContainer damageAndEffect = new DamageAndEffectContainer(_dwarfCombat, amount);
        damageAndEffect.impactForce = new Vector2(300, 100);
        damageAndEffect.source = "Reflected";
        damageAndEffect.info = "Dark Crystal";

        _dwarfCombat.StartCoroutine(Explode(0.5f, damageAndEffect, true));
    }

    /// <summary>
    /// Spreads this dwarf's poison to its teammates within 0.5, keeping the original poison's
    /// origin and tick amount but scaling its stacks by the attacker's spread percentage.
    /// </summary>
    public void PoisonExplosion(DwarfCombat attacker)
    {
        GameObject explo = ObjectPoolingManager.Instance.GetPooledSpecialEffect(ObjectPoolingManager.SpecialEffect.PoisonExplosion, _isPlayer);
        if (explo != null)
        {
            explo.transform.position = _dwarfCombat.transform.position;
            explo.transform.rotation = Quaternion.identity;
        }

        // Stacks are rounded up: 7 stacks at 50 percent spread gives 3.5, so each neighbour gets
        // 4. The Poisoned entry must already be present when this runs.
        int damagePoisonStacks = Mathf.CeilToInt(_dwarfCombat.statusHandler.debuffs[StatusHandler.Debuff.Poisoned].numStacks * attacker.dwarfStats.GetSecondaryStatValue(SecondaryStat.poisonSpreadOnDeath) / 100f);
        float durationOfDebuff = StatusHandler.DebuffStandardDuration[StatusHandler.Debuff.Poisoned];

        (int, Collider2D[]) collisionResult = ColliderArrayPool.CheckCollisionsCircle(_dwarfCombat.transform.position, 0.5f, _dwarfCombat.contactFilterAlly);
        int length = collisionResult.Item1;
        Collider2D[] collisionArray = collisionResult.Item2;
        for (int i = 0; i < length; i++)
        {
            CombatDummy combatDummyComponent = collisionArray[i].GetComponent<CombatDummy>();
            if (combatDummyComponent == null) continue;

            DwarfCombat dwarfCombat = combatDummyComponent.GetAvailableDwarfCombat();
            if (dwarfCombat != null)
            {
                // Each neighbour gets the standard poison duration; this dwarf is in range of its
                // own circle too and is not skipped here.
                dwarfCombat.statusHandler?.ApplyDebuff(StatusHandler.Debuff.Poisoned, 
                    durationOfDebuff,
                    _dwarfCombat.statusHandler.debuffs[StatusHandler.Debuff.Poisoned].combatOrigin, 
                    damagePoisonStacks,
                    _dwarfCombat.statusHandler.debuffs[StatusHandler.Debuff.Poisoned].tickAmount);
            }
        }
        ColliderArrayPool.Return(collisionArray);
    }

    /// <summary>
    /// Blood burst that damages this dwarf's teammates within 0.5 after 0.1 s and makes them bleed.
    /// </summary>
    public void BloodExplosion(DwarfCombat attacker, string source, string info)
    {
        GameObject explo = ObjectPoolingManager.Instance.GetPooledSpecialEffect(ObjectPoolingManager.SpecialEffect.BloodExplosion, _isPlayer);
        if (explo != null)
        {
            explo.transform.position = _dwarfCombat.transform.position;
            explo.transform.rotation = Quaternion.identity;
        }
        // Damage is the attacker's strength times this dwarf's damage multiplier.
        float damage = attacker.dwarfStats.strength * _dwarfCombat.combatStats.GetDamageMultiplier();

        DamageAndEffectContainer damageAndEffect = new DamageAndEffectContainer(attacker, damage);
        damageAndEffect.impactForce = new Vector2(300, 100);
        damageAndEffect.source = source;
        damageAndEffect.info = info;
        // Bleeding with chance 1 for 10 s.
        damageAndEffect.debuffs.Add(StatusHandler.Debuff.Bleeding, new() { 1, 10f });

        _dwarfCombat.StartCoroutine(Explode(0.5f, damageAndEffect, false, 0.1f));
    }

    /// <summary>
    /// Plays an explosion at this dwarf and, after 0.1 s, applies the given container to this
    /// dwarf's teammates within 0.48.
    /// </summary>
    public void Explosion(DamageAndEffectContainer attackEffects)
    {
        GameObject explosion = ObjectPoolingManager.Instance.GetPooledSpecialEffect(ObjectPoolingManager.SpecialEffect.Explosion, _isPlayer);
        if (explosion != null)
        {
            explosion.transform.position = _dwarfCombat.transform.position;
            explosion.transform.rotation = Quaternion.identity;
        }

        if (_clipExplosion == null)
        {
            _clipExplosion = Resources.Load("Sounds/explosion_arrow") as AudioClip;
        }
        // The pitch is set before PlayAudioWithCD so the clip plays at a random pitch between 0.7
        // and 1.
        _attackAudio.pitch = UnityEngine.Random.Range(0.7f, 1f);
        _dwarfCombat.PlayAudioWithCD(_clipExplosion);

        _dwarfCombat.StartCoroutine(Explode(0.48f, attackEffects, false, 0.1f));
    }

    /// <summary>
    /// Raises a frost spire from the ground under this dwarf and, after a delay, damages the
    /// teammates standing in it.
    /// </summary>
    public void FrostSpire(DamageAndEffectContainer attackEffects)
    {
        Vector2 startPos = _dwarfCombat.transform.position;
        // The spire starts at ground level rather than at the dwarf's current height, so airborne
        // dwarfs still get it beneath them.
        startPos.y = _dwarfStats.GetGround();

        GameObject frostSpire = ObjectPoolingManager.Instance.GetPooledSpecialEffect(ObjectPoolingManager.SpecialEffect.FrostSpire, _isPlayer);
        if (frostSpire != null)
        {
            frostSpire.transform.position = startPos;
            frostSpire.transform.rotation = Quaternion.identity;
        }

        if (_clipFrostSpire == null)
        {
            _clipFrostSpire = Resources.Load("Sounds/ice_frostspire") as AudioClip;
        }

        _attackAudio.pitch = UnityEngine.Random.Range(0.8f, 1.2f);
        _dwarfCombat.PlayAudioWithCD(_clipFrostSpire);

        _dwarfCombat.StartCoroutine(FrostSpireRoutine(startPos, attackEffects));
    }

    /// <summary>
    /// The hit box runs from 0.2 left and 0.48 below the spire base to 0.2 right and 0.24 above it,
    /// an area 0.4 wide and 0.72 tall.
    /// </summary>
    private IEnumerator FrostSpireRoutine(Vector2 position, DamageAndEffectContainer attackEffects)
    {
        Vector2 posA = position;
        posA.x -= 0.2f;
        posA.y -= 0.48f; // start of spire
        Vector2 posB = position;
        posB.x += 0.2f;
        posB.y += 0.24f; // end of spire

        yield return new WaitForSeconds(0.5f); // till spire is erected and becomes a threat

        (int, Collider2D[]) collisionResult = ColliderArrayPool.CheckCollisionsArea(posA, posB, _dwarfCombat.contactFilterAlly);
        int length = collisionResult.Item1;
        Collider2D[] collisionArray = collisionResult.Item2;
        for (int i = 0; i < length; i++)
        {
            CombatDummy combatDummyComponent = collisionArray[i].GetComponent<CombatDummy>();
            if (combatDummyComponent == null) continue;

            DwarfCombat dwarfCombat = combatDummyComponent.GetAvailableDwarfCombat();
            if (dwarfCombat != null)
            {
                dwarfCombat.ReceiveDamage(attackEffects);
            }
        }
        ColliderArrayPool.Return(collisionArray);
    }

    /// <summary>
    /// Crown of thorns burst that, after 0.4 s, damages opponents within 0.7 of this dwarf and
    /// makes them bleed.
    /// </summary>
    public void ThornsExplosion(string source, string info)
    {
        GameObject explo = ObjectPoolingManager.Instance.GetPooledSpecialEffect(ObjectPoolingManager.SpecialEffect.CrownOfThorns, _isPlayer);
        if (explo != null)
        {
            explo.transform.position = _dwarfCombat.transform.position - new Vector3(0.08f, 0, 0);
            explo.transform.rotation = Quaternion.identity;
            // The effect is parented to the dwarf so it moves with it.
            explo.transform.SetParent(_dwarfCombat.transform);
        }
        float thornsRuneValuePercent = _dwarfCombat.teamManager.persistentEffects.GetRuneStat(GlobalRuneStat.crownOfThornsValue) / 100.0f;
        // Damage is max health × thorn percent × rune percent × multiplier; 1000 max health, 10
        // thorn, rune 50 and multiplier 1 give 1000 × 0.10 × 0.5 = 50.
        float damage = _dwarfCombat.combatStats.GetCurrentMaxHealth() * _dwarfStats.GetSecondaryStatValue(SecondaryStat.thornDamage) / 100.0f * thornsRuneValuePercent * _dwarfCombat.combatStats.GetDamageMultiplier();

        DamageAndEffectContainer damageAndEffect = new DamageAndEffectContainer(_dwarfCombat, damage);
        damageAndEffect.source = source;
        damageAndEffect.info = info;
        damageAndEffect.debuffs.Add(StatusHandler.Debuff.Bleeding, new() { 1, StatusHandler.DebuffStandardDuration[StatusHandler.Debuff.Bleeding] });

        _dwarfCombat.StartCoroutine(Explode(0.7f, damageAndEffect, true, 0.4f));
    }

    /// <summary>
    /// Ice shatter at this dwarf that applies the given container to this dwarf's teammates within
    /// 0.5 after 0.1 s.
    /// </summary>
    public void IceExplosion(DamageAndEffectContainer attackEffects)
    {
        GameObject iceExplosion = ObjectPoolingManager.Instance.GetPooledSpecialEffect(ObjectPoolingManager.SpecialEffect.IceExplosion, _isPlayer);
        if (iceExplosion != null)
        {
            iceExplosion.transform.position = _dwarfCombat.transform.position - new Vector3(0.28f, 0, 0);
            iceExplosion.transform.rotation = Quaternion.identity;
        }

        if (_clipIceShattering == null)
        {
            _clipIceShattering = Resources.Load("Sounds/glass_shattering") as AudioClip;
        }

        _attackAudio.pitch = UnityEngine.Random.Range(0.9f, 1.2f);
        _dwarfCombat.PlayAudioWithCD(_clipIceShattering);
        _dwarfCombat.StartCoroutine(Explode(0.5f, attackEffects, false, 0.1f));
    }

    /// <summary>
    /// Runs on the bitten dwarf: adds poison, then at 5 or more stacks consumes them all for a
    /// burst; below that it only shows a fang effect.
    /// </summary>
    public void PoisonFang(DamageAndEffectContainer attackEffects)
    {
        _dwarfCombat.statusHandler.ApplyDebuff(StatusHandler.Debuff.Poisoned, StatusHandler.DebuffStandardDuration[StatusHandler.Debuff.Poisoned], attackEffects.attacker);

        int stacks = 0;
        // Stacks stay 0 if the debuff did not take hold, which leads to the fang branch.
        if (_dwarfCombat.statusHandler.HasDebuff(StatusHandler.Debuff.Poisoned))
        {
            stacks = _dwarfCombat.statusHandler.debuffs[StatusHandler.Debuff.Poisoned].numStacks;
        }

        if (stacks >= 5)
        {
            GameObject poisonConsume = ObjectPoolingManager.Instance.GetPooledSpecialEffect(ObjectPoolingManager.SpecialEffect.PoisonConsume, _isPlayer);
            if (poisonConsume != null)
            {
                Vector2 centerOfDummy = _dwarfCombat.transform.position;
                poisonConsume.transform.position = centerOfDummy;
                poisonConsume.transform.rotation = Quaternion.identity;
            }

            // Poison and every buff are cleared before the burst; stacks was read beforehand, so
            // the damage still counts them.
            _dwarfCombat.statusHandler.RemoveDebuff(StatusHandler.Debuff.Poisoned, true);
            _dwarfCombat.statusHandler.RemoveAllBuffs();

            // 5 percent of current max health per stack; 1000 max health with 5 stacks deals 250.
            float damagePoison = _dwarfCombat.combatStats.GetCurrentMaxHealth() * 0.05f * stacks;
            DamageAndEffectContainer damageAndEffectPoison = new DamageAndEffectContainer(attackEffects.attacker, damagePoison);
            damageAndEffectPoison.isTrueDamage = true; // ignore armor
            damageAndEffectPoison.isBlockable = false; // ignore shield
            damageAndEffectPoison.isDodgeable = false; // ignore dodge
            damageAndEffectPoison.source = "PoisonFang";
            damageAndEffectPoison.info = "poison_fangs";
            
            _dwarfCombat.ReceiveDamage(damageAndEffectPoison);
        }
        else
        {
            GameObject spiderFang = ObjectPoolingManager.Instance.GetPooledSpecialEffect(ObjectPoolingManager.SpecialEffect.SpiderFang, _isPlayer);
            if (spiderFang != null)
            {
                Vector2 centerOfDummy = _dwarfCombat.transform.position;
                centerOfDummy += _dwarfCombat.GetCenterOffset();
                // The fang sprite sits 0.14 back against the facing direction and 0.1 above
                // center, and is parented to the dwarf so it follows it.
                centerOfDummy += new Vector2(-0.14f * _direction, 0.1f);

                spiderFang.transform.position = centerOfDummy;
                spiderFang.transform.rotation = Quaternion.identity;
                spiderFang.transform.parent = _dwarfCombat.transform;
            }
        }
    }

    /// <summary>
    /// Converts this dwarf's poison into one immediate poison hit, then clears it. The Poisoned
    /// entry must be present.
    /// </summary>
    public void BlackLotusEffect(DamageAndEffectContainer attackEffects)
    {
        GameObject poisonConsume = ObjectPoolingManager.Instance.GetPooledSpecialEffect(ObjectPoolingManager.SpecialEffect.PoisonConsume, _isPlayer);
        if (poisonConsume != null)
        {
            Vector2 centerOfDummy = _dwarfCombat.transform.position;
            poisonConsume.transform.position = centerOfDummy;
            poisonConsume.transform.rotation = Quaternion.identity;
        }

        StatusHandler.EffectContainer poison = _dwarfCombat.statusHandler.debuffs[StatusHandler.Debuff.Poisoned];
        // Damage is poisonBurst × tickAmount × activeTimer ÷ tickOccurance; for example 2 × 4 × 3
        // ÷ 0.5 = 48.
        float damage = attackEffects.attacker.dwarfStats.poisonBurst * poison.tickAmount * poison.activeTimer / poison.tickOccurance;
        DamageAndEffectContainer damageAndEffectPoison = new DamageAndEffectContainer(attackEffects.attacker, damage);
        damageAndEffectPoison.damageType = DamageType.Poison;
        damageAndEffectPoison.isBlockable = false; // ignore shield
        damageAndEffectPoison.isDodgeable = false; // ignore dodge
        damageAndEffectPoison.source = "Artifact";
        damageAndEffectPoison.info = "Black Lotus Ring";
        // The values are read before removal, so the burst is computed from the poison as it
        // stood.
        _dwarfCombat.statusHandler.RemoveDebuff(StatusHandler.Debuff.Poisoned, true);
        _dwarfCombat.ReceiveDamage(damageAndEffectPoison);
    }

    /// <summary>
    /// Picks one random living, grounded enemy within radius and attaches a disintegrate effect to
    /// it for duration; does nothing if there is none.
    /// </summary>
    public void Disintegrate(float radius, float duration)
    {
        // A fresh array of 100 is allocated each call; overlaps beyond 100 colliders are not
        // returned by OverlapCircle.
        Collider2D[] _colliderArray = new Collider2D[100];

        int length = Physics2D.OverlapCircle(_dwarfCombat.transform.position, radius, _dwarfCombat.contactFilterEnemy, _colliderArray);

        List<DwarfCombat> possibleTargets = new List<DwarfCombat>();
        for (int i = 0; i < length; i++)
        {
            CombatDummy combatDummyComponent = _colliderArray[i].GetComponent<CombatDummy>();
            if (combatDummyComponent == null) continue;

            DwarfCombat dwarfCombat = combatDummyComponent.GetAvailableDwarfCombat();
            if (dwarfCombat != null && !dwarfCombat.dwarfStats.isDead && dwarfCombat.IsGrounded())
            {
                possibleTargets.Add(dwarfCombat);
            }
        }

        if (possibleTargets.Count > 0)
        {
            int targetIndex = UnityEngine.Random.Range(0, possibleTargets.Count);
            DwarfCombat target = possibleTargets[targetIndex];

            Vector2 centerOfDwarf = target.transform.position;
            centerOfDwarf += target.GetCenterOffset();
            // The effect starts 0.72 above the target's center, at the head, and is parented to
            // the target so it stays with it.
            centerOfDwarf += new Vector2(0f, 0.72f); // head
            GameObject diEffect = UnityEngine.Object.Instantiate(_disintegrateEffect, centerOfDwarf, Quaternion.identity);
            diEffect.GetComponent<DisintegrateBehaviour>().SetCasterAndTarget(_dwarfCombat, target, duration);
            diEffect.transform.parent = target.transform;
        }
    }

    /// <summary>
    /// Launches a Kugelblitz from startPos towards target, passing the container, caster and life
    /// count to its behaviour. Needs _kugelblitz from the constructor.
    /// </summary>
    public void Kugelblitz(DamageAndEffectContainer attackEffects, Vector2 startPos, DwarfCombat target, int life = 0)
    {
        if (target == null) { return; }

        if (_clipKugelblitz == null)
        {
            _clipKugelblitz = Resources.Load("Sounds/kugelblitz_release") as AudioClip;
        }

        // Unlike the strike methods, this plays even if the source is already playing, replacing
        // the current clip.
        _attackAudio.clip = _clipKugelblitz;
        _attackAudio.Play();

        GameObject kugelblitz = UnityEngine.Object.Instantiate(_kugelblitz, startPos, _dwarfCombat.transform.rotation);
        KugelblitzBehaviour kugelblitzBehaviour = kugelblitz.GetComponent<KugelblitzBehaviour>();
        kugelblitzBehaviour.SetCasterAndTarget(attackEffects, _dwarfCombat, target, life);
    }

    /// <summary>
    /// Starts the punch sequence as a coroutine on the owner.
    /// </summary>
    public void FlurryOfFists(DamageAndEffectContainer attackEffects)
    {
        _dwarfCombat.StartCoroutine(FlurryOfFistsRoutine(attackEffects));
    }

    /// <summary>
    /// Lands a series of punches, 0.1 s apart, each hitting enemies within 0.16 of a point that
    /// drifts forward.
    /// </summary>
    private IEnumerator FlurryOfFistsRoutine(DamageAndEffectContainer attackEffects)
    {
        if (_clipFlurryOfFists == null)
        {
            _clipFlurryOfFists = Resources.Load("Sounds/punch_hard") as AudioClip;
        }
        _attackAudio.clip = _clipFlurryOfFists;

        var areaHitEffects = new DamageAndEffectContainer(attackEffects);

        // The punch point starts 0.1 below the dwarf's position.
        Vector2 pos = _dwarfCombat.transform.position;
        pos.y -= 0.1f;

        for (int i = 0; i < UnityEngine.Random.Range(5, 16); i++)
        {
            _attackAudio.clip = _clipFlurryOfFists;
            _attackAudio.pitch = UnityEngine.Random.Range(0.8f, 1.1f);
            _attackAudio.Play();

            Vector2 offset = new Vector2(UnityEngine.Random.Range(-0.05f, 0.2f), UnityEngine.Random.Range(-0.05f, 0.05f));

            // Offsets add up across punches: x steps from -0.05 to 0.2 along the facing direction,
            // so the point mostly creeps forward, while y wanders by up to 0.05 per punch.
            pos.x += _direction * offset.x;
            pos.y += offset.y;

            GameObject punchEffect = ObjectPoolingManager.Instance.GetPooledSpecialEffect(ObjectPoolingManager.SpecialEffect.PunchEffect, _isPlayer);
            if (punchEffect != null)
            {
                punchEffect.transform.position = pos;
                float angle = UnityEngine.Random.Range(0.0f, 360.0f);
                punchEffect.transform.rotation = Quaternion.Euler(0f, 0f, angle);
            }

            (int, Collider2D[]) collisionResult = ColliderArrayPool.CheckCollisionsCircle(pos, 0.16f, _dwarfCombat.contactFilterEnemy);
            int length = collisionResult.Item1;
            Collider2D[] collisionArray = collisionResult.Item2;
            for (int j = 0; j < length; j++)
            {
                CombatDummy combatDummyComponent = collisionArray[j].GetComponent<CombatDummy>();
                if (combatDummyComponent == null) continue;

                DwarfCombat dwarfCombat = combatDummyComponent.GetAvailableDwarfCombat();
                if (dwarfCombat != null)
                {
                    // Hits go through DefendMelee rather than ReceiveDamage, so they are handled
                    // as melee hits.
                    dwarfCombat.DefendMelee(areaHitEffects);
                }
            }
            ColliderArrayPool.Return(collisionArray);

            yield return new WaitForSeconds(0.1f);
        }
    }

    /// <summary>
    /// Throws a skull at a fixed 70 degree angle with the given force and hands it the container.
    /// _skullPrefab is loaded only for the player side with a positive skull chance.
    /// </summary>
    public void SummonSkull(DamageAndEffectContainer attackEffects, float forceScale)
    {
        float throwAngle = 70.0f;
        Vector3 vector = new Vector3(0, 0, 1);

        Quaternion skullQuaternion = Quaternion.AngleAxis(throwAngle, vector);

        GameObject skullBall = UnityEngine.Object.Instantiate(_skullPrefab, _dwarfCombat.transform.position, skullQuaternion);

        Vector2 force;
        // With forceScale 1 the impulse is about (0.342, 0.940); unlike the flask and berry, no
        // direction or random factor is applied.
        force.x = forceScale * Mathf.Cos(throwAngle * Mathf.Deg2Rad);
        force.y = forceScale * Mathf.Sin(throwAngle * Mathf.Deg2Rad);
        skullBall.GetComponent<Rigidbody2D>().AddForce(force, ForceMode2D.Impulse);

        SkullBehaviour skullBehaviour = skullBall.GetComponent<SkullBehaviour>();
        skullBehaviour.Initialize(attackEffects);
    }

    /// <summary>
    /// Throws a healing berry at the given angle and force and sets its heal amount; needs
    /// _rimuBerry from the constructor.
    /// </summary>
    public void ShootRimu(float throwAngle, float forceScale, float healAmount)
    {
        GameObject rimuBerry = UnityEngine.Object.Instantiate(_rimuBerry, _dwarfCombat.transform.position, Quaternion.identity);
        Vector2 force;
        force.x = _direction * forceScale * Mathf.Cos(throwAngle * Mathf.Deg2Rad);
        force.y = forceScale * Mathf.Sin(throwAngle * Mathf.Deg2Rad);

        if (_direction < 0)
        {
            // Enemy berries are moved to the HealEnemy layer so their collisions use the enemy
            // heal layer.
            rimuBerry.layer = LayerMask.NameToLayer("HealEnemy");
        }

        RimuBerryBehaviour rimuBehaviour = rimuBerry.GetComponent<RimuBerryBehaviour>();
        // Origin and heal amount are set before the impulse is applied.
        rimuBehaviour.combatOrigin = _dwarfCombat;
        rimuBehaviour.InitRimuBerry(healAmount);
        rimuBerry.GetComponent<Rigidbody2D>().AddForce(force, ForceMode2D.Impulse);
    }
}

/*
 * Keeps reusable pools of raven, arrow and frostbolt projectiles, special effects and popups, so
 * callers can fetch an inactive instance instead of instantiating a new one each time. Awake sets
 * the singleton, loads the prefabs from Resources, reads the effect-detail setting and builds a
 * clip-name lookup from the special-effect prefab's animator, and every getter depends on that
 * having run. Each getter scans its list for an object that is not active in the hierarchy,
 * reactivates it and returns it. If none is free, it builds one through the matching CreateNew
 * method and appends it, so pools only grow. An object becomes reusable again once something
 * deactivates it, and player and enemy objects sit in separate lists because enemy instances are
 * set up differently when created.
 */
using System.Collections.Generic;
using UnityEngine;

public class ObjectPoolingManager : MonoBehaviour
{
    /// <summary>
    /// Each value picks an animation phase and optional fade, movement, alpha or start settings in
    /// CreateNewSpecialEffectInstance, and also serves as the key of the effect pools; None has no
    /// case there, so it keeps the defaults and an empty phase.
    /// </summary>
    public enum SpecialEffect
    {
        None,
        Execute,
        Harvest,
        Lightning,
        Smite,
        HolyCharge,
        HolyHeal,
        VoidSlash,
        TrollSpear,
        TrollSword,
        CrusadeHammer,
        Scythe,
        DragonBite,
        Meteor,
        IceSpike,
        Eruption,
        Pyromaniac,
        Nightmare,
        HolyExplosion,
        DarkExplosion,
        BloodExplosion,
        BuffManaRegen,
        Drunk,
        Shield,
        Drain,
        IcePillar,
        Inspire,
        BuffAttackUp,
        PoisonExplosion,
        BuffDefenseUp,
        LastPrayer,
        Doom,
        BuffResistUp,
        BuffRegeneration,
        ManaBurst,
        Retaliation,
        Silenced,
        NightfallDown,
        NightfallUp,
        CommandCharge,
        BannerHeal,
        PoisonConsume,
        SpiderFang,
        SpiderWeb,
        Pinned,
        SlashUp,
        SlashDown,
        Bloodseeker,
        Shatter,
        HitAxe,
        HitDualWielded,
        HitHammer,
        HitPunch,
        HitStab,
        HitSword,
        HitTwinblade,
        HealingRain,
        CrownOfThorns,
        PunchEffect,
        Earthquake,
        FrostSpire,
        Explosion,
        DwarfSpawn,
        FireCleanse,
        IceExplosion
    }

    /// <summary>
    /// Set by the first Awake to run; any later manager destroys its own GameObject, so this keeps
    /// pointing at the first.
    /// </summary>
    public static ObjectPoolingManager Instance;

    //Objects
    public Transform groundTileTransform;
    /// <summary>
    /// One prefab serves every special effect, and the animation phase passed to
    /// SpecialEffectBehavior.Init decides which one it shows; InitClipLookup reads its Animator
    /// during Awake, so it must be assigned in the scene.
    /// </summary>
    public GameObject specialEffectPrefab;
    /// <summary>
    /// Filled in Awake through Resources.Load with an "as GameObject" cast, which leaves a field
    /// null if the asset is missing or is not a GameObject.
    /// </summary>
    private GameObject _raven;
    private GameObject _frostbolt;
    private GameObject _arrow;
    private GameObject _popupNumber;
    private GameObject _popupText;

    //Pooled objects
    private readonly Dictionary<SpecialEffect, List<GameObject>> pooledSpecialEffectsPlayer = new();
    /// <summary>
    /// The player and enemy effect maps each give every effect kind its own list, created on the
    /// first request for that kind.
    /// </summary>
    private readonly Dictionary<SpecialEffect, List<GameObject>> pooledSpecialEffectsEnemy = new();
    /// <summary>
    /// Projectile lists per side never shrink; the two arrow lists also set the lifetime returned
    /// by getArrowDestroyDelay.
    /// </summary>
    private readonly List<GameObject> pooledRavensPlayer = new();
    private readonly List<GameObject> pooledRavensEnemy = new();
    private readonly List<GameObject> pooledArrowsPlayer = new();
    private readonly List<GameObject> pooledArrowsEnemy = new();
    private readonly List<GameObject> pooledFrostboltsPlayer = new();
    private readonly List<GameObject> pooledFrostboltsEnemy = new();
    /// <summary>
    /// Popups have no side, so each kind uses a single list.
    /// </summary>
    private readonly List<GameObject> _pooledPopupNumber = new();
    private readonly List<GameObject> _pooledPopupText = new();

    //Variables
    string _specialEffectSetting = "high";
    /// <summary>
    /// Only the exact setting "low" turns this off, and GetPooledSpecialEffect then returns null
    /// instead of an effect.
    /// </summary>
    bool _showEffects = true;

    //Lookups
    private static Dictionary<string, AnimationClip> _clipLookup;
    /// <summary>
    /// Maps each effect kind to its clip length and is written on every creation. Player and enemy
    /// share it, and the reuse path in GetPooledSpecialEffect reads it when no duration is given.
    /// </summary>
    private readonly Dictionary<SpecialEffect, float> _effectClipLengths = new();

    //Methods
    private void Awake()
    {
        // A duplicate returns here before touching Instance or loading anything, so only the first
        // manager's state is ever built.
        if (Instance != null)
        {
            Destroy(this.gameObject);
            return;
        }

        Instance = this;

        _raven = Resources.Load("Combat/Prefabs/Raven") as GameObject;
        _frostbolt = Resources.Load("Combat/Prefabs/Frostbolt") as GameObject;
        _arrow = Resources.Load("Combat/Prefabs/Arrow") as GameObject;
        _popupNumber = Resources.Load("Prefabs/NumberPopupLeft") as GameObject;
        _popupText = Resources.Load("Prefabs/TextPopup") as GameObject;
        
        // Requires SaveDataManager.Instance to be set before this Awake runs.
        _specialEffectSetting = SaveDataManager.Instance.playerSettings.effectDetails;
        if (_specialEffectSetting == "low")
        {
            _showEffects = false;
        }

        // Must run before any GetClipLength call, because that static method reads the map built
        // here.
        InitClipLookup();
    }

    /// <summary>
    /// Builds a map from clip name to clip using the prefab's animator controller. A repeated name
    /// keeps the first clip, since Dictionary.Add would throw on a duplicate key.
    /// </summary>
    void InitClipLookup()
    {
        _clipLookup = new Dictionary<string, AnimationClip>();

        var animator = specialEffectPrefab.GetComponent<Animator>();
        foreach (var clip in animator.runtimeAnimatorController.animationClips)
        {
            if (!_clipLookup.ContainsKey(clip.name))
            {
                _clipLookup.Add(clip.name, clip);
            }
        }
    }

    /// <summary>
    /// Returns the clip length in seconds, or 0 when no clip has that name; the result becomes
    /// aliveTime when an effect is requested with no duration.
    /// </summary>
    public static float GetClipLength(string clipName)
    {
        if (_clipLookup.TryGetValue(clipName, out var clip))
        {
            return clip.length;
        }

        return 0f;
    }

    /// <summary>
    /// Shortens arrow lifetime as the combined pool size grows, counting active and inactive arrows
    /// of both sides. For example, 150 player plus 80 enemy arrows gives 230, which returns 2.
    /// Because the tests are strict, exactly 500 gives 2, 200 gives 4 and 100 gives 6. Since pools
    /// never shrink, a reduced delay never rises again.
    /// </summary>
    public float getArrowDestroyDelay()
    {
        var count = pooledArrowsPlayer.Count + pooledArrowsEnemy.Count;
        if (count > 500)
        {
            return 1f;
        }
        else if (count > 200)
        {
            return 2f;
        }
        else if (count > 100)
        {
            return 4f;
        }
        else
        {
            return 6f;
        }
    }

    /// <summary>
    /// The linear scan takes the first instance that is not active in the hierarchy. That also
    /// matches an object whose own flag is on but whose parent is off.
    /// </summary>
    public GameObject GetPooledRaven(bool isPlayer)
    {
        var pooledRavens = isPlayer ? pooledRavensPlayer : pooledRavensEnemy;
        for (int i = 0; i < pooledRavens.Count; i++)
        {
            if (!pooledRavens[i].activeInHierarchy)
            {
                pooledRavens[i].SetActive(true);
                return pooledRavens[i];
            }
        }
        // The new instance is appended to its side's list, so it can be handed out again once it
        // is deactivated.
        var obj = CreateNewRavenInstance(isPlayer);
        if (isPlayer)
        {
            pooledRavensPlayer.Add(obj);
        }
        else
        {
            pooledRavensEnemy.Add(obj);
        }
        return obj;
    }

    /// <summary>
    /// Enemy ravens move to the ArrowEnemy layer and are mirrored before Init runs, while player
    /// ravens keep the prefab's layer and facing. An object made by calling this method directly is
    /// not added to any pool.
    /// </summary>
    public GameObject CreateNewRavenInstance(bool isPlayer)
    {
        var obj = Instantiate(_raven);
        if (!isPlayer)
        {
            obj.layer = LayerMask.NameToLayer("ArrowEnemy");
            obj.GetComponent<SpriteRenderer>().flipX = true;
        }
        obj.GetComponent<RavenProjectileBehaviour>().Init();
        return obj;
    }

    /// <summary>
    /// Side setup happens only at creation, and the two lists are kept apart, so a reused arrow
    /// always keeps the side it was built for.
    /// </summary>
    public GameObject GetPooledArrow(bool isPlayer)
    {
        var pooledArrows = isPlayer ? pooledArrowsPlayer : pooledArrowsEnemy;
        for (int i = 0; i < pooledArrows.Count; i++)
        {
            if (!pooledArrows[i].activeInHierarchy)
            {
                pooledArrows[i].SetActive(true);
                return pooledArrows[i];
            }
        }
        var obj = CreateNewArrowInstance(isPlayer);
        if (isPlayer)
        {
            pooledArrowsPlayer.Add(obj);
        }
        else
        {
            pooledArrowsEnemy.Add(obj);
        }
        return obj;
    }

    /// <summary>
    /// Side handling is left to ArrowBehaviour.Init, which receives groundTileTransform as it is at
    /// creation; reused arrows keep what they were given then.
    /// </summary>
    public GameObject CreateNewArrowInstance(bool isPlayer)
    {
        var obj = Instantiate(_arrow);
        obj.GetComponent<ArrowBehaviour>().Init(isPlayer, groundTileTransform);
        
        return obj;
    }

    /// <summary>
    /// Follows the same scan-then-create pattern as the raven and arrow pools.
    /// </summary>
    public GameObject GetPooledFrostbolt(bool isPlayer)
    {
        var pooledFrostbolts = isPlayer ? pooledFrostboltsPlayer : pooledFrostboltsEnemy;
        for (int i = 0; i < pooledFrostbolts.Count; i++)
        {
            if (!pooledFrostbolts[i].activeInHierarchy)
            {
                pooledFrostbolts[i].SetActive(true);
                return pooledFrostbolts[i];
            }
        }
        var obj = CreateNewFrostboltInstance(isPlayer);
        if (isPlayer)
        {
            pooledFrostboltsPlayer.Add(obj);
        }
        else
        {
            pooledFrostboltsEnemy.Add(obj);
        }
        return obj;
    }

    /// <summary>
    /// Sets up enemy frostbolts the same way as enemy ravens: ArrowEnemy layer and mirrored, all
    /// before Init.
    /// </summary>
    public GameObject CreateNewFrostboltInstance(bool isPlayer)
    {
        var obj = Instantiate(_frostbolt);
        if (!isPlayer)
        {
            obj.layer = LayerMask.NameToLayer("ArrowEnemy");
            obj.GetComponent<SpriteRenderer>().flipX = true;
        }
        obj.GetComponent<FrostboltBehaviour>().Init();
        return obj;
    }

    /// <summary>
    /// Only aliveTime is reset on reuse, while fade, movement, alpha and flip stay as they were set
    /// at creation. For example, a duration of 2.5 gives an aliveTime of 2.5, and a duration of 0
    /// gives the cached clip length for that kind.
    /// </summary>
    public GameObject GetPooledSpecialEffect(SpecialEffect specialEffect, bool isPlayer, float duration = 0f)
    {
        // The check comes before any pool work, so at low detail no list is created and nothing is
        // instantiated.
        if (!_showEffects)
        {
            return null;
        }
        
        Dictionary<SpecialEffect, List<GameObject>> pool = isPlayer ? pooledSpecialEffectsPlayer : pooledSpecialEffectsEnemy;

        // Creates the list for this kind on first use, so the indexing below and the Add after
        // creation always find a key.
        if (!pool.ContainsKey(specialEffect))
        {
            pool.Add(specialEffect, new List<GameObject>());
        }

        for (int i = 0; i < pool[specialEffect].Count; i++)
        {
            if (!pool[specialEffect][i].activeInHierarchy)
            {
                // A positive duration overrides aliveTime on reuse. A duration of 0 or less resets
                // it to the clip length of the effect.
                if (duration > 0)
                {
                    pool[specialEffect][i].GetComponent<SpecialEffectBehavior>().aliveTime = duration;
                }
                else
                {
                    // This key is present because the pooled instance came from
                    // CreateNewSpecialEffectInstance, which writes the length for its kind.
                    pool[specialEffect][i].GetComponent<SpecialEffectBehavior>().aliveTime = _effectClipLengths[specialEffect];
                }
                pool[specialEffect][i].SetActive(true);
                return pool[specialEffect][i];
            }
        }

        // Passing the duration through makes a new instance follow the same aliveTime rule as a
        // reused one.
        var createdEffect = CreateNewSpecialEffectInstance(specialEffect, isPlayer, duration);
        if (isPlayer)
        {
            // This is the same list that pool selected above, reached again through the side's own
            // map.
            pooledSpecialEffectsPlayer[specialEffect].Add(createdEffect);
        }
        else
        {
            pooledSpecialEffectsEnemy[specialEffect].Add(createdEffect);
        }

        return createdEffect;

    }

    /// <summary>
    /// Instantiates the shared effect prefab and uses the switch to set the phase name plus any
    /// overrides; the default is no fade and no movement. Movement is written for the player side,
    /// and enemy instances get x negated and the sprite mirrored at the end. For example, an enemy
    /// VoidSlash ends with movement (-6, 0) and a fadeTime of 0.75, while Nightmare's upward y of 1
    /// is left unchanged on both sides.
    /// </summary>
    public GameObject CreateNewSpecialEffectInstance(SpecialEffect specialEffect, bool isPlayer, float duration = 0)
    {
        var obj = Instantiate(specialEffectPrefab);
        SpecialEffectBehavior se = obj.GetComponent<SpecialEffectBehavior>();
        // Stays empty for None, the only value with no case.
        string phase = "";

        //Default values
        float fadeTime = 0;
        Vector2 movement = Vector2.zero;

        switch (specialEffect)
        {
            case SpecialEffect.TrollSword:
                phase = "troll_sword_effect";
                movement.x = 2.0f;
                break;
            case SpecialEffect.TrollSpear:
                phase = "troll_spear_effect";
                movement.x = 2.0f;
                break;
            case SpecialEffect.Harvest:
                phase = "harvest_effect";
                movement.x = 2.0f;
                break;
            case SpecialEffect.VoidSlash:
                phase = "void_slash";
                movement.x = 6f;
                fadeTime = 0.75f;
                break;
            case SpecialEffect.SlashUp:
                phase = "slash_effect_up";
                break;
            case SpecialEffect.SlashDown:
                phase = "slash_effect_down";
                break;
            case SpecialEffect.NightfallDown:
                phase = "nightfall_effect";
                break;
            case SpecialEffect.NightfallUp:
                phase = "nightfall_effect_up";
                break;
            case SpecialEffect.PoisonConsume:
                phase = "poison_consume";
                break;
            case SpecialEffect.SpiderFang:
                phase = "spider_fang";
                break;
            case SpecialEffect.SpiderWeb:
                phase = "spider_web";
                break;
            case SpecialEffect.Execute:
                phase = "execute";
                fadeTime = 1f;
                break;
            case SpecialEffect.Bloodseeker:
                phase = "bloodseeker";
                break;
            case SpecialEffect.Shatter:
                phase = "shatter";
                break;
            case SpecialEffect.Earthquake:
                phase = "earthquake_effect";
                break;
            case SpecialEffect.FrostSpire:
                phase = "ice_frost_spire";
                break;
            case SpecialEffect.Explosion:
                phase = "arrow_explosion_effect";
                break;
            case SpecialEffect.FireCleanse:
                phase = "fire_cleanse_effect";
                break;
            case SpecialEffect.DwarfSpawn:
                phase = "dwarf_spawn_effect";
                break;
            case SpecialEffect.HitAxe:
                phase = "hit_axe";
                break;
            case SpecialEffect.HitDualWielded:
                phase = "hit_dual_wielded";
                break;
            case SpecialEffect.HitHammer:
                phase = "hit_hammer";
                break;
            case SpecialEffect.HitPunch:
                phase = "hit_punch";
                break;
            case SpecialEffect.PunchEffect:
                phase = "punch_effect";
                break;
            case SpecialEffect.HitStab:
                phase = "hit_stab";
                break;
            case SpecialEffect.HitSword:
                phase = "hit_sword";
                break;
            case SpecialEffect.HitTwinblade:
                phase = "hit_twinblade";
                break;
            case SpecialEffect.Lightning:
                phase = "lightning";
                break;
            case SpecialEffect.Smite:
                phase = "holy_smite";
                break;
            case SpecialEffect.HolyCharge:
                phase = "holy_charge";
                se.SetAlpha(0.75f);
                break;
            case SpecialEffect.HolyHeal:
                phase = "holy_heal";
                fadeTime = 1.5f;
                break;
            case SpecialEffect.BannerHeal:
                phase = "banner_heal_effect";
                break;
            case SpecialEffect.CommandCharge:
                phase = "command_charge_effect";
                break;
            case SpecialEffect.Scythe:
                phase = "scythe_effect";
                movement.x = 0.25f;
                break;
            case SpecialEffect.CrusadeHammer:
                phase = "hammer_crusade_effect";
                break;
            case SpecialEffect.Doom:
                phase = "doom";
                break;
            case SpecialEffect.DragonBite:
                phase = "dragon_bite_effect";
                break;
            case SpecialEffect.Meteor:
                phase = "meteor";
                break;
            case SpecialEffect.IceSpike:
                phase = "ice_spike";
                fadeTime = 1.5f;
                break;
            case SpecialEffect.Eruption:
                phase = "eruption";
                break;
            case SpecialEffect.Pyromaniac:
                phase = "pyromaniac";
                se.fadeFromColor = Color.red;
                se.fadeFromColorTime = 0.8f;
                se.SetAlpha(0.9f);
                break;
            case SpecialEffect.Nightmare:
                phase = "nightmare";
                fadeTime = 1.5f;
                movement.y = 1f;
                break;
            case SpecialEffect.HolyExplosion:
                phase = "holy_explosion";
                se.SetAlpha(0.75f);
                break;
            case SpecialEffect.Retaliation:
                phase = "effect_retaliation";
                break;
            case SpecialEffect.DarkExplosion:
                phase = "dark_explosion";
                se.SetAlpha(0.75f);
                break;
            case SpecialEffect.BloodExplosion:
                phase = "blood_explosion";
                break;
            case SpecialEffect.CrownOfThorns:
                phase = "thorns_effect";
                break;
            case SpecialEffect.PoisonExplosion:
                phase = "poison_explosion";
                break;
            case SpecialEffect.IceExplosion:
                phase = "explosion_ice";
                break;
            case SpecialEffect.ManaBurst:
                phase = "mana_burst";
                fadeTime = 1.5f;
                break;
            case SpecialEffect.Inspire:
                phase = "inspire";
                break;
            case SpecialEffect.BuffManaRegen:
                phase = "buff_mana_regen";
                break;
            case SpecialEffect.BuffAttackUp:
                phase = "buff_attack_up";
                break;
            case SpecialEffect.BuffResistUp:
                phase = "buff_resist_up";
                break;
            case SpecialEffect.BuffRegeneration:
                phase = "buff_regeneration";
                break;
            case SpecialEffect.BuffDefenseUp:
                phase = "buff_defense_up";
                break;
            case SpecialEffect.Drunk:
                phase = "drunk";
                // Each new instance gets a random start value from 0 to 1; a reused instance keeps
                // the value it got here.
                se.startFrame = Random.Range(0f, 1f);
                break;
            case SpecialEffect.Shield:
                phase = "shield";
                se.startFrame = Random.Range(0f, 1f);
                break;
            case SpecialEffect.HealingRain:
                phase = "healing_rain";
                se.startFrame = Random.Range(0f, 1f);
                break;
            case SpecialEffect.Drain:
                phase = "drain";
                se.startFrame = Random.Range(0f, 1f);
                break;
            case SpecialEffect.Silenced:
                phase = "silenced_effect";
                break;
            case SpecialEffect.Pinned:
                phase = "pinned";
                break;
            case SpecialEffect.IcePillar:
                phase = "ice_pillar";
                break;
            case SpecialEffect.LastPrayer:
                phase = "last_prayer";
                fadeTime = 1.2f;
                break;
        }

        se.fadeTime = fadeTime;
        se.movement = movement;

        // The length is recomputed and overwritten on every creation; since each kind always maps
        // to the same phase, the stored value does not change.
        _effectClipLengths[specialEffect] = GetClipLength(phase);

        if (duration > 0)
        {
            se.aliveTime = duration;
        }
        else
        {
            se.aliveTime = _effectClipLengths[specialEffect];
        }
       
        // Init runs after every field above has been set on the component.
        se.Init(phase);

        // The enemy reversal happens after Init, directly on the se.movement field.
        if (!isPlayer)
        {
            se.movement.x *= -1f;
            obj.GetComponent<SpriteRenderer>().flipX = true;
        }

        return obj;
    }

    /// <summary>
    /// Popups get no side setup or Init, so a reused one comes back as it was left, and the caller
    /// fills in its content.
    /// </summary>
    public GameObject GetPooledPopupNumber()
    {
        for (int i = 0; i < _pooledPopupNumber.Count; i++)
        {
            if (!_pooledPopupNumber[i].activeInHierarchy)
            {
                _pooledPopupNumber[i].SetActive(true);
                return _pooledPopupNumber[i];
            }
        }
        var obj = Instantiate(_popupNumber);
        _pooledPopupNumber.Add(obj);
        return obj;
    }

    public GameObject GetPooledPopupText()
    {
        for (int i = 0; i < _pooledPopupText.Count; i++)
        {
            if (!_pooledPopupText[i].activeInHierarchy)
            {
                _pooledPopupText[i].SetActive(true);
                return _pooledPopupText[i];
            }
        }
        var obj = Instantiate(_popupText);
        _pooledPopupText.Add(obj);
        return obj;
    }
}

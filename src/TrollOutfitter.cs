/*
 * Builds a troll's appearance from dwarf data, using the same animator-role setup as a dwarf.
 * CreateTrollFromData fills the role lookup first, because every GetAnimator and GetRenderer call
 * below depends on it. It then enables the hit and heal animators and disables the status-effect
 * ones. Next it loads body, hair, hand and equipment animations at one shared random phase. It
 * collects the renderers that should flash on damage, dropping any role that has none. Death,
 * Freeze and SetRendererColor are narrowed to this rig: hide everything, stop the body, and tint
 * body, offhand and mainhand.
 */
using System.Collections.Generic;
using UnityEngine;
using DG.Tweening;
using Common;


public class TrollOutfitter : DwarfOutfitter
{
    public void CreateTrollFromData(Dwarf dwarfData)
    {
        _dwarfData = dwarfData;

        _mpb = new MaterialPropertyBlock();
        var animators = GetComponentsInChildren<Animator>();
        originalMaterial = GetComponentInChildren<SpriteRenderer>().material;

        poisonEffectPS.GetComponent<ParticleSystemRenderer>().sortingLayerID = SortingLayer.NameToID("Char " + _drawingLayer.ToString());

        // All parts share this random normalized time, so they stay in step with each other while
        // differing from other trolls.
        var dwarfTime = Random.Range(0f, 1f);

        animatorLookup = new Dictionary<AnimatorRole, AnimatorPair>();
        foreach (var pair in animatorPairs)
        {
            // Only the first pair for each role is kept, and later duplicates are ignored.
            if (!animatorLookup.ContainsKey(pair.role))
                animatorLookup.Add(pair.role, pair);
        }

        _hitAnimator = GetAnimator(AnimatorRole.HitEffect);
        _hitAnimator.enabled = true;

        _healEffectAnimator = GetAnimator(AnimatorRole.HealEffect);
        _healEffectAnimator.enabled = true;

        _chargeAnimator = GetAnimator(AnimatorRole.ChargeEffect);
        _chargeAnimator.enabled = false;

        _burnAnimator = GetAnimator(AnimatorRole.BurnEffect);
        _burnAnimator.enabled = false;

        _freezeAnimator = GetAnimator(AnimatorRole.FreezeEffect);
        _freezeAnimator.enabled = false;

        _shockAnimator = GetAnimator(AnimatorRole.ShockEffect);
        _shockAnimator.enabled = false;

        _bodyAnimator = GetAnimator(AnimatorRole.Body);        
        // Body, hair and hand animators take clip names derived from the data. Helmet, shoulders
        // and both weapons are driven by the matching entries in items.
        CheckAnimatorBodyParts(_bodyAnimator, dwarfData.GetBodyName(), dwarfTime);
        CheckAnimatorBodyParts(GetAnimator(AnimatorRole.Hair), dwarfData.GetHairAnimatorName(), dwarfTime);
        CheckAnimatorBodyParts(GetAnimator(AnimatorRole.Hand), dwarfData.GetMainhandName(), dwarfTime);

        CheckAnimatorItems(GetAnimator(AnimatorRole.Helmet), dwarfData.items["Helmet"], dwarfTime);
        CheckAnimatorItems(GetAnimator(AnimatorRole.Shoulders), dwarfData.items["Shoulders"], dwarfTime);
        // The mainhand weapon animator is kept in a field, in addition to being set up like the
        // other items.
        _weaponAnimator = GetAnimator(AnimatorRole.WeaponMainhand);
        CheckAnimatorItems(_weaponAnimator, dwarfData.items["WeaponMainhand"], dwarfTime);
        CheckAnimatorItems(GetAnimator(AnimatorRole.WeaponOffhand), dwarfData.items["WeaponOffhand"], dwarfTime);
                
        // Setup renderer for coloring purposes (flashes when damaged)
        _rendererBody = GetRenderer(AnimatorRole.Body);
        _rendererMainHand = GetRenderer(AnimatorRole.Hand);
        _rendererOffhand = GetRenderer(AnimatorRole.Offhand);

        _flashRenderers.Add(_rendererBody);
        _flashRenderers.Add(_rendererMainHand);
        _flashRenderers.Add(_rendererOffhand);
        _flashRenderers.Add(GetRenderer(AnimatorRole.Helmet));
        _flashRenderers.Add(GetRenderer(AnimatorRole.Shoulders));
        _flashRenderers.Add(GetRenderer(AnimatorRole.WeaponMainhand));
        _flashRenderers.Add(GetRenderer(AnimatorRole.WeaponOffhand));
        // Eight roles are added here, including Shield, which has no animator set up above.
        _flashRenderers.Add(GetRenderer(AnimatorRole.Shield));

        // The loop walks backwards so that RemoveAt does not shift entries that have not yet been
        // checked. Roles with no renderer are removed, so the list holds only real renderers.
        for (int i = _flashRenderers.Count - 1; i >= 0; i--)
        {
            if (_flashRenderers[i] == null)
            {
                _flashRenderers.RemoveAt(i);
            }
        }

        foreach (var item in animatorPairs)
        {
            item.spriteRenderer.sortingLayerID = SortingLayer.NameToID("Char " + _drawingLayer.ToString());
            // A sprite is shown only while its animator is enabled, so disabled effect animators
            // start hidden.
            item.spriteRenderer.enabled = item.animator.enabled;
        }
    }

    public override void Death()
    {
        // Every child animator and sprite renderer is turned off, leaving the troll still and
        // invisible.
        var animators = GetComponentsInChildren<Animator>();

        foreach (var item in animators)
        {
            item.enabled = false;
        }

        var spriteRenderers = GetComponentsInChildren<SpriteRenderer>();

        foreach (var item in spriteRenderers)
        {
            item.enabled = false;
        }
    }

    public override void Freeze(bool isFrozen)
    {
        // Only the body animator stops while frozen.
        _bodyAnimator.enabled = !isFrozen;
    }

    public override void SetRendererColor(Color color)
    {
        // Only these three cached renderers are tinted here. The helmet, shoulders, weapons and
        // shield renderers in _flashRenderers are not.
        _rendererBody.color = color;
        _rendererOffhand.color = color;
        _rendererMainHand.color = color;
    }
}

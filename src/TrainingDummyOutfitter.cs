/*
 * Sets up a training dummy with the dwarf outfitting machinery, using a fixed body animation and
 * an optional helmet. CreateDummyFromData stores the data and builds the role-to-animator lookup
 * before any GetAnimator call. It then enables the hit and heal animators, disables the
 * status-effect animators, and starts the body at a random phase. Finally it matches each sprite
 * renderer's visibility to its animator. The overrides reduce death to hiding everything, colour
 * flashes to the body only, and freezing to stopping the body animation.
 */
using System.Collections.Generic;
using UnityEngine;

public class TrainingDummyOutfitter : DwarfOutfitter
{
    public void CreateDummyFromData(Dwarf dwarfData)
    {
        _dwarfData = dwarfData;

        _mpb = new MaterialPropertyBlock();
        originalMaterial = GetComponentInChildren<SpriteRenderer>().material;

        poisonEffectPS.GetComponent<ParticleSystemRenderer>().sortingLayerID = SortingLayer.NameToID("Char " + _drawingLayer.ToString());

        // A random normalized start time between 0 and 1 puts dummies out of step with each other
        // instead of animating in unison.
        var dwarfTime = Random.Range(0f, 1f);

        animatorLookup = new Dictionary<AnimatorRole, AnimatorPair>();
        foreach (var pair in animatorPairs)
        {
            // If several pairs share a role, only the first is kept, so GetAnimator always
            // resolves to that one.
            if (!animatorLookup.ContainsKey(pair.role))
                animatorLookup.Add(pair.role, pair);
            
        }
        
        _hitAnimator = GetAnimator(AnimatorRole.HitEffect);
        _hitAnimator.enabled = true;

        _healEffectAnimator = GetAnimator(AnimatorRole.HealEffect);
        _healEffectAnimator.enabled = true;

        _chargeAnimator = GetAnimator(AnimatorRole.ChargeEffect);
        // The charge, burn, freeze and shock animators start disabled, and the final loop hides
        // their sprites as well.
        _chargeAnimator.enabled = false;

        _burnAnimator = GetAnimator(AnimatorRole.BurnEffect);
        _burnAnimator.enabled = false;

        _freezeAnimator = GetAnimator(AnimatorRole.FreezeEffect);
        _freezeAnimator.enabled = false;

        _shockAnimator = GetAnimator(AnimatorRole.ShockEffect);
        _shockAnimator.enabled = false;

        _bodyAnimator = GetAnimator(AnimatorRole.Body);
        _bodyAnimator.Play("body_training_dummy", 0, dwarfTime);

        CheckAnimatorItems(GetAnimator(AnimatorRole.Helmet), dwarfData.items["Helmet"], dwarfTime);
        
        // Setup renderer for coloring purposes (flashes when damaged)
        _rendererBody = GetRenderer(AnimatorRole.Body);

        foreach (var item in animatorPairs)
        {
            item.spriteRenderer.sortingLayerID = SortingLayer.NameToID("Char " + _drawingLayer.ToString());
            // A sprite stays visible only while its animator is enabled. Every disabled effect
            // animator therefore starts invisible.
            item.spriteRenderer.enabled = item.animator.enabled;
        }
    }

    public override void Death()
    {
        // Every animator and sprite renderer under this object is disabled, which leaves the dummy
        // frozen and invisible.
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

    public override void SetRendererColor(Color color)
    {
        _rendererBody.color = color;
    }

    public override void Freeze(bool isFrozen)
    {
        // Freezing stops only the body animator. The other animators keep running.
        _bodyAnimator.enabled = !isFrozen;        
    }
}

/*
 * Builds a dragon enemy's layered sprite visuals on top of the dwarf outfitter's role-keyed
 * animator pairs. CreateDragonFromData must run first, because it builds the role lookup and
 * caches the body, head and wing animators that every other method here uses. The raid title from
 * MainManager decides whether the ice or storm clips play. Outline and flash exclude each other:
 * while the outline material is on, Flash does nothing. Death hides the head and wing objects and
 * turns off every child animator and sprite renderer, and Freeze leaves the dragon animating.
 */
using System.Collections.Generic;
using TMPro;
using UnityEngine;

public class DragonOutfitter : DwarfOutfitter
{
    public GameObject dragonHead;
    public GameObject dragonWing;
    [HideInInspector]
    public Animator dragonHeadAnimator;
    [HideInInspector]
    public Animator dragonWingAnimator;
    protected bool dragonOutlineActive;

    // Public method
    public void CreateDragonFromData(Dwarf dwarfData)
    {
        _dwarfData = dwarfData;

        // Instantiating a material gives this dragon its own copy, so the magenta outline colour
        // set next does not change the shared asset or other characters.
        ultimateOutlineMaterial = Instantiate(ultimateOutlineMaterial);
        ultimateOutlineMaterial.SetColor("_OutlineColor", Color.magenta);
        _mpb = new MaterialPropertyBlock();
        GetComponentsInChildren<Animator>();
        originalMaterial = GetComponentInChildren<SpriteRenderer>().material;

        // The sorting layer name is built from the drawing layer, for example the default 21 gives
        // "Char 21", so SetDrawingLayer has to be called before this method to take effect.
        poisonEffectPS.GetComponent<ParticleSystemRenderer>().sortingLayerID = SortingLayer.NameToID("Char " + _drawingLayer);
        // One value in [0, 1] is used as the normalized start time for body, head and wing, so the
        // three parts stay in step with each other but are offset from other instances.
        var random = Random.Range(0f, 1f);

        var title = MainManager.Instance.GetCurrentRaidTitle();

        // Create dictionary of animators by role:
        animatorLookup = new Dictionary<AnimatorRole, AnimatorPair>();
        // When a role appears more than once in animatorPairs, only the first entry is kept.
        foreach (var pair in animatorPairs)
        {
            // Safeguard in case you accidentally set duplicates in the Inspector
            if (!animatorLookup.ContainsKey(pair.role))
            {
                animatorLookup.Add(pair.role, pair);
            }
        }

        // GetAnimator returns null for a role with no pair, and the enabled assignments below
        // would then throw, so every effect role must be present in animatorPairs.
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
        // For any raid title other than DragonIce or DragonStorm, no clip is played and each
        // animator stays on its default state.
        if (title == RaidTitle.DragonIce)
        {
            _bodyAnimator.Play("dragon_body_ice", 0, random);
        }
        else if (title == RaidTitle.DragonStorm)
        {
            _bodyAnimator.Play("dragon_body_storm", 0, random);
        }

        // The dragon's head is held under the Helmet role and its wing under the Shoulders role.
        dragonHeadAnimator = GetAnimator(AnimatorRole.Helmet);
        if (title == RaidTitle.DragonIce)
        {
            dragonHeadAnimator.Play("dragon_head_ice", 0, random);
        }
        else if (title == RaidTitle.DragonStorm)
        {
            dragonHeadAnimator.Play("dragon_head_storm", 0, random);
        }

        dragonWingAnimator = GetAnimator(AnimatorRole.Shoulders);
        if (title == RaidTitle.DragonIce)
        {
            dragonWingAnimator.Play("dragon_wing_ice", 0, random);
        }
        else if (title == RaidTitle.DragonStorm)
        {
            dragonWingAnimator.Play("dragon_wing_storm", 0, random);
        }


        _rendererBody = GetRenderer(AnimatorRole.Body);

        _flashRenderers.Add(_rendererBody);
        _flashRenderers.Add(GetRenderer(AnimatorRole.Helmet));
        _flashRenderers.Add(GetRenderer(AnimatorRole.Shoulders));
        // Walking the list backwards lets RemoveAt drop missing renderers without skipping the
        // element that shifts into the removed slot.
        for (int i = _flashRenderers.Count - 1; i >= 0; i--)
        {
            if (_flashRenderers[i] == null)
            {
                _flashRenderers.RemoveAt(i);
            }
        }

        foreach (var pair in animatorPairs)
        {
            pair.spriteRenderer.sortingLayerID = SortingLayer.NameToID("Char " + _drawingLayer);
            // A sprite is shown only if its animator is enabled, so the charge, burn, freeze and
            // shock effects start hidden.
            pair.spriteRenderer.enabled = pair.animator.enabled;
        }
    }

    public override void SetRendererColor(Color color)
    {
        var bodyRenderer = GetRenderer(AnimatorRole.Body);
        var helmetRenderer = GetRenderer(AnimatorRole.Helmet);
        var shouldersRenderer = GetRenderer(AnimatorRole.Shoulders);
        bodyRenderer.color = color;
        helmetRenderer.color = color;
        shouldersRenderer.color = color;

    }

    public void ActivateOutline()
    {
        dragonOutlineActive = true;
        _bodyAnimator.GetComponent<Renderer>().material = ultimateOutlineMaterial;
        dragonHeadAnimator.GetComponent<Renderer>().material = ultimateOutlineMaterial;
        dragonWingAnimator.GetComponent<Renderer>().material = ultimateOutlineMaterial;
    }

    public void DeactivateOutline()
    {
        dragonOutlineActive = false;
        _bodyAnimator.GetComponent<Renderer>().material = originalMaterial;
        dragonHeadAnimator.GetComponent<Renderer>().material = originalMaterial;
        dragonWingAnimator.GetComponent<Renderer>().material = originalMaterial;
    }

    public override void Flash(Color color)
    {
        // Flash requests are ignored entirely while the outline is active, so the flash tint never
        // lands on the outline material.
        if (dragonOutlineActive)
        {
            return;
        }

        // Stopping the running flash before starting a new one restarts the full duration, and the
        // new routine clears the property blocks when it ends.
        if (_flashRoutine != null)
        {
            StopCoroutine(_flashRoutine);
        }
        _flashRoutine = StartCoroutine(FlashRoutine(color));
    }

    public override void Death()
    {
        // The base Death is not called, so the Orc shiny handling and the restart coroutine stop
        // are skipped; CreateDragonFromData never starts that coroutine.
        dragonHead.SetActive(false);
        dragonWing.SetActive(false);

        // Disable all animators
        var animators = GetComponentsInChildren<Animator>();
        foreach (var animator in animators)
        {
            animator.enabled = false;
        }

        // Disable all renderers
        var renderers = GetComponentsInChildren<SpriteRenderer>();
        foreach (var renderer in renderers)
        {
            renderer.enabled = false;
        }
    }

    /// <summary>
    /// This empty override keeps the base Freeze from touching body and face animators, so freezing
    /// leaves the dragon animating.
    /// </summary>
    public override void Freeze(bool isFrozen)
    {
    }
}

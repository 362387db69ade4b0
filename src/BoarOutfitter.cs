/*
 * Builds a boar's visuals from its Dwarf data. It caches the sprite material, places the poison
 * effect and all paired sprite renderers on the "Char" sorting layer of its drawing layer, equips
 * two artifacts and builds a role-to-animator lookup. Hit and heal animators start enabled, burn,
 * freeze and shock start disabled, and each renderer's visibility then follows its animator.
 * Tinting and freezing act only on the body.
 */
using System.Collections.Generic;
using UnityEngine;

public class BoarOutfitter : DwarfOutfitter
{
    public void CreateBoarFromData(Dwarf dwarfData)
    {
        _dwarfData = dwarfData;
        _mpb = new MaterialPropertyBlock();

        var animators = GetComponentsInChildren<Animator>();
        var spriteRenderer = GetComponentInChildren<SpriteRenderer>();
        originalMaterial = spriteRenderer.material;

        poisonEffectPS.GetComponent<ParticleSystemRenderer>().sortingLayerID = SortingLayer.NameToID("Char " + _drawingLayer);

        ArtifactController ac = GetComponentInChildren<ArtifactController>();
        // The items dictionary must contain the "Artifact1" and "Artifact2" keys, or the indexer
        // throws KeyNotFoundException.
        ac.SetArtifact1(dwarfData.items["Artifact1"]);
        ac.SetArtifact2(dwarfData.items["Artifact2"]);

        float startTime = UnityEngine.Random.Range(0, 1f);
        string boarColor = "";

        // Build animatorLookup
        animatorLookup = new Dictionary<AnimatorRole, AnimatorPair>();
        // Only the first pair listed for each role is kept; later duplicates are ignored.
        foreach (var apair in animatorPairs)
        {
            if (!animatorLookup.ContainsKey(apair.role))
            {
                animatorLookup.Add(apair.role, apair);
            }
        }
            

        _hitAnimator = GetAnimator(AnimatorRole.HitEffect);
        _hitAnimator.enabled = true;

        _healEffectAnimator = GetAnimator(AnimatorRole.HealEffect);
        _healEffectAnimator.enabled = true;

        _burnAnimator = GetAnimator(AnimatorRole.BurnEffect);
        _burnAnimator.enabled = false;

        _freezeAnimator = GetAnimator(AnimatorRole.FreezeEffect);
        _freezeAnimator.enabled = false;

        _shockAnimator = GetAnimator(AnimatorRole.ShockEffect);
        _shockAnimator.enabled = false;

        _bodyAnimator = GetAnimator(AnimatorRole.Body);
        boarColor = "boar_" + dwarfData.dwarfColor;
        // The clip name is "boar_" followed by dwarfColor. A random normalized start time keeps
        // boars from animating in lockstep.
        _bodyAnimator.Play(boarColor, 0, startTime);
        _rendererBody = GetRenderer(AnimatorRole.Body);
        _flashRenderers.Add(_rendererBody);

        // Apply sorting & enable state for all animator-renderer pairs
        foreach (var pair in animatorPairs)
        {
            pair.spriteRenderer.sortingLayerID = SortingLayer.NameToID("Char " + _drawingLayer);
            pair.spriteRenderer.enabled = pair.animator.enabled;
        }

    }

    public override void SetRendererColor(Color color)
    {
        _rendererBody.color = color;
    }

    public override void Freeze(bool isFrozen)
    {
        // Only the body animation stops; the effect animators keep running.
        _bodyAnimator.enabled = !isFrozen;
    }

}

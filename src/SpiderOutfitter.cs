/*
 * Builds and drives a spider's visuals on top of the dwarf outfitter. CreateSpiderFromData indexes
 * the animator pairs by role, caches the body, head and legs animators and renderers, and picks
 * colour variants by raid title. The tint, outline, flash and death methods all use those cached
 * renderers, so CreateSpiderFromData must run before any of them. While the outline material is
 * on, flashes are suppressed.
 */
using System.Collections.Generic;
using UnityEngine;

public class SpiderOutfitter : DwarfOutfitter
{
    public GameObject spiderHead;
    public GameObject spiderBody;

    [HideInInspector] public Animator spiderHeadAnimator, spiderLegsAnimator;

    protected bool spiderOutlineActive;


    public void CreateSpiderFromData(Dwarf dwarfData)
    {
        _dwarfData = dwarfData;

        _mpb = new MaterialPropertyBlock();
        Animator[] animators = GetComponentsInChildren<Animator>();
        originalMaterial = GetComponentInChildren<SpriteRenderer>().material;
        poisonEffectPS.GetComponent<ParticleSystemRenderer>().sortingLayerID = SortingLayer.NameToID("Char " + _drawingLayer);

        // One random normalized start time is shared by body, head and legs, so the three parts
        // stay in step with each other while this spider is offset from others.
        float animatorDesync = Random.Range(0f, 1f);

        RaidTitle title = MainManager.Instance.GetCurrentRaidTitle();

        animatorLookup = new Dictionary<AnimatorRole, AnimatorPair>();
        foreach (AnimatorPair pair in animatorPairs)
        {
            // Only the first pair for each role is kept, and later duplicates are ignored instead
            // of throwing on Add.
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
        _rendererBody = GetRenderer(AnimatorRole.Body);


        // Only the shadow and trinity raid titles switch to the violet or brown states; any other
        // title leaves the animators in their default states.
        if (title == RaidTitle.SpiderShadow) _bodyAnimator.Play("spider_body_violet", 0, animatorDesync);
        if (title == RaidTitle.SpiderTrinity) _bodyAnimator.Play("spider_body_brown", 0, animatorDesync);

        spiderHeadAnimator = GetAnimator(AnimatorRole.Helmet);
        _rendererFace = GetRenderer(AnimatorRole.Helmet);


        if (title == RaidTitle.SpiderShadow) spiderHeadAnimator.Play("spider_head_violet", 0, animatorDesync);
        if (title == RaidTitle.SpiderTrinity) spiderHeadAnimator.Play("spider_head_brown", 0, animatorDesync);

        spiderLegsAnimator = GetAnimator(AnimatorRole.Hand);
        _rendererMainHand = GetRenderer(AnimatorRole.Hand);

        if (title == RaidTitle.SpiderShadow) spiderLegsAnimator.Play("spider_legs_violet", 0, animatorDesync);
        if (title == RaidTitle.SpiderTrinity) spiderLegsAnimator.Play("spider_legs_brown", 0, animatorDesync);

        _flashRenderers.Add(_rendererBody);
        _flashRenderers.Add(_rendererMainHand);
        _flashRenderers.Add(_rendererOffhand);
        _flashRenderers.Add(_rendererFace);

        // Walks backwards so that RemoveAt does not shift entries not yet visited; roles without a
        // renderer drop out of the flash list.
        for (int i = _flashRenderers.Count - 1; i >= 0; i--)
        {
            if (_flashRenderers[i] == null)
                _flashRenderers.RemoveAt(i);
        }

        // Each renderer joins the character sorting layer for this drawing layer, and it is
        // visible only if its pair's animator is enabled at this point.
        foreach (AnimatorPair pair in animatorPairs)
        {
            pair.spriteRenderer.sortingLayerID = SortingLayer.NameToID("Char " + _drawingLayer);
            pair.spriteRenderer.enabled = pair.animator.enabled;
        }
    }

    public override void SetRendererColor(Color color)
    {
        this._rendererBody.color = color;
        this._rendererFace.color = color;
        this._rendererMainHand.color = color;
    }

    public void ActivateOutline()
    {
        spiderOutlineActive = true;
        this._rendererBody.material = ultimateOutlineMaterial;
        this._rendererFace.material = ultimateOutlineMaterial;
        this._rendererMainHand.material = ultimateOutlineMaterial;
    }

    public void DeactivateOutline()
    {
        spiderOutlineActive = false;
        this._rendererBody.material = originalMaterial;
        this._rendererFace.material = originalMaterial;
        this._rendererMainHand.material = originalMaterial;
    }

    public override void Flash(Color color)
    {
        // No flash starts while the outline material is applied.
        if (spiderOutlineActive) return;

        // A running flash is stopped before a new one starts, so at most one flash routine runs.
        if (_flashRoutine != null) StopCoroutine(_flashRoutine);
        _flashRoutine = StartCoroutine(FlashRoutine(color));
    }

    public override void Death()
    {
        // Head and body objects are hidden first. GetComponentsInChildren then skips their
        // now-inactive children and disables the animators and sprite renderers that are still
        // active.
        spiderHead.SetActive(false);
        spiderBody.SetActive(false);

        Animator[] animators = GetComponentsInChildren<Animator>();
        foreach (Animator anim in animators)
        {
            anim.enabled = false;
        }

        SpriteRenderer[] renderers = GetComponentsInChildren<SpriteRenderer>();
        foreach (SpriteRenderer renderer in renderers)
        {
            renderer.enabled = false;
        }
    }

    /// <summary>
    /// Empty override, so freezing has no visual effect on a spider.
    /// </summary>
    public override void Freeze(bool isFrozen)
    {
    }
}

/*
 * Builds a demon's on-screen look from its Dwarf data and drives its colour, outline, flash and
 * death visuals. CreateDemonFromData caches the original material and indexes animatorPairs by
 * role. It switches the hit and heal effect animators on and the charge, burn, freeze and shock
 * ones off, then puts every pair's renderer on the "Char" sorting layer for _drawingLayer. Only
 * the body and main-hand renderers are coloured, flashed and outlined. While the outline is
 * active, Flash starts no flash routine.
 */
using UnityEngine;
using System.Collections.Generic;

public class DemonOutfitter : DwarfOutfitter
{
	/// <summary>
	/// Set by ActivateOutline and cleared by DeactivateOutline; Flash checks it before starting a
	/// flash.
	/// </summary>
	protected bool demonOutlineActive;

	/// <summary>
	/// Expects SetDrawingLayer to have run first, because both sorting-layer names are built from
	/// _drawingLayer; for example, layer 50 gives "Char 50".
	/// </summary>
	public void CreateDemonFromData (Dwarf dwarfData)
	{
		_dwarfData = dwarfData;
		_mpb = new MaterialPropertyBlock ();

		GetComponentsInChildren<Animator> ();
		

		originalMaterial = GetComponentInChildren<SpriteRenderer> ().material;

		poisonEffectPS.GetComponent<ParticleSystemRenderer> ().sortingLayerID = SortingLayer.NameToID ("Char " + _drawingLayer);

		Random.Range (0.0f, 1.0f);
        
		MainManager.Instance.GetCurrentRaidTitle ();


		animatorLookup = new Dictionary<AnimatorRole, AnimatorPair> ();
		foreach (var pair in animatorPairs)
		{
			// Only the first pair for each role is kept, so later pairs with the same role in
			// animatorPairs are ignored by the lookup.
			if (!animatorLookup.ContainsKey (pair.role))
			{
				animatorLookup.Add (pair.role, pair);
			}
		}

		// Assign effect animators by role

		_hitAnimator = GetAnimator (AnimatorRole.HitEffect);
		_hitAnimator.enabled = true;

		_healEffectAnimator = GetAnimator (AnimatorRole.HealEffect);
		_healEffectAnimator.enabled = true;

		_chargeAnimator = GetAnimator (AnimatorRole.ChargeEffect);
		_chargeAnimator.enabled = false;

		_burnAnimator = GetAnimator (AnimatorRole.BurnEffect);
		_burnAnimator.enabled = false;

		_freezeAnimator = GetAnimator (AnimatorRole.FreezeEffect);
		_freezeAnimator.enabled = false;

		_shockAnimator = GetAnimator (AnimatorRole.ShockEffect);
		_shockAnimator.enabled = false;

		_bodyAnimator = GetAnimator (AnimatorRole.Body);
		_rendererBody = GetRenderer (AnimatorRole.Body);

		_rendererMainHand = GetRenderer (AnimatorRole.Hand);

		// Only these two renderers are flashed, matching the two that SetRendererColor and the
		// outline methods change.
		_flashRenderers.Add (_rendererBody);
		_flashRenderers.Add (_rendererMainHand);

		// Fix sorting layer for all effect renderers
		foreach (var pair in animatorPairs)
		{
			pair.spriteRenderer.sortingLayerID = SortingLayer.NameToID ("Char " + _drawingLayer);
			// This loop must run after the enable settings above: each renderer's visibility
			// copies its animator's state, so the disabled effects start hidden.
			pair.spriteRenderer.enabled = pair.animator.enabled;
		}
	}


	public override void SetRendererColor (Color color)
	{
		_rendererBody.color = color;
		_rendererMainHand.color = color;
	}

	public void ActivateOutline ()
	{
		demonOutlineActive = true;
		// DeactivateOutline restores the material cached at creation.
		_rendererBody.material = ultimateOutlineMaterial;
		_rendererMainHand.material = ultimateOutlineMaterial;
	}

	public void DeactivateOutline ()
	{
		demonOutlineActive = false;
		_rendererBody.material = originalMaterial;
		_rendererMainHand.material = originalMaterial;
	}

	public override void Flash (Color color)
	{
		if (demonOutlineActive)
			return;
		
		// Stops any running flash first so two flash routines never overlap on the same renderers.
		if (_flashRoutine != null) {
			StopCoroutine (_flashRoutine);
		}
		
		_flashRoutine = StartCoroutine (FlashRoutine (color));
	}

	public override void Death ()
	{
		// Switches off every animator and sprite renderer under the demon, effect children
		// included, so the demon simply vanishes.
		Animator[] animators = GetComponentsInChildren<Animator> ();
		foreach (Animator a in animators) {
			a.enabled = false;
		}

		SpriteRenderer[] renderers = GetComponentsInChildren<SpriteRenderer> ();
		foreach (SpriteRenderer r in renderers)
			r.enabled = false;
	}

	public override void Freeze (bool isFrozen)
	{
	}

}

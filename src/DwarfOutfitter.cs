/*
 * Sets up a character's layered sprite animators from a Dwarf record. CreateDwarfFromData builds a
 * role lookup from the inspector pairs and plays each body part clip named by the record and each
 * item clip named by the item's iconName, all from one shared random start time. It then gathers
 * the non-null renderers into the flash list, which Flash and FlashFadeIn tint through a
 * MaterialPropertyBlock before clearing it. Two coroutines follow setup: one sizes the outline
 * shader a frame later, the other restarts every animator every 300 seconds. Death stops that loop
 * and hides the parts, except effects, projectiles stuck in the helmet and the helmet itself.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class DwarfOutfitter : MonoBehaviour
{
    /// <summary>
    /// Role keys used both in the inspector's animatorPairs and in animatorLookup to find a part's
    /// animator and renderer.
    /// </summary>
    public enum AnimatorRole
        {
            None,
            Body,
            Face,
            Hair,
            Hand,
            Offhand,
            Helmet,
            Shoulders,
            WeaponMainhand,
            WeaponOffhand,
            Shield,
            HitEffect,
            HealEffect,
            BurnEffect,
            FreezeEffect,
            ShockEffect,
            ChargeEffect
        }

    /// <summary>
    /// One inspector entry tying a role to its animator and sprite renderer; the role getters
    /// return fields of the stored copy.
    /// </summary>
    [System.Serializable]
    public struct AnimatorPair
    {
        public AnimatorRole role;
        public Animator animator;
        public SpriteRenderer spriteRenderer;
    }

    [SerializeField] protected ParticleSystem poisonEffectPS;
    [SerializeField] protected Material flashMaterial;
    [SerializeField] protected Material ultimateOutlineMaterial;
    [SerializeField] protected ParticleSystem shinyPS;
    protected Material originalMaterial;
    protected Animator _hitAnimator;
    protected Animator _chargeAnimator;
    protected Animator _burnAnimator;
    protected Animator _freezeAnimator;
    protected Animator _shockAnimator;
    protected Animator _healEffectAnimator;
    protected Animator _attackAnimator;
    protected Animator _ultimateAnimator;
    protected Animator _weaponAnimator;
    protected Animator _bodyAnimator;
    protected Animator _faceAnimator;
    protected Animator _shieldAnimator;
    protected Dwarf _dwarfData;
    protected Coroutine _flashRoutine;
    protected Coroutine _animatorRestartRoutine;
    /// <summary>
    /// Used to build the sorting layer name "Char " plus this number, so the default gives "Char
    /// 21".
    /// </summary>
    protected int _drawingLayer = 21;
    /// <summary>
    /// Length in seconds that FlashRoutine holds the brightened colour before clearing it.
    /// </summary>
    protected float _flashDuration = 0.1f;
    protected bool _isOutlineMaterialActive;
    protected SpriteRenderer _rendererBody;
    protected SpriteRenderer _rendererFace;
    protected SpriteRenderer _rendererMainHand;
    protected SpriteRenderer _rendererOffhand;
    /// <summary>
    /// Filled during setup with every role renderer that exists; FlashRoutine and
    /// FlashFadeInRoutine walk it without null checks, which is why setup removes the nulls.
    /// </summary>
    protected List<SpriteRenderer> _flashRenderers = new List<SpriteRenderer>();
    protected MaterialPropertyBlock _mpb;
    [SerializeField] protected List<AnimatorPair> animatorPairs;
    [SerializeField] protected Dictionary<AnimatorRole, AnimatorPair> animatorLookup;


    // Getters
    public Animator GetAnimator(AnimatorRole role)
    {
        // Returns null for a role with no pair. The lookup is null until a Create method builds
        // it, so calling this earlier throws.
        if (!animatorLookup.TryGetValue(role, out AnimatorPair pair))
            return null;

        return pair.animator;
    }

    public SpriteRenderer GetRenderer(AnimatorRole role)
    {
        if (!animatorLookup.TryGetValue(role, out AnimatorPair pair))
            return null;

        return pair.spriteRenderer;
    }

    // Public methods
    public void CreateDwarfFromData(Dwarf dwarfData)
    {
        _dwarfData = dwarfData;

        // Copying the material per instance keeps the _SpriteSize set later in
        // InitOutlineTextureSizeDelayed from changing other characters' outlines.
        ultimateOutlineMaterial = Instantiate(ultimateOutlineMaterial);
        _mpb = new MaterialPropertyBlock();
        // The first child SpriteRenderer's material becomes the one RemoveOutlineMaterial
        // restores.
        originalMaterial = GetComponentInChildren<SpriteRenderer>().material;

        poisonEffectPS.GetComponent<ParticleSystemRenderer>().sortingLayerID = SortingLayer.NameToID("Char " + _drawingLayer);


        // Items
        ArtifactController artifactController = GetComponentInChildren<ArtifactController>();
        artifactController.SetArtifact1(dwarfData.items["Artifact1"]);
        artifactController.SetArtifact2(dwarfData.items["Artifact2"]);
        // The shiny particle system is shown only for an Orc with typeID 150 or more, so 149 gets
        // none. Otherwise the reference is cleared, so Death's null-conditional check skips it.
        if (dwarfData.race == Race.Orc && dwarfData.typeID >= 150)
        {
            shinyPS?.gameObject.SetActive(true);
        }
        else
        {
            shinyPS = null;
        }


        // A single random normalized time is shared by every part so body, face, hair, hands and
        // items animate in step.
        var random = Random.Range(0f, 1f);

        // Create dictionary of animators by role:
        animatorLookup = new Dictionary<AnimatorRole, AnimatorPair>();
        foreach (var pair in animatorPairs)
        {
            // Safeguard in case you accidentally set duplicates in the Inspector
            if (!animatorLookup.ContainsKey(pair.role))
            {
                animatorLookup.Add(pair.role, pair);
            }
        }

        // Assign animators to class for quick access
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
        // A body-part name of "none" disables that animator, which later also hides its sprite.
        CheckAnimatorBodyParts(_bodyAnimator, _dwarfData.GetBodyName(), random);

        _faceAnimator = GetAnimator(AnimatorRole.Face);
        CheckAnimatorBodyParts(_faceAnimator, dwarfData.GetFaceAnimatorName(), random);

        CheckAnimatorBodyParts(GetAnimator(AnimatorRole.Hair), dwarfData.GetHairAnimatorName(), random);

        CheckAnimatorBodyParts(GetAnimator(AnimatorRole.Hand), dwarfData.GetMainhandName(), random);

        CheckAnimatorBodyParts(GetAnimator(AnimatorRole.Offhand), dwarfData.GetOffhandName(), random);

        // An empty item slot (null item) disables the slot's animator, and a filled slot plays the
        // clip named by the item's iconName.
        CheckAnimatorItems(GetAnimator(AnimatorRole.Helmet), dwarfData.items["Helmet"], random);

        CheckAnimatorItems(GetAnimator(AnimatorRole.Shoulders), dwarfData.items["Shoulders"], random);

        _weaponAnimator = GetAnimator(AnimatorRole.WeaponMainhand);
        CheckAnimatorItems(_weaponAnimator, dwarfData.items["WeaponMainhand"], random);

        CheckAnimatorItems(GetAnimator(AnimatorRole.WeaponOffhand), dwarfData.items["WeaponOffhand"], random);

        CheckAnimatorItems(GetAnimator(AnimatorRole.Shield), dwarfData.items["Shield"], random);


        _rendererBody = GetRenderer(AnimatorRole.Body);
        _rendererFace = GetRenderer(AnimatorRole.Face);
        _rendererMainHand = GetRenderer(AnimatorRole.Hand);
        _rendererOffhand = GetRenderer(AnimatorRole.Offhand);

        _flashRenderers.Add(_rendererBody);
        _flashRenderers.Add(_rendererFace);
        _flashRenderers.Add(_rendererMainHand);
        _flashRenderers.Add(_rendererOffhand);
        _flashRenderers.Add(GetRenderer(AnimatorRole.Hair));
        _flashRenderers.Add(GetRenderer(AnimatorRole.Helmet));
        _flashRenderers.Add(GetRenderer(AnimatorRole.Shoulders));
        _flashRenderers.Add(GetRenderer(AnimatorRole.WeaponMainhand));
        _flashRenderers.Add(GetRenderer(AnimatorRole.WeaponOffhand));
        _flashRenderers.Add(GetRenderer(AnimatorRole.Shield));
        // Reverse iteration so RemoveAt does not skip the element that moves into the removed
        // index.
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
            // Each sprite's visibility follows its animator's enabled state set above, so "none"
            // parts and empty slots end up hidden.
            pair.spriteRenderer.enabled = pair.animator.enabled;
        }

        // Coroutines
        StartCoroutine(InitOutlineTextureSizeDelayed());
        _animatorRestartRoutine = StartCoroutine(AnimatorStateRestart());
    }

    /// <summary>
    /// Reads sprite sizes one frame after setup, once the animators have put sprites on the
    /// renderers, and writes them to the outline shader's _SpriteSize.
    /// </summary>
    protected virtual IEnumerator InitOutlineTextureSizeDelayed()
    {
        // Wait a frame for the renderers to initialize their sprites
        yield return null;

        // The mainhand weapon's sprite texture wins. The shield is tried only when the mainhand
        // renderer exists but has no sprite. With neither, the size stays 72 by 72. Full texture
        // dimensions are used, not the sprite's rect.
        var renderer = GetRenderer(AnimatorRole.WeaponMainhand);
        // Set fallback size
        Vector2 size = new Vector2(72, 72);

        if (renderer != null)
        {
            if (renderer.sprite != null)
            {
                // Mainhand renderer has a valid sprite, use that size
                size = new Vector2(renderer.sprite.texture.width, renderer.sprite.texture.height);
            }
            else
            {
                var shieldRenderer = GetRenderer(AnimatorRole.Shield);
                if (shieldRenderer != null && shieldRenderer.sprite != null)
                {
                    // Shield renderer has a valid sprite, use that size
                    size = new Vector2(shieldRenderer.sprite.texture.width, shieldRenderer.sprite.texture.height);
                }
            }
        }

        // Apply the final size to your shader
        ultimateOutlineMaterial.SetVector("_SpriteSize", size);
    }

    /// <summary>
    /// Every 300 seconds of scaled time, each animator replays its current layer 0 state from
    /// normalized time 0. Update(0) applies that at once, so all parts end up back in step and drop
    /// their random offsets.
    /// </summary>
    protected IEnumerator AnimatorStateRestart()
    {
        while (true)
        {
            yield return new WaitForSeconds(300);
            foreach (var pair in animatorPairs)
            {
                pair.animator.Play(pair.animator.GetCurrentAnimatorStateInfo(0).fullPathHash, 0, 0);
                pair.animator.Update(0);
            }
        }
    }

    public void SetDrawingLayer(int num)
    {
        _drawingLayer = num;
    }

    public int GetDrawingLayer()
    {
        return _drawingLayer;
    }


    public Animator GetHitAnimator()
    {
        return _hitAnimator;
    }

    public Animator GetHealEffectAnimator()
    {
        return _healEffectAnimator;
    }

    public Animator GetChargeAnimator()
    {
        return _chargeAnimator;
    }

    public Animator GetBurnAnimator()
    {
        return _burnAnimator;
    }

    public Animator GetFreezeAnimator()
    {
        return _freezeAnimator;
    }

    public Animator GetShockAnimator()
    {
        return _shockAnimator;
    }

    public Animator GetAttackAnimator()
    {
        return _attackAnimator;
    }

    public ParticleSystem GetPoisonEffectPS()
    {
        return poisonEffectPS;
    }

    protected void CheckAnimatorString(Animator anim, string id_string, string model_name, float random_frame)
    {
        // An animator's ToString includes its GameObject name, so id_string is matched as a
        // substring of that name. Unlike CheckAnimatorBodyParts, a match never re-enables the
        // animator.
        if (anim.ToString().Contains(id_string))
        {
            if (model_name == "none")
            {
                anim.enabled = false;
            }
            else
            {
                anim.Play(model_name, 0, random_frame);
            }
        }
    }

    protected void CheckAnimatorItem(Animator anim, string id_string, Item item, float random_frame)
    {
        // Same name matching as CheckAnimatorString: a null item disables the animator and any
        // other item plays its iconName clip.
        if (anim.ToString().Contains(id_string))
        {
            if (item != null)
            {
                anim.Play(item.iconName, 0, random_frame);
            }
            else
            {
                anim.enabled = false;
            }
        }
    }

    protected void CheckAnimatorBodyParts(Animator anim, string model_name, float random_frame)
    {
        // A missing role is skipped quietly here, unlike the effect roles in setup.
        if (anim == null) return;

        if (model_name == "none")
        {
            anim.enabled = false;
        }
        else
        {
            // Enabling explicitly means a part disabled earlier comes back when it is given a real
            // name.
            anim.enabled = true;
            anim.Play(model_name, 0, random_frame);
        }
    }

    protected void CheckAnimatorItems(Animator anim, Item item, float random_frame)
    {
        if (anim == null) return;

        if (item != null)
        {
            anim.enabled = true;
            anim.Play(item.iconName, 0, random_frame);
        }
        else
        {
            anim.enabled = false;
        }
    }

    public virtual void Death()
    {
        // Only Orcs can have the shiny effect; it is stopped only if it is still set and active in
        // the hierarchy.
        if (_dwarfData.race == Race.Orc)
        {
            if (shinyPS?.gameObject.activeInHierarchy == true)
            {
                shinyPS.Stop(); // Stop all effects
            }
        }

        // Stop restart coroutine
        if (_animatorRestartRoutine != null)
        {
            StopCoroutine(_animatorRestartRoutine);
        }

        // Disable animators
        var animators = GetComponentsInChildren<Animator>();
        // Every child animator is turned off, then those whose object name contains SpecialEffect,
        // Arrow or ThrowingAxe are turned back on.
        foreach (var animator in animators)
        {
            animator.enabled = false;
            if (animator.ToString().Contains("SpecialEffect") || animator.ToString().Contains("Arrow") || animator.ToString().Contains("ThrowingAxe"))
            {
                animator.enabled = true;
            }
        }

        // Disable renderers
        var renderers = GetComponentsInChildren<SpriteRenderer>();
        foreach (var renderer in renderers)
        {
            // Renderers whose name contains dwarf_helmet stay visible. SpecialEffect sprites are
            // detached from this character and shown. Arrows and throwing axes are shown only when
            // stuck in the helmet, and they must carry ArrowBehaviour or ThrowingAxeBehaviour.
            if (!renderer.ToString().Contains("dwarf_helmet"))
            {
                renderer.enabled = false;
            }

            if (renderer.ToString().Contains("SpecialEffect"))
            {
                // Setting the parent to null keeps the object's world position, so the effect
                // stays where it is even if this character's hierarchy is hidden or moved.
                renderer.transform.parent = null;
                renderer.enabled = true;
            }
            if (renderer.ToString().Contains("Arrow"))
            {
                if (renderer.GetComponent<ArrowBehaviour>().isStuckInHelmet)
                {
                    renderer.enabled = true;
                }
            }
            if (renderer.ToString().Contains("ThrowingAxe"))
            {
                if (renderer.GetComponent<ThrowingAxeBehaviour>().isStuckInHelmet)
                {
                    renderer.enabled = true;
                }
            }
        }
    }

    public void FlashFadeIn(float duration)
    {
        // This routine is not stored in _flashRoutine, so Flash cannot stop it and both may write
        // the same property blocks at once.
        StartCoroutine(FlashFadeInRoutine(duration));
    }

    private IEnumerator FlashFadeInRoutine(float duration)
    {
        float elapsed = 0f;

        // With a duration of 0 or less the loop never runs and the blocks are just cleared.
        while (elapsed < duration)
        {
            float t = elapsed / duration; // normalized time
            // Cubing t keeps intensity high for most of the fade: halfway through t becomes 0.125,
            // giving 3 - 2 × 0.125 = 2.75, and the drop to 1 happens near the end.
            t = Mathf.Pow(t, 3f);         // front-load the effect

            // Lerp from white (3) to normal (1)
            float intensity = Mathf.Lerp(3f, 1f, t);
            Color color = new Color(intensity, intensity, intensity, 1f);

            // Apply color to all renderers in _flashRenderers
            foreach (var renderer in _flashRenderers)
            {
                renderer.GetPropertyBlock(_mpb);
                _mpb.SetColor("_Color", color);
                renderer.SetPropertyBlock(_mpb);
            }

            elapsed += Time.deltaTime;
            yield return null;
        }

        // Reset properties after fade
        foreach (var renderer in _flashRenderers)
        {
            // Passing null removes every property block override on the renderer, not only the
            // colour set here.
            renderer.SetPropertyBlock(null);
        }
    }

    public virtual void Flash(Color color)
    {
        if (_flashRoutine != null)
        {
            StopCoroutine(_flashRoutine);
        }
        _flashRoutine = StartCoroutine(FlashRoutine(color));
    }

    protected IEnumerator FlashRoutine(Color color)
    {
        // All flash renderers are multiplied to 2, 2, 2 through the _Color property, brightening
        // them to double.
        Color intensity = new Color(2f, 2f, 2f);
        foreach (var renderer in _flashRenderers)
        {
            renderer.GetPropertyBlock(_mpb); // Get current MPB
            _mpb.SetColor("_Color", intensity); // Set intensity MPB
            renderer.SetPropertyBlock(_mpb); // Set MPB to renderer
        }
        // WaitForSeconds uses scaled time, so the flash lasts longer when the time scale is below
        // 1.
        yield return new WaitForSeconds(_flashDuration);

        foreach (var renderer in _flashRenderers)
        {
            renderer.SetPropertyBlock(null); // Release MPB instance for SRP batcher
        }

        // Clearing the handle when the flash ends lets Flash skip StopCoroutine for a finished
        // routine.
        _flashRoutine = null;
    }

    public virtual void SetRendererColor(Color color)
    {
        // Requires the body, face, mainhand and offhand roles; the dragon overrides this with
        // body, helmet and shoulders.
        _rendererBody.color = color;
        _rendererFace.color = color;
        _rendererOffhand.color = color;
        _rendererMainHand.color = color;
    }

    public void FlipAllRenderers(bool flip)
    {
        var renderers = GetComponentsInChildren<SpriteRenderer>();
        // Flips every child sprite, effect sprites included, not only the parts in the flash list.
        foreach (var renderer in renderers)
        {
            renderer.flipX = flip;
        }
    }

    public virtual void Freeze(bool isFrozen)
    {
        // Only body and face stop; hair, hands and items keep animating while frozen.
        _bodyAnimator.enabled = !isFrozen;
        _faceAnimator.enabled = !isFrozen;
    }

    public void ActivateOutlineMaterial()
    {
        _isOutlineMaterialActive = true;
        // The mainhand weapon takes the outline; the shield is used only when there is no weapon
        // animator.
        if (_weaponAnimator != null)
        {
            _weaponAnimator.GetComponent<Renderer>().material = ultimateOutlineMaterial;
        }
        else if (_shieldAnimator != null)
        {
            _shieldAnimator.GetComponent<Renderer>().material = ultimateOutlineMaterial;
        }
    }

    public void RemoveOutlineMaterial()
    {
        _isOutlineMaterialActive = false;
        if (_weaponAnimator != null)
        {
            // Restores the material captured from the first child SpriteRenderer during setup,
            // which may differ from what the weapon or shield had before.
            _weaponAnimator.GetComponent<Renderer>().material = originalMaterial;
        }
        else if (_shieldAnimator != null)
        {
            _shieldAnimator.GetComponent<Renderer>().material = originalMaterial;
        }
    }
}

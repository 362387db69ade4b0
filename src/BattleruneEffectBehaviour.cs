/*
 * Plays a one-shot rune animation on a UI image that hides itself until it is needed. Awake caches
 * the image's starting material and colour, then hides the object. PlayEffect resets those values,
 * shows the object and starts the particles and the named animation. FrameUpdate then handles
 * "peak", which swaps in a bright glow and fades the rune, and "end", which hides the object again
 * after a delay. A second PlayEffect call is refused while an effect is still visible.
 */
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

public class BattleruneEffectBehaviour : MonoBehaviour
{
    public Material runeGlowMaterialBase;

    private Material _runeGlowMaterial;
    private Material _runeNormalMaterial;
    private Animator _animator;
    private Image _runeImage;
    private Color _origColor;
    private ParticleSystem _chargePS;

    private void Awake()
    {
        _animator = GetComponent<Animator>();
        _runeImage = GetComponent<Image>();
        _runeNormalMaterial = _runeImage.material;
        _origColor = _runeImage.color;        

        // Instantiate makes a copy, so tweening its "_Color" at the peak changes only this rune
        // and not the shared asset.
        _runeGlowMaterial = Instantiate(runeGlowMaterialBase);
        _chargePS = GetComponentInChildren<ParticleSystem>();

        // Starting hidden is what lets the first PlayEffect pass its activeInHierarchy check.
        this.gameObject.SetActive(false);
    }

    public bool PlayEffect(string effectName)
    {
        // Returning false while active means a running effect is never restarted, and the caller
        // learns the request was dropped.
        if(this.gameObject.activeInHierarchy)
            return false;

        // The peak step leaves the glow material on and fades the colour to transparent, so both
        // are restored here before the effect is shown again.
        _runeImage.material = _runeNormalMaterial;
        _runeImage.color = _origColor;
                
        this.gameObject.SetActive(true);
        _chargePS.Play();
        // Layer 0 at normalized time 0 restarts the clip from its first frame.
        _animator.Play(effectName, 0, 0);

        return true;
    }

    public void FrameUpdate(string frameState)
    {
        switch (frameState)
        {
            case "peak":
                // This is in the middle of the animation
                // This changes the part the player sees, using a glow material and fading
                BattleManager.Instance.EndBattleruneSpell();
                _runeImage.material = _runeGlowMaterial;
                // Mathf.Pow(2, 6) is 64, so the glow starts at 64 times white and eases down to
                // grey over 0.5 seconds.
                _runeImage.material.DOColor(Color.grey, "_Color", 0.5f).From(Color.white * Mathf.Pow(2, 6), true);
                _runeImage.DOColor(new Color(0.5f,0.5f,0.5f,0), 0.5f).From(_origColor, true);
                break;
            case "end":
                // Only after this 0.5 second wait is the object hidden, which lets PlayEffect
                // accept the next call.
                StartCoroutine(EndEffect(0.5f));
                break;
            default:
                break;
        }
    }

    IEnumerator EndEffect(float time){

        yield return new WaitForSeconds(time);        
        
        _chargePS.Clear();
        _animator.StopPlayback();
        this.gameObject.SetActive(false);
    }

    
}

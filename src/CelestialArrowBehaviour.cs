/*
 * Shows a short celestial arrow flash. It gives itself a private copy of the glow material, fades
 * its color from a bright glow to black, then destroys itself after about 0.7 seconds.
 */
using UnityEngine;
using DG.Tweening;
using System.Collections;
public class CelestialArrowBehaviour : MonoBehaviour {
    public Material glowMaterialBase;
    private Material _glowMaterial;
    private SpriteRenderer _spriteRenderer;
    private AudioSource _audioSource;

    void Awake() {
        // A copy per object, so fading this color leaves glowMaterialBase and other instances
        // unchanged.
        _glowMaterial = Instantiate(glowMaterialBase);
        _glowMaterial.color = Color.white;
        _spriteRenderer = GetComponent<SpriteRenderer>();
        _audioSource = GetComponent<AudioSource>();

        _audioSource.volume = SoundManager.Instance.soundVolume;
    }

    void Start() {
        _spriteRenderer.material = _glowMaterial;
        StartCoroutine(DelayedEffects());
    }

    private IEnumerator DelayedEffects() {
        yield return new WaitForSeconds(0.1f);
        // Tweens from white scaled by 2^4 = 16, an over-bright glow, down to black over 0.5
        // seconds. The 0.6-second wait below lets it finish before Destroy.
        _spriteRenderer.material.DOColor(Color.black, "_Color", 0.5f).From(Color.white * Mathf.Pow(2, 4), true, false);
        yield return new WaitForSeconds(0.6f);
        Destroy(gameObject);
    }
}

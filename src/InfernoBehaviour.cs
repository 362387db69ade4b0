/*
 * Flashes a sprite from very bright white to black over half a second using its own copy of a glow
 * material, then removes the object after 1.3 s.
 */
using DG.Tweening;
using UnityEngine;

public class InfernoBehaviour : MonoBehaviour
{
    public Material glowMaterialBase;

    private Material _glowMaterial;

    private SpriteRenderer _spriteRenderer;

    private void Awake()
    {
        // Copying the material keeps the tween off the shared material asset.
        _glowMaterial = Object.Instantiate(glowMaterialBase);
        _glowMaterial.color = Color.white;
        _spriteRenderer = GetComponent<SpriteRenderer>();
    }

    private void Start()
    {
        _spriteRenderer.material = _glowMaterial;
        // The tween starts at white times 16, an over-bright value, and fades to black.
        _spriteRenderer.material.DOColor(Color.black, "_Color", 0.5f).From(Color.white * Mathf.Pow(2f, 4f));
        Destroy(gameObject, 1.3f);
    }
}

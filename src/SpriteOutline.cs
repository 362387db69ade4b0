/*
 * Drives an outline shader on the sibling Image by writing the thickness, scale, sprite centre and
 * atlas bounds into a private copy of its material. Awake clones the material and zeroes the
 * outline. OnEnable and every Update push Thickness, and OnDisable pushes zero, so the outline
 * shows only while the component is enabled.
 */
using UnityEngine;
using UnityEngine.Serialization;
using UnityEngine.UI;

[RequireComponent(typeof(Image))]
public class SpriteOutline : MonoBehaviour
{
    /// <summary>
    /// Property IDs are resolved once and shared with SpriteOutlineHelper.
    /// </summary>
    public static class ShaderProperties
    {
        public static readonly int SpriteBounds = Shader.PropertyToID("_SpriteBounds");
        public static readonly int OutlineColor = Shader.PropertyToID("_OutlineColor");
        public static readonly int OutlineThickness = Shader.PropertyToID("_OutlineThickness");
        public static readonly int WorldPosition = Shader.PropertyToID("_WorldPosition");
        public static readonly int Scale = Shader.PropertyToID("_Scale");
        public static readonly int Shrink = Shader.PropertyToID("_Shrink");
    }
    
    private Image _image;
    public int Thickness;

    private void Awake()
    {
        TryGetComponent(out _image);
        // The clone keeps these outline values off other Images that share the original material.
        _image.material = Instantiate(_image.material);
        UpdateOutline(0);
    }

    private void OnEnable()
    {
        UpdateOutline(Thickness);
    }

    private void OnDisable()
    {
        UpdateOutline(0);
    }

    private void Update()
    {
        UpdateOutline(Thickness);
    }

    public void UpdateOutline(int thickness)
    {
        if (!_image || !_image.sprite)
        {
            return;
        }
        
        var rect = _image.sprite.textureRect;
        // Thickness pads both sides. For example, a 100 px wide sprite with thickness 4 gives
        // 1/100 × 108 = 1.08.
        var normalW = 1f / (rect.width) * (rect.width + (thickness * 2));
        var normalH = 1f / (rect.height) * (rect.height + (thickness * 2));

        Vector3 normalizedSize = new Vector3(normalW, normalH);
        
        _image.material.SetFloat(ShaderProperties.OutlineThickness, thickness);
        _image.material.SetVector(ShaderProperties.Scale, normalizedSize);
        _image.material.SetVector(ShaderProperties.WorldPosition, _image.GetSpriteCenter());
        _image.material.SetVector(ShaderProperties.SpriteBounds, _image.GetSpriteBounds());
    }
}

/*
 * Extension methods that compute what an outline shader needs for a UI Image: the sprite's UV
 * rectangle inside its texture, the world position of its visible centre, and the material values
 * built from both. UpdateOutline does the same work as SpriteOutline.UpdateOutline, but it writes
 * to image.material as is, without cloning it.
 */
using Unity.Mathematics;
using UnityEngine;
using UnityEngine.UI;

public static class SpriteOutlineHelper
{
    /// <summary>
    /// Обновляет параметры outline в материале изображения.
    /// </summary>
    public static void UpdateOutline(this Image image, int thickness)
    {
        if (!image || !image.sprite)
            return;
        
        var rect = image.sprite.textureRect;
        var normalW = 1f / (rect.width) * (rect.width + (thickness * 2));
        var normalH = 1f / (rect.height) * (rect.height + (thickness * 2));

        Vector3 normalizedSize = new Vector3(normalW, normalH);

        var mat = image.material;
        mat.SetFloat(SpriteOutline.ShaderProperties.OutlineThickness, thickness);
        mat.SetVector(SpriteOutline.ShaderProperties.Scale, normalizedSize);
        mat.SetVector(SpriteOutline.ShaderProperties.WorldPosition, image.GetSpriteCenter());
        mat.SetVector(SpriteOutline.ShaderProperties.SpriteBounds, image.GetSpriteBounds());
    }

    /// <summary>
    /// Вычисляет нормализованные границы спрайта внутри atlas.
    /// </summary>
    public static float4 GetSpriteBounds(this Image image)
    {
        // Without a sprite, the full 0..1 UV range is returned.
        if (image.sprite == null)
            return new float4(0, 0, 1, 1);

        Rect texRect = image.sprite.textureRect;
        var texSize = new float2(image.sprite.texture.width, image.sprite.texture.height);

        // For example, a 64×32 rect at (128, 0) in a 512×256 texture gives (0.25, 0, 0.125,
        // 0.125).
        float2 uvMin = (float2)texRect.min / texSize;
        float2 uvSize = (float2)texRect.size / texSize;

        return new float4(uvMin.x, uvMin.y, uvSize.x, uvSize.y);
    }
    
    /// <summary>
    /// Same computation as the Image overload, taking the Sprite directly.
    /// </summary>
    public static float4 GetSpriteBounds(this Sprite sprite)
    {
        if (sprite == null)
            return new float4(0, 0, 1, 1);

        Rect texRect = sprite.textureRect;
        var texSize = new float2(sprite.texture.width, sprite.texture.height);

        float2 uvMin = (float2)texRect.min / texSize;
        float2 uvSize = (float2)texRect.size / texSize;

        return new float4(uvMin.x, uvMin.y, uvSize.x, uvSize.y);
    }

    public static Vector3 GetSpriteCenter(this Image image)
    {
        var rt = image.rectTransform;
        var rect = rt.rect;
        var uiSize = new float2(rect.size.x, rect.size.y);

        // No sprite check is made here, so the caller must ensure image.sprite is set, as
        // UpdateOutline does.
        var spriteBounds = image.sprite.bounds;
        var ppu = image.sprite.pixelsPerUnit;
        var spriteSizePx = ((float3)spriteBounds.size).xy * ppu;

        var texRect = image.sprite.textureRect;
        // Centre of the packed texture rect in sprite pixel space, shifted by the trimmed offset.
        var pivotOffsetPx = new float2(image.sprite.textureRectOffset) + new float2(texRect.size) * 0.5f;

        // Starts from -size/2, which is the rect's lower-left corner only when the pivot is
        // centred, then scales the pixel centre by the ratio of UI size to sprite size.
        var localOffset = new float2(rect.size.x, rect.size.y) * -0.5f +
                          (pivotOffsetPx / spriteSizePx) * uiSize;
    
        return rt.TransformPoint(new Vector3(localOffset.x, localOffset.y, 0));
    }
}

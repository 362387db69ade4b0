/*
 * Item image used for a floating pop-up. UpdateItemSprite mirrors off-hand items, sizes the image
 * from the sprite's bounds, and re-pivots it on its visible pixels. FadeUp plays the same
 * pop-and-rise animation as ImageEffect before destroying the image object.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

public class ImageItem : MonoBehaviour
{
    public Image spriteImage;
    public CanvasGroup canvasGroup;

    /// <summary>
    /// Remembers the mirroring chosen in UpdateItemSprite, so that FadeUp's first scale keeps
    /// off-hand items flipped.
    /// </summary>
    float _flipScaleX = 1.0f;

    public void UpdateItemSprite(Item item)
    {
        Vector3 spriteScale = spriteImage.rectTransform.localScale;
        // Any item type containing "(off-hand)" is drawn mirrored through a negative x scale; all
        // other items are set back to a scale of 1.
        if (item.type.Contains("(off-hand)"))
        {
            spriteScale.x = -1.0f;
            _flipScaleX = -1.0f;
        }
        else
        {
            spriteScale.x = 1.0f;
            _flipScaleX = 1.0f;
        }
        spriteImage.rectTransform.localScale = spriteScale;

        spriteImage.color = Color.white;
        spriteImage.sprite = item.icon;

        float width = spriteImage.sprite.bounds.size.x;
        float height = spriteImage.sprite.bounds.size.y;

        spriteImage.rectTransform.sizeDelta = new Vector2(width * 100, height * 100);

        AdjustItemSprite();
    }

    void AdjustItemSprite()
    {
        Sprite sprite = spriteImage.sprite;
        Texture2D texture = sprite.texture;

        // Reading pixels needs a readable texture; otherwise an error is logged and the sprite
        // keeps its original pivot.
        if (!texture.isReadable)
        {
            Debug.LogError("Texture is not readable. Please enable 'Read/Write Enabled' in the texture import settings.");
            return;
        }

        Rect rect = sprite.rect;
        Color[] pixels = texture.GetPixels(
            (int)rect.x, (int)rect.y,
            (int)rect.width, (int)rect.height);

        Vector2Int minBounds = new Vector2Int((int)rect.width, (int)rect.height);
        Vector2Int maxBounds = new Vector2Int(0, 0);

        // Pixels come row by row from the bottom of the sprite rect, and any pixel with alpha
        // above 0.01 widens the visible bounding box.
        for (int y = 0; y < rect.height; y++)
        {
            for (int x = 0; x < rect.width; x++)
            {
                Color pixel = pixels[x + y * (int)rect.width];
                if (pixel.a > 0.01f)
                {
                    if (x < minBounds.x) minBounds.x = x;
                    if (x > maxBounds.x) maxBounds.x = x;
                    if (y < minBounds.y) minBounds.y = y;
                    if (y > maxBounds.y) maxBounds.y = y;
                }
            }
        }

        Vector2 visibleCenter = new Vector2(
            (minBounds.x + maxBounds.x) / 2.0f,
            (minBounds.y + maxBounds.y) / 2.0f);

        // The pivot is the visible box's center as a fraction of the rect; e.g. in a 64-wide rect
        // with visible x from 10 to 30, pivot x is 20/64 = 0.3125. With no visible pixel, the
        // bounds stay at (width, height) and (0, 0), which gives a centered pivot of 0.5.
        Vector2 newPivot = new Vector2(
            visibleCenter.x / rect.width,
            visibleCenter.y / rect.height);

        Sprite newSprite = Sprite.Create(
            texture,
            rect,
            newPivot,
            sprite.pixelsPerUnit);

        spriteImage.sprite = newSprite;

        // The RectTransform pivot is set to match, so the image's position now marks the center of
        // its visible pixels.
        spriteImage.GetComponent<RectTransform>().pivot = newPivot;
    }

    public void FadeUp()
    {
        RectTransform spriteTransform = spriteImage.GetComponent<RectTransform>();
        Vector3 currentLocation = spriteTransform.localPosition;

        float time = 0.5f;

        float yMove = 120.0f;

        Vector2 scale = Vector3.one * 1.5f;
        scale.x *= _flipScaleX;

        Color color = spriteImage.color;
        color.a = 0.0f;
        spriteImage.color = color;

        var sequence = DOTween.Sequence();
        sequence.Append(spriteImage.DOFade(1.0f, time * 0.3f));
        sequence.Join(spriteImage.transform.DOScale(scale, time * 0.5f).SetEase(Ease.OutBack));

        sequence.Append(spriteImage.transform.DOLocalMoveY(currentLocation.y + yMove, time * 0.7f).SetEase(Ease.InOutQuad));
        sequence.Join(spriteImage.transform.DOScale(Vector2.one * 0.6f, time * 0.7f));
        sequence.Join(spriteImage.DOFade(0.0f, time * 0.7f).SetEase(Ease.InOutQuad));

        sequence.OnComplete(() =>
        {
            Destroy(spriteImage.gameObject);
        });

        sequence.Play();
    }
}

/*
 * Floating image effect: UpdateSprite sets an opaque sprite sized from its bounds, and FadeUp
 * plays a short pop-and-rise animation, after which the image object is destroyed.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

public class ImageEffect : MonoBehaviour
{
    public enum EffectType
    {
        Gold,
        MythrilNormal,
        MythrilGood,
        MythrilRare,
        MythrilEpic,
        MythrilLegendary,
        MythrilMythic
    }

    public Image spriteImage;
    public CanvasGroup canvasGroup;
    
    public void UpdateSprite(Sprite sprite)
    {
        spriteImage.color = Color.white;
        spriteImage.sprite = sprite;

        float width = spriteImage.sprite.bounds.size.x;
        float height = spriteImage.sprite.bounds.size.y;

        // Bounds are in world units and are multiplied by 100 for the rect size; e.g. bounds of
        // 0.32 by 0.64 give a 32 by 64 rect.
        spriteImage.rectTransform.sizeDelta = new Vector2(width * 100, height * 100);
    }

    public void FadeUp()
    {
        RectTransform spriteTransform = spriteImage.GetComponent<RectTransform>();
        Vector3 currentLocation = spriteTransform.localPosition;

        float time = 0.5f;

        float yMove = 120.0f;

        Vector2 scale = Vector3.one * 1.5f;

        Color color = spriteImage.color;
        color.a = 0.0f;
        spriteImage.color = color;

        // The first phase fades in over 0.15s while scaling to 1.5 over 0.25s. The appended phase
        // starts after 0.25s and over 0.35s rises 120 units, shrinks to 0.6 and fades out, about
        // 0.6s in all.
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

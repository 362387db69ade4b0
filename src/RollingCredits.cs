/*
 * Scrolls the credits across the canvas each time this object is enabled and closes them when they
 * finish. OnEnable fades the light to 0.6 over one second and tweens a progress value from 0 to
 * 1.01 over _duration seconds. Each update moves the credits' anchor and pivot to match, and on
 * completion the close button's click is triggered. OnDisable kills the tween and restores full
 * light.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.Rendering.Universal;

public class RollingCredits : MonoBehaviour
{
    public RectTransform creditsTransform;
    public ButtonCloseCredits buttonCloseCredits;
    public Light2D lightSource;
    public RectTransform canvasTransform;
    
    private float _duration = 35;
    
    private float _startY;
    private float _endY;
    private Tween _creditsTween;

    private void Awake()
    {
        var textHeight = creditsTransform.rect.height;
        var canvasHeight = canvasTransform.rect.height;
        
        _startY = creditsTransform.position.y - canvasHeight / 2.0f - textHeight / 2.0f;
        _endY = creditsTransform.position.y + canvasHeight / 2.0f + textHeight / 2.0f;
    }

    private void OnEnable()
    {
        creditsTransform.anchoredPosition = new Vector2(creditsTransform.anchoredPosition.x, _startY);
        DOTween.To(() => lightSource.intensity, x => lightSource.intensity = x, 0.6f, 1).SetEase(Ease.InOutSine);
        
        float tweenValue = 0f;
        SetTransformPositionProgress(tweenValue);

        _creditsTween = DOTween.To(() => tweenValue, x => tweenValue = x, 1.01f, _duration)
            .SetEase(Ease.Linear)
            .OnUpdate(() => SetTransformPositionProgress(tweenValue))
            .OnComplete(() => buttonCloseCredits.SymbolClicked());
    }
    
    void SetTransformPositionProgress(float normalizedValue)
    {
        // The anchor Y follows progress while the pivot Y moves from the text's top edge to its
        // bottom edge. At 0 the text's top sits at the canvas bottom; at 1 its bottom sits at the
        // canvas top. Lerp clamps at 1, so the extra 0.01 only lifts the anchor slightly further.
        creditsTransform.anchoredPosition = Vector2.zero;

        Vector2 position = new Vector2(0.5f, normalizedValue);
        creditsTransform.anchorMin = position;
        creditsTransform.anchorMax = position;
        creditsTransform.pivot = new Vector2(0.5f, Mathf.Lerp(1.0f, 0.0f, normalizedValue));
    }

    private void OnDisable()
    {
        _creditsTween?.Kill();
        lightSource.intensity = 1;
    }
}

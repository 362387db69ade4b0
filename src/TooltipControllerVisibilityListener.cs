/*
 * Keeps a CanvasGroup's alpha in step with MainManager.ShowTooltipForController. It snaps on
 * enable and fades over 0.2 seconds on later changes.
 */
using DG.Tweening;
using UnityEngine;

public class TooltipControllerVisibilityListener : MonoBehaviour
{
    private CanvasGroup _canvasGroup;
    private bool _instant;

    private void Awake()
    {
        if (!TryGetComponent(out _canvasGroup))
        {
            // Adds a CanvasGroup if none exists, so the fades always have a target.
            _canvasGroup = gameObject.AddComponent<CanvasGroup>();
        }
    }

    private void OnEnable()
    {
        MainManager.OnControllerTooltipVisibilityChanged += OnVisibilityChanged;
        // _instant makes the first update on enable set alpha directly instead of fading from a
        // stale value.
        _instant = true;
        OnVisibilityChanged(MainManager.ShowTooltipForController);
        _instant = false;
    }

    private void OnDisable()
    {
        MainManager.OnControllerTooltipVisibilityChanged -= OnVisibilityChanged;
    }

    private void OnVisibilityChanged(bool visible)
    {
        if (!gameObject.activeSelf)
            return;

        // Reads the current flag rather than the event argument.
        var visibilityEnabled = MainManager.ShowTooltipForController;
        if (_instant)
        {
            // Kills any running fade so it cannot overwrite the snapped alpha.
            _canvasGroup.DOKill();
            _canvasGroup.alpha = visibilityEnabled ? 1 : 0;
        }
        else
            _canvasGroup.DOFade(visibilityEnabled ? 1 : 0, 0.2f);
    }
}

/*
 * Shows a localized Main Menu string on this object's text, only in playtest builds, then fades it
 * out over five seconds.
 */
using DG.Tweening;
using TMPro;
using UnityEngine;

public class DisplayInfoText : MonoBehaviour
{
    private CanvasGroup _canvasGroup;
    private RectTransform _rectTransform;
    private TMP_Text _infoText;

    private void Awake()
    {
        _canvasGroup = GetComponent<CanvasGroup>();
        _rectTransform = (RectTransform) transform;
        _infoText = GetComponent<TMP_Text>();
    }

    public void DisplayText(string text)
    {
        if (!MainManager.IS_PLAYTEST)
            return;
        
        // Killing tweens on the canvas group first stops an earlier fade from overriding the reset
        // alpha.
        DOTween.Kill(_canvasGroup);
        _canvasGroup.alpha = 1;
        string localizedText = LocalizationManager.Instance.GetLocalizedString("Main Menu", text);
        _infoText.text = localizedText;
        
        _canvasGroup.DOFade(0, 5.0f).SetEase(Ease.InQuint);
    }
}

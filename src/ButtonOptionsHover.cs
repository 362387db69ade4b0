/*
 * Shows the options panel while the pointer is over this button. Entering darkens the button and
 * fades the panel in from zero alpha, and a click reopens it. Fully leaving restores the white
 * color and hides the panel at once.
 */
using System.Collections;
using DG.Tweening;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class ButtonOptionsHover : MonoBehaviour, IPointerClickHandler, IPointerEnterHandler, IPointerExitHandler
{
    public GameObject optionsPanel;
    public float fadeDuration = 0.5f;

    private CanvasGroup _panelCanvasGroup;
    private Image _buttonImage;

    private void Awake()
    {
        _panelCanvasGroup = optionsPanel.GetComponent<CanvasGroup>();
        _buttonImage = gameObject.GetComponent<Image>();
    }

    public void OnPointerEnter(PointerEventData eventData)
    {
        _buttonImage.color = Color.black;
        OpenPanel();
    }

    public void OnPointerExit(PointerEventData eventData)
    {
        // fullyExited is false when the pointer moves onto a child of this object, so hovering the
        // button's children does not close the panel.
        if (!eventData.fullyExited) return;
        _buttonImage.color = Color.white;
        ClosePanel();
    }

    public void OnPointerClick(PointerEventData eventData)
    {
        OpenPanel();
    }

    private void OpenPanel()
    {
        optionsPanel.SetActive(true);
        // Alpha is reset to 0 before each fade, so every open restarts the fade from invisible,
        // including a click while the panel is already open.
        _panelCanvasGroup.alpha = 0f;
        _panelCanvasGroup.DOFade(1f, fadeDuration);
    }

    private void ClosePanel()
    {
        optionsPanel.SetActive(false);
    }

    private IEnumerator DisablePanelAfterDelay(float delay)
    {
        yield return new WaitForSeconds(delay);
        optionsPanel.SetActive(false);
    }
}

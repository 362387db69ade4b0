/*
 * Slides and fades a UI panel in and out with DOTween and deactivates it once a fade-out
 * completes. InitComponents caches the components and home positions on the first animation call.
 * The Panel pair animates localPosition from a y of -1000, or +1000 when reversed, and the Menu
 * pair animates anchoredPosition from 600 units below. _isAnimatingOut blocks repeated fade-outs
 * until the current one finishes.
 */
using DG.Tweening;
using UnityEngine;

public class ObjectFadeInOutAnimations : MonoBehaviour
{
    public float fadeOutTime = 0.5f;
    public float fadeInTime = 0.25f;
    public bool reverseDirection;


    private CanvasGroup _canvasGroup;
    private RectTransform _rectTransform;

    private Vector3 _posOrig;

    private float _targetPosY;

    private bool _isAnimatingOut;

    private Vector2 _posOrig2;

    private bool _origOverridden;
    /// <summary>
    /// When called before the first animation, this stops InitComponents from replacing the home
    /// position with the current one.
    /// </summary>
    public void OverrideOriginalPosition(Vector3 localPosition)
    {
        this._posOrig = localPosition;
        this._origOverridden = true;
    }

    private void InitComponents()
    {
        _canvasGroup = GetComponent<CanvasGroup>();
        _rectTransform = (RectTransform)transform;
        if (!_origOverridden)
        {
            _posOrig = _rectTransform.localPosition;
        }

        _posOrig2 = _rectTransform.anchoredPosition;
        // The off-screen y for the Panel animations; reverseDirection flips it to +1000, so the
        // panel comes from above.
        _targetPosY = -1000f;
        if (reverseDirection)
        {
            _targetPosY *= -1f;
        }
    }

    /// <summary>
    /// Before InitComponents has run, both fields are null and this method only activates the
    /// object.
    /// </summary>
    public void OpenInstant()
    {
        if (_rectTransform != null)
        {
            _rectTransform.localPosition = _posOrig;
        }

        if (_canvasGroup != null)
        {
            _canvasGroup.alpha = 1f;
        }

        gameObject.SetActive(true);
    }

    public void PanelFadeIn()
    {
        if (_canvasGroup == null)
        {
            InitComponents();
        }

        // Killing the running tweens and clearing the flag lets a fade-in interrupt a fade-out
        // whose completion would otherwise deactivate the panel.
        _rectTransform.DOKill();
        _canvasGroup.DOKill();
        _isAnimatingOut = false;

        // With timeScale at zero, time-scaled tweens would not advance, so the panel opens at
        // once.
        if (Time.timeScale == 0f)
        {
            OpenInstant();
            return;
        }

        _canvasGroup.alpha = 0f;
        _rectTransform.transform.localPosition = new Vector3(_posOrig.x, _targetPosY, _posOrig.z);
        gameObject.SetActive(true);
        _rectTransform.DOLocalMove(_posOrig, fadeInTime).SetEase(Ease.InBounce);
        _canvasGroup.DOFade(1f, fadeInTime);
    }

    public void PanelFadeOut()
    {
        if (_isAnimatingOut)
        {
            return;
        }

        // While paused, the panel hides at once and the flag is never set.
        if (Time.timeScale == 0f)
        {
            gameObject.SetActive(false);
            return;
        }

        _isAnimatingOut = true;
        if (_canvasGroup == null)
        {
            InitComponents();
        }

        _canvasGroup.alpha = 1f;
        _rectTransform.transform.localPosition = _posOrig;
        _rectTransform.DOLocalMove(new Vector3(_posOrig.x, _targetPosY, _posOrig.z), fadeOutTime)
            .SetEase(Ease.InOutQuint);
        _canvasGroup.DOFade(0f, fadeOutTime).OnComplete(delegate
        {
            gameObject.SetActive(false);
            _isAnimatingOut = false;
        });
    }

    public void MenuFadeIn()
    {
        if (_canvasGroup == null)
        {
            InitComponents();
        }

        // The object is not activated here, so it must already be active to be seen.
        _rectTransform.anchoredPosition = _posOrig2 + new Vector2(0f, -600f);
        _canvasGroup.alpha = 0f;
        _rectTransform.DOAnchorPos(_posOrig2, fadeInTime).SetEase(Ease.OutCubic);
        _canvasGroup.DOFade(1f, fadeInTime);
    }

    public void MenuFadeOut()
    {
        if (_isAnimatingOut)
        {
            return;
        }

        _isAnimatingOut = true;
        if (_canvasGroup == null)
        {
            InitComponents();
        }

        _rectTransform.DOAnchorPos(_posOrig2 + new Vector2(0f, -600f), fadeOutTime).SetEase(Ease.InCubic);
        _canvasGroup.DOFade(0f, fadeOutTime).OnComplete(delegate
        {
            gameObject.SetActive(false);
            _isAnimatingOut = false;
        });
    }
}

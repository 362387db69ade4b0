/*
 * Gem chest shown as a quest reward: a click or gamepad press claims it through the parent
 * BannerQuest, plays the opening animation with a rising gem label, then fades and disables the
 * chest. OnEnable rewinds the animation and label so the chest can be shown again, and OnDisable
 * stops its running tweens.
 */
using System.Collections;
using Common.UI;
using DG.Tweening;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class RewardChest : RewiredSelectable, IPointerClickHandler
{
    public Rune rune;

    Image spriteImage;

    BannerQuest _bannerQuest;

    private Vector3 _posOrigText;
    private CanvasGroup _canvasGroup;
    private CanvasGroup _canvasGroupText;
    private RectTransform _rectTransformText;
    private Animator _animator;

    TMP_Text _gemText;
    /// <summary>
    /// One value drives both the label text set in Awake and the amount passed to RewardCollected.
    /// </summary>
    static int GEM_REWARD = 100;

    protected override void Awake()
    {
        if (!Application.isPlaying) return;
        spriteImage = GetComponent<Image>();
        _canvasGroup = GetComponent<CanvasGroup>();
        _animator = GetComponent<Animator>();

        _gemText = GetComponentInChildren<TMP_Text>();
        _gemText.text = "<color=#40c4ffff>+" + GEM_REWARD.ToString() + " " + LocalizationManager.Instance.GetLocalizedString("Runes", "gems") + "</color>";
        _canvasGroupText = _gemText.gameObject.GetComponent<CanvasGroup>();
        _canvasGroupText.alpha = 0;
        _posOrigText = _gemText.gameObject.transform.localPosition;
        _rectTransformText = (RectTransform)_gemText.gameObject.transform;
        _bannerQuest = GetComponentInParent<BannerQuest>();
    }
    
    protected override void OnEnable()
    {
        base.OnEnable();
        _animator.Play("gem_chest", 0, 0f);
        // Playing at time 0 and updating with zero delta applies the first frame; disabling the
        // Animator then holds that frame until a click.
        _animator.Update(0f);
        _animator.enabled = false;
        _canvasGroup.alpha = 1;
        _canvasGroupText.alpha = 0;
        _gemText.gameObject.transform.localPosition = _posOrigText;
    }

    public void OnPointerClick(PointerEventData eventData)
    {
        // Clicks are ignored while BannerQuest reports the reward cannot be collected.
        if (!_bannerQuest.CanCollectReward()) return;

        _bannerQuest.RewardCollected(GEM_REWARD);
        interactable = false;
        _animator.enabled = true;
        _animator.Play("gem_chest", 0);
        _canvasGroupText.DOFade(1, 1f);
        // The label fades in over 1 s while rising 20 units over 3 s.
        _rectTransformText.DOLocalMoveY(_posOrigText.y + 20, 3.0f).SetEase(Ease.InQuart);
        SoundManager.Instance.PlaySound("unlock", false, 0.8f, 1.2f);
        StartCoroutine(DelayedEffects());
    }

    IEnumerator DelayedEffects()
    {
        // Timeline from the click: a 2.5 s wait, then chest and label fade out over 1 s, and the
        // chest disables at 3.5 s.
        yield return new WaitForSeconds(2.5f);
        _canvasGroup.DOFade(0, 1f);
        _canvasGroupText.DOFade(0, 1f);
        yield return new WaitForSeconds(1f);
        gameObject.SetActive(false);
    }

    protected override void OnDisable()
    {
        base.OnDisable();
        // Stops only the tweens running on this chest and its gem text.
        _canvasGroup.DOKill();
        _canvasGroupText.DOKill();
        _rectTransformText.DOKill();
    }

    public override void SymbolClicked()
    {
        // Passes null event data, which OnPointerClick never reads.
        OnPointerClick(null);
        // Moves selection to a neighbour since this chest is about to disable; with no neighbour
        // on either side, newSel stays null and nothing is selected.
        Selectable newSel = this.FindSelectableOnLeft();
        if (newSel == null)
        {
            newSel = this.FindSelectableOnRight();
        }
        if (newSel != null)
        {
            newSel.Select();
        }
    }
}

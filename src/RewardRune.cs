/*
 * Rune shown as a quest reward: UpdateItem sets its sprite, size and an outline colour by rune
 * type, hovering shows a rune tooltip, and a click claims the reward through the parent
 * BannerQuest, flies the rune upward while fading it, then restores and disables it.
 */
using System.Collections;
using System.Collections.Generic;
using Common.UI;
using DG.Tweening;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class RewardRune : RewiredSelectable, IPointerClickHandler
{
    public Rune rune;

    Image spriteImage;

    public TooltipInfoRunes tooltip;

    Material _outlineMaterial;
    BannerQuest _bannerQuest;

    private Vector3 _posOrig;
    private CanvasGroup _canvasGroup;
    private RectTransform _rectTransform;

    protected override void Awake()
    {
        if (!Application.isPlaying) return;
        spriteImage = GetComponent<Image>();
        // Works on a copy of the material, so setting the outline colour changes only this rune.
        _outlineMaterial = Instantiate(spriteImage.material);
        spriteImage.material = _outlineMaterial;
        _posOrig = this.transform.localPosition;
        _canvasGroup = GetComponent<CanvasGroup>();
        _rectTransform = (RectTransform)transform;
        _bannerQuest = GetComponentInParent<BannerQuest>();
    }

    public void UpdateItem(Rune rune)
    {
        this.rune = rune;
        if (this.rune != null)
        {
            Vector3 orig = spriteImage.rectTransform.localScale;
            spriteImage.rectTransform.localScale = orig;
            spriteImage.color = Color.white;
            spriteImage.sprite = this.rune.GetSprite();
            float width = spriteImage.sprite.bounds.size.x;
            float height = spriteImage.sprite.bounds.size.y;
            // Sizes the image from the sprite's bounds times 100: bounds of 0.64 by 0.32 give a 64
            // by 32 rect.
            spriteImage.rectTransform.sizeDelta = new Vector2(width * 100, height * 100);
            // Offensive, Defensive, Support and Ultimate runes get red, green, yellow and magenta
            // outlines; any other type gets a clear one.
            switch(rune.runeType)
            {
                case RuneType.Offensive:
                    _outlineMaterial.SetColor("_OutlineColor", Color.red); return;
                case RuneType.Defensive:
                    _outlineMaterial.SetColor("_OutlineColor", Color.green); return;
                case RuneType.Support:
                    _outlineMaterial.SetColor("_OutlineColor", Color.yellow); return;
                case RuneType.Ultimate:
                    _outlineMaterial.SetColor("_OutlineColor", Color.magenta); return;
                default:
                    _outlineMaterial.SetColor("_OutlineColor", Color.clear); return;
            }

        }
        else
        {
            // With no rune the image is made transparent, and the outline colour keeps its last
            // value.
            spriteImage.color = Color.clear;
        }
    }

    public override void OnPointerEnter(PointerEventData eventData)
    {
        if (rune != null)
        {
            // A tooltip appears only for a set rune, while OnPointerExit hides it in every case.
            tooltip.GenerateTooltipRune(rune, -1, 0, 0, 0, null, "");
        }
    }
    
    public override void OnPointerExit(PointerEventData eventData)
    {
        tooltip.gameObject.SetActive(false);
    }
    
    public void OnPointerClick(PointerEventData eventData)
    {
        if (!_bannerQuest.CanCollectReward()) return;

        // Passes 100 to RewardCollected, the same amount the gem chest uses.
        _bannerQuest.RewardCollected(100);
        interactable = false;
        tooltip.gameObject.SetActive(false);
        SoundManager.Instance.PlaySound("buy", false, 0.8f, 1.2f);
        // The rune moves up to a local y of 500 and fades out, both over 0.5 s.
        _rectTransform.DOLocalMove(new Vector3(_posOrig.x, 500, _posOrig.z), 0.5f).SetEase(Ease.InOutQuint);
        _canvasGroup.DOFade(0, 0.5f);
        StartCoroutine(DisableAfterDelay(1f));
    }
    
    IEnumerator DisableAfterDelay(float delay)
    {
        yield return new WaitForSeconds(delay);
        // Position and alpha are put back before disabling, so the rune shows in place when
        // enabled again.
        transform.localPosition = _posOrig;
        _canvasGroup.alpha = 1.0f;
        gameObject.SetActive(false);
    }

    public override void SymbolClicked()
    {
        // A gamepad press claims the reward the same way as a click, with null event data.
        OnPointerClick(null);
    }
}

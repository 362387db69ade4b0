/*
 * A rune purchase slot for one tier and RuneType. Awake loads a tier-specific sprite and gives the
 * image its own material copy, then colors the outline by rune type, or grey when the slot is
 * unavailable. Hovering draws a random rune of that tier and type from RuneDatabase and shows the
 * tooltip with its buy cost from RuneCircle. Leaving hides the tooltip.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class BuyRune : MonoBehaviour, IPointerClickHandler, IPointerEnterHandler, IPointerExitHandler
{
    public RuneType runeType;
    public int tier;
    public bool isUnavailable;

    private TooltipInfoRunes _tooltip;
    private bool _coroutineAllowed;
    private Material _outlineMaterial;
    private Image _spriteImage;

    private void Awake()
    {
        _coroutineAllowed = true;
        
        _spriteImage = GetComponent<Image>();
        // The path is built from the tier, so tier 2 loads runes/rune_buy_tier_2 from a Resources
        // folder.
        _spriteImage.sprite = Resources.Load<Sprite>("runes/rune_buy_tier_" + tier);

        // With its own material instance, the SetColor calls change only this image, not every
        // image sharing the original material.
        _outlineMaterial = Instantiate(_spriteImage.material);
        _spriteImage.material = _outlineMaterial;

        SetOutlineColor();
    }

    private void Start()
    {
        // Read in Start rather than Awake, so the tooltip reference is taken after every object's
        // Awake has run.
        _tooltip = RuneCircle.Instance.tooltip;
    }

    private void SetOutlineColor()
    {
        // Unavailability overrides the type color, and an unlisted type gets a clear outline.
        if (isUnavailable)
        {
            _outlineMaterial.SetColor("_OutlineColor", Color.grey);
            return;
        }
        
        switch (runeType)
        {
            case RuneType.Offensive:
                _outlineMaterial.SetColor("_OutlineColor", Color.red);
                break;
            case RuneType.Defensive:
                _outlineMaterial.SetColor("_OutlineColor", Color.green);
                break;
            case RuneType.Support:
                _outlineMaterial.SetColor("_OutlineColor", Color.yellow);
                break;
            case RuneType.Ultimate:
                _outlineMaterial.SetColor("_OutlineColor", Color.magenta);
                break;
            default:
                _outlineMaterial.SetColor("_OutlineColor", Color.clear);
                break;
        }
    }

    public void OnPointerClick(PointerEventData eventData)
    {
        if (!_coroutineAllowed || isUnavailable) return;
        Rune rune = RuneDatabase.Instance.GetRandomRune(tier, runeType);
        RuneCircle.Instance.GetRuneBuyCost(rune);
    }

    public void OnPointerEnter(PointerEventData eventData)
    {
        Rune rune = RuneDatabase.Instance.GetRandomRune(tier, runeType);

        // The cost shown belongs to a freshly drawn random rune, so it is recomputed on every
        // hover.
        _tooltip.GenerateTooltipBuyRune(runeType, tier, isUnavailable, RuneCircle.Instance.GetRuneBuyCost(rune));
    }

    public void OnPointerExit(PointerEventData eventData)
    {
        _tooltip.gameObject.SetActive(false);
    }

    private IEnumerator RotateRune()
    {
        _coroutineAllowed = false;
        _outlineMaterial.SetColor("_OutlineColor", Color.white);
        for (float i = 0f; i <= 360; i += 15f)
        {
            transform.rotation = Quaternion.Euler(0, i, 0);
            yield return new WaitForSeconds(0.01f);
        }
        SetOutlineColor();
        _coroutineAllowed = true;
    }
}

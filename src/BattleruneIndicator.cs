/*
 * Shows whether the battlerune is charged by switching a UI image between a grey normal look and a
 * glowing look. It also shows a localized tooltip while the pointer is over it. Awake puts the
 * image into its grey state, and ActivateBattlerune and DeactivateBattlerune switch between the
 * two looks. Start builds the tooltip text with a default requirement of 30. UpdateTooltipChance
 * rebuilds the text with another value. The pointer handlers only copy that prepared text into the
 * shared tooltip.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class BattleruneIndicator : MonoBehaviour, IPointerEnterHandler, IPointerExitHandler
{
    public TooltipBase tooltip;
    public string ultimateName;
    public Material runeNormalMaterialBase;
    public Material runeGlowMaterialBase;

    private Material _runeGlowMaterial;
    private Image _runeImage;
    private Color _origColor;

    private string _tooltipText;

    private void Awake()
    {
        _runeImage = GetComponent<Image>();
        _runeImage.material = runeNormalMaterialBase;
        // The colour set in the editor is stored before the image is greyed, because
        // ActivateBattlerune restores it.
        _origColor = _runeImage.color;
        _runeImage.color = Color.grey;

        // This is a private copy of the material, so the colour tween on activation does not alter
        // the shared glow asset.
        _runeGlowMaterial = Instantiate(runeGlowMaterialBase);
    }

    private void Start()
    {
        // 30 is the default amount needed, later can be changed into another number through the power
        _tooltipText = string.Format(LocalizationManager.Instance.GetLocalizedString("Battlefield", "BATTLERUNE_REQUIRED"), 30);
        // The tooltip has two lines: the localized requirement with the number filled in, then the
        // localized name of the ultimate.
        _tooltipText += "\n" + LocalizationManager.Instance.GetLocalizedString("Ultimates and Passives", ultimateName);
    }

    public void UpdateTooltipChance(int chance)
    {
        // This rebuilds the whole text instead of appending to it. Repeated calls therefore
        // replace the number and never stack lines.
        _tooltipText = string.Format(LocalizationManager.Instance.GetLocalizedString("Battlefield", "BATTLERUNE_REQUIRED"), chance);
        _tooltipText += "\n" + LocalizationManager.Instance.GetLocalizedString("Ultimates and Passives", ultimateName);
    }

    public void ActivateBattlerune(){
        _runeImage.color = _origColor;
        _runeImage.material = _runeGlowMaterial;
        // The material colour starts at 64 times white (2 to the 6th) and settles on the rune's
        // original colour over one second.
        _runeImage.material.DOColor(_origColor, "_Color", 1f).From(Color.white * Mathf.Pow(2, 6), true);
    }

    public void DeactivateBattlerune()
    {
        _runeImage.material = runeNormalMaterialBase;
        _runeImage.color = Color.grey;
    }

    #region Tooltip Methods

    public void OnPointerEnter(PointerEventData eventData)
    {
        // Show tooltip
        tooltip.tooltipText.text = _tooltipText;

        // Tooltip position needs to be set manually.
        tooltip.UpdateLayoutAndActivate();
        // The tooltip is moved onto the indicator's own position after activation, so it appears
        // on the rune and not where it was last shown.
        tooltip.gameObject.transform.position = transform.position;
    }

    public void OnPointerExit(PointerEventData eventData)
    {
        tooltip.gameObject.SetActive(false);
    }

    #endregion
}

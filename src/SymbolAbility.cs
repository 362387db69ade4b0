/*
 * Ability icon button whose symbolFunction string picks both its tooltip key (symbolFunction +
 * "_DESCRIPTION") and its click action. The click toggles auto-attack or ultimate formulas on the
 * parent DetailsScript, and UpdateSymbol sets the sprite and label.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class SymbolAbility : IconButton
{
    [SerializeField] private TMP_Text _abilityNameText = default;
    public string symbolFunction = "";
    [SerializeField] private Image _abilityImage = default;

    private DetailsScript _detailsScript = default;

    protected override void Awake()
    {
        if (!Application.isPlaying) return;
        
        // The search includes inactive parents.
        _detailsScript = GetComponentInParent<DetailsScript>(true);

        TryGetComponents();
    }

    protected override void CreateTooltipText()
    {
        string localizationKey = symbolFunction + "_DESCRIPTION";
        string section = "Battle Preparation";
        // Gamepad uses the "Switch" section only when it has this key; otherwise the text comes
        // from Battle Preparation.
        if (MainManager.CurrentControlScheme == Common.EControlScheme.Gamepad && 
            LocalizationManager.Instance.LocalizationEntryExists("Switch", localizationKey))
        {
            section = "Switch";
        }
        
        _tooltipText = LocalizationManager.Instance.GetLocalizedString(section, localizationKey);
    }

    public void UpdateSymbol(Sprite sprite, string abilityText)
    {
        TryGetComponents();
        _abilityImage.sprite = sprite;
        _abilityNameText.text = abilityText;
    }

    public override void SymbolClicked()
    {
        // An empty function, or any value other than the two toggles, makes a click do nothing.
        if (symbolFunction == "")
        {
            return;
        }

        if (symbolFunction == "TOGGLE_BASIC_FORMULA")
        {
            _detailsScript.ToggleAutoAttackFormulas();
        }

        if (symbolFunction == "TOGGLE_ULTIMATE_FORMULA")
        {
            _detailsScript.ToggleUltimateFormulas();
        }
    }

    public override void SymbolLongPressed()
    {
        ShowTooltip();
    }

    private void TryGetComponents()
    {
        // Lookups run only while the image is unset, so UpdateSymbol also works before Awake has
        // run.
        if (_abilityImage != null) return;

        _abilityNameText = GetComponentInChildren<TMP_Text>(true);
        _abilityImage = GetComponent<Image>();
    }
}

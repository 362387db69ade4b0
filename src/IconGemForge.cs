/*
 * Gem icon on a modifier card that names the current biome and lists the stats its modifiers can
 * affect there. Awake captures the biome and builds the localized stat list once. The tooltip is
 * rebuilt on each show, and a click tells the parent card to choose its modifier.
 */
using System.Collections.Generic;
using UnityEngine;

public class IconGemForge : IconButton
{
    private ModifierCard _modifierCard;
    private MainManager.Biome _biome;
    private string _modifierOptionString;

    protected override void Awake() {
        if (!Application.isPlaying) return;
        _modifierCard = GetComponentInParent<ModifierCard>();
        _biome = MainManager.Instance.GetBiome();
        _modifierOptionString = "";
        // Names are joined with commas, so three options give A, B, C. The biome is read only in
        // Awake, so a later biome change does not reach this text.
        List<string> modifierStringOptions = ItemHelpers.statModifierOptionsForBiome[_biome];
        for (var i = 0; i < modifierStringOptions.Count; i++)
        {
            if (i != 0)
            {
                _modifierOptionString += ", ";
            }
            _modifierOptionString += LocalizationManager.Instance.GetLocalizedString("Classes and Stats", modifierStringOptions[i]);
        }
    }

    protected override void CreateTooltipText()
    {
        // The hex string has no leading #, so the tag below adds one.
        var biomeColorHex = ColorUtility.ToHtmlStringRGBA(DwarfDatabase.BiomeColors[_biome]);
        string colorString = "<color=#" + biomeColorHex + ">";

        _tooltipText = "<align=center><size=120%><line-height=80%>" + colorString;
        _tooltipText += LocalizationManager.Instance.GetLocalizedString("Battle Preparation", "FORGE_CARD");
        _tooltipText += "</size>\n" + LocalizationManager.Instance.GetLocalizedString("Battle Preparation", _biome.ToString());
        _tooltipText += "</line-height></color></align><size=80%>\n\n";
        _tooltipText += _modifierOptionString;
    }

    protected override void ShowTooltip()
    {
        CreateTooltipText();
        base.ShowTooltip();
    }

    public override void SymbolClicked()
    {
        _modifierCard.ChooseModifier(false);
    }
}

/*
 * Biome headline icon that shows the current biome's gem sprite and a tooltip listing what can be
 * obtained there. Awake fixes the biome and the sprite once. ShowTooltip rebuilds the tooltip text
 * from the current shop tier, level and unlocked halls each time it is shown, then hands off to
 * the base tooltip display. A click toggles the obtainable-items pop-out: it fades the pop-out out
 * if it is open, or fills it for the biome and shop tier otherwise.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;


public class IconGemHeadline : IconButton
{
    public ObtainableItemsPopout obtainableItemsPopout;

    Image _imageGem;
    MainManager.Biome _biome;

    Dictionary<MainManager.Biome, Sprite> _gemSprites = new Dictionary<MainManager.Biome, Sprite>();

    protected override void Awake()
    {
        if (!Application.isPlaying)
        {
            return;
        }

        _imageGem = GetComponent<Image>();

        // The biome is read once here and reused by the tooltip and the click handler for the life
        // of this instance.
        _biome = MainManager.Instance.GetBiome();

        Sprite[] allSprites = Resources.LoadAll<Sprite>("cards/card_gems");

        // Sprites are looked up by their position in the loaded sheet, so the sheet must hold at
        // least five sprites; a biome missing from this map throws when it is indexed below.
        _gemSprites.Add(MainManager.Biome.Forest, allSprites[1]);
        _gemSprites.Add(MainManager.Biome.MountainPass, allSprites[0]);
        _gemSprites.Add(MainManager.Biome.Cave, allSprites[2]);
        _gemSprites.Add(MainManager.Biome.Ruins, allSprites[3]);
        _gemSprites.Add(MainManager.Biome.Glacier, allSprites[4]);

        _imageGem.sprite = _gemSprites[_biome];
    }

    protected override void CreateTooltipText()
    {
        // The headline opens a rich-text color tag built from the biome's color as RGBA hex,
        // followed by the localized biome name.
        string hexString = ColorUtility.ToHtmlStringRGBA(DwarfDatabase.BiomeColors[_biome]);
        string color = "<color=#" + hexString + ">";

        _tooltipText = "<align=center><size=120%><line-height=80%>" + color;
        _tooltipText += LocalizationManager.Instance.GetLocalizedString("Battle Preparation", _biome.ToString());

        _tooltipText += "</line-height></color></align><size=80%>\n\n";

        _tooltipText += "<color=#b0b0b0ff>" + LocalizationManager.Instance.GetLocalizedString("Battle Preparation", "OBTAINABLE_ITEMS");

        var availableItems = ItemHelpers.Instance.GetAvailableItemListForBiome((int)MainManager.Instance.shopTier, _biome, false, true);
        // With no biome-specific items for this shop tier, the list falls back to a copy of the
        // basic items and the section is labeled as obtainable everywhere.
        if (availableItems.Count == 0)
        {
            availableItems = new List<string>(ItemHelpers.basicItems);
            _tooltipText += " - " + LocalizationManager.Instance.GetLocalizedString("Battle Preparation", "Everywhere");
        }
        else
        {
            _tooltipText += " - " + LocalizationManager.Instance.GetLocalizedString("Battle Preparation", _biome.ToString());
        }

        _tooltipText += "</color>\n";

        int i = 0;
        foreach (string itemType in availableItems)
        {
            if (i != 0)
            {
                _tooltipText += ", ";
            }
            _tooltipText += LocalizationManager.Instance.GetLocalizedString("Items", itemType);
            i++;
        }

        var availableArtifacts = ArtifactDatabase.Instance.GetAvailableArtifactListForBiome((int)MainManager.Instance.level, _biome, false);

        i = 0;
        // Artifacts go on their own line: the first one is preceded by a newline, later ones by
        // commas, and nothing is added if the list is empty.
        foreach (string artifactName in availableArtifacts)
        {
            if (i != 0)
            {
                _tooltipText += ", ";
            }
            else
            {
                _tooltipText += "\n";
            }
            _tooltipText += LocalizationManager.Instance.GetLocalizedString("Artifacts", artifactName);
            i++;
        }

        // Modifier sections are shown only after the forge hall is unlocked; otherwise the text
        // built so far is kept as the tooltip.
        if (!SaveDataManager.Instance.globalData.unlockedHalls.Contains("forge"))
        {
            return;
        }

        //now obtainable modifiers
        _tooltipText += "\n\n<color=#b0b0b0ff>" + LocalizationManager.Instance.GetLocalizedString("Battle Preparation", "OBTAINABLE_MODIFIERS");
        _tooltipText += " - " + LocalizationManager.Instance.GetLocalizedString("Battle Preparation", _biome.ToString());

        _tooltipText += "</color>\n";

        string str = "";

        // Stat names are joined with commas; e.g. two entries produce "A, B" using their localized
        // names.
        List<string> stats = ItemHelpers.statModifierOptionsForBiome[_biome];
        for (int i2 = 0; i2 < stats.Count; i2++)
        {
            if (i2 != 0)
            {
                str += ", ";
            }
            str += LocalizationManager.Instance.GetLocalizedString("Classes and Stats", stats[i2]);
        }

        _tooltipText += str;

        Dictionary<string, int> mythicModifiers = ItemHelpers.Instance.GetAllForgeMythicOptionsForBiome(null, _biome);
        // The mythic section is added only when the biome has at least one mythic forge option.
        if (mythicModifiers.Count == 0)
        {
            return;
        }

        _tooltipText += "\n\n<color=#b0b0b0ff>" + LocalizationManager.Instance.GetLocalizedString("Battle Preparation", "OBTAINABLE_MODIFIERS");
        _tooltipText += " - " + LocalizationManager.Instance.GetLocalizedString("Battle Preparation", _biome.ToString());

        _tooltipText += " - " + LocalizationManager.Instance.GetLocalizedString("Items", "mythic");

        _tooltipText += "</color>\n";

        string str2 = "";

        i = 0;
        foreach (KeyValuePair<string, int> entry in mythicModifiers)
        {
            if (i != 0)
            {
                str2 += ", ";
            }

            // Each mythic key picks a format string by appending Forge to the key, and the
            // option's integer value is formatted into it; three keys also get the item category
            // they apply to.
            string mythicModString = string.Format(LocalizationManager.Instance.GetLocalizedString("Classes and Stats", entry.Key + "Forge"), entry.Value);

            if (entry.Key == "blockChance")
            {
                mythicModString += " (" + LocalizationManager.Instance.GetLocalizedString("Items", "shields") + ")";
            }
            else if (entry.Key == "chanceToBleed")
            {
                mythicModString += " (" + LocalizationManager.Instance.GetLocalizedString("Items", "melee weapons") + ")";
            }
            else if (entry.Key == "rangeIncrease")
            {
                mythicModString += " (" + LocalizationManager.Instance.GetLocalizedString("Items", "ranged weapons") + ")";
            }

            str2 += mythicModString;
            i++;
        }

        _tooltipText += str2;
    }

    protected override void ShowTooltip()
    {
        // Rebuilding here keeps the tooltip in step with the shop tier, level and unlocks each
        // time it is shown, instead of reusing only the text built in Start.
        CreateTooltipText();

        base.ShowTooltip();
    }

    public override void SymbolClicked()
    {
        if (obtainableItemsPopout == null)
        {
            return;
        }

        if (obtainableItemsPopout.gameObject.activeSelf)
        {
            obtainableItemsPopout.GetComponent<ObjectFadeInOutAnimations>().PanelFadeOut();
        }
        else
        {
            obtainableItemsPopout.UpdateObtainableItems(_biome, (int)MainManager.Instance.shopTier);
        }
    }
}

/*
 * Builds and shows the tooltip for a card's gem icon, listing what the card's biome can yield. It
 * reads the biome and card type from the parent ButtonCreator and routes clicks and hotkeys to the
 * parent EventButton. The tooltip is rebuilt on every show, so it follows the current shop tier,
 * level and unlocked halls. Its sections are a coloured header with card type and biome, then
 * obtainable items and artifacts, then ordinary and mythic stat modifiers once the forge is
 * unlocked. Gamepad navigation goes down to the first enemy on the card and nowhere upward.
 */
using System.Collections.Generic;
using UnityEngine;
using OPS.AntiCheat.Field;

public class IconGemEvent : IconButton
{
    /// <summary>
    /// Both parent components are looked up once in Awake; every tooltip and input method relies on
    /// them being present.
    /// </summary>
    private ButtonCreator _buttonCreator;
    private EventButton _eventButton;

    protected override void Awake()
    {
        if (!Application.isPlaying)
        {
            return;
        }

        _buttonCreator = GetComponentInParent<ButtonCreator>();
        _eventButton = GetComponentInParent<EventButton>();
    }

    protected override void CreateTooltipText()
    {
        // ToHtmlStringRGBA yields eight hex digits including alpha, so the header is tinted in the
        // biome's colour with its transparency.
        string hex = ColorUtility.ToHtmlStringRGBA(DwarfDatabase.BiomeColors[_buttonCreator.biome]);
        string hexColor = "<color=#" + hex + ">";

        _tooltipText = "<align=center><size=120%><line-height=80%>" + hexColor;

        switch (_buttonCreator.cardType)
        {
            case ButtonCreator.CardType.Battle:
                _tooltipText += LocalizationManager.Instance.GetLocalizedString("Battle Preparation", "BATTLE_CARD");
                break;
            case ButtonCreator.CardType.Item:
                _tooltipText += LocalizationManager.Instance.GetLocalizedString("Battle Preparation", "ITEM_CARD");
                break;
            case ButtonCreator.CardType.Recruit:
                _tooltipText += LocalizationManager.Instance.GetLocalizedString("Battle Preparation", "RECRUIT_CARD");
                break;
            // Next-biome cards get no card name, only the biome line.
            case ButtonCreator.CardType.NextBiome:
                break;
        }

        // The Basic biome adds no name line under the card type.
        if (_buttonCreator.biome != MainManager.Biome.Basic)
        {
            _tooltipText += "</size>\n" + LocalizationManager.Instance.GetLocalizedString("Battle Preparation", _buttonCreator.biome.ToString());
        }

        _tooltipText += "</line-height></color>";

        // The hint line also closes the centre alignment; without the hint the text only gets a
        // blank line.
        if (MainManager.ShowStandaloneTooltip)
        {
            _tooltipText += "\n<size=80%><color=#fadd8cff>" + LocalizationManager.Instance.GetLocalizedString("Battle Preparation", "CARD_DETAILS_INFO") + "</color></align>\n\n";
        }
        else
        {
            _tooltipText += "\n\n";
        }

        _tooltipText += "<color=#b0b0b0ff>" + LocalizationManager.Instance.GetLocalizedString("Battle Preparation", "OBTAINABLE_ITEMS");

        List<string> availableItems = ItemHelpers.Instance.GetAvailableItemListForBiome(MainManager.Instance.shopTier, _buttonCreator.biome, false, true);
        // When the biome has no items of its own, the list falls back to a new list built from the
        // basic items, and the heading says they are found everywhere instead of naming the biome.
        if (availableItems.Count == 0)
        {
            availableItems = new List<string>(ItemHelpers.basicItems);
            _tooltipText += " - " + LocalizationManager.Instance.GetLocalizedString("Battle Preparation", "Everywhere");
        }
        else
        {
            _tooltipText += " - " + LocalizationManager.Instance.GetLocalizedString("Battle Preparation", _buttonCreator.biome.ToString());
        }

        _tooltipText += "</color>\n";

        // count only decides the separator: three items give "A, B, C" with no leading comma.
        int count = 0;
        foreach (string item in availableItems)
        {
            if (count != 0)
            {
                _tooltipText += ", ";
            }

            _tooltipText += LocalizationManager.Instance.GetLocalizedString("Items", item);

            count++;
        }

        // artifacts
        List<string> availableArtifacts = ArtifactDatabase.Instance.GetAvailableArtifactListForBiome(MainManager.Instance.level, _buttonCreator.biome, false);

        count = 0;
        // The first artifact is preceded by a newline instead of a comma, so an empty artifact
        // list adds nothing at all.
        foreach (string item in availableArtifacts)
        {
            if (count != 0)
            {
                _tooltipText += ", ";
            }
            else
            {
                _tooltipText += "\n";
            }

            _tooltipText += LocalizationManager.Instance.GetLocalizedString("Artifacts", item);
            count++;
        }

        // check if forge is unlocked
        if (!SaveDataManager.Instance.globalData.unlockedHalls.Contains("forge"))
        {
            // Modifier sections appear only after the forge hall is unlocked.
            return;
        }

        // stat modifiers
        List<string> availableStatModifiers = ItemHelpers.statModifierOptionsForBiome[_buttonCreator.biome];
        // An empty ordinary modifier list ends the tooltip here, so the mythic section is skipped
        // as well.
        if (availableStatModifiers.Count == 0)
        {
            return;
        }

        _tooltipText += "\n\n<color=#b0b0b0ff>" + LocalizationManager.Instance.GetLocalizedString("Battle Preparation", "OBTAINABLE_MODIFIERS");
        _tooltipText += " - " + LocalizationManager.Instance.GetLocalizedString("Battle Preparation", _buttonCreator.biome.ToString());
        _tooltipText += "</color>\n";

        string modifiersString = "";
        for (int i = 0; i < availableStatModifiers.Count; i++)
        {
            if (i != 0)
            {
                modifiersString += ", ";
            }

            modifiersString += LocalizationManager.Instance.GetLocalizedString("Classes and Stats", availableStatModifiers[i]);
        }

        _tooltipText += modifiersString;

        // mythic modifiers
        Dictionary<string, int> availableMythicStatModifiers = ItemHelpers.Instance.GetAllForgeMythicOptionsForBiome(null, _buttonCreator.biome);
        // The mythic lookup is called with null as its first argument; an empty result leaves the
        // tooltip ending with the ordinary modifiers.
        if (availableMythicStatModifiers.Count == 0)
        {
            return;
        }

        _tooltipText += "\n\n<color=#b0b0b0ff>" + LocalizationManager.Instance.GetLocalizedString("Battle Preparation", "OBTAINABLE_MODIFIERS");
        _tooltipText += " - " + LocalizationManager.Instance.GetLocalizedString("Battle Preparation", _buttonCreator.biome.ToString());
        _tooltipText += " - " + LocalizationManager.Instance.GetLocalizedString("Items", "mythic");
        _tooltipText += "</color>\n";

        string mythicModifiersString = "";
        count = 0;
        foreach (var mythicStat in availableMythicStatModifiers)
        {
            if (count != 0)
            {
                mythicModifiersString += ", ";
            }

            // Each entry's localised "<key>Forge" text is used as a format string that receives
            // the value. For example, key "blockChance" with value 5 formats that text with 5 and
            // then gains a localised " (shields)" suffix.
            string description = string.Format(LocalizationManager.Instance.GetLocalizedString("Classes and Stats", mythicStat.Key + "Forge"), mythicStat.Value);

            if (mythicStat.Key == "blockChance")
            {
                description += " (" + LocalizationManager.Instance.GetLocalizedString("Items", "shields") + ")";
            }
            else if (mythicStat.Key == "chanceToBleed")
            {
                description += " (" + LocalizationManager.Instance.GetLocalizedString("Items", "melee weapons") + ")";
            }
            else if (mythicStat.Key == "rangeIncrease")
            {
                description += " (" + LocalizationManager.Instance.GetLocalizedString("Items", "ranged weapons") + ")";
            }

            mythicModifiersString += description;
            count++;
        }

        _tooltipText += mythicModifiersString;
    }

    /// <summary>
    /// Rebuilding right before each display keeps the text in step with the current tier, level and
    /// unlocks, because this class does not rebuild it anywhere else.
    /// </summary>
    protected override void ShowTooltip()
    {
        CreateTooltipText();
        base.ShowTooltip();
    }

    public override void SymbolClicked()
    {
        // Clicks do nothing under gamepad control; the popup opens only for other control schemes.
        if (MainManager.CurrentControlScheme == Common.EControlScheme.Gamepad)
        {
            return;
        }
         
        _eventButton.OpenObtainableItemsPopup();
    }

    protected override void HotkeyPressed()
    {
        // Ignored while more than one scene is loaded; otherwise it asks the event button to
        // select the card.
        if (SceneControlManager.Instance.GetNumberOfCurrentScenes() > 1)
        {
            return;
        }

        _eventButton.PerformAction(EventButton.UserIntention.SelectCard);
    }

    private void Update()
    {
        if (!Application.isPlaying)
        {
            return;
        }

        if (SceneControlManager.Instance.GetNumberOfCurrentScenes() > 1)
        {
            return;
        }

        base.Update();
    }

    public override UnityEngine.UI.Selectable FindSelectableOnDown()
    {
        List<UIEnemy> uiEnemyList = _buttonCreator.uIEnemys;
        // Returns null, meaning no downward target, when the card has no enemy list or the list is
        // empty.
        if (uiEnemyList == null || uiEnemyList.Count <= 0)
        {
            return null;
        }
        return uiEnemyList[0];
    }

    public override UnityEngine.UI.Selectable FindSelectableOnUp()
    {
        // Upward navigation from the gem is always blocked.
        return null;
    }
}

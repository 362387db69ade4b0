/*
 * Shows a localized tooltip for a navigation option, followed by a line naming its saved hotkey.
 * Awake caches the text component and looks up every description and hotkey label once. Start then
 * hides the object. Each call to ShowTooltipForNavigation rebuilds the text from that cache and
 * the player's keybindings, then shows the tooltip and resizes its layout.
 */
using TMPro;
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.UI;
public class TooltipInfoNavigation : BaseTooltip
{
    private Dictionary<string, string> _localizedStrings = new Dictionary<string, string>();
    private TMP_Text _tooltipText;
    /// <summary>
    /// The dictionary keys must match NavigationOption.ToString() exactly, because
    /// ShowTooltipForNavigation looks them up with the indexer. Awake runs only once per instance,
    /// so Add never meets a duplicate key.
    /// </summary>
    private void Awake()
    {   
        _tooltipText = GetComponentInChildren<TMP_Text>();
        _localizedStrings.Add("Inventory", LocalizationManager.Instance.GetLocalizedString("Battle Preparation", "inventory description"));
        _localizedStrings.Add("Menu", LocalizationManager.Instance.GetLocalizedString("Battle Preparation", "menu description"));
        _localizedStrings.Add("Formation", LocalizationManager.Instance.GetLocalizedString("Battle Preparation", "formation description"));
        _localizedStrings.Add("Forge", LocalizationManager.Instance.GetLocalizedString("Battle Preparation", "forge description"));
        _localizedStrings.Add("Storage", LocalizationManager.Instance.GetLocalizedString("Battle Preparation", "storage description"));
        _localizedStrings.Add("Tavern", LocalizationManager.Instance.GetLocalizedString("Battle Preparation", "tavern description"));
        _localizedStrings.Add("BattleCards", LocalizationManager.Instance.GetLocalizedString("Battle Preparation", "BATTLE_HALL_DESCRIPTION"));
        _localizedStrings.Add("ItemCards", LocalizationManager.Instance.GetLocalizedString("Battle Preparation", "ITEM_HALL_DESCRIPTION"));
        _localizedStrings.Add("RecruitCards", LocalizationManager.Instance.GetLocalizedString("Battle Preparation", "RECRUIT_HALL_DESCRIPTION"));
        _localizedStrings.Add("Raid", LocalizationManager.Instance.GetLocalizedString("Battle Preparation", "RAID_HALL_DESCRIPTION"));
        _localizedStrings.Add("Runes", LocalizationManager.Instance.GetLocalizedString("Battle Preparation", "runes description"));
        _localizedStrings.Add("CardDecks", LocalizationManager.Instance.GetLocalizedString("Battle Preparation", "CARD_DECKS_DESCRIPTION"));
        _localizedStrings.Add("HOTKEY",  LocalizationManager.Instance.GetLocalizedString("Battle Preparation", "HOTKEY"));
        _localizedStrings.Add("HOTKEY_NOT_SET",  LocalizationManager.Instance.GetLocalizedString("Battle Preparation", "HOTKEY_NOT_SET"));
        _localizedStrings.Add("HOTKEY_SET_INFO",  LocalizationManager.Instance.GetLocalizedString("Battle Preparation", "HOTKEY_SET_INFO"));

    }
    public void Start()
    {
        gameObject.SetActive(false);
    }

    public void ShowTooltipForNavigation(NavigationOption navigationOption){
        
        // An option with no entry in the dictionary throws KeyNotFoundException here.
        _tooltipText.text = _localizedStrings[navigationOption.ToString()];
        // The keybinding name is the option name plus "Key", so Forge looks up "ForgeKey".
        string keyName = navigationOption.ToString()+"Key";
        string keyValueText = _localizedStrings["HOTKEY_NOT_SET"];
        if(SaveDataManager.Instance.playerSettings.keybindings.ContainsKey(keyName))
        {
            keyValueText = SaveDataManager.Instance.playerSettings.keybindings[keyName].ToString();
        }

        // For Forge bound to F, this appends a blank line and then "HOTKEY: F HOTKEY_SET_INFO" in
        // localized form, at 80% size and in a pale gold color.
        _tooltipText.text += "\n\n<size=80%><color="+ "#fadd8cff" + ">" + _localizedStrings["HOTKEY"] +": " + keyValueText + " "+  _localizedStrings["HOTKEY_SET_INFO"] +"</color>";


        UpdateLayoutAndActivate();
    }
    private void UpdateLayoutAndActivate(){
        gameObject.SetActive(true);
        // The object is activated first so its layout components are enabled when the rebuild
        // runs. The tooltip then takes the size of the new text at once.
        LayoutRebuilder.ForceRebuildLayoutImmediate((RectTransform)transform);
    }
}

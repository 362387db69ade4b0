/*
 * Shows a localized tooltip for each area of a battle-preparation map screen. Awake finds the text
 * component and loads every needed string once from the "Battle Preparation" table into a
 * dictionary, and Start then hides the tooltip. Each Show method writes one cached string into the
 * text and activates the object. The five hall methods first read the unlockedHalls dictionary on
 * mapFunctions to choose between the description and the locked text, so mapFunctions must be
 * assigned before they run.
 */
using System.Collections.Generic;
using TMPro;
using UnityEngine;

public class TooltipMapInfo : BaseTooltip
{
    /// <summary>
    /// Supplies unlockedHalls, which the hall methods index with the keys "skills", "formation",
    /// "forge", "storage" and "tavern".
    /// </summary>
    public MapFunctions mapFunctions;
    
    /// <summary>
    /// Set in Awake to the first TMP_Text found on this object or its children; every Show method
    /// overwrites its text.
    /// </summary>
    private TMP_Text tooltipText;
    
    /// <summary>
    /// Filled once in Awake so that showing a tooltip needs no further localization lookup. Reading
    /// a key that was never added throws KeyNotFoundException.
    /// </summary>
    private Dictionary<string, string> _localizedStrings = new Dictionary<string, string>();

    private void Awake()
    {
        // Every Show method writes through this reference, so Awake must run before any of them.
        tooltipText = GetComponentInChildren<TMP_Text>();
        // Add throws on a duplicate key, so each key appears only once in this block; every key
        // read by a Show method is loaded here.
        _localizedStrings.Add("entrance description", LocalizationManager.Instance.GetLocalizedString("Battle Preparation", "entrance description"));
        _localizedStrings.Add("inventory description", LocalizationManager.Instance.GetLocalizedString("Battle Preparation", "inventory description"));
        _localizedStrings.Add("menu description", LocalizationManager.Instance.GetLocalizedString("Battle Preparation", "menu description"));
        _localizedStrings.Add("skills description", LocalizationManager.Instance.GetLocalizedString("Battle Preparation", "skills description"));
        _localizedStrings.Add("skills locked", LocalizationManager.Instance.GetLocalizedString("Battle Preparation", "skills locked"));
        _localizedStrings.Add("formation description", LocalizationManager.Instance.GetLocalizedString("Battle Preparation", "formation description"));
        _localizedStrings.Add("formation locked", LocalizationManager.Instance.GetLocalizedString("Battle Preparation", "formation locked"));
        _localizedStrings.Add("forge description", LocalizationManager.Instance.GetLocalizedString("Battle Preparation", "forge description"));
        _localizedStrings.Add("forge locked", LocalizationManager.Instance.GetLocalizedString("Battle Preparation", "forge locked"));
        _localizedStrings.Add("storage description", LocalizationManager.Instance.GetLocalizedString("Battle Preparation", "storage description"));
        _localizedStrings.Add("storage locked", LocalizationManager.Instance.GetLocalizedString("Battle Preparation", "storage locked"));
        _localizedStrings.Add("tavern description", LocalizationManager.Instance.GetLocalizedString("Battle Preparation", "tavern description"));
        _localizedStrings.Add("tavern locked", LocalizationManager.Instance.GetLocalizedString("Battle Preparation", "tavern locked"));
    }

    private void Start()
    {
        // Hides the tooltip once setup is done; it stays hidden until a Show method activates it,
        // and this class never deactivates it again.
        gameObject.SetActive(value: false);
    }

    /// <summary>
    /// Entrance, inventory and menu have no locked state, so they always show their description.
    /// </summary>
    public void ShowTooltipEntrance()
    {
        tooltipText.text = _localizedStrings["entrance description"];
        gameObject.SetActive(value: true);
    }

    public void ShowTooltipInventory()
    {
        tooltipText.text = _localizedStrings["inventory description"];
        gameObject.SetActive(value: true);
    }

    public void ShowTooltipMenu()
    {
        tooltipText.text = _localizedStrings["menu description"];
        gameObject.SetActive(value: true);
    }

    public void ShowTooltipSkills()
    {
        // For example, when unlockedHalls["skills"] is false, the "skills locked" text is shown
        // instead of the description.
        if (mapFunctions.unlockedHalls["skills"])
        {
            tooltipText.text = _localizedStrings["skills description"];
        }
        else
        {
            tooltipText.text = _localizedStrings["skills locked"];
        }
        gameObject.SetActive(value: true);
    }

    public void ShowTooltipFormation()
    {
        // Uses the same unlocked-or-locked choice as the skills hall, keyed by "formation".
        if (mapFunctions.unlockedHalls["formation"])
        {
            tooltipText.text = _localizedStrings["formation description"];
        }
        else
        {
            tooltipText.text = _localizedStrings["formation locked"];
        }
        gameObject.SetActive(value: true);
    }

    public void ShowTooltipForge()
    {
        if (mapFunctions.unlockedHalls["forge"])
        {
            tooltipText.text = _localizedStrings["forge description"];
        }
        else
        {
            tooltipText.text = _localizedStrings["forge locked"];
        }
        gameObject.SetActive(value: true);
    }

    public void ShowTooltipStorage()
    {
        if (mapFunctions.unlockedHalls["storage"])
        {
            tooltipText.text = _localizedStrings["storage description"];
        }
        else
        {
            tooltipText.text = _localizedStrings["storage locked"];
        }
        gameObject.SetActive(value: true);
    }

    public void ShowTooltipTavern()
    {
        // Uses the same choice, keyed by "tavern"; the text is set before the object is activated.
        if (mapFunctions.unlockedHalls["tavern"])
        {
            tooltipText.text = _localizedStrings["tavern description"];
        }
        else
        {
            tooltipText.text = _localizedStrings["tavern locked"];
        }
        gameObject.SetActive(value: true);
    }
}

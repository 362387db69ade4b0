/*
 * Pause-menu tooltip that starts hidden. Each public method fills the child text with a localized
 * string from the "Main Menu" table, then shows the tooltip; a later call replaces the earlier
 * text.
 */
using System.Collections.Generic;
using TMPro;
using UnityEngine;

public class TooltipPauseMenu : BaseTooltip
{
    private TMP_Text _tooltipText;
    private Dictionary<string, string> _localizedStrings = new Dictionary<string, string>();

    private void Awake()
    {
        // Cached once so the Generate methods can write text without another lookup; this takes
        // the first TMP_Text on this object or its children.
        _tooltipText = GetComponentInChildren<TMP_Text>();
    }

    private void Start()
    {
        // Runs after Awake has cached the text, so the tooltip stays invisible until a Generate
        // method activates it.
        base.gameObject.SetActive(value: false);
    }

    public void GenerateModeTooltip()
    {
        // The text is assigned before activation, so the tooltip never shows stale content.
        _tooltipText.text = LocalizationManager.Instance.GetLocalizedString("Main Menu", "MainMenu/Canvas/PopoutContainer/ModeInfoPopout/Text (TMP)");
        base.gameObject.SetActive(value: true);
    }

    public void GenerateAutosellTooltip()
    {
        _tooltipText.text = LocalizationManager.Instance.GetLocalizedString("Main Menu", "MainMenu/Canvas/PopoutContainer/AutosellInfoPopout/Text (TMP)");
        base.gameObject.SetActive(value: true);
    }

    public void GenerateEventPromptTooltip()
    {
        _tooltipText.text = LocalizationManager.Instance.GetLocalizedString("Main Menu", "EVENT_PROMPT_DESCRIPTION");
        base.gameObject.SetActive(value: true);
    }

    public void GenerateBattlePreparationTooltip()
    {
        _tooltipText.text = LocalizationManager.Instance.GetLocalizedString("Main Menu", "BATTLE_PREPARATION_DESCRIPTION");
        base.gameObject.SetActive(value: true);
    }
}

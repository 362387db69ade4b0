/*
 * Fills a text tooltip with localized content and shows it. Awake caches the fixed strings once,
 * taking the details, sell and retire texts from the "Switch" table when the control scheme is
 * gamepad at that moment, and then hides the object. Each public method overwrites the text,
 * adding inline color and size markup where needed, and ends in UpdateLayoutAndActivate. That
 * method shows the object and rebuilds its layout so its size matches the new text.
 */
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Common;

public class TooltipInfo : FindableBaseTooltip {

  /// <summary>
  /// Filled once in Awake; Add throws on a repeated key, and the public methods' lookups throw if
  /// Awake has not run.
  /// </summary>
  private readonly Dictionary<string, string> _localizedStrings = new Dictionary<string, string>();

  private TMP_Text tooltipText;

  protected override void Awake() {
    base.Awake();
    tooltipText = GetComponentInChildren<TMP_Text>();
    _localizedStrings.Add(key: "exp needed", LocalizationManager.Instance.GetLocalizedString(  table: "Battle Preparation", key: "exp needed"));
    _localizedStrings.Add(key: "next battle exp", LocalizationManager.Instance.GetLocalizedString(  table: "Battle Preparation", key: "next battle exp"));
    _localizedStrings.Add(key: "coming soon", LocalizationManager.Instance.GetLocalizedString(  table: "Battle Preparation", key: "coming soon"));
    _localizedStrings.Add(key: "beer exp description", LocalizationManager.Instance.GetLocalizedString(  table: "Battle Preparation", key: "beer exp description"));
    _localizedStrings.Add(key: "HOTKEY", LocalizationManager.Instance.GetLocalizedString(  table: "Battle Preparation", key: "HOTKEY"));
    _localizedStrings.Add(key: "HOTKEY_NOT_SET", LocalizationManager.Instance.GetLocalizedString(  table: "Battle Preparation", key: "HOTKEY_NOT_SET"));
    _localizedStrings.Add(key: "HOTKEY_SET_INFO", LocalizationManager.Instance.GetLocalizedString(  table: "Battle Preparation", key: "HOTKEY_SET_INFO"));

    if (MainManager.CurrentControlScheme == EControlScheme.Gamepad)
    {
      // The trailing newline separates this header from the lines GenerateExpTooltip appends.
      _localizedStrings.Add(key: "details info", LocalizationManager.Instance.GetLocalizedString(  table: "Switch", key: "details info") + "\n");
      _localizedStrings.Add(key: "sell description", LocalizationManager.Instance.GetLocalizedString(  table: "Switch", key: "sell description"));
      _localizedStrings.Add(key: "retire description", LocalizationManager.Instance.GetLocalizedString(  table: "Switch", key: "retire description"));      
    }
    else
    {
      _localizedStrings.Add(key: "details info", LocalizationManager.Instance.GetLocalizedString(  table: "Battle Preparation", key: "details info") + "\n");
      _localizedStrings.Add(key: "sell description", LocalizationManager.Instance.GetLocalizedString(  table: "Battle Preparation", key: "sell description"));
      _localizedStrings.Add(key: "retire description", LocalizationManager.Instance.GetLocalizedString(  table: "Battle Preparation", key: "retire description"));  
    }

    // Stays hidden until a public method calls UpdateLayoutAndActivate.
    gameObject.SetActive(false);
  }

  /// <summary>
  /// Shows the experience still missing and, once a battle is chosen, what the next battle would
  /// grant. E.g. exp 80 and 200 for the next level give 120 required; a base of 100 with multiplier
  /// 1.25 floors to 125, shown green because it covers 120.
  /// </summary>
  public void GenerateExpTooltip(Dwarf dwarf) {
    int exp = (int) dwarf.exp;
    int expForNextLevel = dwarf.GetExpForNextLevel();
    float multiplier = DwarfHelpers.Instance.GetExpMultiplier(dwarf);
    int nextBattleExp = Mathf.FloorToInt(MainManager.Instance.GetNextBattleExp() * multiplier);
    int requiredExp = expForNextLevel - exp;
    
    // This local string shadows the field, hence this.tooltipText when assigning.
    string tooltipText = _localizedStrings[key: "details info"];
    tooltipText += _localizedStrings[key: "exp needed"] + ": <color=#40c4ffff>" + requiredExp + "</color>\n";
    
    if (MainManager.Instance.battleChosen)
    {
      if (nextBattleExp >= requiredExp){
        tooltipText += _localizedStrings[key: "next battle exp"] + ": <color=green>" + nextBattleExp + "</color>\n";
      } else {
        tooltipText += _localizedStrings[key: "next battle exp"] + ": <color=red>" + nextBattleExp + "</color>\n";
      }
    }
    
    this.tooltipText.text = tooltipText;

    UpdateLayoutAndActivate();
  }

  public void GenerateStatInfoTooltip(string statString) {
    // Looked up on each call rather than cached, using statString plus " description" as the key.
    tooltipText.text = LocalizationManager.Instance.GetLocalizedString(  table: "Classes and Stats", statString + " description");

    UpdateLayoutAndActivate();
  }

  public void ShowComingSoonTooltip() {
    tooltipText.text = _localizedStrings[key: "coming soon"];

    UpdateLayoutAndActivate();
  }

  public void ShowBeerExpTooltip() {
    tooltipText.text = _localizedStrings[key: "beer exp description"];

    UpdateLayoutAndActivate();
  }

  public void ShowSellInfo(string hotkeyString) {
    tooltipText.text = _localizedStrings[key: "sell description"] + "\n";
    tooltipText.text += _localizedStrings[key: "retire description"];

    // Only an empty string is replaced; a null hotkey is concatenated as empty text.
    if (hotkeyString == "")
      hotkeyString = _localizedStrings[key: "HOTKEY_NOT_SET"];

    tooltipText.text += "\n\n<size=80%><color=#fadd8cff>" + _localizedStrings[key: "HOTKEY"] + ": " + hotkeyString + " " + _localizedStrings[key: "HOTKEY_SET_INFO"] + "</color>";
      
    UpdateLayoutAndActivate();
  }

  /// <summary>
  /// Activates first so the rebuild runs on an active hierarchy and the rect reflects the new text
  /// this frame instead of after the next layout pass.
  /// </summary>
  private void UpdateLayoutAndActivate() {
    gameObject.SetActive(true);
    LayoutRebuilder.ForceRebuildLayoutImmediate((RectTransform) transform);
  }

  public void GenerateTagInfoTooltip(string tagString, string localizedTagWithFormulaInfo) {

    // Centred yellow heading localized from tagString, then a blank line at 60% line height before
    // the caller's text, which is appended unchanged.
    tooltipText.text = "<align=center><color=yellow>" + LocalizationManager.Instance.GetLocalizedString("Classes and Stats", tagString) + "</color></align><line-height=60%>\n\n</line-height>";

    tooltipText.text += localizedTagWithFormulaInfo;

    UpdateLayoutAndActivate();
  }
}

/*
 * Sets the pause menu headline: a fixed settings label when the title scene is loaded, otherwise
 * the current clan's game mode, with a smaller extra line in Eternal battle mode.
 */
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.SceneManagement;

public class HeadlinePauseMenu : MonoBehaviour {
    private TMP_Text _headlineText;
    /// <summary>
    /// Localized mode names keyed by the strings GetModeForClan returns, plus the Eternal tag.
    /// </summary>
    private Dictionary<string, string> _localizedStrings = new Dictionary<string, string>();
    
    private void Awake () {
        _headlineText = GetComponentInChildren<TMP_Text>();
        _localizedStrings.Add("Glory", LocalizationManager.Instance.GetLocalizedString("Main Menu", "glory mode"));
        _localizedStrings.Add("Death", LocalizationManager.Instance.GetLocalizedString("Main Menu", "death mode"));
        _localizedStrings.Add("Loot", LocalizationManager.Instance.GetLocalizedString("Main Menu", "loot mode"));
        _localizedStrings.Add("Eternal", LocalizationManager.Instance.GetLocalizedString("Main Menu", "ETERNAL"));
    }

    private void Start () {
        // When the title scene is loaded, the clan mode is skipped and the fixed label is shown
        // instead.
        if (SceneManager.GetSceneByBuildIndex(SceneControlManager.TITLESCENE_ID).isLoaded) {
            _headlineText.text = LocalizationManager.Instance.GetLocalizedString("Main Menu","TitleScene/UI/Canvas/Icons/IconSettings/Text (TMP)");
            return;
        }
        
        // A mode string other than Glory, Death or Loot throws KeyNotFoundException here.
        _headlineText.text = _localizedStrings[SaveDataManager.Instance.GetModeForClan()] + "\n";
        if (MainManager.Instance.battleMode == MainManager.BattleMode.Eternal) {
            _headlineText.text += "<size=50%>" + _localizedStrings["Eternal"];
        }
    }
}

/*
 * Rune purchase confirmation. InitPrompt stores the rune and selection panel, shows the cost in
 * the localized prompt and fades in. ConfirmBuy must come after it to buy that rune and reload the
 * panel.
 */
using TMPro;
using UnityEngine;

public class BuyRunePopout : MonoBehaviour
{
    public TMP_Text buyText;

    private Rune _runeToBuy;
    private RuneSelectionPanel _runeSelectionPanel;

    public void InitPrompt(int cost, Rune rune, RuneSelectionPanel runeSelectionPanel)
    {
        _runeToBuy = rune;
        _runeSelectionPanel = runeSelectionPanel;

        string costText = "<color=#40c4ffff>" + cost + "</color>";
        string promptMessage = LocalizationManager.Instance.GetLocalizedString("Runes", "RUNE_BUY_PROMPT");
        
        // The prompt's first format placeholder receives the color-tagged cost.
        buyText.text = string.Format(promptMessage, costText);
        gameObject.GetComponent<ObjectFadeInOutAnimations>().PanelFadeIn();
    }

    public void ConfirmBuy()
    {
        RuneCircle.Instance.BuyRune(_runeToBuy);
        _runeSelectionPanel.ReloadRuneSelectionPanel(_runeToBuy);
    }
}

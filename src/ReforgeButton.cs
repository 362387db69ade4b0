/*
 * Reroll button for the three modifier cards. On activation it charges
 * ForgeManager.Instance.hammerCost gold and rerolls the unlocked cards. If no card can reroll or
 * the gold can't be paid, it shakes all three. Update copies hammerCost into the cost label
 * whenever it changes, and the tooltip is built from strings localized once in Awake.
 */
using Common.UI;
using System.Collections.Generic;
using TMPro;
using UnityEngine;

public class ReforgeButton : IconButton {
    public ModifierCard         modCard1;
    public ModifierCard         modCard2;
    public ModifierCard         modCard3;
    private TMP_Text            _costText;
    /// <summary>
    /// Last cost written to the label; compared each frame with ForgeManager's value.
    /// </summary>
    private int                 _hammerCost;
    private Dictionary<string, string> _localizedStrings = new Dictionary<string, string>();


    protected override void Awake() {
        if (!Application.isPlaying) {
            return;
        }
        
        _costText = GetComponentInChildren<TMP_Text>();
        // _hammerCost is still 0 here, so the label shows the real cost after the first Update.
        _costText.text = "<color=yellow>" + UIHelpers.NumberToDisplayString(_hammerCost);

        _localizedStrings.Add("gold cost", LocalizationManager.Instance.GetLocalizedString("Battle Preparation", "gold cost"));
        _localizedStrings.Add("reroll", LocalizationManager.Instance.GetLocalizedString("Battle Preparation", "EventScene/Canvas/Buttons/RerollButton/ButtonText (TMP)"));
        string locUI = "Battle Preparation";
        // Gamepad players get the reroll description from the "Switch" localization table instead.
        if (MainManager.CurrentControlScheme == Common.EControlScheme.Gamepad) {
            locUI = "Switch";
        }
        _localizedStrings.Add("reroll description",  LocalizationManager.Instance.GetLocalizedString(locUI, "reroll description"));
    }


    protected override void CreateTooltipText() {
        _tooltipText = "<align=center><size=125%>" + _localizedStrings["reroll"] + "\n\n";
        // The "gold cost" string is a format string that takes the current hammer cost as {0}.
        _tooltipText += string.Format(_localizedStrings["gold cost"], ForgeManager.Instance.hammerCost) + "\n\n";
        _tooltipText += "</size></align><align=left>" + _localizedStrings["reroll description"];
    }


    public override void SymbolClicked() {
        // Gold is charged once if at least one card is unlocked. RerollCard returns early on
        // locked cards, so only the unlocked ones are rerolled.
        if (modCard1.CanReroll() || modCard2.CanReroll() || modCard3.CanReroll()) {
            if (MainManager.Instance.ReduceGold(ForgeManager.Instance.hammerCost)) {
                modCard1.RerollCard();
                modCard2.RerollCard();
                modCard3.RerollCard();
            } else {
                modCard1.CannotClickCard();
                modCard2.CannotClickCard();
                modCard3.CannotClickCard();
            }
        } else {
            modCard1.CannotClickCard();
            modCard2.CannotClickCard();
            modCard3.CannotClickCard();
        }
    }

    private void Update() {
        if (!Application.isPlaying) {
            return;
        }
        
        base.Update();
        
        // The label is rewritten only when the cost changes, not every frame.
        if (_hammerCost != ForgeManager.Instance.hammerCost) {
            _hammerCost = ForgeManager.Instance.hammerCost;
            _costText.text = "<color=yellow>" + UIHelpers.NumberToDisplayString(_hammerCost);
        }
    }
}

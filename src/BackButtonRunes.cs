/*
 * Back icon for the rune screen: its tooltip is a localized back label, and a click saves the
 * runes before unloading the rune circle scene and loading the clan scene.
 */
using UnityEngine;

public class BackButtonRunes : IconButton
{
    protected override void CreateTooltipText()
    {        
        _tooltipText = LocalizationManager.Instance.GetLocalizedString("Battle Preparation", "back");
    }

    public override void SymbolClicked()
    {        
        RuneCircle.Instance.SaveRunes(-1);
        SceneControlManager.Instance.UnloadAndLoadScene("RuneCircleScene", "ClanScene");
    }
}

/*
 * An icon button that toggles pause through BattleManager and shows the result with its icon. Its
 * tooltip comes from the "Switch" table when a gamepad is the active control scheme.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

public class ButtonTime : IconButton
{
    public UnityEngine.Sprite gameRunningSprite;
    public UnityEngine.Sprite gamePausedSprite;

    public Image iconImage;
    
    protected override void CreateTooltipText()
    {
        string identifier = "Battlefield";
        if ( MainManager.CurrentControlScheme == Common.EControlScheme.Gamepad )
            identifier = "Switch";

        _tooltipText = LocalizationManager.Instance.GetLocalizedString(identifier, "TIME_DESCRIPTION");
    }

    protected override void ShowTooltip()
    {
        ShowTooltipAtPosition(TooltipFollowMouse.TooltipPosition.TopRight);
    }

    public override void SymbolClicked()
    {
        // The icon follows the bool that PauseButton returns, not a local flag. True shows the
        // paused sprite and false shows the running sprite.
        if (BattleManager.Instance.PauseButton())
            iconImage.sprite = gamePausedSprite;
        else
            iconImage.sprite = gameRunningSprite;
    }
}

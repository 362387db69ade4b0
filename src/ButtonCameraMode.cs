/*
 * An icon button that asks the assigned CameraRunner to switch camera mode when clicked, with a
 * localized tooltip shown at the bottom left.
 */
using UnityEngine;

public class ButtonCameraMode : IconButton
{
    public CameraRunner cameraRunner;

    protected override void CreateTooltipText()
    {
        _tooltipText = LocalizationManager.Instance.GetLocalizedString("Battlefield", "CAMERA_MODE_DESCRIPTION");
    }

    protected override void ShowTooltip()
    {
        ShowTooltipAtPosition(TooltipFollowMouse.TooltipPosition.BottomLeft);
    }

    public override void SymbolClicked()
    {
        cameraRunner.SwitchCameraMode();
    }
}

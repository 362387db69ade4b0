/// <summary>
/// Rewired action ids of the battle camera on gamepad. Zoom is the scroll action that also zooms
/// the map camera; the horizontal scroll of the camera is the pan action. Switching the camera
/// mode has no action in RewiredConsts.Action and takes an id after its highest (32).
/// </summary>
public enum PlayerActions
{
    Zoom = RewiredConsts.Action.UiScroll,
    Scroll = RewiredConsts.Action.UiPan,
    ChangeCameraScrollMode = 41
}

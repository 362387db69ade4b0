/// <summary>
/// Rewired action ids read by MainManager for controller detection and the tooltip toggle. The
/// stick axes have no action in RewiredConsts.Action, so they take ids after its highest (32).
/// </summary>
public enum EActionNames
{
    ShowControllerTooltips = RewiredConsts.Action.ToggleInfo,
    MoveX = 33,
    MoveY = 34,
    CameraX = 35,
    CameraY = 36,
    MouseX = 37,
    MouseY = 38
}

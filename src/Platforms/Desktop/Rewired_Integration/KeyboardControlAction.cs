namespace Platforms.Desktop.Rewired_Integration
{
    /// <summary>
    /// Rewired action ids named for the keyboard layout; the values are the ids in RewiredConsts.Action.
    /// </summary>
    public enum KeyboardControlAction
    {
        UI_Cancel = RewiredConsts.Action.UiCancel
    }
}

namespace Common
{
    /// <summary>
    /// Rewired action ids; the values are the ids in RewiredConsts.Action. Delete is the secondary
    /// action, which the UI treats as a right click.
    /// </summary>
    public enum ERewiredActionID
    {
        UI_Delete = RewiredConsts.Action.UiSecondaryAction
    }
}

/// <summary>
/// Rewired action ids used as plain ints; the values are the ids in RewiredConsts.Action.
/// </summary>
public static class Rewired_Actions
{
    public const int Submit = RewiredConsts.Action.UiSubmit;
    public const int Cancel = RewiredConsts.Action.UiCancel;
}

/// <summary>
/// What the current touch is used for, as TouchController is told.
/// </summary>
public enum TouchType
{
    None,
    Drag
}

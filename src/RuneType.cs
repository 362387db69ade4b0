/// <summary>
/// The slot kinds of the rune circle; the names are localization keys.
/// </summary>
public enum RuneType
{
    Offensive,
    Defensive,
    Support,
    Ultimate
}

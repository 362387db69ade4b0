/// <summary>
/// Colours of the wyvern hatchling pet. random is first (0): it is the setting that picks one of
/// the others. The names build animation names.
/// </summary>
public enum WyvernHatchlingColor
{
    random,
    green,
    blue,
    red,
    black,
    orange,
    violet
}

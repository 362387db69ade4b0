/// <summary>
/// What a rune variation is bound to; Indefinite runes are bound to nothing. The names are
/// localization keys.
/// </summary>
public enum RuneSubType
{
    Indefinite,
    DamageType,
    Profession,
    Specific
}

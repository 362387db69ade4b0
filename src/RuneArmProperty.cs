/// <summary>
/// The arms of the rune circle: the five main stats, then start gold, battle gold and battle
/// experience.
/// </summary>
public enum RuneArmProperty
{
    Stamina,
    Wisdom,
    Intelligence,
    Strength,
    Dexterity,
    Wealth,
    Fortune,
    Experience
}

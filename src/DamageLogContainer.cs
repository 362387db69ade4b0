/// <summary>
/// One entry of recent damage taken; DamageLogger keeps the latest ten.
/// </summary>
public class DamageLogContainer
{
    /* VARIABLES */
    public float timestamp;           // Time in battle when the damage occurred
    public string damageSource;       // Source of the damage (e.g., weapon, spell)
    public string damageType;         // Type of damage (e.g., "Barrier", "Health", "Both")
    public int damageAmount;          // Amount of damage dealt
}

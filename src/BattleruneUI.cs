/*
 * Forwards calls to nine rune indicators assigned in the Unity inspector: activation picks one
 * indicator by its number, while deactivation and tooltip chance updates go to all nine. The panel
 * hides itself in Awake, so other code must activate its GameObject to show it.
 */
using UnityEngine;

public class BattleruneUI : MonoBehaviour
{
    /// <summary>
    /// All nine fields must be assigned, because the methods below call each indicator without a
    /// null check.
    /// </summary>
    public BattleruneIndicator rune1;
    public BattleruneIndicator rune2;
    public BattleruneIndicator rune3;
    public BattleruneIndicator rune4;
    public BattleruneIndicator rune5;
    public BattleruneIndicator rune6;
    public BattleruneIndicator rune7;
    public BattleruneIndicator rune8;
    public BattleruneIndicator rune9;

    void Awake()
    {
        // The panel starts hidden and stays hidden until other code activates it.
        gameObject.SetActive(false);
    }

    /// <summary>
    /// runeNum counts from 1, so 1 maps to rune1 and 9 to rune9; any other value, such as 0 or 10,
    /// matches no case and does nothing.
    /// </summary>
    public void ActivateBattlerune(int runeNum)
    {
        switch (runeNum)
        {
            case 1:
                rune1.ActivateBattlerune(); break;
            case 2:
                rune2.ActivateBattlerune(); break;
            case 3:
                rune3.ActivateBattlerune(); break;
            case 4:
                rune4.ActivateBattlerune(); break;
            case 5:
                rune5.ActivateBattlerune(); break;
            case 6:
                rune6.ActivateBattlerune(); break;
            case 7:
                rune7.ActivateBattlerune(); break;
            case 8:
                rune8.ActivateBattlerune(); break;
            case 9:
                rune9.ActivateBattlerune(); break;
        }
    }

    public void DeactivateAllBattlerunes() 
    {
        // Every indicator is reset whatever its state, but the panel itself stays visible.
        rune1.DeactivateBattlerune();
        rune2.DeactivateBattlerune();
        rune3.DeactivateBattlerune();
        rune4.DeactivateBattlerune();
        rune5.DeactivateBattlerune();
        rune6.DeactivateBattlerune();
        rune7.DeactivateBattlerune();
        rune8.DeactivateBattlerune();
        rune9.DeactivateBattlerune();
    }

    public void SetBattleRuneChance(int chance)
    {
        // All nine tooltips get the same chance value, passed on unchanged.
        rune1.UpdateTooltipChance(chance);
        rune2.UpdateTooltipChance(chance);
        rune3.UpdateTooltipChance(chance);
        rune4.UpdateTooltipChance(chance);
        rune5.UpdateTooltipChance(chance);
        rune6.UpdateTooltipChance(chance);
        rune7.UpdateTooltipChance(chance);
        rune8.UpdateTooltipChance(chance);
        rune9.UpdateTooltipChance(chance);
    }
}

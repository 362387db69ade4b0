/*
 * Lets a hit target find the combat component it belongs to, trying the assigned troll, dragon,
 * spider or demon handler before falling back to a DwarfCombat on the same object.
 */
using UnityEngine;

public class CombatDummy : MonoBehaviour
{
    public enum DummyPosition
    {
        Body,
        Head,
        Shoulder
    }
    
    public DwarfCombat dwarfCombat;
    public TrollCombat trollCombat;
    public DragonCombat dragonCombat;
    public SpiderCombat spiderCombat;
    public DemonCombat demonCombat;

    public DummyPosition dummyPosition;
    
    private DwarfCombat _combatHandler;

    /// <summary>
    /// Later checks override earlier ones, so if several are assigned, demon wins over spider, and
    /// so on.
    /// </summary>
    private void Awake()
    {
        if (dwarfCombat != null)
            _combatHandler = dwarfCombat;
        if (trollCombat != null)
            _combatHandler = trollCombat;
        if (dragonCombat != null)
            _combatHandler = dragonCombat;
        if (spiderCombat != null)
            _combatHandler = spiderCombat;
        if (demonCombat != null)
            _combatHandler = demonCombat;
        if (_combatHandler == null)
            _combatHandler = GetComponent<DwarfCombat>();
    }

    /// <summary>
    /// Returns null for dead or not-yet-ready combatants, so callers must null-check.
    /// </summary>
    public DwarfCombat GetAvailableDwarfCombat()
    {
        if (_combatHandler.dwarfStats.isDead || !_combatHandler.readyForCombat)
            return null;
        return _combatHandler;
    }
}

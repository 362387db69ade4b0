using Common;
using UnityEngine;

public class TrainingDummyStats : DwarfStats
{
    /// <summary>
    /// Always returns false with the incoming value unchanged, so no damage is taken.
    /// </summary>
    public override (bool, float) reduceHealth(float value)
    {
        // It can't reduce health.
        // But needs to become a DwarfStats to benefit from the faster instantiation method
        // using DwarfOutfitter
        return (false, value);
    }
}

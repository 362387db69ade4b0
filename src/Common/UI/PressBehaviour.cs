using System;

namespace Common.UI
{
    /// <summary>
    /// How long an action must be held to count, tested with HasFlag against the measured press.
    /// None is a bit of its own, outside Any, so an ambiguous hold (between the short and long
    /// thresholds) matches no behaviour.
    /// </summary>
    [Flags]
    public enum PressBehaviour
    {
        Tap = 1,
        Short = 2,
        Long = 4,
        None = 8,
        Any = Tap | Short | Long
    }
}

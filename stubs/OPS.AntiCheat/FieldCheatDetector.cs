// Stand-in for OPS.AntiCheat.Detector's FieldCheatDetector: nothing tampers with memory here, so it
// stays quiet unless a test raises it.
using System;
using UnityEngine;

namespace OPS.AntiCheat.Detector
{
    public static class FieldCheatDetector
    {
        public static event Action OnFieldCheatDetected;

        /// <summary>For tests: reports a tampered protected field to the listeners.</summary>
        public static void RaiseFieldCheatDetected() => OnFieldCheatDetected?.Invoke();

#pragma warning disable CA2255 // drops the listeners of the previous world when the engine stand-in starts a new one
        [System.Runtime.CompilerServices.ModuleInitializer]
#pragma warning restore CA2255
        internal static void Register() => Engine.OnReset(() => OnFieldCheatDetected = null);
    }
}

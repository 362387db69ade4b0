// Stand-in for the Unity engine's AnimationCurve. The scripts only evaluate curves that scene content
// gives them, and scene content is not here: each such curve is the one the engine's deserializer
// makes with no data, a curve without keys, which evaluates to 0 everywhere.
using System;

namespace UnityEngine
{
    [Serializable]
    public class AnimationCurve
    {
        internal AnimationCurve() { }

        public float Evaluate(float time) => 0f;
    }
}

// Stand-in for the Unity engine's AnimationCurve and Keyframe: keys joined smoothly (flat tangents,
// as the engine makes keys from a time and a value); before the first and after the last key the
// curve holds flat. The scripts only evaluate curves that scene content gives them.
using System;

namespace UnityEngine
{
    [Serializable]
    public struct Keyframe
    {
        internal float m_Time, m_Value;
        public Keyframe(float time, float value) { m_Time = time; m_Value = value; }
    }

    [Serializable]
    public class AnimationCurve
    {
        Keyframe[] m_Keys;

        internal AnimationCurve() : this(new Keyframe[0]) { }
        public AnimationCurve(params Keyframe[] keys)
        {
            m_Keys = (Keyframe[])(keys ?? new Keyframe[0]).Clone();
            Array.Sort(m_Keys, (a, b) => a.m_Time.CompareTo(b.m_Time));
        }

        public float Evaluate(float time)
        {
            if (m_Keys.Length == 0) return 0f;
            if (time <= m_Keys[0].m_Time) return m_Keys[0].m_Value;
            for (int i = 1; i < m_Keys.Length; i++)
            {
                Keyframe a = m_Keys[i - 1], b = m_Keys[i];
                if (time > b.m_Time) continue;
                float span = b.m_Time - a.m_Time;
                if (span <= 0f) return b.m_Value;
                float t = (time - a.m_Time) / span;
                return a.m_Value + (b.m_Value - a.m_Value) * t * t * (3f - 2f * t);
            }
            return m_Keys[m_Keys.Length - 1].m_Value;
        }
    }
}

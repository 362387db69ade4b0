// Stand-in for the Unity engine's ParticleSystem and ParticleSystemRenderer: nothing is emitted or
// drawn, so Play, Stop and Clear change nothing a script reads; the modules hold the values set on them.
namespace UnityEngine
{
    public class ParticleSystem : Component
    {
        MinMaxCurve m_RateOverTime = 10f, m_RateOverDistance = 0f, m_ForceX = 0f;

        public void Play() { }
        public void Stop() { }
        public void Clear() { }

        public EmissionModule emission => new EmissionModule(this);
        public ForceOverLifetimeModule forceOverLifetime => new ForceOverLifetimeModule(this);

        /// <summary>Like the engine's modules, a copy still reads and writes its particle system.</summary>
        public struct EmissionModule
        {
            readonly ParticleSystem m_System;
            internal EmissionModule(ParticleSystem system) { m_System = system; }
            public MinMaxCurve rateOverTime { get => m_System.m_RateOverTime; set => m_System.m_RateOverTime = value; }
            public MinMaxCurve rateOverDistance { get => m_System.m_RateOverDistance; set => m_System.m_RateOverDistance = value; }
        }

        public struct ForceOverLifetimeModule
        {
            readonly ParticleSystem m_System;
            internal ForceOverLifetimeModule(ParticleSystem system) { m_System = system; }
            public MinMaxCurve x { get => m_System.m_ForceX; set => m_System.m_ForceX = value; }
        }

        public struct MinMaxCurve
        {
            public MinMaxCurve(float constant) { this.constant = constant; }
            public float constant { get; set; }
            public static implicit operator MinMaxCurve(float constant) => new MinMaxCurve(constant);
        }
    }

    public class ParticleSystemRenderer : Renderer { }
}

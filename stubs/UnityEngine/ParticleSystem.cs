// Stand-in for Unity's UnityEngine.ParticleSystem and its modules: they hold the values set on them (a module is
// a view onto its system, as in the engine); no particle is simulated. Playing lasts `duration` unless it loops.
namespace UnityEngine
{
    public sealed class ParticleSystem : Component
    {
        internal MinMaxGradient m_StartColor = new MinMaxGradient(Color.white);
        internal MinMaxCurve m_StartLifetime = new MinMaxCurve(5f);
        internal MinMaxCurve m_StartSpeed = new MinMaxCurve(5f);
        internal MinMaxCurve m_StartSize = new MinMaxCurve(1f);
        internal MinMaxCurve m_RateOverTime = new MinMaxCurve(10f);
        internal bool m_EmissionEnabled = true;
        internal bool m_Loop = true;
        internal float m_Duration = 5f;
        internal int m_MaxParticles = 1000;
        float m_PlayStart = -1f;
        bool m_Paused;

        public MainModule main { get { return new MainModule(this); } }
        public EmissionModule emission { get { return new EmissionModule(this); } }
        public float startLifetime { get { return m_StartLifetime.constant; } set { m_StartLifetime = new MinMaxCurve(value); } }
        public bool loop { get { return m_Loop; } set { m_Loop = value; } }
        public float duration { get { return m_Duration; } }
        /// <summary>
        /// Play and Pause never advance this value in this stub, unlike Unity, where time follows
        /// playback.
        /// </summary>
        public float time { get; set; }

        public void Play() { Play(true); }

        public void Play(bool withChildren)
        {
            if (!m_Paused)
                m_PlayStart = Time.time;
            m_Paused = false;
            if (withChildren)
                foreach (ParticleSystem child in GetComponentsInChildren<ParticleSystem>())
                    if (child != this)
                        child.Play(false);
        }

        public void Stop() { Stop(true); }
        public void Stop(bool withChildren) { Stop(withChildren, ParticleSystemStopBehavior.StopEmitting); }

        public void Stop(bool withChildren, ParticleSystemStopBehavior stopBehavior)
        {
            m_PlayStart = -1f;
            m_Paused = false;
            if (withChildren)
                foreach (ParticleSystem child in GetComponentsInChildren<ParticleSystem>())
                    if (child != this)
                        child.Stop(false, stopBehavior);
        }

        public void Pause() { Pause(true); }

        /// <summary>
        /// withChildren is ignored in this stub, unlike Unity, where Pause(true) also pauses the
        /// child systems.
        /// </summary>
        public void Pause(bool withChildren)
        {
            m_Paused = m_PlayStart >= 0f;
        }

        public void Clear() { }
        public void Clear(bool withChildren) { }
        /// <summary>
        /// Only time is set in this stub; withChildren and restart are ignored, unlike Unity, which
        /// runs the simulation for t seconds.
        /// </summary>
        public void Simulate(float t, bool withChildren, bool restart) { time = t; }

        public struct MainModule
        {
            readonly ParticleSystem m_System;

            internal MainModule(ParticleSystem system)
            {
                m_System = system;
            }

            public float duration { get { return m_System.m_Duration; } set { m_System.m_Duration = value; } }
            public bool loop { get { return m_System.m_Loop; } set { m_System.m_Loop = value; } }
            public MinMaxGradient startColor { get { return m_System.m_StartColor; } set { m_System.m_StartColor = value; } }
            public MinMaxCurve startLifetime { get { return m_System.m_StartLifetime; } set { m_System.m_StartLifetime = value; } }
            public float startLifetimeMultiplier { get { return m_System.m_StartLifetime.curveMultiplier; } set { m_System.m_StartLifetime.curveMultiplier = value; } }
            public MinMaxCurve startSpeed { get { return m_System.m_StartSpeed; } set { m_System.m_StartSpeed = value; } }
            public MinMaxCurve startSize { get { return m_System.m_StartSize; } set { m_System.m_StartSize = value; } }
            public int maxParticles { get { return m_System.m_MaxParticles; } set { m_System.m_MaxParticles = value; } }
        }

        public struct EmissionModule
        {
            readonly ParticleSystem m_System;

            internal EmissionModule(ParticleSystem system)
            {
                m_System = system;
            }

            public bool enabled { get { return m_System.m_EmissionEnabled; } set { m_System.m_EmissionEnabled = value; } }
            public MinMaxCurve rateOverTime { get { return m_System.m_RateOverTime; } set { m_System.m_RateOverTime = value; } }
            public float rateOverTimeMultiplier { get { return m_System.m_RateOverTime.curveMultiplier; } set { m_System.m_RateOverTime.curveMultiplier = value; } }
        }

        public struct MinMaxGradient
        {
            public ParticleSystemGradientMode mode { get; set; }
            public Color color { get; set; }
            public Color colorMin { get; set; }
            public Color colorMax { get; set; }
            public Gradient gradient { get; set; }

            public MinMaxGradient(Color color) : this()
            {
                mode = ParticleSystemGradientMode.Color;
                this.color = color;
                colorMin = color;
                colorMax = color;
            }

            public MinMaxGradient(Color min, Color max) : this()
            {
                mode = ParticleSystemGradientMode.TwoColors;
                colorMin = min;
                colorMax = max;
                color = max;
            }

            public MinMaxGradient(Gradient gradient) : this()
            {
                mode = ParticleSystemGradientMode.Gradient;
                this.gradient = gradient;
                color = gradient != null ? gradient.Evaluate(0f) : Color.white;
            }

            public static implicit operator MinMaxGradient(Color color) { return new MinMaxGradient(color); }
            public static implicit operator MinMaxGradient(Gradient gradient) { return new MinMaxGradient(gradient); }
        }

        public struct MinMaxCurve
        {
            float m_CurveMultiplier;
            bool m_MultiplierSet;

            public ParticleSystemCurveMode mode { get; set; }
            public float constant { get; set; }
            public float constantMin { get; set; }
            public float constantMax { get; set; }

            public float curveMultiplier
            {
                get { return m_MultiplierSet ? m_CurveMultiplier : (mode == ParticleSystemCurveMode.Constant ? constant : 1f); }
                set
                {
                    m_CurveMultiplier = value;
                    m_MultiplierSet = true;
                    if (mode == ParticleSystemCurveMode.Constant)
                        constant = value;
                }
            }

            public MinMaxCurve(float constant) : this()
            {
                mode = ParticleSystemCurveMode.Constant;
                this.constant = constant;
                constantMin = constant;
                constantMax = constant;
            }

            public MinMaxCurve(float min, float max) : this()
            {
                mode = ParticleSystemCurveMode.TwoConstants;
                constantMin = min;
                constantMax = max;
                constant = max;
            }

            public static implicit operator MinMaxCurve(float constant) { return new MinMaxCurve(constant); }
        }
    }

    public enum ParticleSystemGradientMode
    {
        Color = 0,
        Gradient = 1,
        TwoColors = 2,
        RandomColor = 4
    }

    public enum ParticleSystemCurveMode
    {
        Constant = 0,
        TwoConstants = 3
    }

    public enum ParticleSystemStopBehavior
    {
        StopEmitting = 1
    }
}

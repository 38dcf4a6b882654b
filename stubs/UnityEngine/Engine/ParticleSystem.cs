// Stand-in for UnityEngine.ParticleSystem: play state, time and the emission settings are held; no particle is made.
namespace UnityEngine
{
    public enum ParticleSystemCurveMode { Constant = 0, Curve = 1, TwoCurves = 2, TwoConstants = 3 }

    public sealed class ParticleSystem : Component, ISerializationCallbackReceiver
    {
        public struct MinMaxCurve
        {
            internal ParticleSystemCurveMode mode { get; set; }
            public float constantMax { get; set; }

            public static implicit operator MinMaxCurve(float constant) => new MinMaxCurve { mode = ParticleSystemCurveMode.Constant, constantMax = constant };
        }

        /// <summary>The settings the modules hold, kept by the system so module copies write through.</summary>
        internal sealed class Settings
        {
            public bool emissionEnabled = true;
            public MinMaxCurve rateOverTime = 10f;
            public MinMaxCurve rateOverDistance = 0f;

            public Settings Copy() => (Settings)MemberwiseClone();
        }

        public struct EmissionModule
        {
            private readonly Settings s;
            internal EmissionModule(ParticleSystem ps) { s = ps.m_Settings; }

            public bool enabled { get => s.emissionEnabled; set => s.emissionEnabled = value; }
            public MinMaxCurve rateOverTime { get => s.rateOverTime; set => s.rateOverTime = value; }
            public MinMaxCurve rateOverDistance { get => s.rateOverDistance; set => s.rateOverDistance = value; }
        }

        private Settings m_Settings = new Settings();
        private bool m_Playing;
        private bool m_Paused;
        private float m_Time;
        private float m_Stamp = -1f;

        void ISerializationCallbackReceiver.OnBeforeSerialize() { }

        // Instantiate copies a built-in component's fields one to one; this gives the copy its own state instead of the original's.
        void ISerializationCallbackReceiver.OnAfterDeserialize() { m_Settings = m_Settings.Copy(); }

        public EmissionModule emission => new EmissionModule(this);

        /// <summary>Runs the clock up to now: time goes on while the system plays and is not paused.</summary>
        private void Advance()
        {
            float now = Time.time;
            if (m_Stamp >= 0f && m_Playing && !m_Paused) m_Time += now - m_Stamp;
            m_Stamp = now;
        }

        public bool isPlaying { get { Advance(); return m_Playing && !m_Paused; } }
        public bool isStopped => !m_Playing && !m_Paused;
        public bool isPaused => m_Paused;

        public float time
        {
            get { Advance(); return m_Time; }
            set { Advance(); m_Time = Mathf.Max(0f, value); }
        }

        private ParticleSystem[] Systems(bool withChildren)
        {
            return withChildren ? GetComponentsInChildren<ParticleSystem>(true) : new[] { this };
        }

        public void Play() { Play(true); }

        public void Play(bool withChildren)
        {
            foreach (ParticleSystem ps in Systems(withChildren))
            {
                ps.Advance();
                if (!ps.m_Playing) ps.m_Time = 0f;
                ps.m_Playing = true;
                ps.m_Paused = false;
            }
        }

        public void Stop() { Stop(true); }

        public void Stop(bool withChildren)
        {
            foreach (ParticleSystem ps in Systems(withChildren))
            {
                ps.Advance();
                ps.m_Playing = false;
                ps.m_Paused = false;
                ps.m_Time = 0f;
            }
        }

        /// <summary>Removes the particles; there are none to remove here.</summary>
        public void Clear() { }

        public void Clear(bool withChildren) { }

        public bool IsAlive(bool withChildren)
        {
            foreach (ParticleSystem ps in Systems(withChildren))
                if (ps.isPlaying) return true;
            return false;
        }

        /// <summary>Steps the system by t seconds (from the start when restart) and leaves it paused, as the engine does.</summary>
        public void Simulate(float t, bool withChildren, bool restart)
        {
            foreach (ParticleSystem ps in Systems(withChildren))
            {
                ps.Advance();
                if (restart) ps.m_Time = 0f;
                ps.m_Time += Mathf.Max(0f, t);
                ps.m_Playing = true;
                ps.m_Paused = true;
            }
        }
    }
}

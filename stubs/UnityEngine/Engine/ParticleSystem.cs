// Stand-in for UnityEngine.ParticleSystem: play state, time and module settings are held; emitted particles are only counted.
using System.Collections.Generic;

namespace UnityEngine
{
    public enum ParticleSystemStopBehavior { StopEmittingAndClear = 0, StopEmitting = 1 }

    public enum ParticleSystemSimulationSpace { Local = 0, World = 1, Custom = 2 }

    public enum ParticleSystemScalingMode { Hierarchy = 0, Local = 1, Shape = 2 }

    public enum ParticleSystemCurveMode { Constant = 0, Curve = 1, TwoCurves = 2, TwoConstants = 3 }

    public enum ParticleSystemGradientMode { Color = 0, Gradient = 1, TwoColors = 2, TwoGradients = 3, RandomColor = 4 }

    public enum ParticleSystemShapeType { Sphere = 0, Hemisphere = 2, Cone = 4, Box = 5, Mesh = 6, ConeVolume = 7, Circle = 10, SingleSidedEdge = 12, MeshRenderer = 13, SkinnedMeshRenderer = 14, BoxShell = 15, BoxEdge = 16, Donut = 17, Rectangle = 18 }

    public enum ParticleSystemStopAction { None = 0, Disable = 1, Destroy = 2, Callback = 3 }

    public sealed class ParticleSystem : Component, ISerializationCallbackReceiver
    {
        public struct MinMaxCurve
        {
            public ParticleSystemCurveMode mode { get; set; }
            public float constant { get => constantMax; set { constantMax = value; constantMin = value; mode = ParticleSystemCurveMode.Constant; } }
            public float constantMin { get; set; }
            public float constantMax { get; set; }
            public float curveMultiplier { get; set; }
            public AnimationCurve curve { get; set; }
            public AnimationCurve curveMin { get; set; }
            public AnimationCurve curveMax { get; set; }

            public MinMaxCurve(float constant) : this()
            {
                mode = ParticleSystemCurveMode.Constant;
                constantMin = constantMax = constant;
                curveMultiplier = 1f;
            }

            public MinMaxCurve(float min, float max) : this()
            {
                mode = ParticleSystemCurveMode.TwoConstants;
                constantMin = min;
                constantMax = max;
                curveMultiplier = 1f;
            }

            public MinMaxCurve(float multiplier, AnimationCurve curve) : this()
            {
                mode = ParticleSystemCurveMode.Curve;
                curveMultiplier = multiplier;
                curveMax = curve;
            }

            public float Evaluate(float time) => Evaluate(time, 1f);

            public float Evaluate(float time, float lerpFactor)
            {
                switch (mode)
                {
                    case ParticleSystemCurveMode.Constant: return constantMax;
                    case ParticleSystemCurveMode.TwoConstants: return Mathf.Lerp(constantMin, constantMax, lerpFactor);
                    case ParticleSystemCurveMode.Curve: return curveMax != null ? curveMax.Evaluate(time) * curveMultiplier : 0f;
                    default:
                        float a = curveMin != null ? curveMin.Evaluate(time) : 0f, b = curveMax != null ? curveMax.Evaluate(time) : 0f;
                        return Mathf.Lerp(a, b, lerpFactor) * curveMultiplier;
                }
            }

            public static implicit operator MinMaxCurve(float constant) => new MinMaxCurve(constant);
        }

        public struct MinMaxGradient
        {
            public ParticleSystemGradientMode mode { get; set; }
            public Color color { get => colorMax; set { colorMax = value; colorMin = value; mode = ParticleSystemGradientMode.Color; } }
            public Color colorMin { get; set; }
            public Color colorMax { get; set; }
            public Gradient gradient { get; set; }
            public Gradient gradientMin { get; set; }
            public Gradient gradientMax { get; set; }

            public MinMaxGradient(Color color) : this()
            {
                mode = ParticleSystemGradientMode.Color;
                colorMin = colorMax = color;
            }

            public MinMaxGradient(Color min, Color max) : this()
            {
                mode = ParticleSystemGradientMode.TwoColors;
                colorMin = min;
                colorMax = max;
            }

            public MinMaxGradient(Gradient gradient) : this()
            {
                mode = ParticleSystemGradientMode.Gradient;
                this.gradient = gradient;
                gradientMax = gradient;
            }

            public Color Evaluate(float time) => Evaluate(time, 1f);

            public Color Evaluate(float time, float lerpFactor)
            {
                switch (mode)
                {
                    case ParticleSystemGradientMode.Color: return colorMax;
                    case ParticleSystemGradientMode.TwoColors: return Color.Lerp(colorMin, colorMax, lerpFactor);
                    case ParticleSystemGradientMode.Gradient: return gradient != null ? gradient.Evaluate(time) : Color.white;
                    default: return gradientMax != null ? gradientMax.Evaluate(time) : Color.white;
                }
            }

            public static implicit operator MinMaxGradient(Color color) => new MinMaxGradient(color);
            public static implicit operator MinMaxGradient(Gradient gradient) => new MinMaxGradient(gradient);
        }

        public struct Particle
        {
            public Vector3 position { get; set; }
            public Vector3 velocity { get; set; }
            public float remainingLifetime { get; set; }
            public float startLifetime { get; set; }
            public float startSize { get; set; }
            public Color32 startColor { get; set; }
            public float rotation { get; set; }
            public uint randomSeed { get; set; }
        }

        public struct EmitParams
        {
            public Vector3 position { get; set; }
            public Vector3 velocity { get; set; }
            public float startLifetime { get; set; }
            public float startSize { get; set; }
            public Color32 startColor { get; set; }
        }

        public struct Burst
        {
            public float time { get; set; }
            public MinMaxCurve count { get; set; }
            public int cycleCount { get; set; }
            public float repeatInterval { get; set; }

            public Burst(float time, short count) : this() { this.time = time; this.count = count; cycleCount = 1; }
            public Burst(float time, MinMaxCurve count) : this() { this.time = time; this.count = count; cycleCount = 1; }
        }

        /// <summary>The settings every module holds, kept by the system so module copies write through.</summary>
        internal sealed class Settings
        {
            // main
            public float duration = 5f;
            public bool loop = true;
            public bool prewarm;
            public MinMaxCurve startDelay = 0f;
            public MinMaxCurve startLifetime = 5f;
            public MinMaxCurve startSpeed = 5f;
            public MinMaxCurve startSize = 1f;
            public MinMaxCurve startRotation = 0f;
            public MinMaxGradient startColor = Color.white;
            public MinMaxCurve gravityModifier = 0f;
            public float simulationSpeed = 1f;
            public ParticleSystemSimulationSpace simulationSpace;
            public ParticleSystemScalingMode scalingMode = ParticleSystemScalingMode.Local;
            public bool playOnAwake = true;
            public int maxParticles = 1000;
            public bool useUnscaledTime;
            public ParticleSystemStopAction stopAction;
            public Transform customSimulationSpace;
            // emission
            public bool emissionEnabled = true;
            public MinMaxCurve rateOverTime = 10f;
            public MinMaxCurve rateOverDistance = 0f;
            public List<Burst> bursts = new List<Burst>();
            // shape
            public bool shapeEnabled = true;
            public ParticleSystemShapeType shapeType = ParticleSystemShapeType.Cone;
            public float radius = 1f;
            public float angle = 25f;
            public Vector3 shapeScale = Vector3.one;
            public Vector3 shapePosition;
            public Vector3 shapeRotation;
            // others
            public bool colorOverLifetimeEnabled;
            public MinMaxGradient colorOverLifetime = Color.white;
            public bool sizeOverLifetimeEnabled;
            public MinMaxCurve sizeOverLifetime = 1f;
            public bool velocityOverLifetimeEnabled;
            public bool noiseEnabled;
            public bool collisionEnabled;
            public bool trailsEnabled;

            public Settings Copy() => (Settings)MemberwiseClone();
        }

        internal Settings m_Settings = new Settings();

        void ISerializationCallbackReceiver.OnBeforeSerialize() { }

        // Instantiate copies a built-in component's fields one to one; this gives the copy its own state instead of the original's.
        void ISerializationCallbackReceiver.OnAfterDeserialize()
        {
            var own = (Settings)m_Settings.Copy();
            own.bursts = new List<Burst>(m_Settings.bursts);
            m_Settings = own;
        }

        public struct MainModule
        {
            private readonly Settings s;
            internal MainModule(ParticleSystem ps) { s = ps.m_Settings; }

            public float duration { get => s.duration; set => s.duration = value; }
            public bool loop { get => s.loop; set => s.loop = value; }
            public bool prewarm { get => s.prewarm; set => s.prewarm = value; }
            public MinMaxCurve startDelay { get => s.startDelay; set => s.startDelay = value; }
            public MinMaxCurve startLifetime { get => s.startLifetime; set => s.startLifetime = value; }
            public float startLifetimeMultiplier { get => s.startLifetime.constantMax; set => s.startLifetime = value; }
            public MinMaxCurve startSpeed { get => s.startSpeed; set => s.startSpeed = value; }
            public float startSpeedMultiplier { get => s.startSpeed.constantMax; set => s.startSpeed = value; }
            public MinMaxCurve startSize { get => s.startSize; set => s.startSize = value; }
            public float startSizeMultiplier { get => s.startSize.constantMax; set => s.startSize = value; }
            public MinMaxCurve startRotation { get => s.startRotation; set => s.startRotation = value; }
            public MinMaxGradient startColor { get => s.startColor; set => s.startColor = value; }
            public MinMaxCurve gravityModifier { get => s.gravityModifier; set => s.gravityModifier = value; }
            public float gravityModifierMultiplier { get => s.gravityModifier.constantMax; set => s.gravityModifier = value; }
            public float simulationSpeed { get => s.simulationSpeed; set => s.simulationSpeed = value; }
            public ParticleSystemSimulationSpace simulationSpace { get => s.simulationSpace; set => s.simulationSpace = value; }
            public Transform customSimulationSpace { get => s.customSimulationSpace; set => s.customSimulationSpace = value; }
            public ParticleSystemScalingMode scalingMode { get => s.scalingMode; set => s.scalingMode = value; }
            public bool playOnAwake { get => s.playOnAwake; set => s.playOnAwake = value; }
            public int maxParticles { get => s.maxParticles; set => s.maxParticles = value; }
            public bool useUnscaledTime { get => s.useUnscaledTime; set => s.useUnscaledTime = value; }
            public ParticleSystemStopAction stopAction { get => s.stopAction; set => s.stopAction = value; }
        }

        public struct EmissionModule
        {
            private readonly Settings s;
            internal EmissionModule(ParticleSystem ps) { s = ps.m_Settings; }

            public bool enabled { get => s.emissionEnabled; set => s.emissionEnabled = value; }
            public MinMaxCurve rateOverTime { get => s.rateOverTime; set => s.rateOverTime = value; }
            public float rateOverTimeMultiplier { get => s.rateOverTime.constantMax; set => s.rateOverTime = value; }
            public MinMaxCurve rateOverDistance { get => s.rateOverDistance; set => s.rateOverDistance = value; }
            public float rateOverDistanceMultiplier { get => s.rateOverDistance.constantMax; set => s.rateOverDistance = value; }
            public int burstCount { get => s.bursts.Count; set { while (s.bursts.Count > value) s.bursts.RemoveAt(s.bursts.Count - 1); while (s.bursts.Count < value) s.bursts.Add(new Burst()); } }
            public void SetBursts(Burst[] bursts) { s.bursts = new List<Burst>(bursts); }
            public void SetBursts(Burst[] bursts, int size) { s.bursts = new List<Burst>(bursts); burstCount = size; }
            public int GetBursts(Burst[] bursts) { int n = Mathf.Min(bursts.Length, s.bursts.Count); for (int i = 0; i < n; i++) bursts[i] = s.bursts[i]; return n; }
            public Burst GetBurst(int index) => s.bursts[index];
            public void SetBurst(int index, Burst burst) { s.bursts[index] = burst; }
        }

        public struct ShapeModule
        {
            private readonly Settings s;
            internal ShapeModule(ParticleSystem ps) { s = ps.m_Settings; }

            public bool enabled { get => s.shapeEnabled; set => s.shapeEnabled = value; }
            public ParticleSystemShapeType shapeType { get => s.shapeType; set => s.shapeType = value; }
            public float radius { get => s.radius; set => s.radius = value; }
            public float angle { get => s.angle; set => s.angle = value; }
            public Vector3 scale { get => s.shapeScale; set => s.shapeScale = value; }
            public Vector3 position { get => s.shapePosition; set => s.shapePosition = value; }
            public Vector3 rotation { get => s.shapeRotation; set => s.shapeRotation = value; }
        }

        public struct ColorOverLifetimeModule
        {
            private readonly Settings s;
            internal ColorOverLifetimeModule(ParticleSystem ps) { s = ps.m_Settings; }

            public bool enabled { get => s.colorOverLifetimeEnabled; set => s.colorOverLifetimeEnabled = value; }
            public MinMaxGradient color { get => s.colorOverLifetime; set => s.colorOverLifetime = value; }
        }

        public struct SizeOverLifetimeModule
        {
            private readonly Settings s;
            internal SizeOverLifetimeModule(ParticleSystem ps) { s = ps.m_Settings; }

            public bool enabled { get => s.sizeOverLifetimeEnabled; set => s.sizeOverLifetimeEnabled = value; }
            public MinMaxCurve size { get => s.sizeOverLifetime; set => s.sizeOverLifetime = value; }
        }

        public struct VelocityOverLifetimeModule
        {
            private readonly Settings s;
            internal VelocityOverLifetimeModule(ParticleSystem ps) { s = ps.m_Settings; }

            public bool enabled { get => s.velocityOverLifetimeEnabled; set => s.velocityOverLifetimeEnabled = value; }
        }

        public struct NoiseModule
        {
            private readonly Settings s;
            internal NoiseModule(ParticleSystem ps) { s = ps.m_Settings; }

            public bool enabled { get => s.noiseEnabled; set => s.noiseEnabled = value; }
        }

        public struct CollisionModule
        {
            private readonly Settings s;
            internal CollisionModule(ParticleSystem ps) { s = ps.m_Settings; }

            public bool enabled { get => s.collisionEnabled; set => s.collisionEnabled = value; }
        }

        public struct TrailModule
        {
            private readonly Settings s;
            internal TrailModule(ParticleSystem ps) { s = ps.m_Settings; }

            public bool enabled { get => s.trailsEnabled; set => s.trailsEnabled = value; }
        }

        public MainModule main => new MainModule(this);
        public EmissionModule emission => new EmissionModule(this);
        public ShapeModule shape => new ShapeModule(this);
        public ColorOverLifetimeModule colorOverLifetime => new ColorOverLifetimeModule(this);
        public SizeOverLifetimeModule sizeOverLifetime => new SizeOverLifetimeModule(this);
        public VelocityOverLifetimeModule velocityOverLifetime => new VelocityOverLifetimeModule(this);
        public NoiseModule noise => new NoiseModule(this);
        public CollisionModule collision => new CollisionModule(this);
        public TrailModule trails => new TrailModule(this);

        // ---- play state ----
        private bool m_Playing;
        private bool m_Paused;
        private bool m_Emitting;
        private float m_Time;
        private float m_LastStamp = -1f;
        private float m_Emitted;   // particles emitted since the last clear (fractional accumulator)
        private int m_Explicit;    // particles made by Emit

        public uint randomSeed { get; set; }
        public bool useAutoRandomSeed { get; set; } = true;

        private float Now => m_Settings.useUnscaledTime ? Time.unscaledTime : Time.time;

        /// <summary>Runs the clock up to now: time goes on while playing, a non-looping system stops after its duration plus lifetime.</summary>
        private void Advance()
        {
            float now = Now;
            if (m_LastStamp < 0f) m_LastStamp = now;
            float dt = now - m_LastStamp;
            m_LastStamp = now;
            if (m_Playing && !m_Paused && dt > 0f) Step(dt * m_Settings.simulationSpeed);
        }

        private void Step(float dt)
        {
            m_Time += dt;
            if (m_Emitting && m_Settings.emissionEnabled)
                m_Emitted += m_Settings.rateOverTime.constantMax * dt;
            if (!m_Settings.loop && m_Time >= m_Settings.duration)
            {
                m_Emitting = false;
                if (m_Time >= m_Settings.duration + m_Settings.startLifetime.constantMax)
                {
                    m_Playing = false;
                    m_Time = m_Settings.duration;
                }
            }
            else if (m_Settings.loop && m_Settings.duration > 0f && m_Time > m_Settings.duration)
            {
                m_Time %= m_Settings.duration;
            }
        }

        public bool isPlaying { get { Advance(); return m_Playing && !m_Paused; } }
        public bool isEmitting { get { Advance(); return m_Playing && m_Emitting && !m_Paused; } }
        public bool isStopped { get { Advance(); return !m_Playing && !m_Paused; } }
        public bool isPaused => m_Paused;

        public float time
        {
            get { Advance(); return m_Time; }
            set { Advance(); m_Time = Mathf.Max(0f, value); }
        }

        /// <summary>Particles alive now: those emitted within one lifetime, capped by maxParticles.</summary>
        public int particleCount
        {
            get
            {
                Advance();
                float life = m_Settings.startLifetime.constantMax;
                float rate = m_Playing && m_Emitting && m_Settings.emissionEnabled ? m_Settings.rateOverTime.constantMax : 0f;
                int alive = m_Playing ? (int)Mathf.Min(m_Emitted, rate * life) : 0;
                return Mathf.Clamp(alive + m_Explicit, 0, m_Settings.maxParticles);
            }
        }

        private IEnumerable<ParticleSystem> Systems(bool withChildren)
        {
            yield return this;
            if (!withChildren) yield break;
            foreach (ParticleSystem ps in GetComponentsInChildren<ParticleSystem>(true))
                if (ps != this) yield return ps;
        }

        public void Play() { Play(true); }

        public void Play(bool withChildren)
        {
            foreach (ParticleSystem ps in Systems(withChildren)) ps.PlaySelf();
        }

        private void PlaySelf()
        {
            Advance();
            if (!m_Playing) m_Time = 0f;
            m_Playing = true;
            m_Paused = false;
            m_Emitting = true;
        }

        public void Stop() { Stop(true, ParticleSystemStopBehavior.StopEmitting); }
        public void Stop(bool withChildren) { Stop(withChildren, ParticleSystemStopBehavior.StopEmitting); }

        public void Stop(bool withChildren, ParticleSystemStopBehavior stopBehavior)
        {
            foreach (ParticleSystem ps in Systems(withChildren))
            {
                ps.Advance();
                ps.m_Emitting = false;
                ps.m_Paused = false;
                if (stopBehavior == ParticleSystemStopBehavior.StopEmittingAndClear)
                {
                    ps.m_Playing = false;
                    ps.ClearSelf();
                    ps.m_Time = 0f;
                }
                else
                {
                    // The particles left die out over one lifetime; the stand-in stops at once.
                    ps.m_Playing = false;
                    ps.m_Time = 0f;
                }
            }
        }

        public void Pause() { Pause(true); }

        public void Pause(bool withChildren)
        {
            foreach (ParticleSystem ps in Systems(withChildren))
            {
                ps.Advance();
                if (ps.m_Playing) ps.m_Paused = true;
            }
        }

        public void Clear() { Clear(true); }

        public void Clear(bool withChildren)
        {
            foreach (ParticleSystem ps in Systems(withChildren)) ps.ClearSelf();
        }

        private void ClearSelf()
        {
            m_Emitted = 0f;
            m_Explicit = 0;
        }

        public bool IsAlive() => IsAlive(true);

        public bool IsAlive(bool withChildren)
        {
            foreach (ParticleSystem ps in Systems(withChildren))
            {
                ps.Advance();
                if (ps.m_Playing || ps.m_Explicit > 0) return true;
            }
            return false;
        }

        public void Emit(int count)
        {
            Advance();
            m_Explicit = Mathf.Min(m_Settings.maxParticles, m_Explicit + Mathf.Max(0, count));
        }

        public void Emit(EmitParams emitParams, int count) { Emit(count); }

        public void Simulate(float t) { Simulate(t, true, true, true); }
        public void Simulate(float t, bool withChildren) { Simulate(t, withChildren, true, true); }
        public void Simulate(float t, bool withChildren, bool restart) { Simulate(t, withChildren, restart, true); }

        /// <summary>Steps the system by t seconds (from the start when restart), leaving it paused as the engine does.</summary>
        public void Simulate(float t, bool withChildren, bool restart, bool fixedTimeStep)
        {
            foreach (ParticleSystem ps in Systems(withChildren))
            {
                ps.Advance();
                if (restart)
                {
                    ps.ClearSelf();
                    ps.m_Time = 0f;
                    ps.m_Emitting = true;
                }
                ps.m_Playing = true;
                ps.Step(Mathf.Max(0f, t));
                ps.m_Paused = ps.m_Playing;
            }
        }

        public int GetParticles(Particle[] particles)
        {
            int n = Mathf.Min(particles.Length, particleCount);
            for (int i = 0; i < n; i++) particles[i] = new Particle { position = transform.position, remainingLifetime = m_Settings.startLifetime.constantMax, startLifetime = m_Settings.startLifetime.constantMax, startSize = m_Settings.startSize.constantMax, startColor = m_Settings.startColor.colorMax };
            return n;
        }

        public void SetParticles(Particle[] particles, int size)
        {
            m_Emitted = 0f;
            m_Explicit = Mathf.Clamp(size, 0, m_Settings.maxParticles);
        }

        public void SetParticles(Particle[] particles) { SetParticles(particles, particles != null ? particles.Length : 0); }
    }
}

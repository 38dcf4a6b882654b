// Stand-in for UnityEngine: Time. Each EngineLoop.Step is one frame of 1/60 s (scaled by timeScale), so runs are repeatable;
// realtimeSinceStartup is the unscaled frame time too.
namespace UnityEngine
{
    public static class Time
    {
        public const float FrameStep = 1f / 60f;
        static float s_Time, s_UnscaledTime, s_DeltaTime, s_UnscaledDeltaTime, s_LevelLoadTime, s_TimeScale = 1f, s_FixedDeltaTime = FrameStep;
        internal static float s_FixedTime, s_FixedAccumulator;
        static int s_FrameCount;

        public static float time => inFixedTimeStep ? s_FixedTime : s_Time;
        public static float deltaTime => inFixedTimeStep ? s_FixedDeltaTime : s_DeltaTime;
        public static float unscaledTime => s_UnscaledTime;
        public static float unscaledDeltaTime => s_UnscaledDeltaTime;
        public static float fixedTime => s_FixedTime;
        /// <summary>
        /// Gives fixedTime here, whereas Unity keeps an unscaled fixed time apart from timeScale.
        /// </summary>
        public static float fixedUnscaledTime => s_FixedTime;
        public static float fixedDeltaTime { get => s_FixedDeltaTime; set => s_FixedDeltaTime = value < 0.0001f ? 0.0001f : value; }
        public static float fixedUnscaledDeltaTime => s_FixedDeltaTime;
        /// <summary>
        /// Returns the last deltaTime unsmoothed in this stub; Unity smooths it over recent frames.
        /// </summary>
        public static float smoothDeltaTime => s_DeltaTime;
        public static float maximumDeltaTime { get; set; } = 1f / 3f;
        public static float timeScale { get => s_TimeScale; set => s_TimeScale = value < 0f ? 0f : value; }
        public static int frameCount => s_FrameCount;
        public static int renderedFrameCount => s_FrameCount;
        public static float realtimeSinceStartup => s_UnscaledTime;
        public static double realtimeSinceStartupAsDouble => s_UnscaledTime;
        public static float timeSinceLevelLoad => s_Time - s_LevelLoadTime;
        public static float captureFramerate { get; set; }
        public static bool inFixedTimeStep { get; internal set; }

        internal static void BeginFrame()
        {
            s_FrameCount++;
            s_UnscaledDeltaTime = FrameStep;
            s_DeltaTime = FrameStep * s_TimeScale;
            s_UnscaledTime += s_UnscaledDeltaTime;
            s_Time += s_DeltaTime;
        }
        internal static void LevelLoaded() { s_LevelLoadTime = s_Time; }
        internal static void Reset()
        {
            s_Time = s_UnscaledTime = s_DeltaTime = s_UnscaledDeltaTime = s_LevelLoadTime = s_FixedTime = s_FixedAccumulator = 0f;
            s_TimeScale = 1f; s_FixedDeltaTime = FrameStep; s_FrameCount = 0; inFixedTimeStep = false; maximumDeltaTime = 1f / 3f;
        }
    }
}

// Stand-in for Unity's UnityEngine.Time (the engine is not available here): deterministic game time advanced by
// EngineHost.FrameTime per frame (no wall clock), scaled by timeScale.
namespace UnityEngine
{
    public static class Time
    {
        internal static double s_time, s_unscaled, s_real, s_fixedTime;
        internal static float s_delta, s_unscaledDelta;
        internal static int s_frame;
        internal static bool s_inFixed;
        static float s_timeScale = 1f, s_fixedDelta = 0.02f;

        internal static void Advance(float dt)
        {
            s_frame++; s_unscaledDelta = dt; s_delta = dt * s_timeScale;
            s_time += s_delta; s_unscaled += dt; s_real += dt;
        }
        internal static void ResetAll() { s_time = s_unscaled = s_real = s_fixedTime = 0; s_delta = s_unscaledDelta = 0; s_frame = 0; s_timeScale = 1f; s_fixedDelta = 0.02f; }

        public static float time => (float)s_time;
        public static float deltaTime => s_inFixed ? s_fixedDelta : s_delta;
        public static float unscaledTime => (float)s_unscaled;
        public static float unscaledDeltaTime => s_unscaledDelta;
        public static float realtimeSinceStartup => (float)s_real;
        public static int frameCount => s_frame;
        public static float timeScale { get => s_timeScale; set => s_timeScale = value < 0 ? 0 : value; }
        public static float fixedDeltaTime { get => s_fixedDelta; set => s_fixedDelta = value > 0.0001f ? value : 0.0001f; }
    }
}

// Stand-in for UnityEngine: Time, advanced by the host one fixed frame at a time (timeScale honoured).
namespace UnityEngine
{
    public static class Time
    {
        static float s_DeltaTime, s_UnscaledDeltaTime;
        internal static bool s_InFixed;
        public static float time { get; private set; }
        public static float unscaledTime { get; private set; }
        public static float deltaTime => s_InFixed ? fixedDeltaTime : s_DeltaTime;
        public static float unscaledDeltaTime => s_UnscaledDeltaTime;
        public static float fixedDeltaTime { get; set; } = 0.02f;
        public static float fixedTime { get; internal set; }
        public static float maximumDeltaTime { get; set; } = 1f / 3f;
        public static float timeScale { get; set; } = 1f;
        public static float realtimeSinceStartup { get; private set; }
        public static int frameCount { get; private set; }

        internal static void Advance(float frame)
        {
            frameCount++;
            s_UnscaledDeltaTime = frame;
            s_DeltaTime = System.Math.Min(frame, maximumDeltaTime) * timeScale;
            time += s_DeltaTime;
            unscaledTime += frame;
            // Real time here is the sum of the frames the host passes in, not the wall clock that
            // Unity reads.
            realtimeSinceStartup += frame;
        }
        internal static void Reset()
        {
            time = unscaledTime = realtimeSinceStartup = fixedTime = 0f;
            s_DeltaTime = s_UnscaledDeltaTime = 0f; frameCount = 0; timeScale = 1f; fixedDeltaTime = 0.02f; s_InFixed = false;
        }
    }
}

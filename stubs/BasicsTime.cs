// Stand-in for the Unity engine (not the real thing): Time, on the stand-in's own clock (one frame = one fixed step of 0.02 s).
namespace UnityEngine
{
    public static class Time
    {
        const double Step_ = 0.02;
        static double s_Time, s_Unscaled;

        public static float time => (float)s_Time;
        public static float deltaTime { get; private set; }
        public static float fixedDeltaTime => (float)Step_;
        public static float unscaledDeltaTime { get; private set; }
        public static float timeScale { get; set; } = 1f;
        public static float realtimeSinceStartup => (float)s_Unscaled;
        public static int frameCount { get; private set; }

        // One frame of the player loop: one fixed step, scaled by timeScale for game time.
        internal static void Step()
        {
            double scaled = Step_ * timeScale;
            s_Time += scaled;
            deltaTime = (float)scaled;
            s_Unscaled += Step_;
            unscaledDeltaTime = (float)Step_;
            frameCount++;
        }

        internal static void Reset()
        {
            s_Time = s_Unscaled = 0;
            deltaTime = unscaledDeltaTime = 0f;
            timeScale = 1f;
            frameCount = 0;
        }
    }
}

// Stands in for UnityEngine.Time: the clock advances by EngineHost.FrameTime per frame, so runs repeat.
namespace UnityEngine
{
    public static class Time
    {
        static float frameDelta;
        internal static bool inFixedUpdate;

        public static float timeScale { get; set; } = 1f;
        public static float fixedDeltaTime { get; set; } = 0.02f;
        public static float deltaTime => inFixedUpdate ? fixedDeltaTime : frameDelta * timeScale;
        public static float unscaledDeltaTime => frameDelta;
        internal static double exactTime, exactUnscaledTime;
        public static float time => (float)exactTime;
        /// <summary>
        /// Adds up frame steps here instead of reading the real clock as Unity does.
        /// </summary>
        public static float realtimeSinceStartup => (float)exactUnscaledTime;
        public static int frameCount { get; private set; }

        internal static void Advance(float step)
        {
            frameCount++;
            frameDelta = step;
            exactUnscaledTime += step;
            exactTime += (double)step * timeScale;
        }

        internal static void Reset()
        {
            frameDelta = 0;
            exactTime = exactUnscaledTime = 0;
            frameCount = 0;
            timeScale = 1f;
            fixedDeltaTime = 0.02f;
            inFixedUpdate = false;
        }
    }
}

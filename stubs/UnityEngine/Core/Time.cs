// Stand-in for UnityEngine.Time: advanced by the frame loop from the real clock.
using System.Diagnostics;

namespace UnityEngine
{
    public static class Time
    {
        static Stopwatch clock = Stopwatch.StartNew();
        static double lastReal;
        public static float time { get; private set; }
        public static float deltaTime { get; private set; }
        public static float unscaledTime { get; private set; }
        public static float unscaledDeltaTime { get; private set; }
        public static float timeSinceLevelLoad => time - levelLoadTime;
        /// <summary>
        /// fixedTime simply equals time and smoothDeltaTime equals deltaTime here; in Unity
        /// fixedTime advances in fixedDeltaTime steps and smoothDeltaTime is a smoothed average.
        /// </summary>
        public static float fixedTime => time;
        public static float smoothDeltaTime => deltaTime;
        public static float realtimeSinceStartup => (float)clock.Elapsed.TotalSeconds;
        public static double realtimeSinceStartupAsDouble => clock.Elapsed.TotalSeconds;
        public static float timeScale { get; set; } = 1f;
        public static int frameCount { get; private set; }
        public static float fixedDeltaTime { get; set; } = 0.02f;
        public static float fixedUnscaledDeltaTime => fixedDeltaTime;
        public static float maximumDeltaTime { get; set; } = 1f / 3f;
        public static int captureFramerate { get; set; }
        static float levelLoadTime;

        internal static void Start()
        {
            clock = Stopwatch.StartNew();
            lastReal = 0; time = deltaTime = unscaledTime = unscaledDeltaTime = 0; frameCount = 0; levelLoadTime = 0; timeScale = 1f;
        }
        internal static void Advance()
        {
            double now = clock.Elapsed.TotalSeconds;
            float dt = (float)(now - lastReal);
            lastReal = now;
            if (dt > maximumDeltaTime) dt = maximumDeltaTime;
            if (dt < 0) dt = 0;
            unscaledDeltaTime = dt;
            unscaledTime += dt;
            deltaTime = dt * timeScale;
            time += deltaTime;
            frameCount++;
        }
        internal static void LevelLoaded() => levelLoadTime = time;
    }
}

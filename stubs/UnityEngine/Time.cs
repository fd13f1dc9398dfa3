// Stand-in for Unity's Time, on the simulated clock the host advances (a run is deterministic).
namespace UnityEngine
{
    public static class Time
    {
        private static double _time;
        private static double _unscaledTime;

        public static float time => (float)_time;
        public static float deltaTime { get; private set; }
        public static float unscaledTime => (float)_unscaledTime;
        public static float unscaledDeltaTime { get; private set; }
        /// <summary>
        /// Reads the simulated unscaled clock in this stub, unlike Unity, where it gives the real
        /// time elapsed since startup.
        /// </summary>
        public static float realtimeSinceStartup => (float)_unscaledTime;
        public static float timeScale { get; set; } = 1f;
        public static float fixedDeltaTime { get; set; } = 0.02f;
        public static int frameCount { get; private set; }

        internal static void Advance(float delta)
        {
            unscaledDeltaTime = delta;
            deltaTime = delta * timeScale;
            _time += deltaTime;
            _unscaledTime += delta;
            frameCount++;
        }

        internal static void Reset()
        {
            _time = 0;
            _unscaledTime = 0;
            deltaTime = 0f;
            unscaledDeltaTime = 0f;
            timeScale = 1f;
            fixedDeltaTime = 0.02f;
            frameCount = 0;
        }
    }
}

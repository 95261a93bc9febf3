// Stand-in for UnityEngine.Time: the clocks follow the frames that PlayerLoop runs.
namespace UnityEngine
{
    public static class Time
    {
        public static float deltaTime { get; private set; }
        public static float time { get; private set; }
        public static float realtimeSinceStartup { get; private set; }
        public static int frameCount { get; private set; }

        internal static void Advance(float dt)
        {
            deltaTime = dt;
            time += deltaTime;
            realtimeSinceStartup += dt;
            frameCount++;
        }
    }
}

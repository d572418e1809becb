// Stand-in for UnityEngine: Time, advanced by EngineLoop.Frame() by a fixed step, not by the wall clock.
namespace UnityEngine
{
    public static class Time
    {
        public static float time
        {
            get { return (float)EngineLoop.timeNow; }
        }

        public static float deltaTime
        {
            get { return EngineLoop.FixedStep; }
        }
    }
}

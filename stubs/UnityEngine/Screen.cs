// Stand-in for UnityEngine: Screen (1280x720), SleepTimeout, QualitySettings and Caching.
namespace UnityEngine
{
    public static class Screen
    {
        public static int width
        {
            get { return 1280; }
        }

        public static int height
        {
            get { return 720; }
        }

        public static int sleepTimeout { get; set; } = SleepTimeout.SystemSetting;
    }

    public static class SleepTimeout
    {
        public const int NeverSleep = -1;
        public const int SystemSetting = -2;
    }

    public static class QualitySettings
    {
        public static int vSyncCount { get; set; } = 1;
    }

    // There is no download cache here.
    public static class Caching
    {
        public static bool CleanCache()
        {
            return true;
        }
    }
}

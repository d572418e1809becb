// Stand-in for UnityEngine: Application. persistentDataPath can be set by the host; Quit() only sets
// EngineLoop.QuitRequested; OpenURL only logs.
using System.IO;

namespace UnityEngine
{
    public static class Application
    {
        private static string m_PersistentDataPath = Path.Combine(Path.GetTempPath(), "UnityStandIn", "persistent");
        private static string m_Created;

        // Settable by the host (Unity's is read-only); PlayerPrefs follows it.
        public static string persistentDataPath
        {
            get
            {
                if (m_Created != m_PersistentDataPath)
                {
                    Directory.CreateDirectory(m_PersistentDataPath);
                    m_Created = m_PersistentDataPath;
                }
                return m_PersistentDataPath;
            }
            set { m_PersistentDataPath = Path.GetFullPath(value); }
        }

        public static RuntimePlatform platform
        {
            get { return RuntimePlatform.WindowsPlayer; }
        }

        public static bool isEditor
        {
            get { return false; }
        }

        public static NetworkReachability internetReachability
        {
            get { return NetworkReachability.ReachableViaLocalAreaNetwork; }
        }

        public static int targetFrameRate { get; set; } = -1;

        public static void OpenURL(string url)
        {
            Debug.Log("Application.OpenURL: " + url);
        }

        public static void Quit()
        {
            EngineLoop.QuitRequested = true;
        }
    }

    public enum RuntimePlatform
    {
        OSXPlayer = 1,
        WindowsPlayer = 2,
        OSXWebPlayer = 3,
        WindowsWebPlayer = 5,
        IPhonePlayer = 8,
        Android = 11,
    }

    public enum NetworkReachability
    {
        NotReachable = 0,
        ReachableViaCarrierDataNetwork = 1,
        ReachableViaLocalAreaNetwork = 2,
    }
}

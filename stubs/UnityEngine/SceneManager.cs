// Stand-in for UnityEngine.SceneManagement: SceneManager. Loading a scene destroys every root object not
// kept by DontDestroyOnLoad, then calls SceneLoader (set by the host) with the scene's name or index as
// text so that the host can build the scene. Asked during a frame, the load happens at the frame's end.
using System;

namespace UnityEngine.SceneManagement
{
    public static class SceneManager
    {
        // Set by the host; called with the scene name, or the build index as text.
        public static Action<string> SceneLoader { get; set; }

        public static void LoadScene(int sceneBuildIndex)
        {
            LoadScene(sceneBuildIndex.ToString(System.Globalization.CultureInfo.InvariantCulture));
        }

        public static void LoadScene(string sceneName)
        {
            if (EngineLoop.inFrame)
            {
                EngineLoop.pendingScene = sceneName;
            }
            else
            {
                LoadNow(sceneName);
            }
        }

        internal static void LoadNow(string sceneName)
        {
            foreach (GameObject go in EngineLoop.LiveGameObjects())
            {
                if (!go.destroyed && ReferenceEquals(go.transform.parent, null) && !go.dontDestroyOnLoad)
                {
                    Object.DestroyImmediate(go);
                }
            }
            Action<string> loader = SceneLoader;
            if (loader != null)
            {
                loader(sceneName);
            }
        }
    }
}

// Stand-in for the Easy Movie Texture plugin: MediaPlayerCtrl, the movie player behaviour. There is no
// movie here: a played movie ends at once, and OnEnd is called on the next frame (unless the movie is
// paused, stopped or unloaded first).
using UnityEngine;

public class MediaPlayerCtrl : MonoBehaviour
{
    public delegate void VideoEnd();

    // Called when the movie has played to its end.
    public VideoEnd OnEnd;

    private bool ending;

    // There is no file to open; a loaded movie waits for Play.
    public void Load(string strFileName)
    {
        ending = false;
    }

    public void Play()
    {
        ending = true;
    }

    public void Pause()
    {
        ending = false;
    }

    public void Stop()
    {
        ending = false;
    }

    public void UnLoad()
    {
        ending = false;
    }

    private void Update()
    {
        if (!ending)
        {
            return;
        }
        ending = false;
        if (OnEnd != null)
        {
            OnEnd();
        }
    }
}

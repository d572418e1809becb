// Stand-in for HOTween: TweenDelegate, the types of the completion callbacks that TweenParms.OnComplete takes.
namespace Holoville.HOTween.Core
{
    public static class TweenDelegate
    {
        public delegate void TweenCallback();

        public delegate void TweenCallbackWParms(TweenEvent callbackData);
    }
}

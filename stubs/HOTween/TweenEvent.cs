// Stand-in for HOTween: TweenEvent, what a completion callback with parameters receives.
namespace Holoville.HOTween
{
    public class TweenEvent
    {
        // The parameters given to TweenParms.OnComplete with the callback.
        public readonly object[] parms;

        internal TweenEvent(object[] parms)
        {
            this.parms = parms;
        }
    }
}

// Stand-in for HOTween: HOTween.To, which starts a tween of a field or property of an object.
// The tweens are advanced by the frame loop (Core/TweenRunner.cs).
using Holoville.HOTween.Core;
using UnityEngine;

namespace Holoville.HOTween
{
    public static class HOTween
    {
        // From the member's value when the tween starts (after its delay) to endVal, with the default ease.
        public static Tweener To(object target, float duration, string propName, object endVal)
        {
            return To(target, duration, new TweenParms().Prop(propName, endVal));
        }

        // isRelative: the end value is the start value plus endVal.
        public static Tweener To(object target, float duration, string propName, object endVal, bool isRelative, EaseType easeType, float delay)
        {
            TweenParms parms = new TweenParms().Ease(easeType);
            parms.AddProp(propName, endVal, isRelative);
            parms.delay = delay;
            return To(target, duration, parms);
        }

        public static Tweener To(object target, float duration, TweenParms parms)
        {
            if (target == null || (target is UnityEngine.Object && (UnityEngine.Object)target == null))
            {
                Debug.LogWarning("HOTween: the target of a tween is null or destroyed; no tween is made.");
                return null;
            }
            Tweener tweener = new Tweener(target, duration, parms ?? new TweenParms());
            TweenRunner.Add(tweener);
            return tweener;
        }
    }
}

// Stand-in for HOTween: TweenParms, the fluent settings of a tween (the members to tween, the ease, the
// completion callback) that HOTween.To(target, duration, parms) takes.
using System.Collections.Generic;
using Holoville.HOTween.Core;

namespace Holoville.HOTween
{
    public class TweenParms
    {
        internal sealed class PropSetting
        {
            public string name;
            public object endValue;
            public bool isRelative;
        }

        internal readonly List<PropSetting> props = new List<PropSetting>();
        internal EaseType easeType = EaseType.EaseOutQuad;
        internal float delay;
        internal TweenDelegate.TweenCallback onComplete;
        internal TweenDelegate.TweenCallbackWParms onCompleteWParms;
        internal object[] onCompleteParms;

        // The field or property named propName goes to endVal.
        public TweenParms Prop(string propName, object endVal)
        {
            AddProp(propName, endVal, false);
            return this;
        }

        public TweenParms Ease(EaseType easeType)
        {
            this.easeType = easeType;
            return this;
        }

        // Called once when the tween has reached its end values.
        public TweenParms OnComplete(TweenDelegate.TweenCallback function)
        {
            onComplete = function;
            onCompleteWParms = null;
            onCompleteParms = null;
            return this;
        }

        // Called once when the tween has reached its end values, with a TweenEvent whose parms are funcParms.
        public TweenParms OnComplete(TweenDelegate.TweenCallbackWParms function, params object[] funcParms)
        {
            onComplete = null;
            onCompleteWParms = function;
            onCompleteParms = funcParms;
            return this;
        }

        internal void AddProp(string propName, object endVal, bool isRelative)
        {
            props.Add(new PropSetting { name = propName, endValue = endVal, isRelative = isRelative });
        }
    }
}

// Stand-in for HOTween: Tweener, one running tween (what HOTween.To answers). After its delay it takes each
// member from its value at that moment to the end value along the ease over the duration, then sets the
// exact end values and calls the completion callback once. A tween whose target is destroyed stops
// without its callback.
using System;
using System.Collections.Generic;
using Holoville.HOTween.Core;
using UnityEngine;

namespace Holoville.HOTween
{
    public class Tweener
    {
        private readonly object target;
        private readonly float duration;
        private readonly float delay;
        private readonly EaseType easeType;
        private readonly List<MemberTween> members = new List<MemberTween>();
        private readonly TweenDelegate.TweenCallback onComplete;
        private readonly TweenDelegate.TweenCallbackWParms onCompleteWParms;
        private readonly object[] onCompleteParms;
        private double elapsed;
        private bool started;

        internal bool finished;

        internal Tweener(object target, float duration, TweenParms parms)
        {
            this.target = target;
            this.duration = duration;
            delay = parms.delay;
            easeType = parms.easeType;
            onComplete = parms.onComplete;
            onCompleteWParms = parms.onCompleteWParms;
            onCompleteParms = parms.onCompleteParms;
            foreach (TweenParms.PropSetting prop in parms.props)
            {
                MemberTween member = MemberTween.Create(target, prop.name, prop.endValue, prop.isRelative);
                if (member != null)
                {
                    members.Add(member);
                }
            }
        }

        private bool TargetDestroyed
        {
            get
            {
                UnityEngine.Object engineObject = target as UnityEngine.Object;
                return !ReferenceEquals(engineObject, null) && engineObject == null;
            }
        }

        // Advances the tween by deltaTime seconds; answers true once it has finished.
        internal bool Step(float deltaTime)
        {
            if (finished)
            {
                return true;
            }
            if (TargetDestroyed)
            {
                finished = true;
                return true;
            }
            elapsed += deltaTime;
            if (elapsed + 1e-6 < delay)
            {
                return false;
            }
            try
            {
                if (!started)
                {
                    started = true;
                    foreach (MemberTween member in members)
                    {
                        member.Begin(target);
                    }
                }
                double t = duration > 0f ? (elapsed - delay) / duration : 1.0;
                bool done = t >= 1.0 - 1e-6;
                float eased = done ? 1f : EaseCurves.Evaluate(easeType, (float)t);
                foreach (MemberTween member in members)
                {
                    member.Apply(target, eased, done);
                }
                if (!done)
                {
                    return false;
                }
            }
            catch (Exception e)
            {
                // A member that can no longer be read or set ends the tween, as a destroyed target does.
                Debug.LogException(e);
                finished = true;
                return true;
            }
            finished = true;
            Complete();
            return true;
        }

        private void Complete()
        {
            try
            {
                if (onComplete != null)
                {
                    onComplete();
                }
                else if (onCompleteWParms != null)
                {
                    onCompleteWParms(new TweenEvent(onCompleteParms));
                }
            }
            catch (Exception e)
            {
                Debug.LogException(e);
            }
        }
    }
}

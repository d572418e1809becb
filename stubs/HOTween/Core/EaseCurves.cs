// Stand-in for HOTween: the ease curves of EaseType (not a HOTween API): the share of the way from the
// start value to the end value at a given share of the duration (0 at 0, 1 at 1).
using System;

namespace Holoville.HOTween.Core
{
    internal static class EaseCurves
    {
        internal static float Evaluate(EaseType easeType, float t)
        {
            switch (easeType)
            {
                case EaseType.EaseOutQuad:
                    return t * (2f - t);
                case EaseType.EaseOutSine:
                    return (float)Math.Sin(t * Math.PI / 2.0);
                case EaseType.EaseInCubic:
                    return t * t * t;
                case EaseType.EaseOutCubic:
                    {
                        float u = t - 1f;
                        return u * u * u + 1f;
                    }
                case EaseType.EaseInCirc:
                    return 1f - (float)Math.Sqrt(Math.Max(0f, 1f - t * t));
                case EaseType.EaseOutCirc:
                    {
                        float u = t - 1f;
                        return (float)Math.Sqrt(Math.Max(0f, 1f - u * u));
                    }
                case EaseType.EaseOutBounce:
                    return OutBounce(t);
                default:
                    return t;
            }
        }

        // Falls to 1 and bounces three times on it, each bounce lower.
        private static float OutBounce(float t)
        {
            const float k = 7.5625f;
            if (t < 1f / 2.75f)
            {
                return k * t * t;
            }
            if (t < 2f / 2.75f)
            {
                t -= 1.5f / 2.75f;
                return k * t * t + 0.75f;
            }
            if (t < 2.5f / 2.75f)
            {
                t -= 2.25f / 2.75f;
                return k * t * t + 0.9375f;
            }
            t -= 2.625f / 2.75f;
            return k * t * t + 0.984375f;
        }
    }
}

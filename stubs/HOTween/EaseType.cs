// Stand-in for HOTween: EaseType, the shapes of a tween's progress that the game names
// (EaseOutQuad is the default of a tween that names none). The curves are in Core/EaseCurves.cs.
namespace Holoville.HOTween
{
    public enum EaseType
    {
        Linear,
        EaseOutQuad,
        EaseOutSine,
        EaseInCubic,
        EaseOutCubic,
        EaseInCirc,
        EaseOutCirc,
        EaseOutBounce,
    }
}

/// <summary>
/// The easing of one frame of a UIMovieClip.
/// </summary>
public enum AnimationCurveType
{
    Linear,
    EaseIn,
    EaseOut,
}

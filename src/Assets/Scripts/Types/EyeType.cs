namespace Melvator.Types
{
    /// <summary>
    /// The eyes a Melvator shows; the value is the number of its eye texture (Melvator/MelvatorEye/{type}_eye{value:D2}).
    /// </summary>
    public enum EyeType
    {
        Normal,
        Happy,
        Sad,
        Sleep,
        Surprise,
        Tear,
    }
}

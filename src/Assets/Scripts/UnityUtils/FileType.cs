namespace Melvator.UnityUtils
{
    /// <summary>
    /// The image format ScreenshotManager encodes a screenshot in.
    /// </summary>
    public enum FileType
    {
        Jpg,
        Png,
    }
}

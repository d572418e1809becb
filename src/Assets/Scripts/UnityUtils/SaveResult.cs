namespace Melvator.UnityUtils
{
    /// <summary>
    /// What the native gallery answers when ScreenshotManager adds a screenshot to it (any other value means saved).
    /// </summary>
    public enum SaveResult
    {
        NotSaved = 0,
    }
}

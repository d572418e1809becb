namespace Melvator.Event
{
    /// <summary>
    /// The mouse button numbers that Input.GetMouseButton takes.
    /// </summary>
    public enum MouseButton
    {
        Left = 0,
    }
}

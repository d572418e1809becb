namespace Melvator.Types
{
    /// <summary>
    /// The floating UI that MainCamera.MoveCamera makes room for around a farm object.
    /// </summary>
    public enum FloatingType
    {
        Menu,
    }
}

namespace Melvator.Types
{
    /// <summary>
    /// The set of materials a batched object's renderers use: the shared originals, the ones that take a tint color, the
    /// translucent ones of the floor edit mode, or none yet.
    /// </summary>
    public enum MaterialType
    {
        None,
        Original,
        Color,
        Translucence,
    }
}

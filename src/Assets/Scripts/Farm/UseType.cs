namespace Melvator.Farm
{
    /// <summary>
    /// The material of a field or its crop (FieldBatchedMgr): the value is its slot in a crop's material pack, the name
    /// the material's name. A pack holds the first four; Grow and Blind have no slot there.
    /// </summary>
    public enum UseType
    {
        FieldNormal,
        FieldChangeColor,
        CropNormal,
        CropChangeColor,
        Grow,
        Blind,
    }
}

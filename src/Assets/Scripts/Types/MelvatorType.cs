namespace Melvator.Types
{
    /// <summary>
    /// The kind of a Melvator: its model's name (ShopMelvator parses the first child's name) and the prefix of its eye
    /// textures. FarmMelvatorEyeCache keeps one entry for each of the 16 kinds.
    /// </summary>
    public enum MelvatorType
    {
        Base,
        Red1,
        Red2,
        Red3,
        Blue1,
        Blue2,
        Blue3,
        Yellow1,
        Yellow2,
        Yellow3,
        Black1,
        Black2,
        White1,
        White2,
        Wing1,
        Drill1,
    }
}

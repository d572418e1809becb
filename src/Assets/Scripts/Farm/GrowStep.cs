namespace Melvator.Farm
{
    /// <summary>
    /// A field's crop growth step. Seed, Growing and Finish are also the numbers of the crop meshes (crop_step1..3);
    /// Empty has no crop shown, Invalid is a field not yet set up.
    /// </summary>
    public enum GrowStep
    {
        Invalid = -1,
        Empty = 0,
        Seed = 1,
        Growing = 2,
        Finish = 3,
    }
}

namespace Melvator.Types
{
    /// <summary>
    /// How a Melvator uses a decoration: the use children of the decoration's model are named after it (Sit..., Sleep...,
    /// Bath...); None when the decoration has none.
    /// </summary>
    public enum DecoUseType
    {
        None,
        Sit,
        Sleep,
        Bath,
    }
}

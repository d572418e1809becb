namespace Melvator.Struct
{
    public enum EventState
    {
        None,
        Teaser,
        Main,
        Result,
        Inactive,
    }
}

namespace Melvator.Types
{
    public enum FactoryTrackType
    {
        First,
        Second,
    }
}

namespace Melvator.Types
{
    public enum StoreType
    {
        GooglePlay,
    }
}

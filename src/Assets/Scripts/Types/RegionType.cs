namespace Melvator.Types
{
    public enum RegionType
    {
        Korea,
    }
}

namespace Melvator.Types
{
    public enum MainType
    {
        RandomBox,
    }
}

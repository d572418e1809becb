namespace Melvator.Types
{
    public enum ProductType
    {
    }
}

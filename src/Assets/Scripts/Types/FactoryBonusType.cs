namespace Melvator.Types
{
    public enum FactoryBonusType
    {
    }
}

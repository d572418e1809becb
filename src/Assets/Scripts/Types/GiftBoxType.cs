namespace Melvator.Types
{
    public enum GiftBoxType
    {
    }
}

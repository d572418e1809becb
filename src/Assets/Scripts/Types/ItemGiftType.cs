namespace Melvator.Types
{
    public enum ItemGiftType
    {
    }
}

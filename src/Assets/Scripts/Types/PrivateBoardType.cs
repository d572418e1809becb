namespace Melvator.Types
{
    public enum PrivateBoardType
    {
        Normal,
        Secret,
        Notice,
        Hidden,
    }
}

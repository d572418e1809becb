namespace Melvator.Struct
{
    public enum SDKType
    {
        DEFAULT,
        GLOBAL,
    }
}

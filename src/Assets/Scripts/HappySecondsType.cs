namespace Melvator
{
    public enum HappySecondsType
    {
        Main,
    }
}

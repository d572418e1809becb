namespace Melvator
{
    public enum AimitTipType
    {
        Normal,
        Quest,
        Cheer,
    }
}

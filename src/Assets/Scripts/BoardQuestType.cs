namespace Melvator
{
    public enum BoardQuestType
    {
        Normal,
        Jewel,
    }
}

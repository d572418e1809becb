namespace Melvator
{
    public enum StoryPositionType
    {
        Left,
        Right,
    }
}

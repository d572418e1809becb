namespace Melvator
{
    public enum StoryBalloonType
    {
        Say,
        Shout,
        Thinking,
        Horror,
    }
}

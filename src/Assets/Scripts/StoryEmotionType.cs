namespace Melvator
{
    public enum StoryEmotionType
    {
    }
}

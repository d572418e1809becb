namespace Melvator
{
    public enum StoryIconType
    {
    }
}

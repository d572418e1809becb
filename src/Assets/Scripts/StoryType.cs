namespace Melvator
{
    public enum StoryType
    {
    }
}

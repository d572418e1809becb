namespace Melvator
{
    public enum HelpRequestType
    {
        Tree,
        NpcQuest,
        Adventure,
    }
}

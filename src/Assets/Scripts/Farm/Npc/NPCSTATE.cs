namespace Melvator.Farm.Npc
{
    /// <summary>
    /// What the gacha's NPC is doing.
    /// </summary>
    public enum NPCSTATE
    {
        Wait,
    }
}

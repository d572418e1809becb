namespace Melvator.Struct
{
    public enum GiftType
    {
        User,
        Npc,
        SendByUser,
    }
}

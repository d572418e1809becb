namespace Melvator.Types
{
    public enum LoginRewardType
    {
        Normal,
        NewUser,
        ReturnedUser,
    }
}

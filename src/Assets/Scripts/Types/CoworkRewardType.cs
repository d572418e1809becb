namespace Melvator.Types
{
    public enum CoworkRewardType
    {
        Personal,
        Global,
        AfterGlobal,
    }
}

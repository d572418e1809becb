namespace Melvator.Data
{
    public enum NewbieDataType
    {
        Mission,
        Reward,
    }
}

namespace Melvator.Types
{
    public enum FacilityUpgradeType
    {
        ReduceTime,
        IncreaseSlot,
        IncreaseExpReward,
        IncreaseGameMoneyReward,
    }
}

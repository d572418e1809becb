namespace Melvator.Types
{
    /// <summary>
    /// Which screen a tapped farm building (UIFacility) opens.
    /// </summary>
    public enum PrefabUIType
    {
        None,
        RoadsideShop,
        Pamphlet,
        BoardQuest,
        NpcQuest,
        AdvDock,
        AdvBreakDock,
        AdvRankBoard,
        AdvAirship,
        Ads,
    }
}

namespace Melvator.Types
{
    /// <summary>
    /// Which screen a tapped farm building (UIFacility) opens.
    /// </summary>
    public enum PrefabUIType
    {
        None,
        RoadsideShop = None, // a handler's default: CreateIndicator gives it the roadside shop's indicator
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

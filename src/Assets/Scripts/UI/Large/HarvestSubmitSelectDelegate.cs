namespace Melvator.UI.Large
{
    /// <summary>
    /// Callback of HarvestSubmitSelectUI: the item and the count picked for the harvest festival submission.
    /// </summary>
    public delegate void HarvestSubmitSelectDelegate(string itemId, int count);
}

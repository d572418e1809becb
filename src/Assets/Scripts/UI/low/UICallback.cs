namespace Melvator.UI.low
{
    /// <summary>
    /// Called when a floating UI is interrupted (hidden, or shown for another object).
    /// </summary>
    public delegate void UICallback();
}

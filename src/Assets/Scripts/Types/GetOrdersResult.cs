namespace Melvator.Types
{
    /// <summary>
    /// The kind of failure of a board quest's order draw that BoardQuestHelper names in its error log. The code names
    /// no kind yet, so the type has no member.
    /// </summary>
    public enum GetOrdersResult
    {
    }
}

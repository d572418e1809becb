namespace Melvator.Model
{
    /// <summary>
    /// The state of a facility's construction or production.
    /// </summary>
    public enum FacilityState
    {
        None,
        Idle,
        InProgress,
        Complete,
        Disabled,
        WaitNetwork,
    }
}

namespace Melvator
{
    /// <summary>
    /// How an action runs when the client executes it: EmptyClient waits for the server, ServerOverrides changes local state then waits, DependsOnParamater decides by the action's parameters.
    /// </summary>
    public enum RunOnServerType
    {
        EmptyClient,
        ServerOverrides,
        DependsOnParamater,
    }
}

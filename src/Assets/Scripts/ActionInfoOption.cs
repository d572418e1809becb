namespace Melvator
{
    [System.Flags]
    public enum ActionInfoOption
    {
        Default = 0,
        AllowAnonymous = 1,
        BypassSessionValidation = 2,
    }
}

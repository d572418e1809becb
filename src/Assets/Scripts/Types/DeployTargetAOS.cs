namespace Melvator.Types
{
    /// <summary>
    /// The deploy targets of the Android (AOS) stores: Google is the global build published on Google Play.
    /// </summary>
    public static class DeployTargetAOS
    {
        public const DeployTarget Google = DeployTarget.PRODUCTION_GLOBAL;
    }
}

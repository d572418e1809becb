namespace Melvator.Helper.SDKHelper
{
    /// <summary>
    /// Gives the SDK of this build.
    /// </summary>
    public static class SDKFactory
    {
        private static SDKHelper sdk;

        public static SDKHelper GetSDK()
        {
            if (sdk == null)
            {
                sdk = new SDKHelper();
            }
            return sdk;
        }
    }
}

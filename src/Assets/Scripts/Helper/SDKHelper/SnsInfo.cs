namespace Melvator.Helper.SDKHelper
{
    /// <summary>
    /// A platform linked to the account.
    /// </summary>
    public class SnsInfo
    {
        public PlatformType PlatformType { get; set; }
        public string Uid { get; set; }
        public string ProfileUrl { get; set; }
    }
}

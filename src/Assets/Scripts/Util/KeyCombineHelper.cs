namespace Melvator.Util
{
    /// <summary>
    /// The keys of the event banner images (cache files loaded by Profile.SetImageByMapping) of an event number.
    /// </summary>
    public static class KeyCombineHelper
    {
        private const string HarvestBannerTop = "HarvestBannerTop_{0}";
        private const string HarvestBannerMain = "HarvestBannerMain_{0}";
        private const string CoworkBannerMain = "CoworkBannerMain_{0}";

        public static string GetKeyHarvestBannerTop(string eventNumber)
        {
            return string.Format(HarvestBannerTop, eventNumber);
        }

        public static string GetKeyHarvestBannerMain(string eventNumber)
        {
            return string.Format(HarvestBannerMain, eventNumber);
        }

        public static string GetKeyCoworkBannerMain(string eventNumber)
        {
            return string.Format(CoworkBannerMain, eventNumber);
        }
    }
}

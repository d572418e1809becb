namespace Melvator.Helper.SDKHelper
{
    public enum PlatformType
    {
        DEFAULT,
        ENISH,
        FACEBOOK,
        TWITTER,
        SOLLEVIK,
    }
}

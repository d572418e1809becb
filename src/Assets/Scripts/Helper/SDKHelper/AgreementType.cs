namespace Melvator.Helper.SDKHelper
{
    public enum AgreementType
    {
        UsePolicy,
        PrivacyPolicy,
    }
}

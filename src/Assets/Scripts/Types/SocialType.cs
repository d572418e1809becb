namespace Melvator.Types
{
    public enum SocialType
    {
        GUEST,
        FACEBOOK,
        GOOGLE,
    }
}

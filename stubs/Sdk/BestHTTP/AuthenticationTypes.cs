// Stand-in for BestHTTP: AuthenticationTypes, the kind of the credentials of a request (the game's own
// Credentials class names only Unknown).
namespace BestHTTP.Authentication
{
    public enum AuthenticationTypes
    {
        Unknown,
    }
}

// Stand-in for the Facebook SDK for Unity: FB, the calls the game makes. Sign-in is never granted here:
// IsLoggedIn is false, and API and AppRequest call their callback at once, exactly once, with a result
// whose Error says the player is not logged in.
using System.Collections.Generic;

namespace Facebook.Unity
{
    public delegate void FacebookDelegate<T>(T result) where T : IResult;

    public enum HttpMethod
    {
        GET,
    }

    public static class FB
    {
        private static readonly IFacebook facebook = new NotLoggedInFacebook();

        public static bool IsLoggedIn
        {
            get { return false; }
        }

        // The SDK's implementation object, on which the game makes app requests (invites).
        public static IFacebook FacebookImpl
        {
            get { return facebook; }
        }

        // A Graph API request.
        public static void API(string query, HttpMethod method, FacebookDelegate<IGraphResult> callback)
        {
            if (callback != null)
            {
                callback(new NotLoggedInResult());
            }
        }
    }

    public interface IFacebook
    {
        void AppRequest(
            string message,
            OGActionType? actionType,
            string objectId,
            IEnumerable<string> to,
            IEnumerable<object> filters,
            IEnumerable<string> excludeIds,
            int? maxRecipients,
            string data,
            string title,
            FacebookDelegate<IAppRequestResult> callback);
    }

    // The kind of an app request; the game passes none (null).
    public enum OGActionType
    {
    }

    internal sealed class NotLoggedInFacebook : IFacebook
    {
        public void AppRequest(
            string message,
            OGActionType? actionType,
            string objectId,
            IEnumerable<string> to,
            IEnumerable<object> filters,
            IEnumerable<string> excludeIds,
            int? maxRecipients,
            string data,
            string title,
            FacebookDelegate<IAppRequestResult> callback)
        {
            if (callback != null)
            {
                callback(new NotLoggedInResult());
            }
        }
    }
}

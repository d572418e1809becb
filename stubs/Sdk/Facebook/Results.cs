// Stand-in for the Facebook SDK for Unity: the results that the callbacks receive. Here every result is
// the same error: not logged in (RawResult is that error as JSON, ResultDictionary holds only "error").
using System.Collections.Generic;

namespace Facebook.Unity
{
    public interface IResult
    {
        // Null on success; the reason otherwise.
        string Error { get; }

        // The response parsed into dictionaries, lists and values.
        IDictionary<string, object> ResultDictionary { get; }

        // The response as it came.
        string RawResult { get; }
    }

    public interface IGraphResult : IResult
    {
    }

    public interface IAppRequestResult : IResult
    {
    }

    internal sealed class NotLoggedInResult : IGraphResult, IAppRequestResult
    {
        private const string Message = "Not logged in: sign-in to Facebook is not available";

        public string Error
        {
            get { return Message; }
        }

        public IDictionary<string, object> ResultDictionary
        {
            get { return new Dictionary<string, object> { { "error", Message } }; }
        }

        public string RawResult
        {
            get { return "{\"error\":\"" + Message + "\"}"; }
        }
    }
}

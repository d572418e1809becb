/*
 * Reconnect response holding only a long server time and a session ID string.
 */
using Melvator.Model;
using Melvator.Types;

namespace Melvator.Response {
    public class ResponseReconnect : ResponseBase
    {
        public long ServerTime { get;set; }
        public string SessionId { get;set; }
    }
}

/*
 * Carries the state between stages of an asynchronous HttpWebRequest: the pending stage, request
 * body and stream, success and exception callbacks, a caller object and an abort flag.
 */
using System;
using System.Net;
using System.IO;

namespace Melvator.Network
{
    public class HttpAsyncParams
    {
        public enum AsyncTypes
        {
            Request,
            RequestWrite,
            Response,
        };

        public AsyncTypes AsyncType { get; set; }
        public string RequestData { get; set; }
        public Action<string, object> SuccessCallback { get; set; }
        public Action<Exception, object> ExceptionCallback { get; set; }
        public HttpWebRequest WebRequest { get; set; }
        public Stream RequestStream { get; set; }
        public object State { get; set; }
        public bool Aborted { get; set; }

    }
}

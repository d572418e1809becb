/*
 * Defines a request that carries a client-side error report to the server: ClientLogInfo holds
 * device and build details, and ClientErrorLogWriteAction bundles them with the message, stack
 * trace, level and a write flag.
 */
using Melvator.Attribute;
using Melvator.Context;
using Melvator.Network;
using Melvator.Response;
using Melvator.Types;
using Melvator.Analytics;

namespace Melvator.GameAction.Log {
	public class ClientLogInfo {
        public OSType OStype { get; set; }
        public DeployTarget Deploytarget { get; set; }
        public int VersionNum { get; set; }
        public string Locale { get; set; }
        public string DeviceModel { get; set; }

        public ClientLogInfo () {
        }
    }

    /// <summary>
    /// The attribute ties this action to RequestType.ClientErrorWrite with a ResponseBase reply.
    /// </summary>
    [ActionInfo (RequestType.ClientErrorWrite, typeof (ResponseBase))]
    public class ClientErrorLogWriteAction : ActionBase {
        public string ErrorMsg { get; set; }
        public string StackTrace { get; set; }
        public LogLevel Errortype { get; set; }
        public ClientLogInfo Userinfo { get; set; }
        public bool IsWriteLightly { get; set; }

        public ClientErrorLogWriteAction (BaseSessionContext context, string errormsg , string stacktrace, LogLevel errortype, ClientLogInfo userinfo, bool iswritelightly)
            : base (context) {
            this.Errortype = errortype;
            this.Userinfo = userinfo;
            this.ErrorMsg = errormsg;
            this.StackTrace = stacktrace;
            this.IsWriteLightly = iswritelightly;
        }

        /// <summary>
        /// Does no work on the client and only returns ResultType.RunOnServer, with the attribute
        /// marking it as RunOnServerType.EmptyClient.
        /// </summary>
        [RunOnServer (RunOnServerType.EmptyClient)]
        public override ResponseBase Execute () {
            return ResultType.RunOnServer;
        }
    }
}

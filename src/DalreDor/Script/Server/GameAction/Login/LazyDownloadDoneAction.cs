/*
 * Marks the session user's lazy download as done by setting a flag on Context.User and answering
 * OK; unlike the neighbouring actions it runs fully here, with no RunOnServer attribute.
 */
using Melvator.Attribute;
using Melvator.Context;
using Melvator.Network;
using Melvator.Response;

namespace Melvator.GameAction.Login
{
	[ActionInfo(RequestType.Lazy_Download_Done, typeof(ResponseBase), ActionInfoOption.Default)]
	public class LazyDownloadDoneAction : ActionBase
	{
		public LazyDownloadDoneAction(BaseSessionContext context)
			: base(context)
		{
		}

		public override ResponseBase Execute()
		{
			var resp = new ResponseBase();
			var user = Context.User;
			user.IsLazyDownloadDone = true;
			resp.Result = Types.ResultType.OK;
			return resp;
		}
	}
}

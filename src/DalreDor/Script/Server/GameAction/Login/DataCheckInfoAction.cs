/*
 * Carries a data-check request: the client's app version, a string-keyed map of MasterFileInfo
 * entries and an optional game data version. Execute does no local work and only returns the
 * RunOnServer result.
 */
using System.Collections.Generic;
using Melvator.Attribute;
using Melvator.Context;
using Melvator.Network;
using Melvator.Response;
using Melvator.Struct;
using Melvator.Util;

namespace Melvator.GameAction.Login
{
	[ActionInfo(RequestType.DataCheckInfo, typeof(ResponseDataInfo), ActionInfoOption.AllowAnonymous | ActionInfoOption.BypassSessionValidation)]
	public class DataCheckInfoAction : ActionBase
	{
		public AppVersion AppVersion { get; set; }
		public Dictionary<string, MasterFileInfo> MasterDataHashInfo { get; set; }
		public string GameDataVersion { get; set; }

		/// <summary>
		/// gameDataVersion defaults to null when the caller omits it.
		/// </summary>
		public DataCheckInfoAction(BaseSessionContext context, AppVersion appVersion, Dictionary<string, MasterFileInfo> masterDataHashInfo, string gameDataVersion = null)
			: base(context)
		{
			this.AppVersion = appVersion;
			this.MasterDataHashInfo = masterDataHashInfo;
			this.GameDataVersion = gameDataVersion;
		}

		[RunOnServer(RunOnServerType.EmptyClient)]
		public override ResponseBase Execute()
		{
			return Types.ResultType.RunOnServer;
		}
	}
}

/*
 * Sends an action log entry, made of a type string and a dictionary of string parameters, to the
 * server. Execute does nothing locally and returns RunOnServer under the EmptyClient attribute,
 * with a plain ResponseBase as the reply type.
 */
using System;
using System.Collections.Generic;
using Melvator.Attribute;
using Melvator.Context;
using Melvator.Network;
using Melvator.Response;
using Melvator.Struct;
using Melvator.Types;
using Melvator.Model;

namespace Melvator.GameAction.Log
{
	/// <summary>
	/// アクションログの送信
	/// </summary>
	[ActionInfo(RequestType.ActionLog, typeof(ResponseBase))]
	public class SaveActionLog : ActionBase
	{
		/// <summary>
		/// コンストラクタ
		/// </summary>
		public SaveActionLog (BaseSessionContext context, string type, Dictionary<string, string> parameters) : base (context)
		{
			this.Type = type;
			this.Parameters = parameters;
		}

		/// <summary>
		/// アクションログのタイプ
		/// </summary>
		public string Type {
			get;
			set;
		}

		/// <summary>
		/// アクションのパラメータ
		/// </summary>
		public Dictionary<string, string> Parameters {
			get;
			set;
		}

		/// <summary>
		/// Execute this instance.
		/// </summary>
		[RunOnServer(RunOnServerType.EmptyClient)]
		public override ResponseBase Execute ()
		{
			return ResultType.RunOnServer;
		}
	}
}

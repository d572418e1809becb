/*
 * Instantly finishes an NPC quest's waiting time in exchange for cash. The remaining time is the
 * larger of the client's figure and StartedAt minus now. It is converted to a cash cost using the
 * NpcQuestInstCallFactor setting, which defaults to 1. A positive cost must be paid before
 * StartedAt is moved to now minus the network tolerance.
 */
using System;
using Melvator.Attribute;
using Melvator.Context;
using Melvator.Network;
using Melvator.Response;
using Melvator.Schema;
using Melvator.Model;
using Melvator.Data;
using Melvator.Util;

namespace Melvator.GameAction.NpcQuest
{
	[ActionInfo(RequestType.NpcQuest_CallInst, typeof(ResponseBase), ActionInfoOption.Default)]
	public class NpcQuestInstantCallAction : ActionBase
	{
		public int Index { get; set; }
		public int ClientRemains { get; set; }

		public NpcQuestInstantCallAction(BaseSessionContext context, int index, int clientRemains)
			: base(context)
		{
			this.Index = index;
			this.ClientRemains = clientRemains;
		}

		public override ResponseBase Execute()
		{
			ResponseBase resp = new ResponseBase();
			var user = Context.User;

			if (user.NpcQuest == null || Index >= user.NpcQuest.Count || user.NpcQuest[Index] == null)
				return Types.ResultType.Invalid;

			var nowAt = Timer.GetTimestamp();
			NpcQuestModel model = user.NpcQuest[Index];

			// Example: StartedAt 1000 and now 940 give 60, and a client value of 50 still yields
			// 60; once the start has passed, the difference is negative and the client value is
			// used when it is larger.
			int remains = (int)Math.Max((long)ClientRemains, model.StartedAt - nowAt);

			float instCallFactor = SettingData.GetSettingValueAsFloat("NpcQuestInstCallFactor", 1f);
			int cashAmount = Calculator.TimeToCashValue(remains, true, instCallFactor);
			if (cashAmount > 0)
			{
				if (!CashHelper.GetHelper().SpendCash(this.Context, cashAmount, CashHelper.CashSpendType.NPC_QUEST_INST_CALL))
					return Types.ResultType.NotEnoughCash;

				user.EventSpendCurrency(this.GameObject, "10200000", cashAmount);
			}

			model.StartedAt = nowAt - Define.NetworkToleranceSeconds;

			resp.Result = Types.ResultType.OK;
			return resp;
		}
	}
}

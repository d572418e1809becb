/*
 * Claims one reward entry of an NPC quest for the session user. The reward's ObjectType selects
 * how it is granted: a decoration for Facility, an item with a storage check and material log for
 * Item, cash through CashHelper, a named currency, or experience. After any branch that does not
 * return early, the entry is flagged Received, so a second claim yields AlreadyCompleted.
 */
using System;
using System.Linq;
using Melvator.Attribute;
using Melvator.Context;
using Melvator.Network;
using Melvator.Response;
using Melvator.Types;
using Melvator.Schema;
using Melvator.Model;
using Melvator.Util;
using Melvator.Log;
using Melvator.Data;

namespace Melvator.GameAction.NpcQuest
{
	[ActionInfo(RequestType.NpcQuest_GetReward, typeof(ResponseBase), ActionInfoOption.Default)]
	public class NpcQuestGetRewardAction : ActionBase
	{
		public int Index { get; set; }
		public int RewardIndex { get; set; }

		public NpcQuestGetRewardAction(BaseSessionContext context, int index, int rewardIndex)
			: base(context)
		{
			this.Index = index;
			this.RewardIndex = rewardIndex;
		}

		public override ResponseBase Execute()
		{
			var resp = new ResponseBase();
			var user = Context.User;

			// A bad quest index gives Invalid here, while a bad reward index gives NotExistsModel
			// below.
			if (user.NpcQuest == null || Index >= user.NpcQuest.Count || user.NpcQuest[Index] == null)
				return Types.ResultType.Invalid;

			NpcQuestModel questModel = user.NpcQuest[Index];

			if (questModel.Reward == null || RewardIndex >= questModel.Reward.Count)
				return Types.ResultType.NotExistsModel;

			BoxRewardInfo rewardInfo = questModel.Reward[RewardIndex];
			if (rewardInfo.Received)
				return Types.ResultType.AlreadyCompleted;

			switch (rewardInfo.ObjectType)
			{
				case ObjectType.Facility:
					user.EarnDeco(rewardInfo.DataId, rewardInfo.Count);
                    break;
				case ObjectType.Item:
					{
						string warehouseId = string.Empty;
						// A full warehouse returns before Received is set, so the reward can be
						// claimed again once there is space.
						if (!user.CheckEarnItem(rewardInfo.DataId, rewardInfo.Count, out warehouseId, false))
						{
							resp.CapacityFullWarehouseId = warehouseId;
							resp.Result = ResultType.FullStorage;
							return resp;
						}

						string itemId = rewardInfo.DataId;
						// The counts before and after earning are both logged, for example 4
						// before and 7 after for a reward of 3.
						int beforeAmount = user.GetItemCount(itemId);
						user.EarnItem(rewardInfo.DataId, rewardInfo.Count, false);
						user.EventEarnItem(this.GameObject, rewardInfo.DataId, rewardInfo.Count, false, false);
						string reason = string.Format("NpcQuest {0} {1} {2}", Index, questModel.Id, RewardIndex);
						Logger.Instance.WriteRdbChangeMaterialLog(this.Context, itemId, beforeAmount, rewardInfo.Count, user.GetItemCount(itemId), reason);
						break;
					}
				case ObjectType.Cash:
					CashHelper.GetHelper().EarnCash(this.Context, rewardInfo.Count, CashHelper.FreeCashEarnType.NPC_QUEST_REWARD, null);
					user.EventEarnCurrency(this.GameObject, "10200000", rewardInfo.Count, true);
					break;
				case ObjectType.Currency:
					user.EarnCurrency(rewardInfo.DataId, rewardInfo.Count, "npcquest_reward");
					user.EventEarnCurrency(this.GameObject, rewardInfo.DataId, rewardInfo.Count, true);
					break;
				case ObjectType.Exp:
					{
						int totalEarnedExpAmount = user.EarnExp(rewardInfo.Count, this.Context, resp, false);
						user.EventEarnExp(this.GameObject, rewardInfo.Count, totalEarnedExpAmount);
						break;
					}
			}

			// An ObjectType with no case grants nothing but still reaches this line and is flagged
			// as received.
			rewardInfo.Received = true;

			resp.Result = Types.ResultType.OK;
			return resp;
		}
	}
}

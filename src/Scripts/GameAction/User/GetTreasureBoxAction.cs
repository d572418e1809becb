/*
 * Opens or dismisses the treasure-box facility, which must exist and not already be stored. When
 * opening, it charges cash equal to the facility level, picks one Treasure reward by weight,
 * grants it by reward type and echoes it in the response. Opening and cancelling both then store
 * the facility, clear its grid position and bump the daily and total treasure-box counters.
 */
using UnityEngine;
using System;

using Melvator.Types;
using Melvator.Context;
using Melvator.Network;
using Melvator.Attribute;
using Melvator.Response;
using Melvator.Schema;
using Melvator.Data;
using Melvator.Util;
using Melvator.Helper;
using Melvator.Model;
using Melvator.Struct;
using Melvator.Log;

namespace Melvator.GameAction.User
{
    [ActionInfo(RequestType.GetTreasureBox, typeof(ResponseTreasureBox), ActionInfoOption.Default)]
    public class GetTreasureBoxAction : ActionBase
    {
        public bool IsCancel { get; set; }

        public GetTreasureBoxAction(BaseSessionContext context, bool isCancel) : base(context)
        {
            IsCancel = isCancel;
        }

        public override ResponseBase Execute()
        {
            var response = new ResponseTreasureBox();
            var schema = this.Context.User;

            FacilityModel fModel;
            // A stored box counts as absent, so the same box cannot be taken twice.
            if (!schema.IsFacilityExist(Define.TreasureId, out fModel) || fModel.IsStored)
                return ResultType.NotExistsModel;

            if (!this.IsCancel)
            {                
                // Rewards are checked before any cash is spent, so an empty reward table costs
                // nothing.
                var rewards = ConstData.Instance.RandomBoxReward.FindAll(x => x.SubType == SubType.Treasure);

                if (rewards == null || rewards.Count <= 0)
                    return ResultType.NotExistsData;

                // The cost equals the facility level, so level 3 costs 3 cash. Level 0 or below
                // opens for free, with no spend and no spend event.
                int openingCost = fModel.Level;
                if (openingCost > 0)
                {
                    if (!CashHelper.GetHelper().SpendCash(this.Context, openingCost, CashHelper.CashSpendType.TREASURE_BOX_GET))
                        return ResultType.NotEnoughCash;

                    schema.EventSpendCurrency(this.GameObject, "10200000", openingCost);
                }
                // Weights are keyed by list index so the pick maps straight back into rewards. The
                // selector is given the user schema.
                var weighted = new WeightedSelector<int>(schema);
                for (var i = 0; i < rewards.Count; i++)
                    weighted.Add(i, rewards[i].Weight);
                var index = weighted.Select();

                var reward = rewards[index];
                switch (reward.RewardType)
                {
                    case ObjectType.Facility:
                        {
                            schema.EarnDeco(reward.RewardId, reward.RewardCount);
                        }
                        break;
                    case ObjectType.Item:
                        {
                            var oldCount = schema.GetItemCount(reward.RewardId);
                            schema.EarnItem(reward.RewardId, reward.RewardCount);
                            // Item rewards log the count before and after the grant under
                            // "treasure_box".
                            Logger.Instance.WriteRdbChangeItemLog(this.Context, reward.RewardId, oldCount, reward.RewardCount, schema.GetItemCount(reward.RewardId), "treasure_box");
                        }
                        break;
                    case ObjectType.Cash:
                        {
                            CashHelper.GetHelper().EarnCash(this.Context, reward.RewardCount, CashHelper.FreeCashEarnType.TREASURE_BOX_GET);
                        }
                        break;
                    case ObjectType.Currency:
                        {
                            schema.EarnCurrency(reward.RewardId, reward.RewardCount, "treasure_box");
                        }
                        break;
                    case ObjectType.Exp:
                        response.EarnedLevel = schema.EarnExp(reward.RewardCount, this.Context, response);
                        break;
                    // Various grants nothing here, but it is still reported in response.Reward.
                    case ObjectType.Various:
                        break;
                }
                response.Reward = new DataInfo { ObjectType = reward.RewardType, DataId = reward.RewardId, Count = reward.RewardCount };                
            }

            fModel.IsStored = true;
            // Position (-1, -1) takes the box off the grid; this runs on cancel as well.
            fModel.SetColRow(-1, -1, true);

            // Both counters grow on cancel as well as on open.
            schema.TreasureBoxTryOnToday++;
            schema.Status.TotalTreasureBox++;

            response.Result = ResultType.OK;
            return response;   
        }
    }
}

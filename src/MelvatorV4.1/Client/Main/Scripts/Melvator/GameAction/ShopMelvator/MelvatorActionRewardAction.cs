/*
 * Collects the reward of a Melvator that is not idle. It pays out each stored reward entry by
 * object type and logs it. It then spends the level's energy cost, grants Melvator exp when a next
 * level exists, and ends the action. An Adv-type Melvator with no stored reward first gets one
 * rolled by GetItemNormal from the weighted MelvatorReward rows; the bonus exp from that roll is
 * added to the level's EarnExp. The stored list is cleared after payout, so a later call does not
 * pay the same entries again.
 */
using CodeStage.AntiCheat.ObscuredTypes;
using Melvator.Attribute;
using Melvator.Context;
using Melvator.Data;
using Melvator.Helper;
using Melvator.Log;
using Melvator.Network;
using Melvator.Response;
using Melvator.Schema;
using Melvator.Struct;
using Melvator.Types;
using Melvator.Util;

namespace Melvator.GameAction.ShopMelvator
{
    [ActionInfo(RequestType.Melvator_ActionReward, typeof(ResponseMelvatorReward))]
    public class MelvatorActionRewardAction : ActionBase
    {
        public MelvatorActionRewardAction(BaseSessionContext context, string objectId) : base(context) { ObjectId = objectId; }
        public string ObjectId { get; set; }

        public override ResponseBase Execute()
        {
            var response = new ResponseMelvatorReward();
            var user = Context.User;

            if (!user.Qltons.ContainsKey(ObjectId))
            {
                return ResultType.NotExistsModel;
            }

            Melvator.Model.MelvatorModel melvator = user.Qltons[ObjectId];
            // An idle Melvator has nothing to collect, so the request is rejected before any table
            // lookup.
            if (melvator.State == MelvatorState.Idle)
            {
                return ResultType.Invalid;
            }

            Data.QltonsData data = ConstData.Instance.Qltons.Find((x) => { return x.DataId == melvator.DataId && x.Level == melvator.Level; });
            if (data == null)
            {
                return ResultType.NotExistsData;
            }

            int bonusMelvatorExp = 0;
            // Only the Adv type rolls a fallback reward; other types pay whatever is already
            // stored, possibly nothing.
            if (data.Type == SkillType.Adv)
            {
                if (melvator.Reward == null || melvator.Reward.Count <= 0)
                {
                    // 보상 못 받아오면 일반 보상으로
                    GetItemNormal(user, data, melvator, out bonusMelvatorExp);
                }
            }

            // Builds a summary like "adv itemAx3 itemBx1" that goes into the energy log below.
            var itemFileLogBuilder = new System.Text.StringBuilder("adv");
            if (melvator.Reward != null && melvator.Reward.Count > 0)
            {
                for (int i = 0; i < melvator.Reward.Count; ++i)
                {
                    DataInfo reward = melvator.Reward[i];
                    // Reward is overwritten on each pass, so with several entries the response
                    // carries only the last one.
                    response.Reward = new DataInfo()
                    {
                        ObjectType = reward.ObjectType,
                        DataId = reward.DataId,
                        Count = reward.Count,
                    };

                    // Cash goes through CashHelper, Currency and Exp go to the user, and Item also
                    // writes logs; other object types only reach the summary.
                    switch (reward.ObjectType)
                    {
                        case ObjectType.Cash:
                            CashHelper.GetHelper().EarnCash(Context, reward.Count, CashHelper.FreeCashEarnType.MELVATOR_ACTION_REWARD, null);
                            break;
                        case ObjectType.Currency:
                            user.EarnCurrency(reward.DataId, reward.Count, string.Format("melvator_action_reward_{0}", melvator.State));
                            break;
                        case ObjectType.Exp:
                            response.EarnedLevel = user.EarnExp(reward.Count, Context, response, false);
                            break;
                        case ObjectType.Item:
                            // The count is read before EarnItem so the log holds before, change
                            // and after.
                            var beforeCount = user.GetItemCount(reward.DataId);
                            user.EarnItem(reward.DataId, reward.Count, true);

                            var detail = string.Format("MelvatorActionReward {0} {1} {2}", data.Type.ToString(), ObjectId, reward.DataId);
                            Logger.Instance.WriteRdbChangeItemLog(Context, reward.DataId, beforeCount, reward.Count, user.GetItemCount(reward.DataId), detail);
                            ItemData dataItem;
                            if (ConstData.Instance.Item.TryGetValue(reward.DataId, out dataItem))
                            {
                                // These material-like item types get a material log in addition to
                                // the item log.
                                if (dataItem.Type == ItemType.StorageExpansionMaterial || dataItem.Type == ItemType.LandExpansionMaterial || dataItem.Type == ItemType.Logging)
                                {
                                    detail = string.Format("MelvatorActionReward {0} {1} {2}", data.Type, ObjectId, reward.DataId);
                                    Logger.Instance.WriteRdbChangeMaterialLog(Context, reward.DataId, beforeCount, reward.Count, user.GetItemCount(reward.DataId), detail);
                                }
                            }
                            break;
                        default:
                            break;
                    }

                    itemFileLogBuilder.AppendFormat(" {0}x{1}", reward.DataId, reward.Count);
                }

                // Clearing after payout stops a repeated call from paying the same entries again.
                melvator.Reward.Clear();
            }

            // Energy is spent whether or not a reward was paid; the response reports the
            // configured cost, not the difference measured on the model.
            ObscuredInt beforeEnergy = melvator.Energy;
            melvator.SpendEnergy(data.SpendEnergy);
            response.Energy = data.SpendEnergy;

            Logger.Instance.WriteRdbQltons(Context, ObjectId, melvator.Level, itemFileLogBuilder.ToString(), "energy", beforeEnergy, melvator.Energy);

            // A row for Level + 1 must exist for exp to be granted, so a Melvator with no next
            // level earns none.
            Melvator.Data.QltonsData newData = ConstData.Instance.Qltons.Find((x) => { return x.DataId == melvator.DataId && x.Level == melvator.Level + 1; });
            bool calculateExp = newData != null;
            ObscuredInt beforeExp = melvator.Exp;
            var status = string.Format("reward_{0}", melvator.State);
            // Example: EarnExp 20 and bonus 5 with a next level gives 25; with no next level it
            // gives 0, and neither the gain nor the log happens.
            int getExp = calculateExp ? (data.EarnExp + bonusMelvatorExp) : 0;
            if (getExp > 0)
            {
                // The current level's Exp value is passed along with the gain.
                melvator.EarnExp(getExp, data.Exp);
                Logger.Instance.WriteRdbQltons(Context, ObjectId, melvator.Level, status, "exp", beforeExp, melvator.Exp);
            }
            response.Exp = getExp;

            // EndAction runs after all payouts and the energy change; ActionCount then counts this
            // collected action.
            melvator.EndAction();
            ++melvator.ActionCount;

            response.Result = ResultType.OK;
            return response;
        }

        /// <summary>
        /// Picks one reward from the MelvatorReward rows whose MelvatorId matches, using their
        /// weights, and appends it to the Melvator's stored list. The row's Exp is returned as
        /// bonus exp for Execute.
        /// </summary>
        private void GetItemNormal(UserSchema user, Data.QltonsData data, Melvator.Model.MelvatorModel melvator, out int bonusMelvatorExp)
        {
            var selector = new WeightedSelector<string>(user);
            var reward = Melvator.Data.ConstData.Instance.MelvatorReward.FindAll(x => x.MelvatorId == data.DataId);
            for(int i = 0; i < reward.Count; i++)
            {
                selector.Add(reward[i].Id, reward[i].Weight);
            }

            // Selection works on ids; the full row is then read back by the chosen id.
            string id = selector.Select();
            var rewardData = ConstData.Instance.MelvatorReward[id];

            int rewardCount = rewardData.RewardCount;
            // Exp rewards and one fixed currency id scale with energy instead of using the row's
            // count: SpendEnergy 4 gives 20.
            if(rewardData.RewardType == ObjectType.Exp)
            {
                rewardCount = data.SpendEnergy * 5;
            }
            else if(rewardData.RewardId == "10100000")
            {
                rewardCount = data.SpendEnergy * 5;
            }
            // The list is created when null so Execute's payout loop finds the new entry.
            if (melvator.Reward == null)
            {
                melvator.Reward = new System.Collections.Generic.List<DataInfo>();
            }
            melvator.Reward.Add(new DataInfo(){ ObjectType = rewardData.RewardType,
                                             DataId = rewardData.RewardId,
                                             Count = rewardCount });

            bonusMelvatorExp = rewardData.Exp;
        }
    }
}

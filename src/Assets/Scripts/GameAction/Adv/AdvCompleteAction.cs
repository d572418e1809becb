using System.Collections.Generic;
using Melvator.Attribute;
using Melvator.Context;
using Melvator.Data;
using Melvator.Helper;
using Melvator.Model;
using Melvator.Network;
using Melvator.Response;
using Melvator.Schema;
using Melvator.Struct;
using Melvator.Types;
using Melvator.Util;

namespace Melvator.GameAction.Adv
{
    /// <summary>
    /// Sends off the airship with every order of the adventure quest loaded: the trip's exp, game money, Melvator point
    /// and special reward are earned. A Melvator of the Adv skill may ride along (MelvatorObjectId): it spends its
    /// energy, earns its exp and brings a reward of its own (MelvatorReward). The next quest comes after the waiting time
    /// and carries what this trip earned (RewardQPComplete, RewardSpecialComplete).
    /// </summary>
    [ActionInfo(RequestType.Adv_Complete, typeof(ResponseAdvQuest))]
    public class AdvCompleteAction : ActionBase
    {
        public AdvCompleteAction(BaseSessionContext context, string melvatorObjectId)
            : base(context)
        {
            this.MelvatorObjectId = melvatorObjectId;
        }

        /// <summary>
        /// The Melvator that rides along, empty for none.
        /// </summary>
        public string MelvatorObjectId { get; set; }

        public override ResponseBase Execute()
        {
            ResponseAdvQuest response = new ResponseAdvQuest();
            UserSchema user = this.Context.User;
            AdvInfo quest = user.AdvQuest;
            response.AdvQuest = quest;

            if (quest == null || !quest.IsInProgress())
            {
                response.Result = ResultType.ExceedTimeLimit;
                return response;
            }
            if (!quest.IsCompletedAll())
            {
                response.Result = ResultType.NotCompleted;
                return response;
            }

            MelvatorModel melvator = null;
            QltonsData melvatorData = null;
            if (!string.IsNullOrEmpty(this.MelvatorObjectId))
            {
                FacilityModel home;
                if (user.Qltons == null || !user.Qltons.TryGetValue(this.MelvatorObjectId, out melvator)
                    || !user.Facility.TryGetValue(this.MelvatorObjectId, out home) || home.IsStored)
                {
                    response.Result = ResultType.NotExistsModel;
                    return response;
                }
                melvatorData = ConstData.Instance.Qltons.Find(x => x.DataId == melvator.DataId && x.Level == melvator.Level);
                if (melvatorData == null || melvatorData.Type != SkillType.Adv)
                {
                    response.Result = ResultType.NotExistsData;
                    return response;
                }
                if (!melvator.CheckSpendEnergy(melvatorData.SpendEnergy))
                {
                    response.Result = ResultType.NotEnoughMelvatorEnergy;
                    return response;
                }
            }

            CountData special = quest.RewardSpecial;
            if (special != null && ConstData.Instance.Item.ContainsKey(special.DataId))
            {
                string capacityFullWarehouseId;
                if (!user.CheckEarnItem(special.DataId, special.Count, out capacityFullWarehouseId, true))
                {
                    response.CapacityFullWarehouseId = capacityFullWarehouseId;
                    response.Result = ResultType.FullStorage;
                    return response;
                }
            }

            // the trip's rewards
            int earnedLevel = 0;
            if (quest.RewardExp > 0)
            {
                earnedLevel += user.EarnExp(quest.RewardExp, this.Context, response, false);
                user.EventEarnExp(this.GameObject, quest.RewardExp, earnedLevel);
                response.EarnedExp = quest.RewardExp;
            }
            if (quest.RewardGameMoney > 0)
            {
                user.EarnCurrency("10100000", quest.RewardGameMoney, string.Format("adv_complete {0}", quest.AdvId));
                user.EventEarnCurrency(this.GameObject, "10100000", quest.RewardGameMoney, true);
                response.EarnedGameMoney = quest.RewardGameMoney;
            }
            if (quest.RewardMelvatorPoint > 0 && !string.IsNullOrEmpty(quest.RewardMelvatorPointId))
            {
                user.EarnCurrency(quest.RewardMelvatorPointId, quest.RewardMelvatorPoint, string.Format("adv_complete {0}", quest.AdvId));
                user.EventEarnCurrency(this.GameObject, quest.RewardMelvatorPointId, quest.RewardMelvatorPoint, true);
            }
            if (special != null)
            {
                if (ConstData.Instance.Item.ContainsKey(special.DataId))
                {
                    user.EarnItem(special.DataId, special.Count, true);
                    user.EventEarnItem(this.GameObject, special.DataId, special.Count);
                }
                else if (ConstData.Instance.Facility.ContainsKey(special.DataId))
                {
                    user.EarnDeco(special.DataId, special.Count);
                }
            }

            if (melvator != null)
            {
                earnedLevel += this.RideMelvator(user, melvator, melvatorData, response);
                response.Melvator = melvator;
            }

            user.CheckMission(MissionType.AdvComplete, null, 1);

            AdvInfo next = AdvQuestHelper.Create(this.Context, quest, Timer.GetTimestamp() + AdvQuestHelper.WaitingTime);
            if (next == null)
            {
                next = new AdvInfo();
                next.AdvId = quest.AdvId + 1;
                next.StartedAt = Timer.GetTimestamp() + AdvQuestHelper.WaitingTime;
            }
            next.RewardQPComplete = quest.RewardMelvatorPoint;
            next.RewardSpecialComplete = special;

            user.AdvQuest = next;
            response.AdvQuest = next;
            response.EarnedLevel = earnedLevel;
            response.Result = ResultType.OK;
            return response;
        }

        /// <summary>
        /// The riding Melvator spends its energy, earns its exp and brings a reward drawn from its MelvatorReward rows.
        /// </summary>
        /// <returns>the player's levels earned by an exp reward</returns>
        private int RideMelvator(UserSchema user, MelvatorModel melvator, QltonsData data, ResponseAdvQuest response)
        {
            int earnedLevel = 0;
            int bonusMelvatorExp = 0;

            List<MelvatorRewardData> rewards = ConstData.Instance.MelvatorReward.FindAll(x => x.MelvatorId == data.DataId);
            if (rewards != null && rewards.Count > 0)
            {
                WeightedSelector<string> selector = new WeightedSelector<string>(user);
                for (int i = 0; i < rewards.Count; ++i)
                {
                    selector.Add(rewards[i].Id, rewards[i].Weight);
                }
                MelvatorRewardData rewardData = ConstData.Instance.MelvatorReward[selector.Select()];

                int count = rewardData.RewardCount;
                if (rewardData.RewardType == ObjectType.Exp || rewardData.RewardId == "10100000")
                {
                    count = data.SpendEnergy * 5;
                }
                bonusMelvatorExp = rewardData.Exp;

                response.Reward = new DataInfo
                {
                    ObjectType = rewardData.RewardType,
                    DataId = rewardData.RewardId,
                    Count = count,
                };

                switch (rewardData.RewardType)
                {
                    case ObjectType.Item:
                        user.EarnItem(rewardData.RewardId, count, true);
                        user.EventEarnItem(this.GameObject, rewardData.RewardId, count);
                        break;
                    case ObjectType.Cash:
                        CashHelper.GetHelper().EarnCash(this.Context, count, CashHelper.FreeCashEarnType.MELVATOR_REWARD, "adv");
                        user.EventEarnCurrency(this.GameObject, "10200000", count, true);
                        break;
                    case ObjectType.Currency:
                        user.EarnCurrency(rewardData.RewardId, count, string.Format("melvator_adv_reward {0}", melvator.DataId));
                        user.EventEarnCurrency(this.GameObject, rewardData.RewardId, count, true);
                        break;
                    case ObjectType.Exp:
                        earnedLevel = user.EarnExp(count, this.Context, response, false);
                        user.EventEarnExp(this.GameObject, count, earnedLevel);
                        break;
                    case ObjectType.Facility:
                        user.EarnDeco(rewardData.RewardId, count);
                        break;
                }
            }

            melvator.SpendEnergy(data.SpendEnergy);
            response.Energy = data.SpendEnergy;

            QltonsData nextLevelData = ConstData.Instance.Qltons.Find(x => x.DataId == melvator.DataId && x.Level == melvator.Level + 1);
            int earnExp = nextLevelData != null ? data.EarnExp + bonusMelvatorExp : 0;
            if (earnExp > 0)
            {
                melvator.EarnExp(earnExp, data.Exp);
            }
            response.Exp = earnExp;

            melvator.FinishAt = Timer.GetTimestamp() + data.Time;
            ++melvator.ActionCount;

            return earnedLevel;
        }
    }
}

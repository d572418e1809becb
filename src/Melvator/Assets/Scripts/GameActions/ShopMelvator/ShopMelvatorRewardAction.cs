/*
 * Claims one reward from a melvator. It checks that the melvator exists, that it has data for its
 * level and that it has enough energy. The reward is then chosen: the first claim, or a Power[0]
 * percent roll for item skill types, gives a need or special item; otherwise the reward comes from
 * a weighted table. The reward is granted and logged by type, energy is spent, exp is added,
 * FinishAt is reset and ActionCount is increased.
 */
using System.Collections.Generic;
using Melvator.Attribute;
using Melvator.Data;
using Melvator.Helper;
using Melvator.Log;
using Melvator.Model;
using Melvator.Network;
using Melvator.Response;
using Melvator.Schema;
using Melvator.Types;
using Melvator.Util;
using ObscuredInt = CodeStage.AntiCheat.ObscuredTypes.ObscuredInt;

namespace Melvator.GameAction.ShopMelvator
{
    [ActionInfo(RequestType.ShopMelvator_Reward, typeof(ResponseMelvatorReward))]
    public class ShopMelvatorRewardAction : ActionBase
    {
        public ShopMelvatorRewardAction(Context.BaseSessionContext context, string objectId) : base(context)
        {
            ObjectId = objectId;
        }

        public string ObjectId
        {
            get; set;
        }

        public override ResponseBase Execute()
        {
            var result = new ResponseMelvatorReward();
            var user = Context.User;

            MelvatorModel melvator = null;
            if (user.Qltons == null || !user.Qltons.TryGetValue(ObjectId, out melvator))
            {
                return ResultType.NotExistsMelvator;
            }

            var melvatorData = ConstData.Instance.Qltons.Find(x => x.DataId == melvator.DataId && x.Level == melvator.Level);
            if (melvatorData == null)
            {
                return ResultType.NotExistsData;
            }

            if (!melvator.CheckSpendEnergy(melvatorData.SpendEnergy))
            {
                return ResultType.NotEnoughMelvatorEnergy;
            }

            var timestamp = Timer.GetTimestamp();

            // ItemNeed melvators need at least one open quest task, checked before the roll, so
            // GetItemNeed always has a non-empty pool when it runs.
            if (melvatorData.Type == SkillType.ItemNeed && !IsValidItemNeedType ()){
                return ResultType.Invalid;
            }
            ObjectType objectType;
            string dataId;
            int count;
            int bonusMelvatorExp;
            // An ActionCount of 0 or less marks the first claim, which always takes the need or
            // special path.
            DecideReward(melvator.ActionCount <= 0, melvatorData, out objectType, out dataId, out count, out bonusMelvatorExp);

			result.Reward = new Struct.DataInfo()
			{
				ObjectType = objectType,
				DataId = dataId,
				Count = count
			};
			switch (objectType)
			{
			case ObjectType.Item:
				// The count before earning is kept for the change logs.
				var before = user.GetItemCount (dataId);
				user.EarnItem(dataId, count);
				var logMessage = string.Format ("MelvatorReward {0} {1}", melvator.DataId, dataId); 
				Logger.Instance.WriteRdbChangeItemLog (Context, dataId, before, count, user.GetItemCount (dataId), logMessage);

				ItemData itemData;
				if (ConstData.Instance.Item.TryGetValue (dataId, out itemData)) {
					// Expansion and logging materials get an extra material log, recorded with a
					// count of 1.
					if (itemData.Type == ItemType.StorageExpansionMaterial
						|| itemData.Type == ItemType.LandExpansionMaterial
						|| itemData.Type == ItemType.Logging) {
						logMessage = string.Format ("MelvatorReward {0}", melvator.DataId); 
						Logger.Instance.WriteRdbChangeMaterialLog (Context, dataId, before, 1, user.GetItemCount (dataId), logMessage);
					}
				}
				break;
			case ObjectType.Cash:
				CashHelper.GetHelper().EarnCash(Context, count, CashHelper.FreeCashEarnType.MELVATOR_REWARD);
				break;
			case ObjectType.Currency:
				user.EarnCurrency(dataId, count, string.Format("melvator_reward {0}", melvator.DataId));
				break;
			case ObjectType.Exp:
				// The number of levels gained from the exp is stored on the response.
				result.EarnedLevel = user.EarnExp(count, Context, result);
				break;
			}

			//energy
			var beforeEnergy = melvator.Energy;
			melvator.SpendEnergy(melvatorData.SpendEnergy);
			Logger.Instance.WriteRdbQltons(Context, ObjectId, melvator.Level, melvatorData.Type.ToString(), "energy", beforeEnergy, melvator.Energy);
			result.Energy = melvatorData.SpendEnergy;

			//exp
			var beforeExp = melvator.Exp;
			// The bonus is nonzero only on the table path; for example, an EarnExp of 5 and a
			// bonus of 3 add 8.
			var earnExp = melvatorData.EarnExp + bonusMelvatorExp;
			if (earnExp > 0) {
				melvator.EarnExp(earnExp, melvatorData.Exp);
				Logger.Instance.WriteRdbQltons(Context, ObjectId, melvator.Level, melvatorData.Type.ToString(), "exp", beforeExp, melvator.Exp);
			}
			result.Exp = earnExp;

			// FinishAt restarts from now using the Time of the melvator's current level row.
			melvator.FinishAt = timestamp + melvatorData.Time;
			melvator.ActionCount++;

			result.Result = ResultType.OK;
			return result;
		}

		/// <summary>
		/// ItemNeedの抽選が有効なタイプかどうか
		/// </summary>
		/// <returns>true: 有効. false: 無効</returns>
		private bool IsValidItemNeedType(){
			var user = this.Context.User;
			if (user.AdvQuest != null && user.AdvQuest.Orders != null) {
				for (var i = 0; i < user.AdvQuest.Orders.Count; i++) {
					var task = user.AdvQuest.Orders [i];
					if (task == null || task.IsCompleted) {
						continue;
					}
					return true;
				}
			}
			if (user.NpcQuest != null) {
				for (var i = 0; i < user.NpcQuest.Count; i++) {
					var model = user.NpcQuest [i];
					if (model == null || model.Box == null) {
						continue;
					}
					for (var j = 0; j < model.Box.Count; j++) {
						var task = model.Box [j];
						if (task == null || task.Completed) {
							continue;
						}
						return true;
					}
				}
			}

			// どれも有効でなかった場合無効なので
			return false;
		}

		private void DecideReward(bool isFirstAction, QltonsData data, out  ObjectType objectType, out  string dataId, out int count, out int bonusMelvatorExp)
		{
			var user = Context.User;
			// For item skill types after the first claim, the special path is taken when
			// RandomNext(0, 100) is below Power[0]; for example, a Power[0] of 25 needs a roll
			// below 25. For other types, isFirstAction stays false.
			if (!isFirstAction) {
				switch (data.Type) {
				case SkillType.ItemObstacle:
				case SkillType.ItemLand:
				case SkillType.ItemStorage:
				case SkillType.ItemNeed:
				case SkillType.ItemLS:
				case SkillType.ItemOLS:
					isFirstAction = data.Power != null && data.Power.Count > 0 && data.Power [0] > 0 && (user.RandomNext (0, 100) < (int)data.Power [0]);
					break;
				}
			}

			if (isFirstAction) {
				if (data.Type == SkillType.ItemNeed) {
					GetItemNeed(user, data, out objectType, out dataId, out count, out bonusMelvatorExp);
				} else {
					GetItemSpecial(user, data, out objectType, out dataId, out count, out bonusMelvatorExp);
				}
			} else {
				GetItemNormal(user, data, out objectType, out dataId, out count, out bonusMelvatorExp);
			}
		}

		/// <summary>
		/// 納品疲労回復時のアイテムを決める
		/// </summary>
		private void GetItemNeed(UserSchema user, QltonsData data, out ObjectType objectType, out string dataId, out int count, out int bonusMelvatorExp){

			// Each open task's item goes to need when the user holds fewer than the task's count,
			// otherwise to enough; an item in several tasks is added more than once and so weighs
			// more.
			List<string> need = new List<string>();	// まだ足りないやつ
			List<string> enough = new List<string> ();	// 足りてるやつ

			if (user.AdvQuest != null && user.AdvQuest.Orders != null) {
				for (var i = 0; i < user.AdvQuest.Orders.Count; i++) {
					var task = user.AdvQuest.Orders [i];
					if (task == null || task.IsCompleted) {
						continue;
					}
					var target = user.GetItemCount (task.DataId) < task.Count ? need : enough;
					target.Add (task.DataId);
				}
			}

			if (user.NpcQuest != null) {
				for (var i = 0; i < user.NpcQuest.Count; i++) {
					var model = user.NpcQuest [i];
					if (model == null || model.Box == null) {
						continue;
					}
					for (var j = 0; j < model.Box.Count; j++) {
						var task = model.Box [j];
						if (task == null || task.Completed) {
							continue;
						}
						var target = user.GetItemCount (task.DataId) < task.Count ? need : enough;
						target.Add (task.DataId);
					}
				}
			}


			objectType = ObjectType.Item;
			bonusMelvatorExp = 0;
			// Items still lacking are chosen first; enough is used only when every open task is
			// already covered by the inventory.
			var targetPool = need.Count > 0 ? need : enough;
			var index = user.RandomNext(0, targetPool.Count);
			dataId = targetPool [index];
			// Power[1] sets the upper bound of the count and defaults to 1; for example, a
			// Power[1] of 3 passes 1 and 4 to RandomNext.
			var num = data.Power != null && data.Power.Count > 1 && (int)data.Power [1] > 0 ? (int)data.Power [1] : 1;
			count = user.RandomNext (1, num + 1);
		}

		/// <summary>
		/// 特殊疲労回復時のアイテムを決める
		/// </summary>
		private void GetItemSpecial(UserSchema user, QltonsData data, out ObjectType objectType, out string dataId, out int count, out int bonusMelvatorExp){
			objectType = ObjectType.Item;
			// Always one item, chosen by the expansion helper for this skill type, with no bonus
			// exp.
			dataId = Helper.ExpandMaterialHelper.GetExpandMaterialMelvator (user, data.Type);
			count = 1;
			bonusMelvatorExp = 0;
		}

		/// <summary>
		/// 通常の疲労回復時のアイテムを決める
		/// </summary>
		private void GetItemNormal(UserSchema user, QltonsData data, out ObjectType objectType, out string dataId, out int count, out int bonusMelvatorExp){
			// Candidates are all reward rows for this melvator's DataId, weighted by their Weight
			// values.
			var selector = new WeightedSelector<string>(user);
			var list = ConstData.Instance.MelvatorReward.FindAll(x => x.MelvatorId == data.DataId);
			for (var i = 0; i < list.Count; i++)
			{
				selector.Add(list[i].Id, list[i].Weight);
			}

			var id = selector.Select();

			var rewardData		 = ConstData.Instance.MelvatorReward[id];
			objectType			 = rewardData.RewardType;
			dataId				 = rewardData.RewardId;

			// Exp rewards and item "10100000" scale with energy; for example, a SpendEnergy of 4
			// gives a count of 20. Other items use the row's RewardCount.
			if (objectType == ObjectType.Exp) {
				count = (data.SpendEnergy * 5);
			} else {
				if (dataId == "10100000") {
					count = data.SpendEnergy * 5;
				} else {
					count = rewardData.RewardCount;
				}
			}

			bonusMelvatorExp		 = rewardData.Exp;
		}
    }
}

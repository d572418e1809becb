/*
 * Feeds items to a Melvator, raising its exp and energy by the item's per-unit values times the
 * count and consuming the items. The item and count come either from the request or from the head
 * of the Melvator's feed queue. Exp is scaled down when energy is already at the level's value,
 * and the exp and energy changes are logged before the items are spent. In queue mode the head is
 * removed and a new item, based on the last entry, is appended.
 */
using CodeStage.AntiCheat.ObscuredTypes;
using Melvator.Attribute;
using Melvator.Context;
using Melvator.Data;
using Melvator.Helper;
using Melvator.Log;
using Melvator.Network;
using Melvator.Response;
using Melvator.Types;

namespace Melvator.GameAction.ShopMelvator
{
    [ActionInfo(RequestType.Melvator_FeedItem, typeof(ResponseBase))]
    public class MelvatorFeedItemAction : ActionBase
    {
        /// <summary>
        /// An empty ItemId selects queue mode; there the queue head decides both item and count,
        /// and Count is not read.
        /// </summary>
        public MelvatorFeedItemAction(BaseSessionContext context, string objectId, string itemId, int count) : base(context) { ObjectId = objectId; ItemId = itemId; Count = count; }
        public string ObjectId { get; set; }
        public string ItemId { get; set; }
        public int Count { get; set; }

        public override ResponseBase Execute()
        {
            var response = new ResponseBase();
            var user = Context.User;

            if (!user.Qltons.ContainsKey(ObjectId))
            {
                return ResultType.NotExistsModel;
            }

            var melvator = user.Qltons[ObjectId];

            string itemId = string.Empty;
            int count = 0;
            bool queueType = string.IsNullOrEmpty(ItemId);
            if (queueType)
            {
                if (melvator.Queue == null || melvator.Queue.Count <= 0)
                {
                    return ResultType.Invalid;
                }

                itemId = melvator.Queue[0].DataId;
                count = melvator.Queue[0].Count;
            }
            else
            {
                itemId = ItemId;
                count = Count;
            }

            ItemData itemData;
            if(!ConstData.Instance.Item.TryGetValue(itemId, out itemData))
            {
                return ResultType.NotExistsData;
            }

            QltonsData dataQltons = ConstData.Instance.Qltons.Find((x) => { return x.DataId == melvator.DataId && x.Level == melvator.Level; });
            if (dataQltons == null)
            {
                return ResultType.NotExistsData;
            }

            // Items are checked here but spent only after the stats change; nothing is modified
            // before this point.
            if (!user.CheckSpendItem(itemId, count))
            {
                return ResultType.NotEnoughItem;
            }

            // Before-values are captured once, so both stat logs and the item log detail report
            // the total change.
            ObscuredInt beforeExp = melvator.Exp;
            ObscuredInt beforeEnergy = melvator.Energy;

            var status = string.Format("feed_{0}x{1}", itemId, count);

            if(itemData.MelvatorExp > 0)
            {
                // Example: MelvatorExp 10 and count 3 gives 30; at full energy with the 0.65
                // default it becomes 19 after truncation.
                int exp = itemData.MelvatorExp * count;

                // 에너지를 다 채운 후 먹이면 해당 효과를 저감한다.
                if (melvator.Energy >= dataQltons.Energy)
                {
                    // 0.65 is used when the setting is missing; the int cast drops the fraction.
                    exp = (int)(exp * SettingData.GetSettingValueAsFloat("MelvatorEarnExpFactor", 0.65f));
                }

                melvator.EarnExp(exp, dataQltons.Exp);
                ObscuredInt afterExp = melvator.Exp;
                Logger.Instance.WriteRdbQltons(Context, ObjectId, melvator.Level, status, "exp", beforeExp, afterExp);
            }

            if (itemData.MelvatorEnergy > 0)
            {
                // The energy gain is also per unit times count, with the level's Energy value
                // passed along.
                melvator.EarnEnergy(itemData.MelvatorEnergy * count, dataQltons.Energy);
                ObscuredInt afterEnergy = melvator.Energy;
                Logger.Instance.WriteRdbQltons(Context, ObjectId, melvator.Level, status, "energy", beforeEnergy, afterEnergy);
            }

            var beforeCount = user.GetItemCount(itemId);
            user.SpendItem(itemId, count);
            user.EventSpendItem(GameObject, itemId, count);
            // The detail records the net changes measured on the model, not the computed gains.
            var detail = string.Format("MelvatorFeedItem {0}x{1} exp:{2} energe:{3}", itemId, count, melvator.Exp - beforeExp, melvator.Energy - beforeEnergy);
            Logger.Instance.WriteRdbChangeItemLog(Context, itemId, beforeCount, -count, user.GetItemCount(itemId), detail);

            if (queueType)
            {
                // The queue keeps its length: the fed head is dropped and one new item, derived
                // from the current last entry, is appended.
                melvator.Queue.RemoveAt(0);
                string lastItemId = melvator.Queue[melvator.Queue.Count - 1].DataId;
                melvator.Queue.Add(QltonsHelper.CreateItem(user, lastItemId));
            }

            // Advances the MelvatorFeed mission by one per request, whatever count was fed.
            user.CheckMission(MissionType.MelvatorFeed, melvator.DataId, 1);

            response.Result = ResultType.OK;
            return response;
        }
    }
}

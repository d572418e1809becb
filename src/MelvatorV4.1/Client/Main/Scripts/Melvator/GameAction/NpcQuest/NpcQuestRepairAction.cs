/*
 * Adds the user's next NPC quest slot for a price. The client's Index must equal the user's
 * current slot count. The price row is the NpcQuest table entry keyed by count + 1, and the cost
 * is charged in the currency that row names. Only then is a new quest model appended. All checks
 * run before any spending, and spending comes before the append, so a rejected request leaves the
 * user unchanged.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Melvator.Attribute;
using Melvator.Context;
using Melvator.Data;
using Melvator.Helper;
using Melvator.Model;
using Melvator.Network;
using Melvator.Response;
using Melvator.Types;
using Melvator.Util;

namespace Melvator.GameAction.NpcQuest
{
    [ActionInfo(RequestType.NpcQuest_Repair, typeof(ResponseBase))]
    public class NpcQuestRepairAction : ActionBase
    {
        /// <summary>
        /// Index is the slot count the client believes the user has; Execute compares it with the
        /// server-side list before doing anything.
        /// </summary>
        public NpcQuestRepairAction(BaseSessionContext context, int index) : base(context) { Index = index; }
        public int Index { get; set; }

        public override ResponseBase Execute()
        {
            ResponseBase response = new ResponseBase();

            var user = Context.User;
            // A null list counts as zero slots, so the first repair expects Index 0 and reads
            // table key 1.
            var count = user.NpcQuest != null ? user.NpcQuest.Count : 0;

            // After a successful repair the count grows by one, so resending the same Index fails
            // here instead of charging twice.
            if (Index != count)
            {
                return ResultType.Invalid;
            }

            NpcQuestData data;
            // Table keys are one past the slot count: with 2 existing slots the price row is key
            // 3.
            if (!ConstData.Instance.NpcQuest.TryGetValue(count + 1, out data))
            {
                return ResultType.NotExistsData;
            }

            // Each branch spends first and records the spend event only when spending succeeded; a
            // currency type outside these three adds the slot without any charge.
            switch (data.Currency)
            {
                case CurrencyType.Cash:
                    if (!CashHelper.GetHelper().SpendCash(Context, data.Count, CashHelper.CashSpendType.NPC_QUEST_REPAIR))
                    {
                        return ResultType.NotEnoughCash;
                    }
                    user.EventSpendCurrency(GameObject, "10200000", data.Count);
                    break;
                case CurrencyType.GameMoney:
                    if (!user.SpendCurrency("10100000", data.Count, string.Empty))
                    {
                        return ResultType.NotEnoughGameMoney;
                    }
                    user.EventSpendCurrency(GameObject, "10100000", data.Count);
                    break;
                // For this type the row's DataId chooses which currency is spent, while the two
                // branches above use fixed ids.
                case CurrencyType.MelvatorPoint:
                    if (!user.SpendCurrency(data.DataId, data.Count, string.Empty))
                    {
                        return ResultType.NotEnoughMelvatorPoint;
                    }
                    user.EventSpendCurrency(GameObject, data.DataId, data.Count);
                    break;
                default:
                    break;
            }

            // The list is created here when null, so the first successful repair works for a user
            // who has none yet.
            if (user.NpcQuest == null)
            {
                user.NpcQuest = new List<NpcQuestModel>();
            }
            // Appending raises Count by one, which is why the next request must send Index + 1.
            user.NpcQuest.Add(NpcQuestHelper.Create(Context, 0, 0));

            response.Result = ResultType.OK;
            return response;
        }
    }
}

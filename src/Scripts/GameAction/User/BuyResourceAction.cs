/*
 * Charges premium cash for a bundle of resources and then grants them. Execute prices every entry
 * of Materials and rejects the whole request if any entry prices to zero or less. It then spends
 * the summed cash in one call and raises one spend event. Only after that does it walk Materials
 * again to grant each entry as currency or item. AddResource fills Materials one entry at a time
 * before Execute runs; the constructor can also take a ready dictionary.
 */
using UnityEngine;
using System.Collections.Generic;

using Melvator.Types;
using Melvator.Context;
using Melvator.Network;
using Melvator.Attribute;
using Melvator.Response;
using Melvator.Schema;
using Melvator.Struct;
using Melvator.Data;
using Melvator.Log;

namespace Melvator.GameAction.User
{
    [ActionInfo(RequestType.Buy_Resource, typeof(ResponseBase), ActionInfoOption.Default)]
    public class BuyResourceAction : ActionBase
    {
        /// <summary>
        /// Maps data id to requested count. Execute iterates it twice, once to price and once to
        /// grant, so it must not change in between.
        /// </summary>
        public Dictionary<string, int> Materials { get; set; }
        public string Reason { get; set; }

        public BuyResourceAction(BaseSessionContext context, Dictionary<string, int> materials, string reason = null) : base(context)
        {
            Materials = materials;
            Reason = reason;
        }

        public override ResponseBase Execute()
        {
            var response = new ResponseBase();

            if (Materials == null)
                return ResultType.Invalid;

            // spendType and itemId are overwritten on each pass, so the cash spend is tagged with
            // the type and id of the last entry the loop visits.
            var spendCash = 0;
            var spendType = Util.CashHelper.CashSpendType.BUY_RESOURCE;
            var itemId = string.Empty;
            foreach (var kv in Materials)
            {
                var eachItemId = kv.Key;
                var count = kv.Value;
                // The price source is chosen in order: the fixed id via the game-money converter,
                // then the Item table at InstantCash per unit, then a point currency. An id
                // matching none of these leaves this at 0.
                var eachPrice = 0;

                // itemData stays null unless the id is found in the Item table, since a failed
                // TryGetValue also sets it to null. This is what limits the spend-type switch
                // below to Item-table entries.
                var currencyData = default(CurrencyData);
                var itemData = default(ItemData);

                // 구매 가격 계산
                if (eachItemId == "10100000")
                {
                    // 게임 머니
                    eachPrice = Util.Calculator.GameMoneyToCashValue(count);
                }
                else if (ConstData.Instance.Item.TryGetValue(eachItemId, out itemData))
                {
                    // 일반 아이템
                    eachPrice = itemData.InstantCash * count;
                }
                else if (ConstData.Instance.Currency.TryGetValue(eachItemId, out currencyData) && currencyData.Type == CurrencyType.MelvatorPoint)
                {
                    // 포인트 재화
                    var prices = SettingData.GetSettingValue("MelvatorPointCashAmount", "10,20,40,80");
                    // Point currencies take their unit price from a comma list setting, default
                    // "10,20,40,80", indexed by id. For example, 3 units of 10700010 pick index 1,
                    // price 20, for 60. An id outside the switch keeps index 0.
                    var priceIndex = 0;
                    switch (eachItemId)
                    {
                    case "10700000": priceIndex = 0; break;
                    case "10700010": priceIndex = 1; break;
                    case "10700020": priceIndex = 2; break;
                    case "10700030": priceIndex = 3; break;
                    }
                    var priceArr = prices.Split(',');
                    var price = 0;
                    // An index past the end of the list or a non-numeric entry leaves price at 0,
                    // which the check below turns into an Invalid result.
                    if (priceArr != null && priceIndex < priceArr.Length)
                        int.TryParse(priceArr[priceIndex], out price);
                    eachPrice += price * count;
                }

                // Any entry at zero or less rejects the whole request before any cash moves.
                // Unknown ids, zero counts and unparsable settings all land here.
                if (eachPrice <= 0)
                {
                    Logger.Instance.LogErrorFormat("BuyResourceAction", "Missing price: itemId[{0}]", eachItemId);
                    return ResultType.Invalid;
                }

                // Only entries found in the Item table can change the spend type. The four listed
                // item types map to their own spend types, and any other item type keeps the value
                // set so far.
                if (itemData != null)
                {
                    if (itemData.Type.Equals(ItemType.StorageExpansionMaterial))
                        spendType = Util.CashHelper.CashSpendType.BUY_RESOURCE_WAREHOUSE;
                    else if (itemData.Type.Equals(ItemType.LandExpansionMaterial))
                        spendType = Util.CashHelper.CashSpendType.BUY_RESOURCE_LANDEXPAND;
                    else if (itemData.Type.Equals(ItemType.Logging))
                        spendType = Util.CashHelper.CashSpendType.BUY_RESOURCE_LOGGING;
                    else if (itemData.Type.Equals(ItemType.GameMoney))
                        spendType = Util.CashHelper.CashSpendType.BUY_RESOURCE_GAMEMONEY;
                }

                itemId = eachItemId;
                spendCash += eachPrice;
            }

            var totalPrice = spendCash;
            // Cash is taken once for the sum of all entries. If this fails, nothing has been
            // granted yet and NotEnoughCash is returned.
            if (!Util.CashHelper.GetHelper().SpendCash(this.Context, totalPrice, spendType, itemId))
                return ResultType.NotEnoughCash;

            this.Context.User.EventSpendCurrency(this.GameObject, "10200000", totalPrice);

            foreach (var kv in Materials)
            {
                var eachItemId = kv.Key;
                var count = kv.Value;
                // Ids present in the Currency table go to currency balances with reason
                // "buy_resource"; every other id is granted as an item.
                if (ConstData.Instance.Currency.ContainsKey(eachItemId))
                {
                    this.Context.User.EarnCurrency(eachItemId, count, "buy_resource");
                    this.Context.User.EventEarnCurrency(this.GameObject, eachItemId, count, false);
                }
                else
                {
                    this.Context.User.EarnItem(eachItemId, count);
                    this.Context.User.EventEarnItem(this.GameObject, eachItemId, count, false, false);
                }
            }

            response.Result = ResultType.OK;
            // Reports the same sum that was charged above.
            response.SpendCash = spendCash;
            return response;
        }

        /// <summary>
        /// Creates Materials on first use. Dictionary.Add throws on a repeated dataId, so each id
        /// can be added only once.
        /// </summary>
        public void AddResource(string dataId, int count)
        {
            if (this.Materials == null)
                this.Materials = new Dictionary<string, int>();
            this.Materials.Add(dataId, count);
        }
    }
}

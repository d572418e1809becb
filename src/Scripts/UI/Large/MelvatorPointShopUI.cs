/*
 * Fills the four Melvator point shop slots from fixed data IDs, reading each unlock level and cash
 * price from comma-separated settings at the same position. If any list's length differs from the
 * ID count, the shop closes instead.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Melvator.Farm;
using Melvator.Util;
using Melvator.Data;
using Melvator.Types;
using Melvator.Model;
using Melvator.Response;
using Melvator.Action;
using Melvator.UI.Medium;
using Melvator.UI.Slot;
using Melvator.UI.Screen;
using Melvator.GameAction.ShopMelvator;
using ActionHelper = Melvator.Action.ActionHelper<Melvator.Response.ResponseBase>;

namespace Melvator.UI.Large
{
    public class MelvatorPointShopUI : UIBase
    {
        public List<MelvatorPointShopSlot>	Slot;
        List<string>					dataId;

        public void OnClose()
        {
            UIManager.Instance.Close(this, string.Empty);
        }

        void Start()
        {
            dataId = new List<string>
            {
                "10700000",
                "10700010",
                "10700020",
                "10700030",
            };

            string unlockString = SettingData.GetSettingValue("MelvatorPointUnlockLevel", "15,15,15,15");
            string priceString = SettingData.GetSettingValue("MelvatorPointCashAmount", "10,20,40,80");
            if(unlockString == null || priceString == null) { OnClose(); return; }

            string[] unlock = unlockString.Split(',');
            string[] price = priceString.Split(',');
            // The unlock list, the price list and the slot list must all have exactly four
            // entries, one per data ID; a mismatch closes the UI.
            if(unlock == null || unlock.Length != dataId.Count || price == null || price.Length != dataId.Count || Slot == null || Slot.Count != dataId.Count) { OnClose(); return; }

            for(int i = 0; i < Slot.Count; ++i)
            {
                string id = dataId[i];
                int needLevel = 0;
                int buyPrice = 0;

                // Unparsable entries leave 0 for the level or price.
                int.TryParse(unlock[i], out needLevel);
                int.TryParse(price[i], out buyPrice);

                Slot[i].Init(id, needLevel, buyPrice);
            }
        }
        
        public void OnShowGuide()
        {
            MelvatorPointInfoUI ui = UIManager.Instance.Open<MelvatorPointInfoUI>();
            if(null != ui)
            {
                ui.Init();
            }
        }
    }
}

/*
 * Presents the running cash shop event and its reward. Awake does all the setup: it closes the
 * window when no cash shop event is open, reads the reward type and id from settings, and builds
 * the grid slots. It then fills the description labels and picks an icon for the main reward. When
 * the reward is a Various item whose data marks it as a random box, the grid lists the box's
 * possible rewards instead of the box itself. Start repositions the grid and scroll view a frame
 * later, and the shop button stays disabled until the show tween reports it has finished.
 */
using System;
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using Melvator.Farm;
using Melvator.Data;
using Melvator.Log;
using Melvator.Struct;
using Melvator.Types;
using Melvator.UI.Slot;
using Melvator.Util;

namespace Melvator.UI.Large
{
    public class SpecialBonusUI : UIBase
    {
        public UILabel LabelDesc;
        public UILabel LabelDesc2;
        public UILabel LabelDesc3;
        public UILabel LabelTime;
        public UISprite IconReward;

        public UIScrollView ScrollView;
        public UIGrid grid;
        public GameObject slotPrefab;

        public UIButton BtnOpenShop;

        /// <summary>
        /// Every slot instantiated by CreateSlot, in creation order.
        /// </summary>
        List<GameObject> slots;

        EventStatus cashShopEvent;

        ObjectType rewardType;
        string rewardId;

        void Awake()
        {
            cashShopEvent = User.Instance.EventState.GetOpenEvent(Melvator.Types.EventType.CashShop);
            // With no open cash shop event there is nothing to show, so the window closes before
            // any setting is read.
            if (cashShopEvent == null) { Close(); return; }

            // Remaining time is the event end timestamp minus the current timestamp, formatted by
            // Timer.
            LabelTime.text = Timer.ToString(cashShopEvent.EndAt - Timer.GetTimestamp());
            try
            {
                // The setting string must match an ObjectType member name; Enum.Parse throws on a
                // null or unknown value, and that is logged before Close is called.
                rewardType = (ObjectType)Enum.Parse(typeof(ObjectType), SettingData.GetSettingValue("CashShopEventRewardType",null));
            }
            catch (System.Exception e)
            {
                Melvator.Log.Logger.Instance.LogException("SpeicalBonusUI.Awake", e, "Failed to load rewardType");
                Close();
            }

            try
            {
                rewardId = SettingData.GetSettingValue("CashShopEventRewardId",null);
                // A null or empty id is turned into an exception so it takes the same
                // log-and-close path as a failed type parse.
                if (string.IsNullOrEmpty(rewardId)) throw new InvalidOperationException();
            }
            catch (System.Exception e)
            {
                Melvator.Log.Logger.Instance.LogException("SpeicalBonusUI.Awake", e, "Failed to load rewardId");
                Close();
            }

            slots = new List<GameObject>();

            // Various rewards are looked up in the type table; only a RandomBox main type expands
            // into its contents, and any other entry, including an id absent from the table, shows
            // the single reward.
            if (rewardType == ObjectType.Various)
            {
                VariousItemTypeData var = ConstData.Instance.VariousType.Find(x => x.Id == rewardId);
                if (var != null && var.MainType == MainType.RandomBox)
                {
                    LoadRandomBoxReward(var.SubType);
                }
                else
                {
                    LoadRewardItem();
                }
            }
            else
            {
                LoadRewardItem();
            }

            LabelDesc.text = string.Format(L.Get("Event.SpecialBonus.Desc1", true), L.Get("Event.SpecialBonus.Desc1.Duration", true), L.Item(rewardId));
            LabelDesc2.text = string.Format(L.Get("Event.SpecialBonus.Desc2", true), L.Item(rewardId));
            LabelDesc3.text = L.Get("Event.SpecialBonus.Desc3", true);

            // Icon choice matches SetRewardGrid: currencies resolve their CurrencyType from the
            // id, facilities use the deco icon at 0.8 scale, and the other handled types use 0.9;
            // unlisted types leave the icon unchanged.
            switch (rewardType)
            {
                case ObjectType.Cash:
                    UIHelper.SetCurrencyIcon(IconReward, CurrencyType.Cash, 0.9f);
                    break;

                case ObjectType.Currency:
                    CurrencyData currencyData = ConstData.Instance.Currency.Find(x => x.Id == rewardId);
                    UIHelper.SetCurrencyIcon(IconReward, currencyData.Type, 0.9f);
                    break;

                case ObjectType.Facility:
                    UIHelper.SetDecoIcon(IconReward, rewardId, 0.8f);
                    break;

                case ObjectType.Item:
                case ObjectType.Various:
                    UIHelper.SetItemIcon(IconReward, rewardId, 0.9f);
                    break;
            }

            // Re-enabled by OnShowTweenScaleFinished once the opening tween ends.
            BtnOpenShop.isEnabled = false;
        }

        void LoadRandomBoxReward(SubType randomBoxType)
        {
            int logicIdx = VariousTypeHelper.GetLogicIdx(rewardId);
            // Box contents are the RandomBoxReward rows matching both the box's sub type and the
            // logic index derived from the reward id.
            List<RandomBoxRewardData> rewards = ConstData.Instance.RandomBoxReward.FindAll(x => x.SubType == randomBoxType && x.LogicIdx == logicIdx);
            Dictionary<string, ObjectType> rewardDic = new Dictionary<string, ObjectType>();
            for (int i = 0; i < rewards.Count; i++)
            {
                // Keyed by reward id, so a later row with the same id overwrites the earlier type
                // and each distinct id yields one slot.
                rewardDic[rewards[i].RewardId] = rewards[i].RewardType;
            }

            SetRewardGrid(rewardDic);
        }

        void LoadRewardItem()
        {
            SetRewardGrid(new Dictionary<string, ObjectType>() { { rewardId, rewardType } });
        }

        /// <summary>
        /// A slot is created for every entry before its type is checked, so a type outside the
        /// switch still gets a slot, with the prefab's icon left as it is.
        /// </summary>
        void SetRewardGrid(Dictionary<string, ObjectType> rewards)
        {
            foreach (KeyValuePair<string, ObjectType> reward in rewards)
            {
                SpecialBonusSlot slot = CreateSlot();
                switch (reward.Value)
                {
                    case ObjectType.Cash:
                        UIHelper.SetCurrencyIcon(slot.iconItem, CurrencyType.Cash, 0.9f);
                        break;

                    case ObjectType.Currency:
                        CurrencyData currencyData = ConstData.Instance.Currency.Find(x => x.Id == reward.Key);
                        UIHelper.SetCurrencyIcon(slot.iconItem, currencyData.Type, 0.9f);
                        break;

                    case ObjectType.Facility:
                        UIHelper.SetDecoIcon(slot.iconItem, reward.Key, 0.8f);
                        break;

                    case ObjectType.Item:
                    case ObjectType.Various:
                        UIHelper.SetItemIcon(slot.iconItem, reward.Key, 0.9f);
                        break;
                }
            }
        }

        IEnumerator Start()
        {
            // Repositioning happens one frame after Awake built the slots, and then the scroll
            // view is reset to its start.
            yield return null;
            grid.Reposition();
            ScrollView.ResetPosition();
            yield return null;
        }

        SpecialBonusSlot CreateSlot()
        {
            // The clone is activated, parented under the grid and tracked in slots; the caller
            // receives its SpecialBonusSlot component.
            GameObject go = GameObject.Instantiate(slotPrefab) as GameObject;
            go.SetActive(true);
            grid.AddChild(go.transform);
            slots.Add(go);

            return go.GetComponent<SpecialBonusSlot>();
        }

        public void Close()
        {
            UIManager.Instance.Close(this, string.Empty);
        }

        public void OpenCashShop()
        {
            // This window closes before the cash shop opens.
            Close();
            CashShopUI.OpenCashShop(null, null);
        }

        public void OnShowTweenScaleFinished()
        {
            BtnOpenShop.isEnabled = true;
        }
    }
}

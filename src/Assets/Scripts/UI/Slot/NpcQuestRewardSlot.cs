/*
 * Shows one reward of an NPC quest and claims it on tap. Show fills the icon and count unless the
 * reward has been received. OnGetReward checks that the player is on their own farm, the reward is
 * unclaimed and the NPC is not moving. It then starts a coroutine that sends
 * NpcQuestGetRewardAction. On success, or when the server answers AlreadyCompleted,
 * UpdateAfterGetReward refreshes the quest UI and clears this slot. If no rewards remain, it
 * starts the box animation. A claimed item reward also flies from this slot to the UI's storage
 * object.
 */
using Melvator.Action;
using Melvator.Data;
using Melvator.Farm;
using Melvator.GameAction.NpcQuest;
using Melvator.Model;
using Melvator.Response;
using Melvator.Struct;
using Melvator.Types;
using Melvator.UI.Large;
using Melvator.UI.Screen;
using UnityEngine;

namespace Melvator.UI.Slot
{
    public class NpcQuestRewardSlot : MonoBehaviour
    {
        public UISprite Icon;
        public UILabel LabelCount;

        private NpcQuestUI ui;
        private int questIdx;
        private int rewardIdx;
        /// <summary>
        /// These fields are kept from Show so that the tap handler and coroutine know which reward
        /// to claim.
        /// </summary>
        private BoxRewardInfo reward;

        public void Clear()
        {
            if (Icon != null && Icon.gameObject != null)
            {
                Icon.gameObject.SetActive(false);
            }

            if (LabelCount != null && LabelCount.gameObject != null)
            {
                LabelCount.gameObject.SetActive(false);
            }
        }

        public void Show(NpcQuestUI ui, int questIdx, int rewardIdx, BoxRewardInfo reward)
        {
            this.ui = ui;
            this.questIdx = questIdx;
            this.rewardIdx = rewardIdx;
            this.reward = reward;

            // A received reward hides both its icon and count, and nothing else is filled.
            Icon.gameObject.SetActive(!reward.Received);
            LabelCount.gameObject.SetActive(!reward.Received);

            if (reward.Received)
            {
                return;
            }

            // Each reward type has its own icon and scale. Exp uses the "clover" icon and cash
            // uses the fixed cash id. Currency is scaled by CurrencyType: 1.3 for MelvatorPoint,
            // 1.7 for GameMoney and 1.5 otherwise. Other types get no icon call, but their count
            // is still written.
            switch (reward.ObjectType)
            {
                case ObjectType.Exp:
                    UIHelper.SetItemIcon(Icon, "clover", 1.5f);
                    break;
                case ObjectType.Item:
                    UIHelper.SetItemIcon(Icon, reward.DataId, 1.12f);
                    break;
                case ObjectType.Cash:
                    UIHelper.SetItemIcon(Icon, "10200000", 1.7f);
                    break;

                case ObjectType.Currency:
                    float itemScale = 1.5f;
                    CurrencyData currencyData;
                    if (ConstData.Instance.Currency.TryGetValue(reward.DataId, out currencyData))
                    {
                        if (currencyData.Type == CurrencyType.MelvatorPoint)
                        {
                            itemScale = 1.3f;
                        }
                        else if (currencyData.Type == CurrencyType.GameMoney)
                        {
                            itemScale = 1.7f;
                        }
                    }
                    UIHelper.SetItemIcon(Icon, reward.DataId, itemScale);
                    break;
            }
            LabelCount.text = string.Format("x{0}", reward.Count);
        }

        public void OnGetReward()
        {
            if (User.Instance.IsVisiting ||
                reward.Received ||
                ui == null ||
                ui.IsNpcMoving(questIdx, "NpcQuest.Wait.Come")
                )
            {
                return;
            }
            // The coroutine runs on the NpcQuestUI component, so its lifetime follows that UI
            // object rather than this slot.
            ui.StartCoroutine(OnGetRewardCoroutine());
        }

        private System.Collections.IEnumerator OnGetRewardCoroutine()
        {
            // The action carries this slot's GameObject along with the quest and reward indices.
            ActionHelper<ResponseBase> helper = new ActionHelper<ResponseBase>(
                new NpcQuestGetRewardAction(User.Instance.Context, questIdx, rewardIdx)
                {
                    GameObject = gameObject
                }, false, false);

            // The first handler runs on success and the second on failure. An AlreadyCompleted
            // failure gets the same refresh as a success and returns true; any other failure
            // returns false.
            yield return helper.StartCoroutine(
                response =>
                {
                    // The refresh runs first. The reward entry is then read back from the user
                    // model for the fly-in effect.
                    UpdateAfterGetReward();

                    NpcQuestModel npcQuest = User.Instance.NpcQuest[questIdx];
                    // If the refreshed quest has no reward at this index, no item effect plays and
                    // false is returned.
                    if (npcQuest.Reward == null || rewardIdx >= npcQuest.Reward.Count)
                    {
                        return false;
                    }

                    // This local copy from the model hides the field of the same name.
                    BoxRewardInfo reward = npcQuest.Reward[rewardIdx];
                    ItemData itemData;
                    // Only item rewards with an entry in the item table fly to ui.StorageObj;
                    // other types only refresh.
                    if (reward.ObjectType == ObjectType.Item && ConstData.Instance.Item.TryGetValue(reward.DataId, out itemData))
                    {
                        DropItem.EarnItem(
                            reward.DataId,
                            gameObject, reward.Count, itemData.Type,
                            false, false, ui.StorageObj);
                    }

                    return true;
                },
                response =>
                {
                    if (response.Result == ResultType.AlreadyCompleted)
                    {
                        UpdateAfterGetReward();
                        return true;
                    }
                    return false;
                }, false);
        }

        private void UpdateAfterGetReward()
        {
            // The whole quest display is updated before this slot clears its own icon and count.
            ui.UpdateNpcQuest();
            Clear();

            NpcQuestModel npcQuest = User.Instance.NpcQuest[questIdx];
            // Once the quest has no rewards left, the UI hides the reward row and plays the box
            // animation for this quest.
            if (!npcQuest.HasReward())
            {
                ui.HideRewardAndShowBoxAnim(questIdx);
            }

            ui.UpdateStorageLabel();
        }
    }
}

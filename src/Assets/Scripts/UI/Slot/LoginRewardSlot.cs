/*
 * Renders one day of login rewards. Init handles the weekly 7-day cycle and InitMonthlyReward
 * handles a monthly calendar. Both pick an icon and scale from the reward type and id, and set the
 * count through the "GiftBoxCount" format. Both then mark days already claimed with IconGet and
 * lower opacity, and highlight the current day with effects. All progress values come from
 * User.Instance: LoginRewardDay and HasLoginReward for the weekly slots, and
 * LoginMonthlyRewardCount for the monthly ones.
 */
using Melvator.Data;
using Melvator.Farm;
using Melvator.Types;
using UnityEngine;

namespace Melvator.UI.Slot
{
    public class LoginRewardSlot : MonoBehaviour
    {
        public GameObject Container;
        public UILabel LabelDay;
        public UISprite Item;
        public UILabel LabelName;
        public UILabel LabelCount;
        public GameObject BgEffect;
        public GameObject ItemEffect;
        public GameObject IconGet;
        public TweenScale IconTween;
        public UISprite Bg;

        private int slotIdx;

        public virtual void Init(int index, LoginRewardData data, bool disableEffect)
        {
            slotIdx = index;

            // This is the zero-based index of today within the 7-day cycle: day 1 gives 0, day 7
            // gives 6 and day 8 wraps to 0. A LoginRewardDay of 0 gives -1 under C# remainder, so
            // no slot counts as past or today.
            int lastIdx = (User.Instance.LoginRewardDay - 1) % 7;

            LabelDay.text = L.Format("LoginReward.Day", index + 1);

            // Cash rewards always use a fixed item id for their icon and name, whatever their
            // RewardId is.
            string rewardDataId = data.RewardType == ObjectType.Cash ? "10200000" : data.RewardId;

            float itemScale = 1f;
            // A few specific ids get a larger icon scale; any other id keeps 1.
            if (rewardDataId.Equals("10400000"))
            {
                itemScale = 1.5f;
            }
            else if (rewardDataId.Equals("10200000") || rewardDataId.Equals("10100000"))
            {
                itemScale = 1.1f;
            }

            UIHelper.SetItemIcon(Item, rewardDataId, itemScale);

            string name;
            // Facility rewards take their name from the facility text table; every other type uses
            // the item table.
            if (data.RewardType == ObjectType.Facility)
            {
                name = L.Facility(rewardDataId);
            }
            else
            {
                name = L.Item(rewardDataId);
            }
            LabelName.text = name;

            LabelCount.text = string.Format("x {0}", L.Format("GiftBoxCount", data.RewardCount));

            // Past days are always checked. Today is checked only when HasLoginReward is true.
            // Example: lastIdx 3 checks slots 0 to 2, and checks slot 3 only if HasLoginReward.
            IconGet.SetActive((slotIdx < lastIdx) || (User.Instance.HasLoginReward && slotIdx == lastIdx));
            if (slotIdx < lastIdx)
            {
                // Past days are dimmed to 30% and the day label's outline color is changed.
                Container.GetComponent<UIWidget>().alpha = 0.3f;
                LabelDay.effectColor = new Color(212 / 255f, 176 / 255f, 170 / 255f);
            }

            // ItemEffect is optional on this prefab; when present, it is turned on only for today.
            // It is never turned off here.
            if (ItemEffect != null && slotIdx == lastIdx)
            {
                ItemEffect.SetActive(true);
            }

            BgEffect.SetActive(slotIdx == lastIdx);
        }

        public void InitMonthlyReward(LoginMonthlyRewardData data, bool isLast, bool disableEffect)
        {
            if (data == null)
            {
                return;
            }

            // Monthly slots show the calendar day number instead of a "Day" text.
            LabelDay.text = data.Day.ToString();
            LabelCount.text = string.Format("x {0}", L.Format("GiftBoxCount", data.RewardCount));

            float itemScale = 1f;

            // Item rewards use scale 0.7 and cash uses the fixed cash id. Currency is scaled by
            // id, and Various is scaled by its SubType. Other reward types make no SetItemIcon
            // call, so the sprite is not changed.
            switch (data.RewardType)
            {
                case ObjectType.Item:
                    UIHelper.SetItemIcon(Item, data.RewardId, 0.7f);
                    break;
                case ObjectType.Cash:
                    UIHelper.SetItemIcon(Item, "10200000", 1f);
                    break;
                case ObjectType.Currency:
                    if (data.RewardId == "10700000")
                    {
                        itemScale = 0.7f;
                    }
                    else if (data.RewardId == "10400000")
                    {
                        itemScale = 1.2f;
                    }
                    UIHelper.SetItemIcon(Item, data.RewardId, itemScale);
                    break;
                case ObjectType.Various:
                    VariousItemTypeData type;
                    // A Various id with no VariousType entry gets no icon call.
                    if (ConstData.Instance.VariousType.TryGetValue(data.RewardId, out type))
                    {
                        switch (type.SubType)
                        {
                            case SubType.RandomBox_Normal:
                                itemScale = 1f;
                                break;
                            case SubType.RandomBox_Green:
                                itemScale = 0.55f;
                                break;
                            case SubType.RandomBox_WhiteDay:
                                itemScale = 0.5f;
                                break;
                            case SubType.RandomBox_Premium:
                                itemScale = 0.8f;
                                break;
                            default:
                                itemScale = 1f;
                                break;
                        }
                        UIHelper.SetItemIcon(Item, data.RewardId, itemScale);
                    }
                    break;
            }
            
            if (ItemEffect != null)
            {
                // The item effect marks every seventh day (7, 14, 21, 28) and the final day of the
                // calendar.
                ItemEffect.SetActive((data.Day % 7 == 0) || isLast);
            }

            // A day counts as received when the count is past it. Example: LoginMonthlyRewardCount
            // 5 marks days 1 to 4 as received and gives day 5 the background effect.
            var recieved = User.Instance.LoginMonthlyRewardCount > data.Day;
            IconGet.SetActive(recieved);
            BgEffect.SetActive(!disableEffect && User.Instance.LoginMonthlyRewardCount == data.Day);
            if (recieved)
            {
                Item.alpha = 0.3f;
                LabelCount.alpha = 0.3f;
            }
        }        
    }
}

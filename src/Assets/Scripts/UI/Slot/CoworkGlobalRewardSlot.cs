/*
 * Lays out one reward tier of a cooperative event as a vertical list and sizes the row to fit.
 * SetSlot sets a title from the first entry's reward type and a percentage. It then walks the
 * entries, placing each on its own 60-unit line in the matching widget. Deco and item entries take
 * the next free icon and label pair, a random box uses one shared label and icon, and currencies
 * go through SetCurrency. Claimed unique global rewards are dimmed and checked, and after the loop
 * the dotted line and the widget height follow the number of lines used.
 */
using Melvator.Data;
using Melvator.Farm;
using Melvator.Scene;
using Melvator.UI.Screen;
using Melvator.Util;
using System.Collections.Generic;
using UnityEngine;

namespace Melvator.UI.Slot
{
    public class CoworkGlobalRewardSlot : ScrollListItem
    {
        readonly int slotSize = 60;
        readonly float positionY = -26f;
        
        public UILabel LabelTitle;
        public GameObject CheckIcon;
        public List<UISprite> DecoIcon;
        public List<UILabel> LabelDecoNameCount;
        public UILabel LabelCashNumber;
        public UILabel LabelGameMoneyNumber;
        public UILabel LabelMelvatorPointNumber;
        public UILabel LabelGachaTicketNumber;
        public UILabel LabelRandomBoxNumber;
        public UISprite IconRandomBox;

        public UISprite LineDot;

        public void SetSlot(List<CoworkRewardData> data)
        {
            // A null or empty list leaves the slot unchanged.
            if (null == data || data.Count <= 0)
            {
                return;
            }

            string key = string.Format("Cowork.Reward.{0}", data[0].EventRewardType.ToString());
            // Percentage for the title, 100 by default. For AfterGlobal rewards it is NeedEP as a
            // truncated percentage of the event's AchieveGlobalEP, so 1500 of 2000 gives 75. It is
            // 0 when the event has no setting.
            int _P = 100;
            if (Types.CoworkRewardType.AfterGlobal == data[0].EventRewardType)
            {
                CoworkSettingData coworkSetting;
                if (EventConstData.Instance.CoworkSetting.TryGetValue(data[0].EventId, out coworkSetting))
                {
                    _P = (int)(((float)data[0].NeedEP / (float)coworkSetting.AchieveGlobalEP) * 100f);
                }
                else
                {
                    _P = 0;
                }
            }
            LabelTitle.text = L.Format(key, _P);
            // Running height, starting at 6 and growing 60 for every entry that reaches the end of
            // the loop body. Three such entries give 186, placing the dotted line at y -186 and
            // making the widget 204 high.
            int cnt = 6;

            // Y of the current line: -26 for the first entry, then 60 lower per counted entry.
            float curY = positionY;

            int iconIndex = 0;
            for (int i = 0; i < data.Count; ++i)
            {
                //이미 보상 받은 고유보상 출력 안 함
                bool isUnique = Types.CoworkRewardType.Global == data[i].EventRewardType 
                    && User.Instance.CurrentCowork.HasUniqueReward.Contains(data[i].Id);
                // CheckIcon and the title alpha are set on every pass, so whichever entry comes
                // last decides them.
                float alpha = isUnique ? 0.35f : 1f;
                CheckIcon.SetActive(isUnique);
                LabelTitle.alpha = alpha;
                
                if (Types.ObjectType.Deco == data[i].RewardType || Types.ObjectType.Item == data[i].RewardType)
                {
                    // Deco and item entries beyond the number of icons are skipped without taking
                    // a line.
                    if(iconIndex >= DecoIcon.Count)
                    {
                        continue;
                    }

                    DecoIcon[iconIndex].gameObject.SetActive(true);
                    LabelDecoNameCount[iconIndex].gameObject.SetActive(true);

                    Vector3 toPos = DecoIcon[iconIndex].transform.localPosition;
                    DecoIcon[iconIndex].transform.localPosition = new Vector3(toPos.x, curY, toPos.z);

                    if (Types.ObjectType.Deco == data[i].RewardType)
                    {
                        UIHelper.SetDecoIcon(DecoIcon[iconIndex], data[i].RewardId, 0.55f);
                        LabelDecoNameCount[iconIndex].text = string.Format("{0} x {1}",
                                                                            L.Facility(data[i].RewardId),
                                                                            data[i].RewardCount);
                    }
                    else
                    {
                        UIHelper.SetItemIcon(DecoIcon[iconIndex], data[i].RewardId, 0.6f);
                        LabelDecoNameCount[iconIndex].text = string.Format("{0} x {1}",
                                                                            L.Item(data[i].RewardId),
                                                                            data[i].RewardCount);
                    }

                    DecoIcon[iconIndex].alpha = alpha;
                    LabelDecoNameCount[iconIndex].alpha = alpha;

                    ++iconIndex;
                }
                else if (Types.ObjectType.Various == data[i].RewardType)
                {
                    // There is only one random box label and icon, so a second Various entry
                    // overwrites the first at its own line.
                    LabelRandomBoxNumber.gameObject.SetActive(true);
                    Vector3 toPos = LabelRandomBoxNumber.transform.localPosition;
                    LabelRandomBoxNumber.transform.localPosition = new Vector3(toPos.x, curY, toPos.z);
                    LabelRandomBoxNumber.text = string.Format("{0} x {1}",
                                                               L.Item(data[i].RewardId),
                                                               data[i].RewardCount);
                    LabelRandomBoxNumber.alpha = alpha;

                    //박스 타입에 따른 스케일
                    float scale = 1.0f;
                    VariousItemTypeData itemType;
                    if (ConstData.Instance.VariousType.TryGetValue(data[i].RewardId, out itemType))
                    {
                        switch (itemType.SubType)
                        {
                            case Types.SubType.RandomBox_Normal:
                                scale = 1.0f;
                                break;
                            case Types.SubType.RandomBox_Green:
                                scale = 0.55f;
                                break;
                            case Types.SubType.RandomBox_WhiteDay:
                                scale = 0.50f;
                                break;
                            case Types.SubType.RandomBox_Premium:
                                scale = 0.80f;
                                break;
                            default:
                                scale = 1.0f;
                                break;
                        }
                    }
                    UIHelper.SetItemIcon(IconRandomBox, data[i].RewardId, scale);
                }
                else if (Types.ObjectType.Cash == data[i].RewardType)
                {
                    // Cash rewards are labelled with a fixed currency id instead of the entry's
                    // RewardId.
                    SetCurrency(LabelCashNumber, curY, "10200000", data[i].RewardCount, alpha);
                }
                else if ("10100000".Equals(data[i].RewardId))    //화초표
                {
                    SetCurrency(LabelGameMoneyNumber, curY, data[i].RewardId, data[i].RewardCount, alpha);
                }
                else if ("10700000".Equals(data[i].RewardId))
                {
                    SetCurrency(LabelMelvatorPointNumber, curY, data[i].RewardId, data[i].RewardCount, alpha);
                }
                else if ("10400000".Equals(data[i].RewardId))    //가챠권
                {
                    SetCurrency(LabelGachaTicketNumber, curY, data[i].RewardId, data[i].RewardCount, alpha);
                }

                cnt += slotSize;
                curY -= slotSize;
            }

            LineDot.transform.localPosition = new Vector3(4, -cnt, 0);
            GetComponent<UIWidget>().height = cnt + 18;
        }

        /// <summary>
        /// Shows the label, moves it to the line's y while keeping x and z, writes "name x count"
        /// and applies the dimming alpha.
        /// </summary>
        void SetCurrency(UILabel label, float curY, string currencyId, int count, float alpha)
        {
            label.gameObject.SetActive(true);
            Vector3 toPos = label.transform.localPosition;
            label.transform.localPosition = new Vector3(toPos.x, curY, toPos.z);
            label.text = string.Format("{0} x {1}",
                                        L.Item(currencyId),
                                        count);

            label.alpha = alpha;
        }
    }
}

/*
 * Shows one rank band of a harvest ranking reward list with variable height. SetSlot first shows
 * the rank. A single rank from 1 to 3 gets a medal icon. Any other band gets a text label: a
 * single rank, "from~" when RankTo equals MAX_RANK, or "from~to". It then sorts the rewards and
 * lays them out top to bottom in 60-unit rows starting at -26. Each facility uses the next deco
 * icon slot, and cash and three currency ids use fixed labels. The dotted line position and the
 * widget height then follow the number of rows.
 */
using UnityEngine;
using System.Collections.Generic;
using Melvator.Data;
using Melvator.Struct;
using Melvator.Types;
using Melvator.Util;
using Melvator.Farm;

namespace Melvator.UI.Slot {
    public class HarvestRankRewardSlot : ScrollListItem {
        public List<UISprite> IconRanks;
        public List<UILabel> LabelRanks;
        public UILabel LabelRankNormal;

        public List<UISprite> DecoIcon;
        public List<UILabel> LabelDecoNameCount;

        public UILabel LabelCashNumber;
        public UILabel LabelGameMoneyNumber;
        public UILabel LabelMelvatorPointNumber;
        public UILabel LabelGachaTicketNumber;

        public UISprite LineDot;

        /// <summary>
        /// Value of RankTo meaning the band has no upper bound.
        /// </summary>
        private readonly int MAX_RANK = 99999999;
        private readonly int slotSize = 60;
        private readonly float positionY = -26f;

        public void SetSlot(HarvestRankRewardInfo data) {
            if (data.RankFrom == data.RankTo && data.RankFrom <= 3) {
                LabelRankNormal.gameObject.SetActive(false);
                for (int i = 0; i < IconRanks.Count; i++) {
                    // IconRanks index i stands for rank i + 1, and LabelRanks shares that index.
                    IconRanks[i].gameObject.SetActive(i + 1 == data.RankFrom);
                    if (i + 1 == data.RankFrom) {
                        LabelRanks[i].text = L.Format("Event.Rank", data.RankFrom);
                    }
                }

            } else {
                for (int i = 0; i < IconRanks.Count; i++) {
                    IconRanks[i].gameObject.SetActive(false);
                }
                if (data.RankFrom == data.RankTo) {
                    LabelRankNormal.text = L.Format("Event.Rank", data.RankFrom);
                } else if (data.RankTo == MAX_RANK) {
                    LabelRankNormal.text = string.Format("{0}~", L.Format("Event.Rank", data.RankFrom));
                } else {
                    // Only RankTo goes through the rank format; ranks 4 to 10 give "4~" followed
                    // by the formatted 10.
                    LabelRankNormal.text = string.Format("{0}~{1}", data.RankFrom, L.Format("Event.Rank", data.RankTo));
                }
            }

            // Sorts data.Rewards in place, so the caller's list keeps this order. Facilities come
            // first, then cash, then ids 10100000, 10700000 and 10400000; all other pairs tie.
            // List.Sort is not stable, so tied rewards may change order.
            data.Rewards.Sort(delegate (RewardData x, RewardData y) {
                if (x.Type == ObjectType.Facility && y.Type != ObjectType.Facility) {
                    return -1;
                }
                if (x.Type != ObjectType.Facility && y.Type == ObjectType.Facility) {
                    return 1;
                }
                if (x.Type == ObjectType.Facility && y.Type == ObjectType.Facility) {
                    return 0;
                }

                if (x.Type == ObjectType.Cash && y.Type != ObjectType.Cash) {
                    return -1;
                }
                if (x.Type != ObjectType.Cash && y.Type == ObjectType.Cash) {
                    return 1;
                }
                if (x.Type == ObjectType.Cash && y.Type == ObjectType.Cash) {
                    return 0;
                }

                if (x.DataId.Equals("10100000") && !y.DataId.Equals("10100000")) {
                    return -1;
                }
                if (!x.DataId.Equals("10100000") && y.DataId.Equals("10100000")) {
                    return 1;
                }
                if (x.DataId.Equals("10100000") && y.DataId.Equals("10100000")) {
                    return 0;
                }

                if (x.DataId.Equals("10700000") && !y.DataId.Equals("10700000")) {
                    return -1;
                }
                if (!x.DataId.Equals("10700000") && y.DataId.Equals("10700000")) {
                    return 1;
                }
                if (x.DataId.Equals("10700000") && y.DataId.Equals("10700000")) {
                    return 0;
                }

                if (x.DataId.Equals("10400000") && !y.DataId.Equals("10400000")) {
                    return -1;
                }
                if (!x.DataId.Equals("10400000") && y.DataId.Equals("10400000")) {
                    return 1;
                }
                if (x.DataId.Equals("10400000") && y.DataId.Equals("10400000")) {
                    return 0;
                }

                return 0;
            });

            // max starts at 6 and grows by slotSize per reward; three rewards give 186, which puts
            // the line at y = -186 and makes the height 204.
            int max = 6;
            float myPosY = positionY;
            int decoCount = 0;
            // Every reward advances one row, including a reward that matches no branch below and
            // so shows nothing in its row.
            foreach (RewardData rewardData in data.Rewards) {
                if (rewardData.Type == ObjectType.Facility) {
                    // decoCount indexes DecoIcon and LabelDecoNameCount, so both lists need at
                    // least as many entries as there are facility rewards.
                    DecoIcon[decoCount].gameObject.SetActive(true);
                    LabelDecoNameCount[decoCount].gameObject.SetActive(true);
                    Vector3 pos = DecoIcon[decoCount].transform.localPosition;
                    DecoIcon[decoCount].transform.localPosition = new Vector3(pos.x, myPosY, pos.z);
                    UIHelper.SetDecoIcon(DecoIcon[decoCount], rewardData.DataId, 0.55f, false, false);
                    LabelDecoNameCount[decoCount].text = string.Format("{0} x {1}", L.Facility(rewardData.DataId), rewardData.Count);
                    decoCount++;
                } else if (rewardData.Type == ObjectType.Cash) {
                    // Cash rewards are labelled with a fixed currency id rather than their own
                    // DataId.
                    SetCurrency(LabelCashNumber, myPosY, "10200000", rewardData.Count);
                } else if (rewardData.DataId.Equals("10100000")) {
                    SetCurrency(LabelGameMoneyNumber, myPosY, rewardData.DataId, rewardData.Count);
                } else if (rewardData.DataId.Equals("10700000")) {
                    SetCurrency(LabelMelvatorPointNumber, myPosY, rewardData.DataId, rewardData.Count);
                } else if (rewardData.DataId.Equals("10400000")) {
                    SetCurrency(LabelGachaTicketNumber, myPosY, rewardData.DataId, rewardData.Count);
                }
                max += slotSize;
                myPosY -= slotSize;
            }
            LineDot.transform.localPosition = new Vector3(4f, -max, 0);
            GetComponent<UIWidget>().height = max + 18;
        }

        /// <summary>
        /// Activates the label, moves it to the row's y while keeping x and z, and writes "name x
        /// count" using the item name table.
        /// </summary>
        private void SetCurrency(UILabel label, float curY, string currencyId, int count) {
            label.gameObject.SetActive(true);
            Vector3 pos = label.transform.localPosition;
            label.transform.localPosition = new Vector3(pos.x, curY, pos.z);
            label.text = string.Format("{0} x {1}", L.Item(currencyId), count);
        }
    }
}

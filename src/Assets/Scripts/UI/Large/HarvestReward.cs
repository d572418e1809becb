/*
 * Builds the harvest reward tab: EP milestone rewards, plus rank rewards for the group ranking and
 * the world ranking of the current event. LoadData only acts once and needs Init to have cached
 * the event first. It prepares all three lists and then builds the table for the EP tab. Each tab
 * switch destroys the existing slots and rebuilds the table from that tab's cached list.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

using Melvator.UI.Small;
using Melvator.UI.Slot;
using Melvator.Data;
using Melvator.Farm;
using Melvator.Struct;

namespace Melvator.UI.Large
{
    public class HarvestReward : MonoBehaviour
    {
        public UITable TableContent;
        public GameObject SlotEP;
        public GameObject SlotRank;
        public UIScrollView ScrollView;

        // depend
        private bool isInit = false;
        private string currentTab;
        private List<HarvestEPRewardData> dataEP;
        private List<HarvestRankRewardInfo> dataGroup, dataWorld;
        private EventInfo eventInfo;

        // function
        public void Init()
        {
            this.eventInfo = User.Instance.HarvestInfo;
        }

        public void LoadData()
        {
            if (this.isInit)
                return;
            else
                this.isInit = true;

            this.SetRewardData();

            // The EP tab is shown first.
            this.currentTab = "TabEP";
            this.StartCoroutine(this.UpdateElements());
        }

        private void SetRewardData()
        {
            // 1. EP 리워드 데이터 산출
            this.dataEP = EventConstData.Instance.HarvestEPReward.FindAll(x => x.EventId == this.eventInfo.Number);
            // EP rewards are listed in ascending NeedEP order.
            this.dataEP.Sort((x, y) =>
            {
                if (x.NeedEP > y.NeedEP)
                    return 1;
                else if (x.NeedEP < y.NeedEP)
                    return -1;
                else
                    return 0;
            });

            // 2. 순위 리워드 데이터 산출
            var rewardData = EventConstData.Instance.HarvestRankReward.FindAll(x => x.EventId == this.eventInfo.Number);

            // 2. 1. 정렬 -> 정렬 후 groupBy 필요
            rewardData.Sort((x, y) =>
            {
                // RankFrom is the primary key and RankTo the secondary key, so rows with the same
                // range end up next to each other.
                if (x.RankFrom > y.RankFrom)
                    return 1;
                else if (x.RankFrom < y.RankFrom)
                    return -1;
                else if (x.RankTo > y.RankTo)
                    return 1;
                else if (x.RankTo < y.RankTo)
                    return -1;
                else if (x.RankFrom == y.RankFrom && x.RankTo == y.RankTo)
                {
                    // Within one range, None rewards come before Cash rewards, and Cash before
                    // Currency.
                    if (x.RewardType == y.RewardType)
                        return 0;
                    else if ((x.RewardType == Types.ObjectType.Currency && y.RewardType != Types.ObjectType.Currency)
                            || (x.RewardType == Types.ObjectType.Cash && y.RewardType == Types.ObjectType.None))
                        return 1;
                    else
                        return -1;
                }
                else
                    return 0;
            });


            // 2. 2. 그룹, 월드별로 데이터 분리
            var groupBy = rewardData.FindAll(x => x.RankingType == Types.EventRankingType.Group);
            var worldBy = rewardData.FindAll(x => x.RankingType == Types.EventRankingType.World);

            // 2. 3. grop, world 기준으로 데이터 그룹핑
            this.SetRewardRank(ref this.dataGroup, ref groupBy);
            this.SetRewardRank(ref this.dataWorld, ref worldBy);
        }

        /// <summary>
        /// Merges consecutive rows with the same RankFrom and RankTo into one HarvestRankRewardInfo
        /// that holds all their rewards. For example, ranges (1,1), (1,1), (2,10) give two entries,
        /// the first with two rewards. Empty input gives an empty list. Rows must already be sorted
        /// so equal ranges sit next to each other.
        /// </summary>
        private void SetRewardRank(ref List<HarvestRankRewardInfo> rewardInfo, ref List<HarvestRankRewardData> data)
        {
            rewardInfo = new List<HarvestRankRewardInfo>();
            for (int i = 0; i < data.Count; i++)
            {
                if (i == 0 || (data[i].RankFrom != data[i-1].RankFrom || data[i].RankTo != data[i-1].RankTo))
                    rewardInfo.Add(new HarvestRankRewardInfo(data[i].RankFrom, data[i].RankTo));

                rewardInfo[rewardInfo.Count - 1].Rewards.Add(
                    new RewardData{
                        Type = data[i].RewardType,
                        DataId = data[i].RewardId,
                        Count = data[i].RewardCount
                    }
                );
            }
        }

        public void OnToggleTab(GameObject go)
        {
            // Tapping the active tab does nothing.
            if (this.currentTab.Equals(go.name))
                return;
            else
                this.currentTab = go.name;

            this.StartCoroutine(this.UpdateElements());
        }

        private IEnumerator UpdateElements()
        {
            // Unity destroys these objects at the end of the frame, which is why the rebuild waits
            // one frame before adding new slots.
            foreach (Transform child in this.TableContent.transform)
                Destroy(child.gameObject);
            this.TableContent.Reposition();
            if (this.ScrollView != null)
                this.ScrollView.ResetPosition();

            yield return null;

            if (this.currentTab.Equals("TabEP"))
            {
                for (int i = 0; i < this.dataEP.Count; i++)
                {
                    // Each slot is cloned from the template, activated and placed at the origin
                    // before the table arranges it.
                    var slotObj = NGUITools.AddChild(this.TableContent.gameObject, this.SlotEP);
                    slotObj.SetActive(true);
                    slotObj.transform.localPosition = new Vector3(0, 0, 0);
                    var slot = slotObj.GetComponent<HarvestEPRewardSlot>();
                    slot.SetSlot(this.dataEP[i]);
                    // The dotted separator is hidden only on the last slot.
                    if (slot.LineDot != null)
                        slot.LineDot.SetActive(i != this.dataEP.Count - 1);
                }
            }
            else
            {
                // Any tab other than TabEP and TabGroup shows the world list.
                var data = this.currentTab.Equals("TabGroup") ? this.dataGroup : this.dataWorld;
                for (int i = 0; i < data.Count; i++)
                {
                    var slotObj = NGUITools.AddChild(this.TableContent.gameObject, this.SlotRank);
                    slotObj.SetActive(true);
                    slotObj.transform.localPosition = new Vector3(0, 0, 0);
                    var slot = slotObj.GetComponent<HarvestRankRewardSlot>();
                    slot.SetSlot(data[i]);
                    if (slot.LineDot != null)
                        slot.LineDot.gameObject.SetActive(i != data.Count - 1);
                }
            }

            this.TableContent.Reposition();
            if (this.ScrollView != null)
                this.ScrollView.ResetPosition();

            yield return null;
        }
    }
}

/*
 * Runs the harvest result window, which only stays open while the event is in its result state.
 * Start picks the NPC art, fills the period labels and banner, and sets placeholder rank text. The
 * Information and Ranking tabs swap containers. The first visit to Ranking starts a server fetch
 * whose success caches the group and world lists and the user's own ranks, and ShowData then sizes
 * the scroll list from the list chosen by the lower tab. A failed fetch shows an error and leaves
 * the data unloaded, so the next visit fetches again.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

using Melvator.UI.Slot;
using Melvator.UI.Small;
using Melvator.Util;
using Melvator.Farm;
using Melvator.Struct;
using Melvator.Data;
using Melvator.GameAction.Event;
using Melvator.Action;
using Melvator.Response;
using Melvator.UnityUtils;

namespace Melvator.UI.Large
{
    public class HarvestResultUI : UIBase
    {
        // TabMenu
        public List<GameObject> LabelTabs;

        public void Close()
        {
            UIManager.Instance.Close(this);
        }

        // 이전 수확제 기본정보 표시
        public GameObject ContainerBasic;
        public UILabel LabelPeriod;

        // 이전 수확제 랭킹정보 표시
        public GameObject ContainerRank;
        public UILabel LabelLoadError; // 로드 실패시 활성화
        public UILabel LabelNoGroup; // 소속 성장그룹 없을시 활성화
        public UILabel LabelEPTotal;
        public UILabel LabelRankGroup;
        public UILabel LabelRankWorld;

        public GameObject TopBannerImage;
        public UISprite[] NpcImages;
        public UILabel LabelPeriodTop;
        public UILabel LabelText;

        // 수확제 전체순위 리스트
        public ScrollList List;
        private bool isRankLoaded = false;
        private List<EventUserPartInfo> groupRankInfo, worldRankInfo;

        /// <summary>
        /// Starts empty so the first OnToggleTab call always runs, whichever tab it names.
        /// </summary>
        private string state = string.Empty;
        /// <summary>
        /// Selects the lower tab: RankInfo returns the group list for "TabGroup" and the world list
        /// for any other name.
        /// </summary>
        private string rankTab = "TabGroup";

        private List<EventUserPartInfo> RankInfo
        {
            get { return this.rankTab.Equals("TabGroup") ? this.groupRankInfo : this.worldRankInfo; }
        }

        void Start()
        {
            var eventInfo = User.Instance.HarvestInfo;
            if (eventInfo.State != EventState.Result)
            {
                this.Close();
                return;
            }

            var eventData = EventConstData.Instance.HarvestSetting[eventInfo.Number];
            if (eventData == null)
                return;

            if (this.NpcImages != null)
            {
                // Only the image whose object name equals the event's NpcName stays visible, and
                // null entries are skipped. If none matches, the first image is shown instead.
                bool match = false;
                for (int i = 0; i < this.NpcImages.Length; i++)
                {
                    if (this.NpcImages[i] == null)
                        continue;

                    if (this.NpcImages[i].gameObject.name.Equals(eventData.NpcName))
                    {
                        match = true;
                        this.NpcImages[i].gameObject.SetActive(true);
                    }
                    else
                    {
                        this.NpcImages[i].gameObject.SetActive(false);
                    }
                }

                if (!match && this.NpcImages.Length > 0)
                    this.NpcImages[0].gameObject.SetActive(true);
            }

            if (this.LabelText != null)
                this.LabelText.text = L.Get(string.Format("Label.EventResult_{0}.Text", eventData.Id));

            // Both dates are parsed, converted to local time, and shown as a localized month and
            // day plus 24-hour time, joined by a tilde.
            DateTime sd = DateTime.Parse(eventData.StartDate).ToLocalTime();
            string startDate = string.Format("{0} {1}", L.Format("Time.MonthDay", sd.Month, sd.Day), sd.ToString("HH:mm"));

            DateTime ed = DateTime.Parse(eventData.EndDate).ToLocalTime();
            string endDate = string.Format("{0} {1}", L.Format("Time.MonthDay", ed.Month, ed.Day), ed.ToString("HH:mm"));

            this.LabelPeriod.text = string.Format("{0} ~ {1}", startDate, endDate);
            this.LabelPeriodTop.text = string.Format("{0} ~ {1}", startDate, endDate);

            Profile.SetImageByMapping(this, this.TopBannerImage, KeyCombineHelper.GetKeyHarvestBannerTop(eventInfo.Number.ToString()));

            // Placeholder text until a successful ranking fetch replaces it.
            this.LabelRankGroup.text = L.Get("Event.Rank.NotYet");
            this.LabelRankWorld.text = L.Get("Event.Rank.NotYet");

            // The list starts with zero rows and the rank container hidden until the Ranking tab
            // is opened.
            this.List.Init(0, this.SetSlot);
            this.ContainerRank.SetActive(false);
        }

        public void OnToggleTab(GameObject tab)
        {
            if (this.state.Equals(tab.name))
                return;
            else
                this.state = tab.name;

            this.ContainerBasic.SetActive(this.state.Equals("Information"));
            this.ContainerRank.SetActive(this.state.Equals("Ranking"));

            // Each tab label object is active only when its name contains the selected tab name.
            for (int i = 0; i < this.LabelTabs.Count; i++)
                this.LabelTabs[i].SetActive(this.LabelTabs[i].name.Contains(this.state));

            if (this.state.Equals("Ranking"))
                this.LoadData();
        }

        public void OnShowRanking(GameObject tab)
        {
            if (this.state.Equals(tab.name))
                return;

            // Sets the toggle first so the tab visual matches, then runs the same switch as a
            // direct tap.
            tab.GetComponent<UIToggle>().value = true;
            this.OnToggleTab(tab);
        }

        private void LoadData()
        {
            this.ContainerRank.SetActive(true);
            // A fetch runs only until one succeeds; later visits reuse the cached lists.
            if (!this.isRankLoaded)
                this.StartCoroutine(this.LoadDataCoroutine());
            else
                this.ShowData();
        }

        private IEnumerator LoadDataCoroutine()
        {
            // The success and failure callbacks both hide the indicator.
            UIManager.Instance.ShowIndicator();

            var action = new HarvestFetchRanking(User.Instance.Context, User.Instance.HarvestInfo, GameSettings.Locale);
            var helper = new ActionHelper<ResponseEventHarvestRanking>(action);

            yield return helper.StartCoroutine(
                response =>
                {
                    UIManager.Instance.HideIndicator();
                    this.isRankLoaded = true;
                    this.groupRankInfo = response.GroupUserInfo;
                    this.worldRankInfo = response.WorldUserInfo;

                    // The user's own rank labels follow the response's show types. Total EP comes
                    // from the user's CurrentHarvest, and only when it exists.
                    this.LabelRankGroup.text = HarvestInfoUI.SetRankLabel(response.GroupRankShowType, response.MyGroupRank);
                    this.LabelRankWorld.text = HarvestInfoUI.SetRankLabel(response.WorldRankShowType, response.MyWorldRank, response.WorldRankPercent);

                    if (User.Instance.CurrentHarvest != null)
                        this.LabelEPTotal.text = StringHelper.Numbering(User.Instance.CurrentHarvest.EP);

                    this.ShowData();
                    return true;
                },
                (response) =>
                {
                    UIManager.Instance.HideIndicator();
                    // Left false so the next visit to Ranking tries the fetch again.
                    this.isRankLoaded = false;
                    this.LabelLoadError.gameObject.SetActive(true);
                    return false;
                }
            );
        }

        private void ShowData()
        {
            this.LabelLoadError.gameObject.SetActive(false);
            // The no-group label depends on the group list alone, whichever lower tab is active.
            this.LabelNoGroup.gameObject.SetActive(this.groupRankInfo == null || this.groupRankInfo.Count <= 0);

            List.UpdateData(this.RankInfo != null ? this.RankInfo.Count : 0);
        }

        public void OnToggleTabBelow(GameObject tab)
        {
            if (this.rankTab.Equals(tab.name))
                return;
            else
                this.rankTab = tab.name;

            int cnt = this.RankInfo != null ? this.RankInfo.Count : 0;
            this.List.UpdateData(cnt);
        }

        private void SetSlot(ScrollListItem item, int index)
        {
            var slot = item as HarvestRankingSlot;
            // The index comes from the list, which UpdateData sized to RankInfo's count.
            var info = this.RankInfo[index];
            slot.SetSlot(info);
        }
    }
}

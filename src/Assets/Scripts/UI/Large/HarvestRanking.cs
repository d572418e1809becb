/*
 * Shows the current harvest ranking in a scroll list with a group tab and a world tab. Init must
 * first pass in the HarvestInfoUI that owns the ranking data. LoadData shows a teaser label before
 * the event starts, and during the main phase it asks that UI to load ranks, with ShowData as the
 * completion callback. ShowData acts only once and sizes the list, and SetGroupUser fills each
 * slot from whichever tab is active.
 */
using System;
using UnityEngine;

using Melvator.Util;
using Melvator.Farm;
using Melvator.Struct;
using Melvator.UI.Slot;
using Melvator.UI.Small;

namespace Melvator.UI.Large
{
    public class HarvestRanking : MonoBehaviour
    {
        public UILabel LabelTeaser;
        public UILabel LabelLoadError;
        public GameObject Container;
        public ScrollList ListUser;

        private HarvestInfoUI infoUI;
        private bool isLoaded = false;
        private EventInfo eventInfo;
        private string currentTab;

        public void Init(HarvestInfoUI ui)
        {
            this.infoUI = ui;
        }

        private void Start()
        {
            // The list starts with zero rows and the container stays hidden until ranks arrive.
            this.ListUser.Init(0, this.SetGroupUser, Vector3.zero);
            this.Container.SetActive(false);
        }

        public void LoadData()
        {
            this.eventInfo = User.Instance.HarvestInfo;

            // The group tab is the default on the first load.
            if (string.IsNullOrEmpty(this.currentTab))
                this.currentTab = "TabGroup";

            this.LabelTeaser.gameObject.SetActive(this.eventInfo.State == EventState.Teaser);
            if (this.eventInfo.State == EventState.Main)
                this.StartCoroutine(this.infoUI.LoadRank(new EventDelegate(this.ShowData)));
        }

        private void ShowData()
        {
            if (this.infoUI == null || this.isLoaded)
                return;
            else
                this.isLoaded = true;

            // Visibility depends only on the group list: a missing or empty group list shows the
            // error label even if world ranks exist.
            int cnt = (this.infoUI.GroupRankInfo != null) ? this.infoUI.GroupRankInfo.Count : 0;
            if (this.Container != null)
                this.Container.SetActive(cnt > 0);

            if (this.LabelLoadError != null)
                this.LabelLoadError.gameObject.SetActive(cnt <= 0);

            if (this.ListUser != null)
                this.ListUser.UpdateData(cnt);
        }

        public void OnToggleTab(GameObject go)
        {
            // Tapping the active tab is ignored; otherwise the list is resized to the count of the
            // newly chosen list.
            if (this.currentTab.Equals(go.name))
                return;
            else
                this.currentTab = go.name;

            int cnt = this.currentTab.Equals("TabGroup") ? this.infoUI.GroupRankInfo.Count : this.infoUI.WorldRankInfo.Count;
            this.ListUser.UpdateData(cnt);
        }

        private void SetGroupUser(ScrollListItem item, int index)
        {
            var slot = item as HarvestRankingSlot;
            if (null == slot || string.IsNullOrEmpty(this.currentTab))
                return;

            if (this.currentTab.Equals("TabGroup"))
            {
                // The index is checked against the count, so a slot beyond the end of the list
                // stays unchanged.
                if (index < this.infoUI.GroupRankInfo.Count)
                    slot.SetSlot(this.infoUI.GroupRankInfo[index]);
            }
            else
            {
                if (index < this.infoUI.WorldRankInfo.Count)
                    slot.SetSlot(this.infoUI.WorldRankInfo[index]);
            }
        }
    }
}

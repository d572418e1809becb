/*
 * Shows the result screen of a cowork event. It has an information tab with the event period and
 * host NPC, and a ranking tab filled from the server. Start closes the screen unless the event is
 * in its result state and has setting data; otherwise it fills the period label and gives SetSlot
 * to the scroll list with zero rows. Opening the ranking tab calls LoadData, which fetches the
 * ranking once through LoadDataCoroutine and caches it in rankInfo, and later visits reuse that
 * cache. ShowData then resizes the list to the row count, and the list calls SetSlot for each row
 * it draws.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

using Melvator.Util;
using Melvator.Data;
using Melvator.Types;
using Melvator.Action;
using Melvator.Struct;
using Melvator.Farm;
using Melvator.UI.Slot;
using Melvator.Helper;
using Melvator.Response;
using Melvator.GameAction.Event;
using Melvator.UI.Screen;

namespace Melvator.UI.Large
{
    public class CoworkResultUI : UIBase
    {
        public List<GameObject> LabelTabs;
        public GameObject ContainerBasic;
        public UILabel LabelPeriod;
        public List<GameObject> Npcs;

        public GameObject ContainerRank;
        public UIProgressBar ProgressTotalEPRate;
        public UILabel LabelTotalEPRate;
        public UILabel LabelEP;
        public UILabel LabelRank;
        public UILabel LabelLoadError;
        public ScrollList List;

        /// <summary>
        /// Set only inside the success callback, so a failed fetch is tried again when the ranking
        /// tab is opened again.
        /// </summary>
        bool isRankLoaded = false;
        List<EventUserPartInfo> rankInfo;
        /// <summary>
        /// Holds the name of the active tab object. It starts empty so that the first tab click is
        /// never ignored as a repeat.
        /// </summary>
        private string state = string.Empty;

        #region UI Control

        public void Close()
        {
            UIManager.Instance.Close(this, string.Empty);
        }

        #endregion

        #region Unity Method

        void Start()
        {
            EventInfo eventInfo = User.Instance.EventCoworkInfo;
            if (eventInfo.State != EventState.Result)
            {
                Close();
                return;
            }

            CoworkSettingData setting;
            EventConstData.Instance.CoworkSetting.TryGetValue(eventInfo.Number, out setting);
            if (setting == null)
            {
                Close();
                return;
            }

            if (Npcs != null)
            {
                for (int i = 0; i < Npcs.Count; i++)
                {
                    if (Npcs[i] == null)
                    {
                        continue;
                    }

                    // Only the NPC whose object name equals the event's NpcName stays active, and
                    // null entries are skipped.
                    Npcs[i].gameObject.SetActive(Npcs[i].name == setting.NpcName);
                }
            }

            // The stored start and end dates are parsed and converted to local time, then written
            // as a localized month and day plus a 24-hour "HH:mm" time, joined by " ~ ".
            DateTime sd = DateTime.Parse(setting.StartDate).ToLocalTime();
            string sdStr = string.Format("{0} {1}", L.Format("Time.MonthDay", sd.Month, sd.Day), sd.ToString("HH:mm"));
            DateTime ed = DateTime.Parse(setting.EndDate).ToLocalTime();
            string edStr = string.Format("{0} {1}", L.Format("Time.MonthDay", ed.Month, ed.Day), ed.ToString("HH:mm"));
            LabelPeriod.text = string.Format("{0} ~ {1}", sdStr, edStr);

            LabelRank.text = L.Get("Event.Rank.NotYet", true);

            // The list starts with zero rows, and rows appear only after ShowData passes the
            // ranking count.
            List.Init(0, SetSlot);
            ContainerRank.SetActive(false);
        }

        /// <summary>
        /// The tab object's name becomes the state: "Information" shows ContainerBasic and
        /// "Ranking" shows ContainerRank. Any tab label whose name contains the state string is
        /// switched on, and every other tab label is switched off.
        /// </summary>
        public void OnToggleTab(GameObject tab)
        {
            if (state.Equals(tab.name))
            {
                return;
            }
            state = tab.name;

            ContainerBasic.SetActive(state.Equals("Information"));
            ContainerRank.SetActive(state.Equals("Ranking"));

            for (int i = 0; i < LabelTabs.Count; i++)
            {
                LabelTabs[i].SetActive(LabelTabs[i].name.Contains(state));
            }

            if (state.Equals("Ranking"))
            {
                LoadData();
            }
        }

        /// <summary>
        /// Turns the tab's UIToggle on and then applies the same switch a tab click would. It
        /// returns early when that tab is already active.
        /// </summary>
        public void OnShowRanking(GameObject tab)
        {
            if (state.Equals(tab.name))
            {
                return;
            }

            tab.GetComponent<UIToggle>().value = true;

            OnToggleTab(tab);
        }

        void LoadData()
        {
            ContainerRank.SetActive(true);

            if (!isRankLoaded)
            {
                StartCoroutine(LoadDataCoroutine());
            }
            else
            {
                ShowData();
            }
        }

        IEnumerator LoadDataCoroutine()
        {
            // The loading indicator shown here is hidden again in both the success callback and
            // the failure callback.
            UIManager.Instance.ShowIndicator();

            CoworkFetchRanking action = new CoworkFetchRanking(User.Instance.Context);
            ActionHelper<ResponseEventHarvestRanking> helper = new ActionHelper<ResponseEventHarvestRanking>(action, false);
            yield return helper.StartCoroutine((response) =>
            {
                UIManager.Instance.HideIndicator();

                isRankLoaded = true;
                // On success, the rows are cached and the player's own rank, rank percent and show
                // type are copied into the current cowork record. The same three values build the
                // rank label through HarvestInfoUI.SetRankLabel.
                rankInfo = response.WorldUserInfo;

                if (User.Instance.CurrentCowork != null)
                {
                    User.Instance.CurrentCowork.Rank = response.MyWorldRank;
                    User.Instance.CurrentCowork.RankPercent = response.WorldRankPercent;
                    User.Instance.CurrentCowork.RankShowType = response.WorldRankShowType;
                    LabelEP.text = StringHelper.Numbering(User.Instance.CurrentCowork.EP);
                }

                LabelRank.text = HarvestInfoUI.SetRankLabel(response.WorldRankShowType, response.MyWorldRank, response.WorldRankPercent);

                ShowData();

                return true;
            }, (response) =>
            {
                UIManager.Instance.HideIndicator();

                // On failure, the error label is shown. ShowData hides it again after a later
                // successful load.
                LabelLoadError.gameObject.SetActive(true);

                return false;
            }
            , false);
        }

        void ShowData()
        {
            LabelLoadError.gameObject.SetActive(false);
            // Resizes the list to the cached row count, and the list then fills each row through
            // SetSlot.
            List.UpdateData(rankInfo.Count);
        }

        #endregion

        #region ScrollView Slot Control

        private void SetSlot(ScrollListItem item, int index)
        {
            // Each row item is handled as a HarvestRankingSlot, and the row index maps directly
            // into rankInfo.
            HarvestRankingSlot slot = item as HarvestRankingSlot;
            slot.SetSlot(rankInfo[index]);
        }

        #endregion
    }
}

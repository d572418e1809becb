/*
 * Main panel for the cowork event. Start stays open only in the Teaser or Main phase, reloads
 * master data if the event's settings are missing, fills the header (total EP progress, remaining
 * time, own EP and rank), and opens the Information tab. OnToggleTab switches between four child
 * views by tab object name and asks the chosen view to load. LoadRank reuses RankUserInfo when it
 * is set and otherwise fetches it; the Ranking view then reads that list back. SetRankLabel
 * formats rank text for this panel and for the last-result view, and the story and submit buttons
 * close this panel to open another UI.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using Melvator.UI.Screen;
using Melvator.Farm;
using Melvator.Data;
using Melvator.Sound;
using Melvator.Helper;
using Melvator.UI.Slot;
using Melvator.Struct;
using Melvator.Util;
using Melvator.GameAction.Event;
using Melvator.Action;
using Melvator.Types;
using Melvator.Network;
using Melvator.Response;
using StoryEvent = Melvator.UI.Screen.StoryUI;

namespace Melvator.UI.Large
{
    public class CoworkInfoUI : UIBase
    {
        public CoworkInformation InformationUI;
        public CoworkReward RewardUI;
        public CoworkRanking RankingUI;
        public CoworkLastResult LastResultUI;

        public GameObject EventImage;
        public UIProgressBar ProgressTotalEPRate;

        public UILabel LabelTotalEPRate;
        public UILabel LabelRemainTime;
        public UILabel LabelEP;
        public UILabel LabelRank;

        public GameObject BtnSubmit;

        public List<GameObject> Tabs;
        public List<GameObject> LabelTabs;
        public List<EventUserPartInfo> RankUserInfo;

        /// <summary>
        /// Name of the active tab, compared with tab object names. It stays empty until Start picks
        /// "Information", and OnToggleTab relies on it being set.
        /// </summary>
        private string state;
        private bool isOpen;
        private EventInfo eventInfo;
        private CoworkSettingData eventData;
        /// <summary>
        /// The user's current cowork record, replaced after a ranking fetch so its rank fields
        /// match the response.
        /// </summary>
        private CoworkInfo curEvent;

        public void Close()
        {
            UIManager.Instance.Close(this);
        }

        IEnumerator Start()
        {
            eventInfo = Farm.User.Instance.EventCoworkInfo;
            // Any phase other than Teaser or Main closes the panel at once.
            if (eventInfo.State != EventState.Teaser && eventInfo.State != EventState.Main)
            {
                Close();
                yield break;
            }

            // Settings are keyed by event number; when this event is absent, master data is
            // reloaded on the network behaviour so the lookup below can find it.
            if (!EventConstData.Instance.CoworkSetting.ContainsKey(eventInfo.Number))
            {
                yield return NetworkBehaviour.Instance.StartCoroutine(LoginHelper.RefreshMasterData());
            }

            SoundManager.Instance.PlaySound("se094_tap_eventboard.ogg");
            eventData = EventConstData.Instance.CoworkSetting[eventInfo.Number];
            curEvent = User.Instance.CurrentCowork;
            InformationUI.gameObject.SetActive(true);

            // With at least four tabs, the last one is shown only for event numbers above 1:
            // hidden for event 1, shown for event 2.
            if (Tabs != null && Tabs.Count >= 4)
            {
                Tabs[Tabs.Count - 1].SetActive(eventInfo.Number > 1);
            }

            // The percent is scaled to 0..1 and capped at 1, so 150 fills the bar while the label
            // still reads "150%".
            ProgressTotalEPRate.value = Mathf.Min(1, User.Instance.EventCoworkTotalEPPercent / 100.0f);
            LabelTotalEPRate.text = string.Format("{0}%", User.Instance.EventCoworkTotalEPPercent);
            StartCoroutine(TimeCoroutine());

            // Submitting, the real rank and EP appear only in the Main phase; in the Teaser phase
            // the rank keeps the not-yet text set below.
            bool isOpen = eventInfo.State == EventState.Main;
            BtnSubmit.SetActive(isOpen);
            LabelRank.text = L.Get("Event.Rank.NotYet", true);

            if (isOpen)
            {
                LabelRank.text = SetRankLabel(curEvent.RankShowType, curEvent.Rank, curEvent.RankPercent);
                LabelEP.text = StringHelper.Numbering(curEvent.EP);
            }

            // Only when no tab is active yet does Start load Information; each LabelTabs entry is
            // shown when its name contains the state name.
            if (string.IsNullOrEmpty(state))
            {
                state = "Information";
                InformationUI.LoadData();
                for (int i = 0; i < LabelTabs.Count; i++)
                {
                    LabelTabs[i].SetActive(LabelTabs[i].name.Contains(state));
                }
            }
        }

        /// <summary>
        /// Uses the setting's end date. Each pass shows end minus now, waits a second, then ends
        /// the loop once that shown value was zero or less. With end 100 and now 100, it shows 0,
        /// waits, and the panel closes.
        /// </summary>
        IEnumerator TimeCoroutine()
        {
            long endTime = Timer.ParseQltDateString(eventData.EndDate);
            while (true)
            {
                long now = Timer.GetTimestamp();
                LabelRemainTime.text = Timer.ToString(endTime - now);
                yield return new WaitForSeconds(1.0f);
                if (endTime - now <= 0) break;
            }
            Close();
        }

        /// <summary>
        /// NoShow gives the no-score text, Percent shows the percent, and any other type shows the
        /// rank count. A count or percent of zero or less gives the not-yet text; for example,
        /// Percent with 0 gives not-yet and Percent with 5 gives the formatted 5.
        /// </summary>
        public string SetRankLabel(RankShowType showType, int rankCount, int rankPercent)
        {
            if (showType == RankShowType.NoShow)
            {
                return L.Get("Harvest.Result.NoScore", true);
            }
            else if (showType == RankShowType.Percent)
            {
                return (rankPercent <= 0 ? L.Get("Event.Rank.NotYet", true) : L.Format("Harvest.Result.PercentScore", StringHelper.Numbering(rankPercent)));
            }

            return (rankCount <= 0 ? L.Get("Event.Rank.NotYet", true) : L.Format("Event.Rank", StringHelper.Numbering(rankCount)));
        }

        public void OnToggleTab(GameObject tab)
        {
            // Ignores toggle-off events and clicks on the tab that is already active, so a view
            // loads only when the tab actually changes.
            if (!tab.GetComponent<UIToggle>().value || state.Equals(tab.name)) return;

            state = tab.name;
            // Exactly one of the four views is active when the tab name matches one of them; any
            // other name leaves all four hidden.
            InformationUI.gameObject.SetActive(state.Equals("Information"));
            RewardUI.gameObject.SetActive(state.Equals("Reward"));
            RankingUI.gameObject.SetActive(state.Equals("Ranking"));
            LastResultUI.gameObject.SetActive(state.Equals("LastResult"));

            for (int i = 0; i < LabelTabs.Count; i++)
            {
                LabelTabs[i].SetActive(LabelTabs[i].name.Contains(state));
            }

            switch (state)
            {
                case "Information":
                    InformationUI.LoadData();
                    break;
                case "Reward":
                    RewardUI.LoadData();
                    break;
                case "Ranking":
                    RankingUI.LoadData(this);
                    break;
                case "LastResult":
                    LastResultUI.LoadData(this);
                    break;
            }
        }

        public void LoadRank(EventDelegate callback)
        {
            StartCoroutine(FetchRanking(callback));
        }

        /// <summary>
        /// With a cached list the callback runs straight away. Otherwise, on success the world list
        /// is cached, the rank fields are copied onto the user's current cowork, and the rank label
        /// is rebuilt through HarvestInfoUI.SetRankLabel. After the request the callback runs
        /// whichever callback ActionHelper took.
        /// </summary>
        IEnumerator FetchRanking(EventDelegate callback)
        {
            if (RankUserInfo != null)
            {
                callback.Execute();
                yield break;
            }

            UIManager.Instance.ShowIndicator();
            CoworkFetchRanking action = new CoworkFetchRanking(Farm.User.Instance.Context);
            ActionHelper<ResponseEventHarvestRanking> helper = new ActionHelper<ResponseEventHarvestRanking>(action);
            yield return helper.StartCoroutine(
                (ResponseEventHarvestRanking response) =>
                {
                    UIManager.Instance.HideIndicator();
                    RankUserInfo = response.WorldUserInfo;
                    User.Instance.CurrentCowork.Rank = response.MyWorldRank;
                    User.Instance.CurrentCowork.RankPercent = response.WorldRankPercent;
                    User.Instance.CurrentCowork.RankShowType = response.WorldRankShowType;
                    curEvent = User.Instance.CurrentCowork;
                    LabelRank.text = HarvestInfoUI.SetRankLabel(response.WorldRankShowType, response.MyWorldRank, response.WorldRankPercent);
                    return true;
                },
                (ResponseEventHarvestRanking response) =>
                {
                    UIManager.Instance.HideIndicator();
                    return false;
                }
            );

            callback.Execute();
        }

        public void OnShowStory()
        {
            // Looks up settings by the current cowork's event number. This panel is reopened when
            // the story finishes, while the event BGM starts and this panel closes immediately.
            CoworkSettingData data = EventConstData.Instance.CoworkSetting[Farm.User.Instance.CurrentCowork.EventNumber];
            StoryEvent story = UIManager.Instance.Open<StoryEvent>();

            if (story != null)
            {                
                story.Show(data.StoryId, null, new EventDelegate(delegate()
                {
                     UIManager.Instance.Open<CoworkInfoUI>();
                }));                
            }

            SoundManager.Instance.ChangeTemporaryBGM("bgm_f008_event1.ogg", true, true);
            Close();
        }

        public void OnShowSubmit()
        {
            // This panel closes before the sound plays and the board quest UI opens.
            Close();

            SoundManager.Instance.PlaySound("se093_tap_questboard.ogg");
            BoardQuestUI boardQuest = UIManager.Instance.Open<BoardQuestUI>();
            if (boardQuest != null)
            {
                boardQuest.Show();
            }
        }
    }
}

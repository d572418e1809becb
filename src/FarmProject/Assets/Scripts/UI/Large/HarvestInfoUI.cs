/*
 * Shows a harvest event's board with information, reward, ranking and last-result tabs while the
 * event is in teaser or main state. Start loads the event's settings from master data, refreshing
 * it when needed, then initialises each tab and fills the dates and, during the main state, the
 * player's rank and points. The state field names the visible tab, and OnToggleTab switches panels
 * and label objects by matching GameObject names against it. Ranking lists are fetched once
 * through LoadRank and cached, and the fetch also writes the player's ranks into the shared
 * current harvest record. The other handlers open a related screen and close this one.
 */
using Melvator.Analytics;
using Melvator.Data;
using Melvator.Farm;
using Melvator.GameAction.Event;
using Melvator.Helper;
using Melvator.Network;
using Melvator.Sound;
using Melvator.Struct;
using Melvator.Types;
using Melvator.UI.Screen;
using Melvator.UI.small;
using Melvator.UI.Slot;
using Melvator.UnityUtils;
using Melvator.Util;
using Melvator.Window.Harvest;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace Melvator.UI.Large
{
	public class HarvestInfoUI : UIBase
	{
		public HarvestInformation InformationUI;
		public HarvestReward RewardUI;
		public HarvestRanking RankingUI;
		public HarvestLastResult LastResultUI;

		public GameObject EventImage;
		public UILabel LabelEventDate;
		public UILabel LabelEP;
		public UILabel LabelRankGroup;
		public UILabel LabelRankWorld;
		public GameObject BtnSubmit;
		public List<GameObject> Tabs;
		public List<GameObject> LabelTabs;

		/// <summary>
		/// Null until the first fetch; LoadRank fetches only while either list is null.
		/// </summary>
		public List<EventUserPartInfo> GroupRankInfo;
		public List<EventUserPartInfo> WorldRankInfo;

		/// <summary>
		/// Name of the active tab; it must equal the tab GameObject names used in OnToggleTab.
		/// </summary>
		private string state;
		private bool isOpen;
		private EventInfo eventInfo;
		private Data.HarvestSettingData eventData;
		private HarvestInfo curEvent;

		public void Close()
		{
			UIManager.Instance.Close(this);
		}

		private IEnumerator Start()
		{
			eventInfo = User.Instance.HarvestInfo;

			if (eventInfo.State != EventState.Teaser && eventInfo.State != EventState.Main)
			{
				Close();
				yield break;
			}

			// Master data is refreshed when this event number is missing, so the lookup below can
			// find it.
			if (!EventConstData.Instance.HarvestSetting.ContainsKey(eventInfo.Number))
			{
				yield return NetworkBehaviour.Instance.StartCoroutine(LoginHelper.RefreshMasterData(null));
			}
			
			SoundManager.Instance.PlaySound("se094_tap_eventboard.ogg", SoundType.E_EFFECT_TYPE);
			
			eventData = EventConstData.Instance.HarvestSetting[eventInfo.Number];
			curEvent = User.Instance.CurrentHarvest;

			InformationUI.gameObject.SetActive(true);
			InformationUI.Init();
			RewardUI.Init();
			RankingUI.Init(this);
			LastResultUI.Init();

			Profile.SetImageByMapping(this, EventImage, KeyCombineHelper.GetKeyHarvestBannerTop(eventInfo.Number.ToString()));

			// Server dates are parsed and shown in local time as localized month/day plus HH:mm
			// for each end.
			DateTime startDate = DateTime.Parse(eventData.StartDate).ToLocalTime();
			string startDateStr = string.Format("{0} {1}", L.Format("Time.MonthDay", startDate.Month, startDate.Day), startDate.ToString("HH:mm"));
			DateTime endDate = DateTime.Parse(eventData.EndDate).ToLocalTime();
			string endDateStr = string.Format("{0} {1}", L.Format("Time.MonthDay", endDate.Month, endDate.Day), endDate.ToString("HH:mm"));

			LabelEventDate.text = string.Format("{0} ~ {1}", startDateStr, endDateStr);

			bool isOpen = (eventInfo.State == EventState.Main);
			BtnSubmit.SetActive(isOpen);

			LabelRankGroup.text = L.Get("Event.Rank.NotYet");
			LabelRankWorld.text = L.Get("Event.Rank.NotYet");

			// Ranks and points are shown only in the main state; the teaser keeps "not yet"
			// labels.
			if (isOpen)
			{
				LabelRankWorld.text = SetRankLabel(curEvent.WorldRankShowType, curEvent.RankWorld, curEvent.WorldRankPercent);
				LabelRankGroup.text = SetRankLabel(curEvent.GroupRankShowType, curEvent.RankGroup, -1);
				LabelEP.text = StringHelper.Numbering(curEvent.EP);
			}

			// On first open state is null, so the information tab is chosen and only labels whose
			// names contain "Information" are shown.
			if (string.IsNullOrEmpty(state))
			{
				state = "Information";
				InformationUI.LoadData();
            
				for (int loop = 0; loop < LabelTabs.Count; loop++)
				{
					LabelTabs[loop].SetActive(LabelTabs[loop].name.Contains(state));
				}
			}
		}

		public void OnToggleTab(GameObject tab)
		{
			// Ignores toggle-off events and clicks on the tab already shown, so each switch loads
			// its panel once.
			if (!tab.GetComponent<UIToggle>().value || state.Equals(tab.name)) return;

			state = tab.name;
			InformationUI.gameObject.SetActive(state.Equals("Information"));
			RewardUI.gameObject.SetActive(state.Equals("Reward"));
			RankingUI.gameObject.SetActive(state.Equals("Ranking"));
			LastResultUI.gameObject.SetActive(state.Equals("LastResult"));

			for (int loop = 0; loop < LabelTabs.Count; loop++)
			{
				// Label objects are matched by substring, so a label name only needs to contain
				// the tab name.
				LabelTabs[loop].SetActive(LabelTabs[loop].name.Contains(state));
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
					RankingUI.LoadData();
					break;

				case "LastResult":
					LastResultUI.LoadData();
					break;
			}
		}

		/// <summary>
		/// Runs the callback once the ranking lists are present, fetching them first if needed; the
		/// callback also runs when the fetch fails.
		/// </summary>
		public IEnumerator LoadRank(EventDelegate callback)
		{
			if (GroupRankInfo == null || WorldRankInfo == null)
				yield return StartCoroutine(FetchRanking());

			callback.Execute();
		}

		private IEnumerator FetchRanking()
		{
			UIManager.Instance.ShowIndicator();
			HarvestFetchRanking action = new HarvestFetchRanking(User.Instance.Context, eventInfo, GameSettings.Locale);

			yield return new Action.ActionHelper<Response.ResponseEventHarvestRanking>(
				action, false, false).StartCoroutine((response) =>
			{

				UIManager.Instance.HideIndicator();

				GroupRankInfo = response.GroupUserInfo;
				WorldRankInfo = response.WorldUserInfo;

				// Stores ranks on the shared current harvest record so later opens of this board
				// show them without refetching.
				User.Instance.CurrentHarvest.RankWorld = response.MyWorldRank;
				User.Instance.CurrentHarvest.RankGroup = response.MyGroupRank;

				User.Instance.CurrentHarvest.WorldRankPercent = response.WorldRankPercent;
				User.Instance.CurrentHarvest.WorldRankShowType = response.WorldRankShowType;
				User.Instance.CurrentHarvest.GroupRankShowType = response.GroupRankShowType;

				curEvent = User.Instance.CurrentHarvest;

				LabelRankWorld.text = SetRankLabel(response.WorldRankShowType, response.MyWorldRank, response.WorldRankPercent);
				LabelRankGroup.text = SetRankLabel(response.GroupRankShowType, response.MyGroupRank, -1);

				return true;
			}, (response) =>
			{
				UIManager.Instance.HideIndicator();
				return false;
			}, false);
		}

		public void OnShowStory()
		{
			Data.HarvestSettingData data = EventConstData.Instance.HarvestSetting[User.Instance.CurrentHarvest.EventNumber];
			Screen.StoryUI storyUI = UIManager.Instance.Open<Screen.StoryUI>();

			if (storyUI != null)
			{
				// When the story ends the board is opened again.
				storyUI.Show(data.StoryId, null, new EventDelegate(() =>
				{
					UIManager.Instance.Open<HarvestInfoUI>();
				}));
			}

			SoundManager.Instance.ChangeTemporaryBGM("bgm_f008_event1.ogg", true);
			Close();
		}

		public void OnShowSubmit()
		{
			UIManager.Instance.Open<HarvestSubmitUI>();
			Close();
		}

		public void OnShowGacha()
		{
			UIManager.Instance.Open<GachaUI>();
			Close();
		}

		public void OnShowShop()
		{
			foreach (var salesInformation in ConstData.Instance.SalesInformation)
			{
				// Focuses the shop on the first sales entry that is a boost decoration for the
				// current event; the board closes even if none matches.
				if (Util.Event.IsBoostDeco(salesInformation.Value.ObjectId, curEvent.EventNumber))
				{
					FarmUI.Instance.bottom.shop.FocusItemId = salesInformation.Value.ObjectId;
					FarmUI.Instance.bottom.ShowShop(salesInformation.Value.ShopType);
					break;
				}
			}

			Close();
		}
  
		public void OnShowRanking(GameObject tab)
		{
			if (state.Equals(tab.name)) return;

			// Turning the toggle on makes the tab look selected; OnToggleTab then switches panels.
			tab.GetComponent<UIToggle>().value = true;
			OnToggleTab(tab);
		}

		/// <summary>
		/// Percent display uses rankPercent and plain display uses rankCount; a non-positive value
		/// shows "not yet", e.g. plain type with rank 0 gives "not yet" while 1234 gives the
		/// numbered rank.
		/// </summary>
		public static string SetRankLabel(RankShowType showType, int rankCount, int rankPercent = 0)
		{
			if (showType == RankShowType.None)
				return L.Get("Harvest.Result.NoScore");
			if (showType == RankShowType.Percent)
				return (rankPercent <= 0) ? L.Get("Event.Rank.NotYet") : L.Format("Harvest.Result.PercentScore", StringHelper.Numbering(rankPercent));

			return (rankCount <= 0) ? L.Get("Event.Rank.NotYet") : L.Format("Event.Rank", StringHelper.Numbering(rankCount));
		}
	}
}

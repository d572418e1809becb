/*
 * Shows a two-tab achievement screen, daily and main, and builds a list of achievement ids for
 * each tab that a ScrollList renders through AchievementSlot items. Show must run first: it
 * creates or clears IdBag, fills it from ConstData, records the house level and picks a tab.
 * OnClickTab then reorders the selected tab's ids from the user's Collected flags and rebuilds the
 * list a frame later. Close compares the recorded house level with the current one to upgrade the
 * house facility on the farm.
 */
using Melvator.Data;
using Melvator.Effect;
using Melvator.Farm;
using Melvator.Model;
using Melvator.Scene;
using Melvator.Sound;
using Melvator.Social;
using Melvator.Struct;
using Melvator.Types; 
using Melvator.UI.Popup;
using Melvator.UI.Slot;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace Melvator.UI.Large
{
	public class AchievementUI : ReusableUI
	{
		public UILabel LabelTitle;
		public UILabel LabelCompleted;
		public UILabel LabelCount;
		public List<GameObject> tabs;
		public ScrollList ScrollList;
		public GameObject IconCompleteDaily;		
		public GameObject IconCompleteAchievement;
		public GameObject BtnGoogleAchivement;
		public UIProgressBar HouseProgressBar;
		/// <summary>
		/// House level captured in Show; Close upgrades the house facility only when the level has
		/// risen above this value.
		/// </summary>
		private int housePrevLevel;

        public AchievementType SelectedTab { get; set; }       
        /// <summary>
        /// Id lists per tab, read by UpdateList for the row count; created on the first Show and
        /// only cleared afterwards, so OnClickTab and Refresh need Show to have run first.
        /// </summary>
        public Dictionary<AchievementType, List<string>> IdBag { get; private set; }

		public void Show(AchievementType selectedTab, bool isSelected = true)
		{
            if( null == IdBag )
            {
                IdBag = new Dictionary<AchievementType, List<string>>();
                IdBag.Add(AchievementType.Daily, new List<string>());
                IdBag.Add(AchievementType.Main, new List<string>());
            }
            else
            {
                IdBag[AchievementType.Daily].Clear();
                IdBag[AchievementType.Main].Clear();
            }

            foreach (var item in ConstData.Instance.AchievementDaily)
			{
				// A daily achievement is kept only when the user's daily level lies in
				// BeginLevel..EndLevel inclusive; a range of 3..5 keeps levels 3, 4 and 5.
				if(item.Value.BeginLevel > User.Instance.AchievementDailyLevel || item.Value.EndLevel < User.Instance.AchievementDailyLevel)
					continue;
                IdBag[AchievementType.Daily].Add(item.Key);
			}
			
			foreach (var item in ConstData.Instance.Achievement)
                IdBag[AchievementType.Main].Add(item.Key);

            housePrevLevel = User.Instance.GetHouseLevel();
			
			// CheckReward runs before the tab choice because the branch below reads the completion
			// icons it sets.
			CheckReward();
			UpdateHouseProgressBar();
			
			// Without a forced selection, daily icon on and main icon off gives Daily, both icons
			// off keeps the requested tab, and any other combination gives Main.
			if(!isSelected)
			{
				if(IconCompleteDaily != null && IconCompleteDaily.activeSelf && IconCompleteAchievement != null && IconCompleteAchievement.activeSelf == false)
					SelectedTab = AchievementType.Daily;
				else if(IconCompleteDaily != null && IconCompleteDaily.activeSelf == false && IconCompleteAchievement != null && IconCompleteAchievement.activeSelf == false)
					SelectedTab = selectedTab;
				else
					SelectedTab = AchievementType.Main;
			}
			else
				SelectedTab = selectedTab;
			
		    // Tabs are indexed by the enum value, so the order of tabs must match AchievementType.
		    if(tabs != null && (int)SelectedTab < tabs.Count)
				OnClickTab(tabs[(int)SelectedTab]);
			
			// The Google achievements button appears only on Android with the PRODUCTION_GLOBAL
			// deploy target.
			if(BtnGoogleAchivement != null)
                BtnGoogleAchivement.SetActive(Application.platform == RuntimePlatform.Android && Version.DeployTarget == DeployTarget.PRODUCTION_GLOBAL);
		}

		public void OnClickTab(GameObject go)
		{
			UIToggle toggle = go.GetComponent<UIToggle>();
			if (null != toggle)
				toggle.value = true;

			// The tab's position in tabs becomes the AchievementType; an object that is not in the
			// list leaves the selection unchanged.
			int index = tabs.IndexOf (go);
			if (index < 0)
				return;

			SelectedTab = (AchievementType)index;

			UpdateTitle ();
			
			Dictionary<string, AchievementModel> achievementList = null;
			
			if(SelectedTab == AchievementType.Daily)
				achievementList = User.Instance.AchievementDaily;
			else if(SelectedTab == AchievementType.Main)
				achievementList = User.Instance.Achievement;
			
			// Each Collected entry moves the id: a false entry moves it to the front, and on the
			// Daily tab a true entry moves it to the end, so for daily ids the last entry decides.
			// Main ids with any false entry end up at the front. Remove does nothing for an absent
			// id, so that id is still added.
			foreach (KeyValuePair<string, AchievementModel> data in achievementList)  {
				for(int i = 0; i < data.Value.Collected.Count; ++i)
				{
					if(!data.Value.Collected[i])
					{
                        IdBag[SelectedTab].Remove(data.Key);
                        IdBag[SelectedTab].Insert(0, data.Key);
					}
					else if(SelectedTab == AchievementType.Daily)
					{
                        IdBag[SelectedTab].Remove(data.Key);
                        IdBag[SelectedTab].Add(data.Key);
					}			
				}
			}

            SoundManager.Instance.PlaySound("tab_change.ogg", SoundType.E_EFFECT_TYPE);

			// UpdateList waits one frame, then sizes the scroll list from the selected tab's id
			// count.
			StartCoroutine (UpdateList ());
		}
		
		public void Refresh()
		{
            // Reselects the current tab to reorder ids and rebuild the list, then refreshes the
            // icons and the progress bar.
            OnClickTab(tabs[(int)SelectedTab]);
			
			CheckReward();
			UpdateHouseProgressBar();
		}
		
		void CheckReward()
		{
			if(IconCompleteDaily != null)
				IconCompleteDaily.SetActive(CheckComplete(User.Instance.AchievementDaily));

            if (IconCompleteAchievement != null)
				IconCompleteAchievement.SetActive(CheckComplete(User.Instance.Achievement));
		}
		
		void UpdateHouseProgressBar()
		{			
			if(HouseProgressBar != null)
				HouseProgressBar.value = (float)GetHouseProgress() / SettingData.GetSettingValueAsFloat("MyHouseExp", 40f);
		}
		
		bool CheckComplete(Dictionary<string, AchievementModel> achievement)
		{
			foreach (KeyValuePair<string, AchievementModel> achievementModel in achievement)
			{
                // Returns true as soon as any achievement has a false entry in Collected; an empty
                // dictionary gives false.
                if (achievementModel.Value.Collected.IndexOf(false) >= 0)
					return true;
			}

			return false;
		}

		public void UpdateTitle()
		{
			LabelTitle.text = L.Get("MyHouse");


			LabelCount.text = string.Empty;
		}

		public IEnumerator UpdateList()
		{
			yield return null;
            // SetSlot is called for each row index and defers filling the slot by another frame.
            ScrollList.Init(IdBag[SelectedTab].Count, SetSlot);
			yield return null;
		}

		public override void OnBackBtn ()
		{
			Close ();
		}

		public void Close()
		{
			UIManager.Instance.Close (this);

			Facility facility = null;
			// Takes the first facility whose DataId is the house id; if there is none, nothing
			// below runs.
			foreach (KeyValuePair<string, Facility> f in Melvator.Farm.Farm.Instance.Terrain.Facilities)
			{
				if (f.Value.DataId == Define.HouseId)
				{
					facility = f.Value;
					break;
				}
			}

			if (null == facility)
				return;

			var isActive = User.Instance.HasCollectibleAchievement();

			// With no collectible achievement left, the house indicator is destroyed.
			if(!isActive)
				if (null != facility.Indicator)
					Destroy (facility.Indicator.gameObject);
					
			int currentHouseLevel = User.Instance.GetHouseLevel();
			
			// The house level rose while the screen was open, so the facility is upgraded, a dust
			// effect plays at its position, and the indicator is shown if achievements are still
			// collectible.
			if( housePrevLevel < currentHouseLevel)
			{				
				Melvator.Farm.Farm.Instance.UpgradeFacility(facility.ObjectId);
				
				Vector3 position = Melvator.Farm.Coordinate.CalcStructPosition(facility.Col, facility.Row, 3, 3);
                Effect.Effect.Create("FacilityDust.prefab", position);

				if(isActive)
					facility.ShowAchievementIndicator();
			}
		}
		
		public void OpenGoogleAchievementUI()
		{
			// When not logged in, the achievements UI opens in the ConnectSocial callback.
			if(SocialPlugin.GetInstance(SocialType.GOOGLE).IsLoggedIn())
				UnityEngine.Social.ShowAchievementsUI();
			else
				SocialPlugin.GetInstance(SocialType.GOOGLE).ConnectSocial(this, delegate
              	{
					UnityEngine.Social.ShowAchievementsUI();
				});
		}

		private void SetSlot(ScrollListItem item, int index)
		{
			StartCoroutine (SetSlotCoroutine (item, index));
		}

		private IEnumerator SetSlotCoroutine(ScrollListItem item, int index)
		{
			yield return null;

			// Items that are not AchievementSlot are skipped.
			AchievementSlot slot = item as AchievementSlot;

			if (null == slot)
				yield break;

			slot.ParentUI = this;			
			slot.UpdateData ();
		}

        private int GetHouseProgress()
        {
			int myHouseExp = SettingData.GetSettingValueAsInteger("MyHouseExp", 40);
			int completed = 0;
			
			foreach (KeyValuePair<string, AchievementModel> achievementModel in User.Instance.Achievement)
			{
				var count = achievementModel.Value.Collected.Count;
                for (var i = 0; i < count; i++)
                {
                    if (achievementModel.Value.Collected[i])
                        completed++;
                }
			}

			// All true Collected entries across main achievements are counted, and the count
			// modulo MyHouseExp gives the progress within the current level.
			var progress = completed % myHouseExp;

			return progress;
        }
	}
}

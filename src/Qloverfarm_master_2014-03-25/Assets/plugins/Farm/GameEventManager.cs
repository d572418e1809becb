/*
 * Subscribes handlers to the static GameEvent events and turns them into UI effects, analytics
 * logs, Google Play achievement progress and farm switching. Item and currency handlers ignore
 * zero counts. The item handlers look up item data, then either show a drop effect or refresh the
 * storage gauge. They also add or remove storage-expansion indicators on house and storage
 * facilities. The currency handlers choose a drop effect and analytics call by data id.
 */
using UnityEngine;
using System.Linq;
using Melvator;
using Melvator.Social;

namespace Melvator.Farm
{
	/// <summary>
	/// Game event manager.
	/// 
	/// 이벤트와 관련된 processing을 하는 클래스
	/// </summary>
	public class GameEventManager : MonoBehaviour
	{
		private void Awake()
		{
			// The static events keep references to these handlers, so each += here needs its
			// matching -= in OnDestroy, or a destroyed manager would still be called.
			Melvator.GameEvent.GameEvent.Exp += OnExp;
			Melvator.GameEvent.GameEvent.Level += OnLevel;
			Melvator.GameEvent.GameEvent.ItemEarn += OnItemEarn;
			Melvator.GameEvent.GameEvent.ItemSpend += OnItemSpend;
			Melvator.GameEvent.GameEvent.CurrencyEarn += OnCurrencyEarn;
			Melvator.GameEvent.GameEvent.CurrencySpend += OnCurrencySpend;
			Melvator.GameEvent.GameEvent.AchievementIncrement += OnAchievementIncrement;
			Melvator.GameEvent.GameEvent.AchievementComplete += OnAchievementComplete;
			Melvator.GameEvent.GameEvent.FacilityAdded += OnFacilityAdded;
			Melvator.GameEvent.GameEvent.FacilityRemoved += OnFacilityRemoved;
			Melvator.GameEvent.GameEvent.SwitchFarm += OnSwitchFarm;
		}

		protected virtual void OnDestroy()
		{
			Melvator.GameEvent.GameEvent.Exp -= OnExp;
			Melvator.GameEvent.GameEvent.Level -= OnLevel;
			Melvator.GameEvent.GameEvent.ItemEarn -= OnItemEarn;
			Melvator.GameEvent.GameEvent.ItemSpend -= OnItemSpend;
			Melvator.GameEvent.GameEvent.CurrencyEarn -= OnCurrencyEarn;
			Melvator.GameEvent.GameEvent.CurrencySpend -= OnCurrencySpend;
			Melvator.GameEvent.GameEvent.AchievementIncrement -= OnAchievementIncrement;
			Melvator.GameEvent.GameEvent.AchievementComplete -= OnAchievementComplete;
			Melvator.GameEvent.GameEvent.FacilityAdded -= OnFacilityAdded;
			Melvator.GameEvent.GameEvent.FacilityRemoved -= OnFacilityRemoved;
			Melvator.GameEvent.GameEvent.SwitchFarm -= OnSwitchFarm;
		}

		private void OnExp(object sender, Melvator.GameEvent.ExpEventArgs e)
		{
			UI.Screen.DropItem.EarnExp(sender as GameObject, e.Exp);
		}

		private void OnLevel(object sender, Melvator.GameEvent.LevelEventArgs e)
		{
			// Only a positive LevelUp runs the menu check, level-up UI, happy-seconds hook and
			// retention log.
			if (e.LevelUp <= 0)
			{
				return;
			}

			UI.Screen.FarmUI.Instance.CheckMenu();
			UI.UIManager.Instance.Push<UI.Large.LevelUpUI>();
			Melvator.Helper.HappySecondsObject.Instance.OnLevelUp();
			Melvator.Analytics.Logger.Retention.Level();
		}

		private void OnItemEarn(object sender, Melvator.GameEvent.ItemEventArgs e)
		{
			if (e.Count == 0)
			{
				return;
			}

			Data.ItemData item;
			if (Data.ConstData.Instance.Item.TryGetValue(e.DataId, out item) == false)
			{
				return;
			}

			// Product items stop here, with no drop effect, gauge refresh or storage indicator.
			if(item.Type == Types.ItemType.Product)
			{
				return;
			}
			
			// With ShowDropItem off, only the storage gauge is refreshed for this item.
			if (e.ShowDropItem == true)
			{
				UI.Screen.DropItem.EarnItem(e.DataId, sender as GameObject, e.Count, item.Type, e.ShowGauge, e.ShowBonus);
			}
			else
			{
				UI.Screen.FarmUI.Instance.storageGauge.Refresh(e.DataId, e.ShowGauge);
			}

			// Earning the material adds an expand indicator to every house and storage facility.
			// The spend path later removes it where expansion is no longer possible.
			if (item.Type == Types.ItemType.StorageExpansionMaterial)
			{
				foreach (var pair in Farm.Instance.Terrain.Facilities)
				{
					if (pair.Value.DataId == Define.MelvatorHouseId ||
						pair.Value.DataId == Define.StorageId)
					{
						pair.Value.CreateExpandStorageIndicator();
					}
				}
			}
		}

		private void OnItemSpend(object sender, Melvator.GameEvent.ItemEventArgs e)
		{
			if (e.Count == 0)
			{
				return;
			}

			Data.ItemData item;
			if (Data.ConstData.Instance.Item.TryGetValue(e.DataId, out item) == false)
			{
				return;
			}

			if (item.Type == Types.ItemType.StorageExpansionMaterial)
			{
				var query = from pair in Farm.Instance.Terrain.Facilities.Select(pair => pair.Value)
							where pair.DataId == Define.MelvatorHouseId ||
							pair.DataId == Define.StorageId
							select pair;

				if (query == null || query.Count() == 0)
				{
					return;
				}

				foreach (var pair in query)
				{
					// Only an indicator of type ExpandStorageIndicator is removed, and only when
					// CheckExpandableStorage is false for that facility. The reference is cleared
					// so later code sees no indicator.
					var indicator = pair.Indicator as UI.Screen.ExpandStorageIndicator;
					if (indicator != null && !Util.CommonHelper.CheckExpandableStorage(pair.DataId))
					{
						Destroy(pair.Indicator.gameObject);
						pair.Indicator = null;
					}
				}
			}
		}

		private void OnCurrencyEarn(object sender, Melvator.GameEvent.CurrencyEventArgs e)
		{
			if (e.Count == 0)
			{
				return;
			}

			// Ids not listed here have no effect. The first two ids also log analytics. For the
			// second id and the 10700000 group, the drop effect depends on ShowDropItem; the other
			// ids always show theirs.
			switch (e.DataId)
			{
			case "10200000":
				UI.Screen.DropItem.EarnCash(sender as GameObject, e.Count);
				Analytics.Logger.Resource.EarnCash(e.Count);
				break;
			case "10100000":
				if (e.ShowDropItem == true)
				{
					UI.Screen.DropItem.EarnGameMoney(sender as GameObject, e.Count);
				}
				Analytics.Logger.Resource.EarnGameMoney(e.Count);
				break;
			case "10600000":
				UI.Screen.DropItem.EarnSlotTicket(e.DataId, sender as GameObject, e.Count);
				break;
			case "10700000":
			case "10700010":
			case "10700020":
			case "10700030":
				if (e.ShowDropItem == true)
				{
					UI.Screen.DropItem.EarnMelvatorPoint(e.DataId, sender as GameObject, e.Count);
				}
				break;
			case "10400000":
			case "10500000":
			case "10300000":
			case "10900000":
				UI.Screen.DropItem.EarnEtc(e.DataId, sender as GameObject, e.Count);
				break;
			}
		}

		private void OnCurrencySpend(object sender, Melvator.GameEvent.CurrencyEventArgs e)
		{
			if (e.Count == 0)
			{
				return;
			}
			
			// Only these two ids are logged when spending; other currencies are ignored.
			if (e.DataId == "10100000")
			{
				Analytics.Logger.Resource.SpendGameMoney(e.Count);
			}
			else if (e.DataId == "10200000")
			{
				Analytics.Logger.Resource.SpendCash(e.Count);
			}
		}

		private void OnAchievementIncrement(object sender, Melvator.GameEvent.AchievementIncrementEventArgs e)
		{
			// Only PRODUCTION_GLOBAL builds report achievement progress.
			if (Version.DeployTarget != Types.DeployTarget.PRODUCTION_GLOBAL)
			{
				return;
			}

			// 구글 로그인 됐으면 incremental 기록 갱신을 요청
			if (SocialPlugin.GetInstance(Types.SocialType.GOOGLE).IsLoggedIn())
			{
				if (!string.IsNullOrEmpty(e.Code))
				{
					GooglePlayGames.BasicApi.Achievement achievement = GooglePlayGames.PlayGamesPlatform.Instance.GetAchievement(e.Code);

					if (null != achievement)
					{
						// Sends only the gap between the event's total and the achievement's
						// current steps. For example, TotalCount 10 with CurrentSteps 7 increments
						// by 3, and CurrentSteps 10 or more sends nothing. The success result is
						// ignored.
						if (achievement.IsIncremental && e.TotalCount > 0 &&
							achievement.CurrentSteps < e.TotalCount)
						{
							GooglePlayGames.PlayGamesPlatform.Instance.IncrementAchievement(
								e.Code, (int)(e.TotalCount - achievement.CurrentSteps), (bool success) => {});
						}
					}
				}
			}
		}

		private void OnAchievementComplete(object sender, Melvator.GameEvent.AchievementEventArgs e)
		{
			UI.Screen.AchievementCompleteUI.Show(e.DataId, e.Type);

			// Only the first facility whose DataId equals HouseId shows the indicator, because the
			// loop stops there.
			foreach (var pair in Farm.Instance.Terrain.Facilities)
			{
				if (pair.Value.DataId.Equals(Define.HouseId))
				{
					pair.Value.ShowAchievementIndicator();
					break;
				}
			}
		}

		//-------------------
		// CityBuilding
		//-------------------

		private void OnFacilityAdded(object sender, Melvator.GameEvent.FacilityEventArgs e)
		{
		}

		/// <summary>
		/// Like OnFacilityAdded, this handler is subscribed but its body is empty.
		/// </summary>
		private void OnFacilityRemoved(object sender, Melvator.GameEvent.FacilityEventArgs e)
		{
		}

		private void OnSwitchFarm(object sender, Melvator.GameEvent.CommonEventArgs e)
		{
			// Passes the sender and arguments to Farm unchanged.
			Farm.Instance.OnSwitchFarm(sender, e);
		}
	}
}

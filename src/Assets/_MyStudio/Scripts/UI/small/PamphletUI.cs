/*
 * Shows advertisements from User.Instance.Advertisements as a UIBook, two ads per page. Start
 * wires the page callbacks and initialises the book, then either loads ads through Refresh or
 * shows the cached ones. Both paths end in UpdateBook, which sizes the book and restarts
 * TimerUpdater. The timer counts down to the next refresh and calls Refresh itself at zero. The
 * page reached is kept in StaticObjects across openings and reset to the first page on every
 * refresh.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

using Melvator.Action;
using Melvator.Data;
using Melvator.GameAction.Login;
using Melvator.Response;
using Melvator.Tutorial;
using Melvator.UI.Large;
using Melvator.UI.Slot;
using Melvator.Util;
using Melvator.Farm;
using Melvator.Sound;
using Melvator.UI.small;

namespace Melvator.UI.Screen
{
	public class PamphletPage : UIBookPage
	{
		public GameObject ad;
		public PamphletSlot slot1;
		public PamphletSlot slot2;
	}

	public class PamphletUI : UIBase
	{
		public UIBook book;
		public UIButton CloseBtn;
		public GameObject PrevBtn;
		public GameObject NextBtn;
		public UILabel RefreshCostLabel;
		public UILabel LabelTimer;

		private int _pamphletRefreshTime = 0;
		private int pamphletRefreshTime
		{
			get
			{
				// Zero doubles as "not yet read", so a setting of zero is looked up again on every
				// access.
				if (_pamphletRefreshTime == 0)
				{
					_pamphletRefreshTime = SettingData.GetSettingValueAsInteger("PamphletRefreshTime", 300);
				}
				return _pamphletRefreshTime;
			}
		}

		private int _pamphletRefreshCost = 0;
		private int pamphletRefreshCost
		{
			get
			{
				if (_pamphletRefreshCost == 0)
				{
					_pamphletRefreshCost = SettingData.GetSettingValueAsInteger("PamphletRefreshCost", 2);
				}
				return _pamphletRefreshCost;
			}
		}

		private long remainTime
		{
			get
			{
				// The refresh interval minus the time since the last update, clamped at zero: an
				// interval of 300 with 120 elapsed leaves 180.
				return Math.Max(pamphletRefreshTime - (Timer.GetTimestamp() - User.Instance.AdvertisementUpdatedTime), 0);
			}
		}	

		private int lastPamphletPage
		{
			get { return StaticObjects.Instance.LastPamphletPage; }
			set { StaticObjects.Instance.LastPamphletPage = value; }
		}

		public override void OnBackBtn()
		{
			Close();
		}

		public void Close()
		{
			// Stopping the coroutines first keeps the timer from starting a refresh after the
			// screen closes.
			StopAllCoroutines();
			if (book != null)
			{
				// currentPage can be negative, so it is clamped before being saved.
				lastPamphletPage = Math.Max(0, book.currentPage);
			}
			UIManager.Instance.Close(this);
		}

		private static readonly string AdvertisementInstantRefreshTag = "advertisement_instant_refresh";
		private IEnumerator Start()
		{
			if (RefreshCostLabel != null)
			{
				RefreshCostLabel.text = pamphletRefreshCost.ToString();
			}
			SoundManager.Instance.PlaySound("se085_newspaper_open.ogg", SoundType.E_EFFECT_TYPE, null, 1f, false, false, true);

			book.SetOnPageChanged(OnPageChanged);
			book.Init("Pamphlet", 0, InitPage);

			// During this tutorial the book is set up, but no ads are loaded or shown.
			if (User.Instance.IsVisiting == false && Melvator.Tutorial.Tutorial.Instance.CheckRoadsideShopAdsTutorial() == true)
			{
				yield break;
			}
			// Integer division: a default count of 7 would give 3.
			int minimumAdvertiseCount = Define.DefaultAdvertiseCount / 2;
			if (User.Instance.Advertisements == null || User.Instance.Advertisements.Count < minimumAdvertiseCount || remainTime <= 0)
			{
				yield return StartCoroutine(Refresh());
			}
			else
			{
				if (User.Instance.Advertisements == null)
				{
					yield break;
				}
				UpdateBook();
			}
		}

		private void InitPage(UIBookPage item, int index)
		{
			// childIndex counts only slots that received an ad, and the ad index is the page times
			// 2 plus that count. Page 1 uses ads 2 and 3; with 3 ads its second slot is hidden.
			int childIndex = 0;
			for (int i = 0, n = item.transform.childCount; i < n; ++i)
			{
				Transform child = item.transform.GetChild(i);
				PamphletSlot slot = child.GetComponent<PamphletSlot>();

				if (slot == null)
				{
					continue;
				}

				int ad_index = index * 2 + childIndex;
				slot.gameObject.SetActive(ad_index < User.Instance.Advertisements.Count);
				if (ad_index < User.Instance.Advertisements.Count)
				{
					slot.Init(ad_index, User.Instance.Advertisements[ad_index]);
					childIndex++;
				}
			}
		}

		public void OnRefreshClick()
		{
			PamphletRefreshUI ui = UIManager.Instance.Open<PamphletRefreshUI>();
			if (ui != null)
			{
				ui.SetPamphletUI(this);
			}
		}


		private IEnumerator Refresh(bool isInstantRefresh = false)
		{
			if (null != CloseBtn)
			{
				// The close button is disabled for the duration of the request and re-enabled
				// after it.
				CloseBtn.enabled = false;
			}
			// Reset so that the rebuilt book opens at its first page.
			lastPamphletPage = 0;

			UIManager.Instance.ShowIndicator();
			RefreshAdvertisement action = new RefreshAdvertisement(User.Instance.Context, isInstantRefresh);
			ActionHelper<ResponseRefreshAdvertisement> helper = new ActionHelper<ResponseRefreshAdvertisement>(action, false, false);
			yield return helper.StartCoroutine(
					response =>
					{
						UIManager.Instance.HideIndicator();
						// A null list is replaced with an empty one so later Count reads work, and
						// the new timestamp restarts the countdown.
						User.Instance.Advertisements = response.advertisements ?? new List<Struct.AdvertiseInfo>();
						User.Instance.AdvertisementUpdatedTime = Timer.GetTimestamp();
						UpdateBook();

						//Instant refresh
						if (isInstantRefresh == true)
						{
							// For an instant refresh, the cash the response reports as spent is
							// deducted locally, passed to EventSpendCurrency, and the status
							// display is refreshed.
							Melvator.Util.CashHelper.GetHelper().SpendCash(Melvator.Farm.User.Instance.Context, response.SpendCash, Melvator.Util.CashHelper.CashSpendType.AD_REFRESH);
							User.Instance.EventSpendCurrency(this, "10200000", response.SpendCash);
							FarmUI.Instance.userState.Refresh();
						}
						return true;
					},
					response =>
					{
						// On failure the countdown stops. Only NotEnoughCash is handled here: it
						// closes all UI, opens the cash shop tagged for this refresh and returns
						// true. Any other result returns false.
						StopCoroutine("TimerUpdater");
						UIManager.Instance.HideIndicator();
						if (response.Result == Types.ResultType.NotEnoughCash)
						{
							UIManager.Instance.CloseAll();
							CashShopUI.OpenCashShop(null, AdvertisementInstantRefreshTag);
							return true;
						}
						return false;
					}
				);
			if (null != CloseBtn)
			{
				CloseBtn.enabled = true;
			}
		}

		public void InstantRefresh()
		{
			StartCoroutine(Refresh(true));
		}

		private void UpdateBook()
		{
			ResetTimer();
			// The page count rounds up: 5 ads make 3 pages.
			book.UpdateData((User.Instance.Advertisements.Count + 1) / 2, lastPamphletPage);
		}

		private void OnPageChanged(int currentLeftPage, int currentRightPage)
		{
			if (PrevBtn != null)
			{
				PrevBtn.SetActive(currentLeftPage > 0);
			}
			if (NextBtn != null)
			{
				NextBtn.SetActive(currentRightPage < book.maxPage - 1);
			}
		}

		public void GoPrevPage()
		{
			if (book.CurrentLeftPage < 0 || book.CurrentLeftPage == book.maxPage - 1)
			{
				return;
			}
			GameObject currentPage = book.GetCurrentLeftPage();

			UIBookPage uipPage = currentPage.GetComponent<UIBookPage>();
			// AutoDrag turns the visible page; the guard above skips this when there is no page or
			// the page is the last one.
			uipPage.AutoDrag();

			SoundManager.Instance.PlaySound("se086_newspaper_turnover.ogg", SoundType.E_EFFECT_TYPE, null, 1f, false, false, true);
		}

		public void GoNextPage()
		{
			if (book.CurrentRightPage < 0 || book.CurrentRightPage == book.maxPage - 1)
			{
				return;
			}
			GameObject currentPage = book.GetCurrentRightPage();

			UIBookPage uipPage = currentPage.GetComponent<UIBookPage>();
			uipPage.AutoDrag();

			SoundManager.Instance.PlaySound("se086_newspaper_turnover.ogg", SoundType.E_EFFECT_TYPE, null, 1f, false, false, true);
		}

		private void ResetTimer()
		{
			// StopCoroutine by name only stops coroutines started by name, so TimerUpdater must
			// always be started with the string overload.
			StopCoroutine("TimerUpdater");
			StartCoroutine("TimerUpdater");
		}

		private IEnumerator TimerUpdater()
		{
			if (LabelTimer == null)
			{
				yield break;
			}
			while (true)
			{
				// Read once per tick so the label and the zero check use the same value.
				long remainTimeTemp = remainTime;
				if (LabelTimer != null)
				{
					LabelTimer.text = L.Format("Pamphlet.Timer", Timer.ToString(remainTimeTemp));
				}
				if (remainTimeTemp > 0)
				{
					yield return new WaitForSeconds(1f);
				}
				else
				{
					// Refresh's UpdateBook starts a fresh TimerUpdater, so this one ends here.
					StartCoroutine(Refresh());
					yield break;
				}
			}
		}
	}
}

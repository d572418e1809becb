/*
 * Drives the friends screen, a row of tabs whose toggle order, content children under `contents`
 * and entries in `lists` all line up with the FriendsUITab values. Start binds each tab's
 * ScrollList to its slot-filling callback. Init then updates the new-follower badge and selects
 * the tab that was asked for. SelectTab shows that tab's content and loads its data, either from
 * User.Instance or through an ActionHelper server request whose success callback drops the result
 * if another tab has been selected since. The paired tabs share CurrentList and rowCount with
 * InitSlotPairCoroutine, which places two users on each row.
 */
using UnityEngine;
using Facebook.Unity;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using Melvator.Data;
using Melvator.UI.small;
using Melvator.UI.Medium;
using Melvator.Helper;
using Melvator.Farm;
using Melvator.Types;
using Melvator.Action;
using Melvator.Log;
using Melvator.UI.Slot;
using Melvator.UI.Screen;
using Melvator.Util;
using Melvator.GameAction.Friend;
using Melvator.GameAction.HappySeconds;
using Melvator.Struct;
using Melvator.Social;
using Melvator.Sound;
using Melvator.Tutorial;

namespace Melvator.UI.Large
{
	public class FriendsUI : ReusableUI
	{
		public GameObject normalTitle;
		public GameObject unfollowModeTitle;
		public UILabel FollowerNum;
		public UILabel FollowNum;
		public UIGrid tabGrid;
		public GameObject contents;
		public UILabel labelNewFollowerCount;

		public UILabel labelSearch;			// 검색 입력창
		public UILabel LabelSearchCode;		// 내 검색 코드
		public UILabel labelHappySeconds;	// 오늘 받을 수 있는 횟수
		public UIButton btnHappySecondsBuy;	// 해피 세컨드 구매

		// 지인 초대 Tab
		public GameObject TabSocialInvite;
		public GameObject ContainerSocial;
		public UILabel LabelNoSocialList;
		public List<InviteRewardSlot> SocialInviteRewards;
		public UIGrid SocialInviteRewardGrid;
		public UILabel LabelSocialInviteRewardTitle;
		public UILabel LabelSocialInviteRewardDesc;
		public UISprite SocialProgressBorder;
		public UISprite SocialProgressbar;
		public UIInput SocialInputKeyword;

		public GameObject SocialTabConnectedContainer;
		public GameObject SocialTabDisconnectedContainer;
		private Color labelColor;

		/// <summary>
		/// Starts as None so that Init picks startTab; SelectTab switches content only when the
		/// requested tab differs from this value, but it reloads the tab's data either way.
		/// </summary>
		private FriendsUITab currentTab;
		/// <summary>
		/// Row count of the paired list, ceil(users / 2) plus one extra row on Recommend for the
		/// "more" button; InitSlotPairCoroutine compares against it to find that last row.
		/// </summary>
		private int rowCount;
		/// <summary>
		/// Content child of the selected tab; ShowPairList and the loaders look up its "Default"
		/// child, which is the empty-state view.
		/// </summary>
		private GameObject currentContent;
		/// <summary>
		/// Filled only with toggles that are active when Start runs, and a toggle's position here
		/// is cast straight to FriendsUITab, so the grid order must match the enum.
		/// </summary>
		private List<UIToggle> tabs;
		/// <summary>
		/// Includes inactive lists and is indexed by the FriendsUITab value.
		/// </summary>
		private List<ScrollList> lists;
		/// <summary>
		/// Filtered view of SocialFriends.Instance.friends that the invite list shows;
		/// InitSocialSlot indexes into it by row.
		/// </summary>
		private List<Social.SocialFriends.Friend> socialFriends;
		/// <summary>
		/// False until the first Init finishes; until then SelectTab only records startTab, and
		/// OnEnable and OnBackBtn do nothing.
		/// </summary>
		private bool isAllocComplete;
		/// <summary>
		/// True while Init runs, so that TapAllHide hides the tabs only after Init has re-enabled
		/// the invite tab and repositioned the grid.
		/// </summary>
		private bool InitLock;
		private FriendsUITab startTab;
		/// <summary>
		/// Null until the social SDK's friend list arrives, so the SDK fetch happens only once per
		/// screen instance.
		/// </summary>
		private List<string> friendUids;
		private bool loadFriendFinished;

		/// <summary>
		/// Static, so it is shared across instances; the Follower tab clears it when opened without
		/// a new-follower badge.
		/// </summary>
		public static List<UserPartInfo> NewUserFollowerList = new List<UserPartInfo>();
		/// <summary>
		/// Source list for InitSlotPairCoroutine; Follow and Unfollow also look up their target in
		/// it. ShowPairList replaces it only when given a non-empty list.
		/// </summary>
		public List<UserPartInfo> CurrentList { get; private set; }

		public List<UserPartInfo> HelpList { get; private set; }

		public List<UserPartInfo> RecommendList { get; private set; }

		public List<UserPartInfo> SearchList { get; private set; }

		public bool UnfollowMode { get; private set; }

		public void ShowUnfollowMode()
		{
			// Hiding runs as a coroutine because it must wait for InitLock; UnfollowMode is set
			// right away, so Init's title switch and the Follow sort both see it.
			StartCoroutine(TapAllHide());

			this.UnfollowMode = true;
			this.SelectTab(FriendsUITab.Follow);
		}

		IEnumerator TapAllHide()
		{
			while (InitLock)
			{
				yield return null;
			}

			int len = tabGrid.transform.childCount;
			for (int i = 0; i < len; i++)
			{
				Transform tab = tabGrid.transform.GetChild(i);

				if (tab != null)
					tab.gameObject.SetActive(false);
			}
			tabGrid.Reposition();
		}

		/// <summary>
		/// With no arguments every tab is shown; otherwise each child's name must parse as a
		/// FriendsUITab name, or Enum.Parse throws. For example, TabFilter(Follow, Search) leaves
		/// only the children named "Follow" and "Search" active.
		/// </summary>
		public void TabFilter(params FriendsUITab[] enableTabs)
		{
			if (enableTabs.Length > 0)
			{
				var list = new List<FriendsUITab>(enableTabs);
				for (int i = 0, count = tabGrid.transform.childCount; i < count; i++)
				{
					Transform tab = tabGrid.transform.GetChild(i);
					tab.gameObject.SetActive(list.Contains((FriendsUITab)System.Enum.Parse(typeof(FriendsUITab), tab.name)));
				}
			}
			else
			{
				for (int i = 0, count = tabGrid.transform.childCount; i < count; i++)
				{
					Transform tab = tabGrid.transform.GetChild(i);
					tab.gameObject.SetActive(true);
				}
			}
			tabGrid.Reposition();
		}

		private void OnEnable()
		{
			// On the first enable Start performs Init itself; later enables reset the tabs and
			// unfollow mode and run Init again, which reselects currentTab.
			if (isAllocComplete == false)
				return;

			TabFilter();
			UnfollowMode = false;

			StartCoroutine(this.Init());
		}

		public void Close()
		{
			UIManager.Instance.Close(this, string.Empty);
		}

		private IEnumerator Start()
		{
			// The false flag skips inactive toggles, so tab indexes count only the tabs that are
			// active at this point.
			this.tabs = new List<UIToggle>(this.tabGrid.GetComponentsInChildren<UIToggle>(false));
			this.lists = new List<ScrollList>(this.contents.GetComponentsInChildren<ScrollList>(true));
			this.labelColor = labelHappySeconds.color;

			// Every content child is switched on before its list's Init; SelectTab later leaves
			// only the selected one active.
			for (int i = 0, len = this.contents.transform.childCount; i < len; i++)
			{
				Transform content = this.contents.transform.GetChild(i);
				content.gameObject.SetActive(true);
			}

			// Help uses one user per row, the invite list one friend per row, and the other tabs
			// two users per row through InitSlotPair.
			this.lists[(int)FriendsUITab.Follow].Init(0, this.InitSlotPair, Vector3.zero);
			this.lists[(int)FriendsUITab.Follower].Init(0, this.InitSlotPair, Vector3.zero);
			this.lists[(int)FriendsUITab.Help].Init(0, this.InitHelpSlot, Vector3.zero);
			this.lists[(int)FriendsUITab.VisitedUser].Init(0, this.InitSlotPair, Vector3.zero);
			this.lists[(int)FriendsUITab.Recommend].Init(0, this.InitSlotPair, Vector3.zero);

			if (SystemOption.OpenInviteFeature == true)
			{
				this.lists[(int)FriendsUITab.SocialInvite].Init(0, this.InitSocialSlot, Vector3.zero);
			}

			this.lists[(int)FriendsUITab.Search].Init(0, this.InitSlotPair, Vector3.zero);
			
			this.currentTab = FriendsUITab.None;
			
			// Waits one frame after building the lists before Init runs.
			yield return null;
			
			StartCoroutine(Init());
		}
		
		private IEnumerator Init()
		{
			InitLock = true;

			// Yields once so a caller that starts TapAllHide right after this coroutine still sees
			// InitLock set.
			yield return null;

			normalTitle.SetActive(!this.UnfollowMode);
			unfollowModeTitle.SetActive(this.UnfollowMode);
			
			if (TabSocialInvite != null)
			{
				TabSocialInvite.SetActive(SystemOption.OpenInviteFeature);
			}
			tabGrid.Reposition();

			// NEW 확인 하트 연산
			int followersCount = PlayerPrefs.GetInt(string.Format("{0}.FollowersCount", User.Instance.UserId), 0);
			// The follower count seen last time is stored per user id; for example, a stored 12
			// and a current 15 give a badge of "3", and the store is then overwritten with 15, so
			// the badge appears once per increase.
			if (User.Instance.FollowerCount > followersCount)
			{
				labelNewFollowerCount.text = string.Format("{0}", User.Instance.FollowerCount - followersCount);
				labelNewFollowerCount.gameObject.SetActive(true);
			}
			else
			{
				// With no new followers, the farm screen's new-friend marker is also cleared.
				FarmUI.Instance.newFriend.SetActive(false);
				labelNewFollowerCount.gameObject.SetActive(false);
			}

			PlayerPrefs.SetInt(string.Format("{0}.FollowersCount", User.Instance.UserId), User.Instance.FollowerCount);
			PlayerPrefs.Save();

			Tutorial.Tutorial.Instance.CheckFollowTutorial();
			
			// Set before selecting so that SelectTab actually switches tabs instead of only
			// recording startTab.
			isAllocComplete = true;

			if (this.currentTab == FriendsUITab.None)
			{
				this.SelectTab(this.startTab);
			}
			else
			{
				this.SelectTab(this.currentTab);
			}

			this.InitLock = false;
		}

		public void ClearList()
		{
			// Walks every list from Follow to Search by enum value and sets it to zero rows;
			// OnSearchFriends calls it before showing results.
			for (int i = (int)FriendsUITab.Follow; i <= (int)FriendsUITab.Search; ++i)
			{
				this.lists[i].UpdateData(0);
			}
		}

		public void SelectTab(FriendsUITab tab)
		{
			// Before the first Init only the request is remembered, and Init applies it later.
			if (isAllocComplete == false)
			{
				this.startTab = tab;
				return;
			}

			if (tab != this.currentTab)
			{
				// Values past the toggle count, such as None, are ignored.
				if (tabs.Count <= (int)tab)
				{
					return;
				}

				this.currentTab = tab;

				tabs[(int)tab].value = true;

				for (int i = 0, len = this.contents.transform.childCount; i < len; i++)
				{
					Transform content = this.contents.transform.GetChild(i);

					// The content child at the tab's index is the only one left active.
					content.gameObject.SetActive(i == (int)tab);

					if (i == (int)tab)
					{
						this.currentContent = content.gameObject;
						Transform defaultView = currentContent.transform.Find("Default");
						if (null != defaultView)
						{
							// The empty-state view stays hidden until the tab's loader knows
							// whether it has data.
							defaultView.gameObject.SetActive(false);
						}
					}
				}
			}

			switch (this.currentTab)
			{
				case FriendsUITab.Follow:
					{
						this.UpdateFollowCount();
						this.ShowPairList(User.Instance.Follows);
						break;
					}
				case FriendsUITab.Follower:
					{
						FarmUI.Instance.newFriend.SetActive(false);
						this.FollowerNum.text = string.Format("{0}", L.Format("FriendsUITab.Follower", User.Instance.FollowerCount));
						this.ShowFollowerList();

						// 처음 연 경우가 아니면 데이터 지워줌
						if (NewUserFollowerList != null && !this.labelNewFollowerCount.gameObject.activeSelf)
						{
							// The badge label is still active only on the first opening after Init
							// counted new followers, so the list is kept then and cleared on later
							// openings.
							NewUserFollowerList.Clear();
						}

						// 한번만 카운트가 떠야되므로
						string key = string.Format("{0}:FollowerNewCount", User.Instance.UserId);
						// This key, with a colon separator, is separate from the FollowersCount
						// key that Init compares.
						PlayerPrefs.SetInt(key, 0);
						PlayerPrefs.Save();
						labelNewFollowerCount.gameObject.SetActive(false);

						break;
					}
				case FriendsUITab.Help:
					{
						this.LoadHelpList();
						break;
					}
				case FriendsUITab.VisitedUser:
					{
						this.LoadVisitedUserList();
						break;
					}
				case FriendsUITab.Recommend:
					{
						StartCoroutine(this.LoadRecommendList(false));
						break;
					}
				case FriendsUITab.SocialInvite:
					{
						this.LoadSocialInviteList();
						break;
					}
				case FriendsUITab.Search:
					{
						this.ShowSearch();
						break;
					}
			}
		}

		private void UpdateFollowCount()
		{
			if (currentTab != FriendsUITab.Follow)
			{
				return;
			}

			SettingData settingData;
			// Falls back to 10 when the SocialMaxFollowCount setting is missing. For example, 7
			// follows and a setting of 20 give the localized follow text followed by "/20".
			int maxFollowCount = 10;
			if (ConstData.Instance.Setting.TryGetValue("SocialMaxFollowCount", out settingData) == true)
			{
				maxFollowCount = int.Parse(settingData.Value);
			}
			this.FollowNum.text = string.Format("{0}/{1}",
				L.Format("FriendsUITab.Follow", User.Instance.Follows.Count), maxFollowCount);

			this.UpdateHappySecondsLabel();
		}

		// 해피세컨드 갱신
		public void UpdateHappySecondsLabel()
		{
			HappySecondsObject happySeconds = HappySecondsObject.Instance;
			// Visit counts are refreshed before they are read.
			happySeconds.UpdateVisitCount();

			if (this.labelHappySeconds != null)
			{
				if (happySeconds.VisitRemains > 0)
				{
					this.labelHappySeconds.text = L.Format("FriendsUI.HappySecondsCount", happySeconds.VisitRemains, happySeconds.VisitLimit);
					this.labelHappySeconds.color = this.labelColor;
				}
				else
				{
					// With no visits left, the zero is wrapped in an NGUI red color tag and the
					// whole text in the normal label color as a tag; the base color is set to
					// white so that the tags alone decide the colors.
					string text = L.Format("FriendsUI.HappySecondsCount", "[FF0000]0[-]", happySeconds.VisitLimit);
					string strColor = ColorUtility.ToHtmlStringRGB(this.labelColor);
					text = string.Format("[{0}]{1}[-]", strColor, text);

					this.labelHappySeconds.text = text;
					this.labelHappySeconds.color = Color.white;
				}

				// The label is hidden below the unlock level, which defaults to 5.
				int unlockLevel = SettingData.GetSettingValueAsInteger("HappySecondsUnlockLevel", 5);
				this.labelHappySeconds.gameObject.SetActive(unlockLevel <= User.Instance.Info.Level);
			}
			if (null != this.btnHappySecondsBuy)
			{
				// The buy button appears only when no visits remain.
				this.btnHappySecondsBuy.gameObject.SetActive(happySeconds.VisitRemains <= 0);
			}
		}

		public void OnToggleTab(GameObject go)
		{
			UIToggle tab = go.GetComponent<UIToggle>();

			if (null == tab)
				return;

			SoundManager.Instance.PlaySound("tab_change.ogg");

			// The toggle's position in tabs becomes the FriendsUITab value.
			int index = this.tabs.IndexOf(tab);
			this.SelectTab((FriendsUITab)index);
		}

		public void OnToggleTabToFollow()
		{
			SelectTab(FriendsUITab.Follow);
		}

		public void OnToggleTabToRecommend()
		{
			this.SelectTab(FriendsUITab.Recommend);
		}

		public void OnToggleTabToSearch()
		{
			this.SelectTab(FriendsUITab.Search);
		}

		public void OnClickMoreView()
		{
			switch(this.currentTab)
			{
				case FriendsUITab.Recommend:
				{
					// Clears the cached list so that a refresh request is made; the request also
					// sends the stored ids of users recommended before.
					this.RecommendList.Clear();
					StartCoroutine(this.LoadRecommendList(true));
					break;
				}
			}
		}

		public IEnumerator Follow(string userId, EventDelegate onSuccess)
		{
			SettingData settingData;
			int maxFollowCount = 10;
			if (ConstData.Instance.Setting.TryGetValue("SocialMaxFollowCount", out settingData) == true)
			{
				maxFollowCount = int.Parse(settingData.Value);
			}

			// The limit is checked on the client before any request is sent; the alert's callback
			// switches to the Follow tab.
			if (User.Instance.Follows.Count >= maxFollowCount)
			{
				AlertUI ui = UIManager.Instance.Open<AlertUI>();
				if (ui != null)
				{
					ui.Show(L.Get("FollowMaxError"), new EventDelegate(OnToggleTabToFollow));
				}
				yield break;
			}

			ActionHelper<Response.ResponseFollowChange> loader = new ActionHelper<Response.ResponseFollowChange>(new FriendFollowAction(User.Instance.Context, userId) { GameObject = this.gameObject });

			yield return loader.StartCoroutine(delegate(Response.ResponseFollowChange response)
			{
				User user = User.Instance;
				string friendUserId = response.UpdateFriendUserId;
				// On success the new id is added once, and the server's UserPartInfo for it is
				// cached when one was returned.
				if (!string.IsNullOrEmpty(friendUserId))
				{
					if (user.Follows == null)
					{
						user.Follows = new List<string>();
					}
					
					if (!user.Follows.Contains(friendUserId))
					{
						user.Follows.Add(friendUserId);
					}
					
					if (response.UpdateUserPartInfo != null)
					{
						user.UserInfo[friendUserId] = response.UpdateUserPartInfo;
					}
				}
				
				// The target's entry from CurrentList is then written into UserInfo, before the
				// count label and the caller's callback.
				UserPartInfo userInfo = CurrentList.Find(x => x.UserId == userId);
				if (userInfo != null)
				{
					User.Instance.UserInfo[userInfo.UserId] = userInfo;
				}
				
				UpdateFollowCount();
								
				if (onSuccess != null)
				{
					onSuccess.Execute();
				}
				
				return true;
			}, 
			delegate(Response.ResponseFollowChange response)
			{
				// Only FollowCountMax is handled here, with the same alert as the local check; any
				// other failure returns false.
				if (response.Result == ResultType.FollowCountMax)
				{
					AlertUI ui = UIManager.Instance.Open<AlertUI>();
					if (ui != null)
					{
						ui.Show(L.Get("FollowMaxError"), new EventDelegate(OnToggleTabToFollow));
					}
					return true;
				}
				return false;
			}, false);
		}

		/// <summary>
		/// 언팔로우를 요청합니다.
		/// </summary>
		/// <param name="uid">대상의 UID</param>
		/// <returns></returns>
		public IEnumerator Unfollow(string uid, EventDelegate onSuccess)
		{
			// 아직 CLEAR 하지 않은(해피세컨드를 건넨) 유저인지 확인
			bool didHappySeconds = false;
			// A user who still appears in an uncleared happy seconds entry cannot be unfollowed,
			// and the request is never sent.
			foreach (KeyValuePair<long, HappySecondsInfo> happySecond in User.Instance.HappySeconds)
			{
				if (happySecond.Value.FriendUserId == uid)
				{
					didHappySeconds = true;
					break;
				}
			}

			if (didHappySeconds)
			{
				// 해피세컨드 클리어 하지 않으면 언팔로우 불가 팝업 노출
				CommonUI.Show(string.Empty, L.Get("Error.UnfollowHappySeconds"));
				// Waits a frame after the popup, then still runs onSuccess so that the caller's
				// callback fires on this path too.
				yield return null;

				if (onSuccess != null)
				{
					onSuccess.Execute();
				}

				yield break;
			}

			ActionHelper<Response.ResponseFollowChange> helper = new ActionHelper<Response.ResponseFollowChange>(new FriendUnfollowAction(User.Instance.Context, uid) { GameObject = this.gameObject });
			
			yield return helper.StartCoroutine(delegate(Response.ResponseFollowChange response)
			{
				User user = User.Instance;
				string friendUserId = response.UpdateFriendUserId;
				if (!string.IsNullOrEmpty(friendUserId) && user.Follows != null && user.Follows.Contains(friendUserId))
				{
					user.Follows.Remove(friendUserId);
				}
				
				// When the target isn't in CurrentList, the handler returns false and skips the
				// count update and the callback.
				UserPartInfo userInfo = CurrentList.Find(x => x.UserId == uid);
				if (userInfo == null)
				{
					return false;
				}
				
				UpdateFollowCount();
				
				if (onSuccess != null)
				{
					onSuccess.Execute();
				}
				
				return true;
			}, 
			delegate(Response.ResponseFollowChange response)
			{
				if (response.Result == ResultType.NotClearedHappySeconds)
				{
					// 해피세컨드 클리어 하지 않으면 언팔로우 불가 팝업 노출
					CommonUI.Show(string.Empty, L.Get("Error.UnfollowHappySeconds"));
				}
				else
				{
					// Other failures show the result type's name; onSuccess also runs on every
					// failure.
					CommonUI.Show("Error", response.Result.ToString());
				}

				if (onSuccess != null)
				{
					onSuccess.Execute();
				}

				return false;
			}, false);
		}

		private void ShowFollowerList()
		{
			Dictionary<string, UserPartInfo> userInfo = User.Instance.UserInfo;
			List<UserPartInfo> list = new List<UserPartInfo>();

			// Followers with no cached UserPartInfo are skipped.
			for (int i = 0, len = User.Instance.Followers.Count; i < len; i++)
			{
				if (userInfo.ContainsKey(User.Instance.Followers[i]))
					list.Add(userInfo[User.Instance.Followers[i]]);
			}

			list.Sort((x, y) =>
			{
				// Sorted newest login first.
				return y.LastLoginTime.CompareTo(x.LastLoginTime);
			});

			this.ShowPairList(list, false);
		}

		public void ShowPairList(List<string> list)
		{
			Dictionary<string, UserPartInfo> userInfo = User.Instance.UserInfo;

			// A null id list or a null UserInfo leaves the current display unchanged.
			if (null == list || null == userInfo)
				return;

			List<UserPartInfo> pairList = new List<UserPartInfo>();
			for (int i = 0, len = list.Count; i < len; i++)
			{
				if (userInfo.ContainsKey(list[i]))
					pairList.Add(userInfo[list[i]]);
			}

			// The normal view sorts by social score; unfollow mode sorts by ascending login time,
			// so the users who logged in longest ago come first.
			if (!UnfollowMode)
			{
				pairList.Sort(SortBySocialScore);
			}
			else
			{
				pairList.Sort(SortByLoginTime);
			}

			this.ShowPairList(pairList, false);
		}

		/// <summary>
		/// 유저들을 보여준다.
		/// </summary>
		/// <param name="list">유저 리스트</param>
		/// <param name="isSearched">검색으로 리턴된 정보인지 여부</param>
		public void ShowPairList(List<UserPartInfo> list, bool isSearched = false)
		{
			// An empty list shows the Default view, sets the list to zero rows and leaves
			// CurrentList as it was.
			bool hasList = list != null && list.Count > 0;

			Transform defaultView = currentContent.transform.Find("Default");
			if (null != defaultView)
			{
				defaultView.gameObject.SetActive(0 == (hasList ? 1 : 0));
				// Search results with no matches replace the Default label with the no-result
				// text.
				if (isSearched && !hasList)
				{
					UILabel noSearchResult = defaultView.GetComponentInChildren<UILabel>();
					if (noSearchResult != null)
					{
						noSearchResult.text = L.Get("NoSearchResult");
					}
				}
			}

			if (!hasList)
			{
				this.lists[(int)this.currentTab].UpdateData(0);
				return;
			}

			this.CurrentList = list;
			// Two users per row, so 5 users give 3 rows; Recommend adds one more row for the
			// "more" button, giving 4.
			this.rowCount = (int)Mathf.Ceil((float)list.Count / 2.0f);

			if (this.currentTab == FriendsUITab.Recommend)
			{
				++this.rowCount;
			}

			this.lists[(int)this.currentTab].UpdateData(this.rowCount);

		}

		private void InitSlotPair(ScrollListItem item, int index)
		{
			// Filled through a coroutine so that the slot can be blanked for a frame before its
			// cells are set.
			StartCoroutine(InitSlotPairCoroutine(item, index));
		}

		private IEnumerator InitSlotPairCoroutine(ScrollListItem item, int index)
		{
			FriendsSlotPair slot = item as FriendsSlotPair;
			if (item == null || slot == null)
			{
				Log.Logger.Instance.LogWarningFormat("InitSlotPairCoroutine", "item == null || slot == null index: {0}", index);
				yield break;
			}
			
			List<UserPartInfo> list = this.CurrentList;
			if (null == list)
			{
				slot.gameObject.SetActive(false);
				Log.Logger.Instance.LogWarningFormat("InitSlotPairCoroutine", "list == null index: {0}", index);
				yield break;
			}
			
			// Every cell starts hidden, so rows that are reused don't keep old users.
			slot.Left.gameObject.SetActive(false);
			slot.Right.gameObject.SetActive(false);
			slot.BtnMore.gameObject.SetActive(false);

			if (slot.LeftFacebook != null)
				slot.LeftFacebook.SetActive(false);
			
			yield return null;
			
			// The last Recommend row holds only the "more" button.
			if (this.currentTab == FriendsUITab.Recommend
				&& this.rowCount - 1 == index)
			{
				slot.BtnMore.gameObject.SetActive(true);
				yield break;
			}

			int indexOffset = 0;
			// Without a Facebook login on a non-guest account, Recommend rows whose slot has a
			// LeftFacebook cell shift back by one. Row 0 then shows the Facebook prompt on the
			// left and user 0 on the right, and row 1 shows users 1 and 2.
			bool facebookLogin = SocialPlugin.GetInstance(SocialType.FACEBOOK).IsLoggedIn() == true && User.Instance.SocialInfo.SocialType != SocialType.GUEST;
			if (this.currentTab == FriendsUITab.Recommend
				&& facebookLogin == false
				&& slot.LeftFacebook != null)
			{
				indexOffset = -1;
				if (index == 0)
				{
					slot.LeftFacebook.SetActive(true);
				}
			}

			int leftIndex = index * 2 + indexOffset;
			// A negative index, an index past the end or a null padding entry leaves the cell
			// hidden.
			bool left = (leftIndex >= 0 && list.Count > leftIndex && null != list[leftIndex]);			
			slot.Left.gameObject.SetActive(left);
			if (left)
			{
				slot.Left.Init(this, list[leftIndex], this.currentTab);
			}

			int rightIndex = leftIndex + 1;
			bool right = (rightIndex >= 0 && list.Count > rightIndex && null != list[rightIndex]);
			slot.Right.gameObject.SetActive(right);
			if (right)
			{
				slot.Right.Init(this, list[rightIndex], this.currentTab);
			}
		}

		private void InitSocialSlot(ScrollListItem item, int index)
		{
			FriendsFacebookSlot slot = item as FriendsFacebookSlot;
			// One invite row per entry in the filtered socialFriends list.
			Social.SocialFriends.Friend data = this.socialFriends[index];

			slot.Init(this, data);
		}

		private int SortBySocialScore(UserPartInfo x, UserPartInfo y)
		{
			// If either user is a farm NPC, ordering falls back to login time.
			if (ConstData.Instance.FarmNpc.ContainsKey(x.UserId) || ConstData.Instance.FarmNpc.ContainsKey(y.UserId))
			{
				return SortByLoginTime(x, y);
			}

			SocialScore xScore = null, yScore = null;

			if (string.IsNullOrEmpty(x.UserId) == false)
			{
				User.Instance.SocialScores.TryGetValue(x.UserId, out xScore);
			}

			if (string.IsNullOrEmpty(y.UserId) == false)
			{
				User.Instance.SocialScores.TryGetValue(y.UserId, out yScore);
			}

			// A user with no score entry counts as 0. The higher score sorts first, so x at 30 and
			// y at 10 give -1; equal scores fall back to ascending login time.
			int xScoreValue = xScore != null ? xScore.Score : 0;
			int yScoreValue = yScore != null ? yScore.Score : 0;

			if (xScoreValue == yScoreValue)
			{
				return SortByLoginTime(x, y);
			}

			if (xScoreValue > yScoreValue)
			{
				return -1;
			}

			return 1;
		}

		private int SortByLoginTime(UserPartInfo x, UserPartInfo y)
		{
			// Ascending, so the earliest login sorts first.
			return x.LastLoginTime.CompareTo(y.LastLoginTime);
		}

		#region Record
		private void ShowRecordList()
		{
		}

		private void InitRecordSlot(ScrollListItem item, int index)
		{
		}
		#endregion

		#region Help

		private void LoadHelpList()
		{
			// 친구 목록 UI는 닫히는 시점에 RemoveMaintan 활성화를 해주기 때문에 여기서는 UI_MAINTAIN을 켜지 않습니다.
			Transform defaultView = currentContent.transform.Find("Default");
			// The indicator is hidden in both callbacks.
			UIManager.Instance.ShowIndicator();

			FriendFetchHelpRequestAction action = new FriendFetchHelpRequestAction(User.Instance.Context) { GameObject = this.gameObject };

			ActionHelper<Response.ResponseHelpUserPartInfoList> helper = new ActionHelper<Response.ResponseHelpUserPartInfoList>(action);

			helper.StartCoroutine(delegate(Response.ResponseHelpUserPartInfoList response)
			{
				UIManager.Instance.HideIndicator();

				// The result is discarded if the user left the Help tab while the request ran.
				if (this.currentTab != FriendsUITab.Help)
				{
					return true;
				}

				List<UserPartInfo> followList = response.FollowList;
				// A null list is treated as empty.
				if (followList == null)
				{
					followList = new List<UserPartInfo>();
				}
				
				followList.Sort(SortBySocialScore);
				
				this.HelpList = new List<UserPartInfo>();
				this.HelpList.AddRange(followList);

				if (User.Instance.FriendNeedHelpRequest == null)
				{
					User.Instance.FriendNeedHelpRequest = new Dictionary<string, bool>();
				}
				else
				{
					// FriendNeedHelpRequest is first pruned to ids that are still followed or
					// following, then every user in the help list is marked true.
					Dictionary<string, bool> requestList = new Dictionary<string, bool>(User.Instance.FriendNeedHelpRequest);
					User.Instance.FriendNeedHelpRequest = requestList.Where((x) => 
					{ 
						return User.Instance.Follows.Contains(x.Key) || User.Instance.Followers.Contains(x.Key);
					})
					.ToDictionary(item => item.Key, item => item.Value);
				}

				foreach (var item in this.HelpList)
				{
					User.Instance.FriendNeedHelpRequest[item.UserId] = true;
				}

				// One row per user, unlike the paired tabs.
				this.lists[(int)FriendsUITab.Help].UpdateData(this.HelpList.Count);

				if (null != defaultView)
				{
					defaultView.gameObject.SetActive(this.HelpList.Count == 0);
				}

				return true;
			},
			delegate(Response.ResponseHelpUserPartInfoList response)
			{
				// On failure HelpList is reset to empty before the error popup.
				this.HelpList = new List<UserPartInfo>();

				UIManager.Instance.HideIndicator();
				CommonUI.Show("Error", response.Result.ToString());

				return false;
			});
		}

		private void InitHelpSlot(ScrollListItem item, int index)
		{
			FriendsHelpSlot slot = item as FriendsHelpSlot;

			// Reads by row index from HelpList; FollowingBanner marks users the player follows.
			UserPartInfo userPartInfo = this.HelpList[index];
			Util.Profile.SetProfile(this, slot.ProfileObject, userPartInfo.ProfileUrl, userPartInfo.UserId, userPartInfo.IsProvideUserInfo);
			slot.LabelLevel.text = this.HelpList[index].Level.ToString();
			slot.LabelName.text = this.HelpList[index].Name;
			slot.TargetUid = this.HelpList[index].UserId;

			if (null != slot.FollowingBanner)
			{
				slot.FollowingBanner.SetActive(User.Instance.Follows.Contains(this.HelpList[index].UserId));
			}
		}

		#endregion // Help

		#region Visited User
		/// <summary>
		/// 내가 방문했던 친구 리스트를 가져온다.
		/// </summary>
		private void LoadVisitedUserList()
		{
			// 친구 목록 UI는 닫히는 시점에 RemoveMaintan 활성화를 해주기 때문에 여기서는 UI_MAINTAIN을 켜지 않습니다.
			Transform defaultView = currentContent.transform.Find("Default");
			UIManager.Instance.ShowIndicator();

			FriendFetchVisitedUserAction action = new FriendFetchVisitedUserAction(User.Instance.Context) { GameObject = this.gameObject };

			ActionHelper<Response.ResponseVisitedUserList> helper = new ActionHelper<Response.ResponseVisitedUserList>(action);
			helper.StartCoroutine(delegate(Response.ResponseVisitedUserList response)
			{
				UIManager.Instance.HideIndicator();

				// The result is discarded if the user has left this tab.
				if (this.currentTab != FriendsUITab.VisitedUser)
				{
					return true;
				}

				// Null lists from the server are treated as empty.
				if (response.HappySecondsList == null)
				{
					response.HappySecondsList = new List<UserPartInfo>();
				}
				
				if (response.HelpList == null)
				{
					response.HelpList = new List<UserPartInfo>();
				}
				
				List<UserPartInfo> pairList = new List<UserPartInfo>();

				// The two lists are interleaved, happy seconds users at even positions and help
				// users at odd ones, padded with nulls. For example, 3 happy seconds users and 1
				// help user give [H0, P0, H1, null, H2, null]: three rows, with happy seconds in
				// the left column and help in the right.
				for (int i = 0, len = Mathf.Max(response.HappySecondsList.Count, response.HelpList.Count); i < len; ++i)
				{
					if (response.HappySecondsList.Count > i)
					{
						pairList.Add(response.HappySecondsList[i]);
					}
					else
					{
						pairList.Add(null);
					}

					if (response.HelpList.Count > i)
					{
						pairList.Add(response.HelpList[i]);
					}
					else
					{
						pairList.Add(null);
					}
				}

				this.lists[(int)FriendsUITab.VisitedUser].UpdateData(pairList.Count);

				if (null != defaultView)
				{
					defaultView.gameObject.SetActive(pairList.Count == 0);
				}

				// Sets CurrentList and the paired row count; null entries become hidden cells in
				// InitSlotPairCoroutine.
				this.ShowPairList(pairList, false);
				
				return true;
			},
			delegate(Response.ResponseVisitedUserList response)
			{
				UIManager.Instance.HideIndicator();
				CommonUI.Show("Error", response.Result.ToString());

				return false;
			});

		}
		#endregion

		#region Recommend
		private IEnumerator LoadRecommendList(bool isRefresh)
		{
			// Without a refresh the cached list is reused once users followed since are removed;
			// an empty or missing cache turns this into a refresh.
			if (isRefresh == false)
			{
				if (this.RecommendList != null && this.RecommendList.Count > 0)
				{
					for (int i = this.RecommendList.Count - 1; i >= 0; --i)
					{
						if (User.Instance.Follows.Contains(this.RecommendList[i].UserId))
						{
							this.RecommendList.RemoveAt(i);
						}
					}

					if (this.RecommendList.Count > 0)
					{
						this.ShowPairList(this.RecommendList, false);
						yield break;
					}
					else
					{
						isRefresh = true;
					}
				}
				else
				{
					isRefresh = true;
				}
			}

			// 친구 목록 UI는 닫히는 시점에 RemoveMaintan 활성화를 해주기 때문에 여기서는 UI_MAINTAIN을 켜지 않습니다.
			UIManager.Instance.ShowIndicator();

			// The SDK friend ids are fetched only the first time, and this coroutine polls each
			// frame until the callback sets loadFriendFinished.
			if (this.friendUids == null)
			{
				this.LoadSdkFriendList();

				while (this.loadFriendFinished == false)
				{
					yield return null;
				}
			}

			// If the user has left the tab by now, the request is dropped.
			if (this.currentTab != FriendsUITab.Recommend)
			{
				UIManager.Instance.HideIndicator();
				yield break;
			}
			
			if (this.RecommendList != null)
			{
				this.RecommendList.Clear();
			}

			// isRefresh is true by this point on every path, so the ids stored in PlayerPrefs are
			// read and sent.
			string[] recommendedList = GetRecommendedList(isRefresh);

			ActionHelper<Response.ResponseUserPartInfoList> helper = new ActionHelper<Response.ResponseUserPartInfoList>(
				new FriendRecommendAction(User.Instance.Context, User.Instance.SocialInfo.SocialType, this.friendUids, recommendedList) { GameObject = this.gameObject });
			
			yield return helper.StartCoroutine(delegate(Response.ResponseUserPartInfoList response)
			{
				this.RecommendList = response.InfoList;
				// Sorted by social score, then the player's own id is removed by a backward loop
				// so that removals don't skip entries.
				this.RecommendList.Sort(this.SortBySocialScore);
				
				// Stores the new ids followed by the ones sent, comma-joined under a key per
				// social type; for example, new [a, b] and sent [c] are saved as "a,b,c".
				SetRecommendedList(this.RecommendList, recommendedList);

				for (int i = this.RecommendList.Count - 1; i >= 0 ; --i)
                {
					if (User.Instance.UserId.Equals(this.RecommendList[i].UserId) == true)
                    {
						this.RecommendList.RemoveAt(i);
					}
				}

				if (this.currentTab == FriendsUITab.Recommend)
				{
					this.ShowPairList(this.RecommendList, false);
				}
				
				return true;
			},
			delegate(Response.ResponseUserPartInfoList response)
			{
				this.RecommendList = new List<UserPartInfo>();				

				return false;
			});

			// Runs after the request coroutine finishes, whether or not it succeeded.
			UIManager.Instance.HideIndicator();
		}

		private void SetRecommendedList(ICollection<UserPartInfo> recommendList, string[] recommendedList)
		{
			// Nothing is stored when the server returned no users, so the previous stored list
			// stays.
			if (recommendList == null || recommendList.Count == 0)
			{
				return;
			}

			List<string> userIdList = recommendList.Select(x => x.UserId).ToList();
			if (recommendedList != null)
			{
				userIdList.AddRange(recommendedList);
			}

			if (userIdList.Count == 0)
			{
				return;
			}

			string value = string.Join(",", userIdList.ToArray());
			PlayerPrefs.SetString("RecommendedList" + User.Instance.SocialInfo.SocialType.ToString(), value);
		}

		private string[] GetRecommendedList(bool isRefresh)
		{
			// Returns null when not refreshing or when nothing is stored for the current social
			// type.
			if (isRefresh == false)
			{
				return null;
			}
			
			string value = PlayerPrefs.GetString("RecommendedList" + User.Instance.SocialInfo.SocialType.ToString(), null);
			if (string.IsNullOrEmpty(value))
			{
				return null;
			}
			
			return value.Split(',');
		}

		private void LoadSdkFriendList()
		{
			// Reset before the request so that LoadRecommendList waits for this call's callback.
			this.loadFriendFinished = false;
			SocialPlugin.GetInstance(User.Instance.SocialInfo.SocialType)
			.GetFriendList(delegate(List<string> list)
			{
				this.friendUids = list;

				this.loadFriendFinished = true;
			});
		}
		#endregion

		#region Social
		private void LoadSocialInviteList()
		{
			if (socialFriends == null)
				socialFriends = new List<Social.SocialFriends.Friend>();

			// The shared friend list is emptied before every load.
			SocialFriends.Instance.Clear();

			// The daily invite maximum defaults to 30.
			LabelSocialInviteRewardDesc.text = L.Format("Invite.InviteDetail", SettingData.GetSettingValueAsInteger("InviteMaxCountInOneDay", 30));			
			bool isLogin = SocialPlugin.GetInstance(SocialType.FACEBOOK).IsLoggedIn() == true && User.Instance.SocialInfo.SocialType != SocialType.GUEST;

			// Logged out or on a guest account, the disconnected panel shows with an empty list
			// and no request is made.
			if (isLogin == false)
			{
				if (SocialTabConnectedContainer != null)
				{
					SocialTabConnectedContainer.SetActive(false);
				}

				if (SocialTabDisconnectedContainer != null)
				{
					SocialTabDisconnectedContainer.SetActive(true);
				}

				socialFriends.Clear();
				UpdateSocialInviteList();
			}
			else
			{
				if (SocialTabConnectedContainer != null)
				{
					SocialTabConnectedContainer.SetActive(true);
				}

				if (SocialTabDisconnectedContainer != null)
				{
					SocialTabDisconnectedContainer.SetActive(false);
				}

				ContainerSocial.SetActive(false);

				UIManager.Instance.ShowIndicator();

				// Facebook Graph API request for up to 5000 invitable friends; the list stays
				// hidden until the response arrives.
				FB.API("/me/invitable_friends?limit=5000", HttpMethod.GET, delegate(IGraphResult result)
				{
					UIManager.Instance.HideIndicator();

					ContainerSocial.SetActive(true);

					if (string.IsNullOrEmpty(result.RawResult) == false && result.ResultDictionary.ContainsKey("data"))
					{
						List<object> friends = (List<object>)result.ResultDictionary["data"];
					
						for (int i = 0; i < friends.Count; ++i)
						{
							IDictionary<string, object> friend = friends[i] as IDictionary<string, object>;

							// Missing name, id or picture.data.url fields become empty strings.
							string name = friend.ContainsKey("name") ? friend["name"].ToString() : string.Empty;
							string id = friend.ContainsKey("id") ? friend["id"].ToString() : string.Empty;
							IDictionary<string, object> pictureContainerRaw = friend.ContainsKey("picture") ? friend["picture"] as IDictionary<string, object> : null;
							IDictionary<string, object> pictureContainer = (pictureContainerRaw != null && pictureContainerRaw.ContainsKey("data") ? pictureContainerRaw["data"] as IDictionary<string, object> : null);
							string picture = (pictureContainer != null && pictureContainer.ContainsKey("url") ? pictureContainer["url"].ToString() : string.Empty);

							Social.SocialFriends.Friend newFriend = new Social.SocialFriends.Friend(
									name,
									id,
									picture,
									SocialType.FACEBOOK);

							SocialFriends.Instance.friends.Add(newFriend);
						}

						// Sorted before copying, so the filtered list starts as the full sorted
						// list.
						SortSocialFriend();

						socialFriends.Clear();

						for (int i = 0; i < Social.SocialFriends.Instance.friends.Count; ++i)
						{
							socialFriends.Add(Social.SocialFriends.Instance.friends[i]);
						}

						bool hasList = SocialFriends.Instance.friends.Count > 0;
						LabelNoSocialList.gameObject.SetActive(0 == (hasList ? 1 : 0));
						if (!hasList)
						{
							LabelNoSocialList.text = L.Get("NoFacebookFriend");
						}
					}
					else
					{
						// An empty response or one without "data" shows the error label.
						LabelNoSocialList.gameObject.SetActive(true);
						LabelNoSocialList.text = L.Get("ErrorFacebookFriend");
					}

					// The list is refreshed on both the success and the error path.
					UpdateSocialInviteList();
				});
			}
		}

		public void UpdateSocialInviteList()
		{
			SortSocialFriend();

			LabelSocialInviteRewardTitle.text = L.Format("Invite.InvitedCount", User.Instance.InvitedKakaoUser.Count);
			// Friends already invited sort after the others.
			this.lists[(int)FriendsUITab.SocialInvite].UpdateData(socialFriends.Count, false);

			StartCoroutine(this.SetInviteRewardInfo());

			int maxInviteCount = SettingData.GetSettingValueAsInteger("InviteMaxCount", 40);

			// Width per invite is the border width over the maximum invites (default 40),
			// truncated to an integer; a 400 px border gives 10 px per invite, so 7 invites draw
			// 70 px.
			int unitWidth = (int)((float)SocialProgressBorder.width / (float)maxInviteCount);
			SocialProgressbar.width = unitWidth * User.Instance.InvitedKakaoUser.Count;

			//프로그레스바 활성화비활성화
			if(User.Instance.InvitedKakaoUser.Count > 0)
                SocialProgressbar.gameObject.SetActive(true);
            else
                SocialProgressbar.gameObject.SetActive(false);
		}
		
		private IEnumerator SetInviteRewardInfo()
		{
			int count = 0;
			bool isFirst = true;
			// One slot per InviteReward entry in dictionary order, so SocialInviteRewards needs at
			// least that many slots. The first reward whose InviteCount is above the invited count
			// gets the true flag; with 5 invites and counts 3, 10 and 20, that is the second
			// reward.
			foreach (KeyValuePair<string, InviteRewardData> reward in ConstData.Instance.InviteReward)
			{
				SocialInviteRewards[count].gameObject.SetActive(true);
				
				if (isFirst && User.Instance.InvitedKakaoUser.Count < reward.Value.InviteCount)
				{
					this.SocialInviteRewards[count++].Init(reward.Key, true);
					isFirst = false;
				}
				else
				{
					this.SocialInviteRewards[count++].Init(reward.Key);
				}
			}
			
			// Slots with no reward entry are hidden.
			for (int i = count; i < this.SocialInviteRewards.Count; ++i)
			{
				this.SocialInviteRewards[i].gameObject.SetActive(false);
			}
			
			SocialInviteRewardGrid.Reposition();
			
			yield return null;
		}

		private void SortSocialFriend()
		{
			if (Social.SocialFriends.Instance.friends == null)
				return;

			// An empty invited dictionary is created when none exists, so the comparer can look
			// ids up.
			if (User.Instance.InvitedKakaoUser == null)
				User.Instance.InvitedKakaoUser = new Dictionary<string, long>();
			
			Dictionary<string, long> invited = User.Instance.InvitedKakaoUser;
			Social.SocialFriends.Instance.friends.Sort(delegate(Social.SocialFriends.Friend x, Social.SocialFriends.Friend y)
			{
				// Uninvited friends come first, then friends are ordered by nickname.
				if (invited.ContainsKey(x.userid) && !invited.ContainsKey(y.userid))
					return 1;
				
				if (!invited.ContainsKey(x.userid) && invited.ContainsKey(y.userid))
					return -1;
				
				return x.nickname.CompareTo(y.nickname);
			});
		}

		public void OnChangeKeyword()
		{
			string searchWord = SocialInputKeyword.value;
			// Newlines are stripped as the user types.
			SocialInputKeyword.value = searchWord.Replace("\n", string.Empty);
		}

		public void FindByKeyword()
		{
			string keyword = SocialInputKeyword.value.Replace("\n", string.Empty);

			// An empty keyword while the full list is already shown changes nothing.
			if (string.IsNullOrEmpty(keyword) && socialFriends != null && socialFriends.Count == SocialFriends.Instance.friends.Count)
			{
				return;
			}

			socialFriends.Clear();
			
			if (string.IsNullOrEmpty(keyword) == true)
			{
				for (int i = 0, count = SocialFriends.Instance.friends.Count; i < count; i++)
				{
					socialFriends.Add(SocialFriends.Instance.friends[i]);
				}
			}
			else
			{
				// Both the keyword and each nickname are lowercased, and the keyword becomes a
				// regex through StringHelper.GetInitialConsonantPattern.
				string pattern = StringHelper.GetInitialConsonantPattern(keyword.ToLower());
				for (int i = 0, count = SocialFriends.Instance.friends.Count; i < count; i++)
				{
					Social.SocialFriends.Friend friend = SocialFriends.Instance.friends[i];
					if (Regex.IsMatch(friend.nickname.ToLower(), pattern) == true)
					{
						socialFriends.Add(friend);
					}
				}
			}

			// Updates the list of the current tab, which is the invite tab when this runs from its
			// input.
			lists[(int)currentTab].UpdateData(socialFriends.Count);

			LabelNoSocialList.gameObject.SetActive(socialFriends.Count <= 0);
			if (socialFriends.Count <= 0)
			{
				LabelNoSocialList.text = L.Get("NoKakaoFriend.Search");
			}
		}
		#endregion

		#region Search
		private void ShowSearch()
		{
			// Shows the player's own search code and any results kept from the last search.
			LabelSearchCode.text = L.Format("Friend.Search.Code", User.Instance.SearchCode);
			this.ShowPairList(this.SearchList, false);
		}

		public void OnSearchFriends()
		{
			// Newlines are stripped and an empty keyword sends nothing.
			string keyword = labelSearch.text.Replace("\n", string.Empty);
			if (string.IsNullOrEmpty(keyword))
			{
				return;
			}

			UIManager.Instance.ShowIndicator();

			FriendSearchAction action = new FriendSearchAction(User.Instance.Context, keyword) { GameObject = this.gameObject };
			ActionHelper<Response.ResponseUserPartInfoList> helper = new ActionHelper<Response.ResponseUserPartInfoList>(action);

			helper.StartCoroutine(delegate(Response.ResponseUserPartInfoList response)
			{
				UIManager.Instance.HideIndicator();

				// Results that arrive after the user left the Search tab are ignored.
				if (this.currentTab != FriendsUITab.Search)
				{
					return true;
				}

				this.SearchList = response.InfoList;

				// Every list is zeroed first, then the results are shown with isSearched set so an
				// empty result shows the no-result text.
				this.ClearList();
				this.ShowPairList(this.SearchList, true);

				return true;
			}, 
			delegate(Response.ResponseUserPartInfoList response)
			{
				this.SearchList = new List<UserPartInfo>();

				UIManager.Instance.HideIndicator();
				CommonUI.Show("Error", response.Result.ToString());

				return false;
			});
		}
		#endregion // Search

		public void OnHappySecondsBuy()
		{
			// The purchase size in the title defaults to 5, and the price comes from how many
			// purchases were made today.
			int count = SettingData.GetSettingValueAsInteger("HappySecondsCashBuyCount", 5);
			
			CostUI costUI = UIManager.Instance.Open<CostUI>();
			if (costUI != null)
			{
				int cashCost = HappySecondsHelper.CountBuyCashPrice(User.Instance.HappySecondsBuyCountOnToday);
				costUI.Show(L.Format("Title.HappySecondsBuy", count), 
					            string.Empty, 
					            L.Get("Msg.HappySecondsBuy"),
					            L.Get("Btn.Buy"),
					            0, 
					            CurrencyType.Cash, 
					            cashCost);
				costUI.labelDesc.alignment = NGUIText.Alignment.Left;
				// BuyHappySecondsProcess runs through the CostUI callback.
				costUI.Callback = new EventDelegate(BuyHappySecondsProcess);
			}
		}
		
		/// <summary>
		/// 해피 세컨완료! 구매 처리
		/// </summary>
		private void BuyHappySecondsProcess()
		{
			User user = User.Instance;
			
			HappySecondsBuyAction action = new HappySecondsBuyAction(user.Context) { GameObject = this.gameObject };
			ActionHelper<Response.ResponseBase> helper = new ActionHelper<Response.ResponseBase>(action);
			
			helper.StartCoroutine(delegate(Response.ResponseBase response)
			{
				// HappySecondsObject 업데이트
				HappySecondsObject.Instance.OnBuyHappySeconds(user.HappySecondsBuyCountOnToday);

				// While visiting another farm, that farm's touch count, friend state, happy
				// seconds info and decorations are refreshed as well.
				if (user.IsVisiting == true)
				{
					HappySecondsObject.Instance.UpdateTouchCount(user.VisitingUserId);

					FarmUI.Instance.friendState.OnHappySecondsAdded(null, null);

					StaticObjects.Instance.HappySecondsObject.ResetHappySecondsInfo();

					HappySecondsRecommendIndicator.Instance.InitHappySecondsDecos();
				}

				// UI 업데이트
				this.UpdateHappySecondsLabel();

				return true;
			},
			null);
		}
		
		public void ConnectFacebook()
		{
			// Close is passed as the callback of the connect request.
			SocialPlugin.GetInstance(SocialType.FACEBOOK).ConnectSocial(this, Close);
		}

		public override void OnBackBtn()
		{
			// The back button does nothing until the first Init has finished.
			if (isAllocComplete == false)
				return;

			Close();
		}
	}
}

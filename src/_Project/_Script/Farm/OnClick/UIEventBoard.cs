/*
 * Drives the farm's event board. It shows or hides the event decoration and bounces when pressed.
 * On click it picks the running event that applies to the player, harvest before cowork, and opens
 * that event's screen. OnClick ignores clicks during friend visits and edit mode, shows a
 * throttled floating message when no event applies, and otherwise waits 0.1 seconds in a coroutine
 * before calling Open. Open plays the event story the first time the main phase is opened, tracked
 * by a PlayerPrefs flag. OpenUI then picks the screen for the event's state and clears that flag.
 * TryToShowEventBoardAll checks both event types, refreshes master data, turns the board on and
 * moves the camera to it once no UI is open.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using Holoville.HOTween;

using Melvator;
using Melvator.UnityUtils;
using Melvator.Data;
using Melvator.Sound;
using Melvator.Types;
using Melvator.UI;
using Melvator.UI.Screen;
using Melvator.UI.Large;
using Melvator.Response;
using Melvator.Struct;
using Melvator.Helper;
using Melvator.Network;
using EventType = Melvator.Types.EventType;

namespace Melvator.Farm
{
	public class UIEventBoard : MonoBehaviour
	{
		public GameObject EventObject = null;

		public GameObject CoverNoEvent = null;

		public bool enableFriend = false;

		public Animator Ani;

		private bool isClicked;
		private float floatingMessageTime;
		private string firstShownKey;
		/// <summary>
		/// Written by SetEventType on click and by TryToShowEventBoard. Open and OpenUI read it, so
		/// the last writer's value is used.
		/// </summary>
		private EventType eventType = EventType.None;

		public void Start ()
		{
			CoverNoEvent.SetActive(true);
			Ani = GetComponent<Animator>();
		}

		/// <summary>
		/// Does nothing when the animator's "event" bool already equals state, so the object and
		/// the bool only change together on a real transition.
		/// </summary>
		public void UpdateEventAni(bool state)
		{
			if (Ani.GetBool("event") == state) {
				return;
			}
			EventObject.SetActive(state);
			Ani.SetBool("event", state);
		}

		public void OnPress(bool state)
		{
			// The squash only runs while the board is not in its event state. Y scales to 0.8 over
			// 0.2 s, then bounces back to 1.0 over 0.6 s starting at 0.2 s.
			if (state && !Ani.GetBool("event")) {
				Vector3 s = transform.localScale;
				HOTween.To(transform, 0.2F, "localScale", new Vector3(s.x, 0.8F, s.z), false, EaseType.EaseOutCirc, 0);
				HOTween.To(transform, 0.6F, "localScale", new Vector3(s.x, 1.0F, s.z), false, EaseType.EaseOutBounce, 0.2F);
			}
		}

		public void SetCover(bool isEventOpen)
		{
			CoverNoEvent.SetActive(!isEventOpen);
		}

		/// <summary>
		/// 開催中のイベントの中から、対象となるイベントを選別する
		/// </summary>
		private void SetEventType()
		{
			// An event counts only when its info is not Inactive and the user's current entry has
			// the same event number. Harvest is tested first, so it wins when both qualify.
			if (User.Instance.HarvestInfo != null && User.Instance.HarvestInfo.State != EventState.Inactive &&
				User.Instance.CurrentHarvest != null && User.Instance.CurrentHarvest.EventNumber == User.Instance.HarvestInfo.Number)
			{
				eventType = EventType.Harvest;
			}
			else if (User.Instance.EventCoworkInfo != null && User.Instance.EventCoworkInfo.State != EventState.Inactive &&
				User.Instance.CurrentCowork != null && User.Instance.CurrentCowork.EventNumber == User.Instance.EventCoworkInfo.Number)
			{
				eventType = EventType.Cowork;
			}
			else
			{
				eventType = EventType.None;
			}
		}

		public void OnClick ()
		{
			if (User.Instance.IsVisiting || Farm.Instance.EditModeMgr.IsOnEditMode()) {
				return;
			}

			SetEventType();
			if (eventType == EventType.None) {
				// Throttle example: a message at t=10.0 blocks a click at t=12.0 (2.0 < 3.0), and
				// the next message can appear from t=13.0. Users below level 10 get the
				// level-requirement text instead of the no-event text.
				if (Time.time - floatingMessageTime >= 3.0F) {
					floatingMessageTime = Time.time;
					string msg = (User.Instance.Info.Level < 10) ? L.Get("FloatingMsg.Event.LevelRequire", true) : L.Get("FloatingMsg.Event.NoEvent", true);
					FloatingMessage.Create (msg);
				}
				return;
			}

			// isClicked drops repeat clicks during the 0.1-second wait; the coroutine clears it
			// after Open.
			if (this.isClicked) {
				return;
			}
			this.isClicked = true;

			this.StartCoroutine(this.OnClickCoroutine());
		}

		private IEnumerator OnClickCoroutine()
		{
			yield return new WaitForSeconds(0.1F);
			this.Open();
			this.isClicked = false;
		}

        /// <summary>
        /// イベント開催中、イベント画面を開く
        /// </summary>
		private void Open()
		{
			// Story開始
			int eventNumber = 0;
			var StoryId = string.Empty;
			EventInfo info = null;

			switch (eventType) {
			case EventType.Harvest:
				eventNumber = User.Instance.CurrentHarvest.EventNumber;
				// The story id is only set when the settings table has an entry for this event
				// number.
				if (EventConstData.Instance.HarvestSetting.ContainsKey(eventNumber)) {
					StoryId = EventConstData.Instance.HarvestSetting[eventNumber].StoryId;
				}
				info = User.Instance.HarvestInfo;
				break;
			case EventType.Cowork:
				eventNumber = User.Instance.CurrentCowork.EventNumber;
				if (EventConstData.Instance.CoworkSetting.ContainsKey(eventNumber)) {
					StoryId = EventConstData.Instance.CoworkSetting[eventNumber].StoryId;
				}
				info = User.Instance.EventCoworkInfo;
				break;
			}
			if (info == null) {
				return;
			}

			// ストーリー中にNext終了時の処理
			this.firstShownKey = string.Format("{0}:Is{1}First:{2}", User.Instance.UserId, this.eventType.ToString(), eventNumber);
			bool flag = true;
			// The story plays only in the Main state while the flag is still 1. OpenUI is passed
			// as the story's end callback, so the event screen opens after the story. In every
			// other case the screen opens directly.
			if (info.State == EventState.Main && PlayerPrefs.GetInt(this.firstShownKey, 1) == 1) {
				// イベント画面が開いたらtrueを保存して初めて画面開くとき以外は再生しない
				var storyUI = UIManager.Instance.Open<StoryUI>();
				if (storyUI != null) {
					storyUI.Show(StoryId, null, new EventDelegate(OpenUI), flag);
					//BGM再生
					SoundManager.Instance.ChangeTemporaryBGM( "bgm_f008_event1.ogg" ,true,true);
				}
			} else {
				OpenUI();
			}
		}

		private void OpenUI()
		{
			switch (eventType) {
			case EventType.Harvest:
				if (User.Instance.HarvestInfo.State == EventState.Teaser) {
					UIManager.Instance.Open<HarvestTeaserUI>();
				}
				else if (User.Instance.HarvestInfo.State == EventState.Main) {
					UIManager.Instance.Open<HarvestInfoUI>();
				}
				else if (User.Instance.HarvestInfo.State == EventState.Result) {
					UIManager.Instance.Open<HarvestResultUI>();
				}
				break;
			case EventType.Cowork:
				if (User.Instance.EventCoworkInfo.State == EventState.Teaser) {
					UIManager.Instance.Open<CoworkTeaserUI>();
				}
				else if (User.Instance.EventCoworkInfo.State == EventState.Main) {
					UIManager.Instance.Open<CoworkInfoUI>();
					// The guide is stacked on the cowork info screen only while the first-time
					// flag is still 1; it is read here before being cleared below.
					if (PlayerPrefs.GetInt(this.firstShownKey, 1) == 1) {
						UIManager.Instance.Open<CoworkGuideUI>();
					}
				}
				else if (User.Instance.EventCoworkInfo.State == EventState.Result) {
					UIManager.Instance.Open<CoworkResultUI>();
				}
				break;
			}
			// The flag is cleared after every OpenUI call, including Teaser and Result, so later
			// Main-state opens skip both the story and the guide.
			PlayerPrefs.SetInt(this.firstShownKey, 0);
			PlayerPrefs.Save();
		}

        /// <summary>
        /// フレンドページアクセス時、イベント開催中確認
        /// </summary>
		public void TryToShowEventBoardAll()
		{
			List<EventType> eventTypes = new List<EventType>(){
				EventType.Harvest, EventType.Cowork
			};

			for (int ix = 0; ix < eventTypes.Count; ix++) {
				this.TryToShowEventBoard(eventTypes[ix]);
			}
		}

		public void TryToShowEventBoard(EventType eventType)
		{
			switch (eventType) {
			case EventType.Harvest:
				// The board is shown only when the user has a current entry and the info is
				// non-null, IsStateFirst, and in Teaser or Main.
				if (User.Instance.CurrentHarvest == null || !this.IsProgressing(User.Instance.HarvestInfo)) {
					return;
				}
				break;
			case EventType.Cowork:
				if (User.Instance.CurrentCowork == null || !this.IsProgressing(User.Instance.EventCoworkInfo)) {
					return;
				}
				break;
			}
			this.eventType = eventType;

			// The board changes and camera move run inside the refresh callback, whatever its
			// updated argument.
			NetworkBehaviour.Instance.StartCoroutine(LoginHelper.RefreshMasterData(delegate(bool updated) {
				this.Ani.SetBool("event", true);
				this.EventObject.SetActive(true);
				this.StartCoroutine(this.EventBoardZoomCamera());
			}));
		}

		private bool IsProgressing(EventInfo info)
		{
			return (info != null && info.IsStateFirst && (info.State == EventState.Teaser || info.State == EventState.Main));
		}

		private IEnumerator EventBoardZoomCamera()
		{
			while(true)
			{
				// Checks once per second until no UI is open, then moves the main camera onto the
				// board.
				if (UIManager.Instance.GetOpenUICount() <= 0) {
					MainCamera.Instance.MoveTo(this.transform.position, 1.0F, 2.5F);
					yield break;
				}
				yield return new WaitForSeconds(1F);
			}
		}
	}
}

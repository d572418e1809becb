/*
 * Shows a user's sticker book. Show chooses whose book to display and whether the back or the
 * close button appears. The Start coroutine then fills the title and count, and either reuses the
 * local player's cached rank results or fetches them from the server. ShowRankResult splits those
 * results into stickers already placed and new ones still to be received, and sizes the book.
 * InitPage then fills each page's slots from the placed list. New stickers are presented one at a
 * time by ShowNewSticker, which keeps page turning locked until that queue is empty.
 */
using UnityEngine;
using System.Linq;
using System.Collections;
using System.Collections.Generic;
using Melvator;
using Melvator.Farm;
using Melvator.Struct;
using Melvator.Schema;
using Melvator.Types;
using Melvator.Data;
using Melvator.UI.Slot;
using Melvator.Action;
using Melvator.Response;
using Melvator.GameAction.Event;
using Melvator.Util;

namespace Melvator.UI.Large {
	public class StickerBookUI : UIBase {
		/// <summary>
		/// Slots per page, used both to compute the page count and to map a page slot to a list
		/// index in InitPage.
		/// </summary>
		private const int CountPerPage = 9;
		public UIBook Book;
		public UILabel LabelTitle;
		public UILabel LabelStickerCount;
		public GameObject PageBtnContainer;
		public GameObject NewStickerContainer;
		public GameObject NoStickerContainer;
		public UILabel NewStickerName;
		public UILabel NewStickerDate;
		public UILabel NewStickerRank;
		public GameObject NewStickerBg1;
		public GameObject NewStickerBg2;
		public StickerDrag DragSticker;
		public GameObject BtnClose;
		public GameObject BtnBack;

		private UserPartInfo userInfo;
		/// <summary>
		/// Stickers drawn into book slots; newList is a queue of the player's own unreceived
		/// stickers that ShowNewSticker consumes from the front.
		/// </summary>
		private List<SeveralRankResultInfo> receivedList = new List<SeveralRankResultInfo>();
		private List<SeveralRankResultInfo> newList = new List<SeveralRankResultInfo>();
		/// <summary>
		/// Count shown in the label; AddCount raises it as stickers are placed, while receivedList
		/// itself stays unchanged.
		/// </summary>
		private int receivedCount;
		
		public override void OnBackBtn() {
			// 뒤로 버튼
			if (BtnBack.activeSelf) Back();
			// 닫기 버튼
			else if (BtnClose.activeSelf) Close();
		}
		
		public void Close() {
			// The trophy facility is refreshed only when closing the player's own book, so the
			// farm picks up the sticker count written in ShowRankResult.
			if (userInfo != null && userInfo.UserId == User.Instance.UserId) {
				Facility trophyFacility = Farm.Farm.Instance.Terrain.Facilities.Values.Where(x => x.DataId == Define.TrophyId).FirstOrDefault();
				if (trophyFacility != null) {
					BasicObj trophyObj = trophyFacility.GetComponent<BasicObj>();
					if (trophyObj != null) trophyObj.SetInfo();
				}
			}
			
			UIManager.Instance.Close(this, string.Empty);
		}
		
		public void Back() {
			UIManager.Instance.Open<SeveralRankUI>();
			Close();
		}
		
		/// <summary>
		/// If the id is not the player's, is not cached in UserInfo, and no visit is in progress,
		/// userInfo keeps its previous value, which is null on a fresh instance.
		/// </summary>
		public void Show(string userId, bool showBack = false) {
			// 유저 데이터
			if (User.Instance.UserId.Equals(userId)) userInfo = new UserPartInfo(User.Instance, false);
			else if (User.Instance.UserInfo.ContainsKey(userId)) userInfo = User.Instance.UserInfo[userId];
			else if (User.Instance.IsVisiting) userInfo = new UserPartInfo(User.Instance.CurrentFarmUser, false);
			
			// 뒤로 버튼
			BtnBack.SetActive(showBack);
			// 닫기 버튼
			BtnClose.SetActive(!showBack);
		}
		
		private IEnumerator Start() {
			Book.Init("StickerBook", 0, InitPage, null);
			// 페이지 버튼 숨김
			PageBtnContainer.SetActive(false);
			// 새로운 스티커 받는 구간 숨김
			NewStickerContainer.SetActive(false);
			
			// Without a user from Show, Start stops after hiding the containers, so the book stays
			// empty.
			if (userInfo == null) yield break;
			
			LabelTitle.text = L.Format("Title.StickerBook", userInfo.Name);
			LabelStickerCount.text = userInfo.StickerCount.ToString();
			yield return null;
			
			// 자신이면
			if (userInfo.UserId == User.Instance.UserId && User.Instance.SeveralRankResultInfoList != null) {
				ShowRankResult(User.Instance.SeveralRankResultInfoList);
			}
			// 다른 사람이면
			else {
				// 로딩 표시 시작
				UIManager.Instance.ShowIndicator();
				
				// 서버에서 받아옴
				var fetchCall = new ActionHelper<ResponseSeveralRankResult>(
					new FetchSeveralRankResultAction(User.Instance.Context, userInfo.UserId) { GameObject = gameObject }, false, false);
				// The success callback returns true after drawing the results; the failure
				// callback draws nothing, and the indicator is hidden in both cases.
				yield return fetchCall.StartCoroutine(response => {
					// 자신이면 User에 스티커 목록 저장
					if (userInfo.UserId == User.Instance.UserId) User.Instance.SeveralRankResultInfoList = response.List;
					
					ShowRankResult(response.List);
					return true;
				}, response => false, false);
				
				// 로딩 표시 끝
				UIManager.Instance.HideIndicator();
			}
		}
		
		private void ShowRankResult(List<SeveralRankResultInfo> infoList) {
			for (int i = 0; i < infoList.Count; i++) {
				SeveralRankResultInfo info = infoList[i];
				// 1. 이미 받은 스티커이거나
				// 2. 자신이 아닌 다른 사람이면
				if (info.Received || !userInfo.UserId.Equals(User.Instance.UserId)) receivedList.Add(info);
				// 자신이면
				else newList.Add(info);
			}
			
			// 메인, 다른 사람 방, 스티커북 UI에 현재 스티커 개수
			userInfo.StickerCount = receivedList.Count;
			LabelStickerCount.text = receivedList.Count.ToString();
			receivedCount = receivedList.Count;
			
			// Ceiling division, then rounded up to an even number so pages come in left/right
			// pairs. For example, 10 stickers give (10+8)/9 = 2 pages, 19 give 3 pages rounded to
			// 4, and 0 give 0.
			int pageCount = (infoList.Count + CountPerPage - 1) / CountPerPage;
			if (pageCount % 2 == 1) pageCount++;
			
			// 새로운 스티커 받는 구간이 있으면 하나를 더 추가
			if (newList.Count > 0) Book.UpdateData(pageCount, pageCount);
			else Book.UpdateData(pageCount, 0);
			
			// 페이지 버튼 보임
			if (newList.Count == 0) PageBtnContainer.SetActive((Book.maxPage > 2));
			
			// 받은 스티커가 있으면 받은 스티커 먼저 보여줌 
			ShowNewSticker();
			// 스티커가 없으면 아직 받은 스티커가 없습니다
			NoStickerContainer.SetActive(infoList.Count == 0);
			// 스티커가 없으면 페이지 못 넘김
			if (infoList.Count == 0) Book.PageLock = true;
		}
		
		/// <summary>
		/// A page's slot i maps to index i + index*9 in receivedList; for example, page 2, slot 4
		/// reads entry 22. Slots past the end of the list are set blank.
		/// </summary>
		private void InitPage(UIBookPage item, int index) {
			StickerBookPage page = item as StickerBookPage;
			for (int i = 0; i < CountPerPage; i++) {
				StickerSlot stickerSlot = page.StickerList[i];
				stickerSlot.gameObject.SetActive(true);
				
				int infoIndex = i + index * CountPerPage;
				// 받은 스티커
				if (receivedList.Count > infoIndex) {
					SeveralRankResultInfo info = receivedList[infoIndex];
					stickerSlot.SetData(info, false);
				}
				// 안 받은 스티커
				else stickerSlot.SetBlank();
			}
		}
		
		// 현재 받은 스티커가 있으면 보여줌
		public void ShowNewSticker() {
			// 받은 스티커가 더 이상 없으면 숨김
			if (newList.Count == 0) {
				NewStickerContainer.SetActive(false);
				PageBtnContainer.SetActive((Book.maxPage > 2));
				// ShowRankResult calls this before its empty-book check, so an empty book ends up
				// locked again even after this unlock.
				Book.PageLock = false;
				return;
			}
			
			// The front entry is shown and then removed, so each call advances the queue by one.
			// NewStickerBg2 is shown while at least one more sticker waits behind the current one.
			SeveralRankResultInfo info = newList[0];
			
			NewStickerContainer.SetActive(true);
			NewStickerBg2.SetActive(newList.Count > 1);
			
			NewStickerName.text = L.Get(string.Format("Rank.{0}2", info.RankType.ToString()), true);
			NewStickerDate.text = Timer.WeeklyIdToString(info.WeekId);
			if (null != NewStickerRank) NewStickerRank.text = info.Rank.ToString();
			
			DragSticker.SetData(info);
			
			newList.RemoveAt(0);
			
			// 새로운 스티커가 있을때는 페이지를 넘길 수 없게 막음
			Book.PageLock = true;
		}
		
		/// <summary>
		/// Every slot's collider and blank highlight is first turned off. When state is true, only
		/// slots on the currently open left and right pages get their colliders back, and their
		/// blank slots pulse in ping-pong.
		/// </summary>
		public void ShowBlankSlots(bool state) {
			// 모두 끔
			StickerSlot[] slotList = Book.GetComponentsInChildren<StickerSlot>();
			foreach (StickerSlot slot in slotList) {
				slot.Collider.enabled = false;
				slot.BlankBgTween.enabled = false;
				slot.BlankBg.alpha = 0;
			}
			if (false == state) return;
            
			GameObject leftPage = Book.GetCurrentLeftPage();
			StickerSlot[] leftSlotList = leftPage.GetComponentsInChildren<StickerSlot>();
			foreach (StickerSlot slot in leftSlotList) {
				slot.Collider.enabled = true;
				if (state && slot.IsBlank) {
					slot.BlankBgTween.style = UITweener.Style.PingPong;
					slot.BlankBgTween.PlayForward();
				}
			}
			
			GameObject rightPage = Book.GetCurrentRightPage();
			StickerSlot[] rightSlotList = rightPage.GetComponentsInChildren<StickerSlot>();
			foreach (StickerSlot slot in rightSlotList) {
				slot.Collider.enabled = true;
				if (state && slot.IsBlank) {
					slot.BlankBgTween.style = UITweener.Style.PingPong;
					slot.BlankBgTween.PlayForward();
				}
			}
		}
		
		public void AddCount() {
			receivedCount++;
			LabelStickerCount.text = receivedCount.ToString();
		}
	}
}

/*
 * Runs the NPC quest window: it fills three quest slots, reacts to clicks on their mission boxes
 * and plays the fly, scale and cloud animations when a quest completes, waits or restarts.
 * NpcQuestUI keeps the slot objects and popups and hands slot logic to an NpcQuestUIHelper, picked
 * in Start by whether the user is visiting a friend's farm. The helper calls back into the window
 * for storage refresh and restarts, and the window's animation coroutines end by calling Restart,
 * which re-initialises the slot through the helper. Each animation sets a per-slot busy flag on
 * start and clears it at the end, so a second request for the same slot is ignored meanwhile.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Melvator.Action;
using Melvator.Data;
using Melvator.Farm;
using Melvator.GameAction.NpcQuest;
using Melvator.Model;
using Melvator.Response;
using Melvator.Schema;
using Melvator.Tutorial;
using Melvator.UI.Screen;
using Melvator.UI.Slot;

namespace Melvator.UI.Large {
	/// <summary>
	/// Window component. Slot objects and popup references are set on the component, and Start must
	/// run before any helper-forwarding method, because uiHelper is only assigned there.
	/// </summary>
	public class NpcQuestUI : UIBase {
		/// <summary>
		/// Must hold exactly MAX_QUEST entries; otherwise Start closes the window at once.
		/// </summary>
		public List<NpcQuestSlot> Slot;
		public GameObject Popup;          // 선택 시 
		public GameObject PopupArrow;
		public UISprite IconPopup;
		public UILabel LabelCountPopup;
		public GameObject BtnHelpEnabled;
		public GameObject BtnHelpDisabled;
		public GameObject PopupHelp;        //응원 시 
		public GameObject PopupHelpArrow;
		public UISprite IconPopupHelp;
		public UILabel LabelCountPopupHelp;
		public UILabel LabelGameMoney;
		public UILabel LabelExp;
		public GameObject PopupHelpedInfo;      //응원 후 
		public GameObject PopupHelpedInfoArrow;
		public GameObject HelpedProfileObj;
		public UILabel LabelHelpedLevel;
		public UILabel LabelHelpedName;
    // 창고 
    public GameObject StorageObj;
    public UILabel StorageLabel;

		readonly int MAX_QUEST = 3;
		/// <summary>
		/// Final NPC scale per quest slot, indexed by questIdx, so it has one value for each of the
		/// MAX_QUEST slots.
		/// </summary>
		readonly List<float> npcScale = new List<float> { 0.9f, 0.75f, 0.65f };
		/// <summary>
		/// Local position the flying boxes and rewards start from or land on; it is one point
		/// shared by all slots.
		/// </summary>
		Vector3 npcPos = new Vector3(381.1f, -58f, 0f);
		/// <summary>
		/// Set in Start to the friend or own-farm variant; every slot event below is forwarded to
		/// it.
		/// </summary>
		NpcQuestUIHelper uiHelper;

		// NPC퀘스트 창 닫기 
		public void OnClose() {
			UIManager.Instance.Close(this);
		}

		// 초기화 
		void Start() {
			// A missing or wrongly sized slot list closes the window before any helper is made, so
			// later index math on Slot can assume three slots.
			if (Slot == null || Slot.Count != MAX_QUEST) {
				OnClose();
				return;
			}
			List<NpcQuestModel> npcQuest = User.Instance.CurrentFarmUser.NpcQuest;
			// Visiting a friend's farm selects the friend helper, which drives help deliveries
			// instead of the user's own quests.
			if (User.Instance.IsVisiting) {
				uiHelper = new NpcQuestUIFriend(this, npcQuest);
			} else {
				uiHelper = new NpcQuestUIMine(this, npcQuest);
			}
			// The helper sets up all slots here; Tutorial is checked only afterwards, once the
			// slots exist.
			uiHelper.OnStart();

			// 튜토리얼 체크 
			Tutorial.Tutorial.Instance.CheckNpcQuestTutorial();
		}

    // 창고 라벨 
    public void UpdateStorageLabel() {
      // Both objects are optional; without them the storage display is skipped entirely.
      if (StorageObj == null || StorageLabel == null) return;

      // 방문자인경우에는 창고 정보를 안보여줌
      StorageObj.SetActive(!User.Instance.IsVisiting);

      // 내 창고에 있는 전체 아이템 갯수/창고에 꽉찼을때 창고의 최대 수, 내 창고 아이템 전체 카운트 표시
      if (User.Instance.Warehouse.ContainsKey(Define.StorageId)) {
        WarehouseModel storage = User.Instance.Warehouse[Define.StorageId];
        int total = storage.GetTotalCount();
        // Capacity comes from the warehouse setting row matching both the storage facility id and
        // the storage's current level, so upgrading changes the divisor; e.g. 40 items at a level
        // with capacity 100 shows "40/100".
        int capacity = ConstData.Instance.WarehouseSetting.Find(x => x.FacilityId == Define.StorageId && x.Level == storage.Level).Capacity;
        StorageLabel.text = string.Format("{0}/{1}", total, capacity);
      }
    }

		public void UpdateNpcQuest() {
			uiHelper.UpdateNpcQuest(User.Instance.CurrentFarmUser.NpcQuest);
		}

		// 퀘스트 재시작 
		public void Restart(int questIdx = -1) {
			// -1 (the default) or any out-of-range index makes the friend helper re-initialise
			// every slot instead of one.
			uiHelper.OnStart(questIdx);
		}


		/*
		 * 미션 슬롯 이벤트 
		 * */

		// 미션 리소스 선택 
		public void OnSelectBox(int questIdx, int boxIdx, GameObject obj) {
			uiHelper.OnSelectBox(questIdx, boxIdx, obj);
		}

		// 예약 요청 
		public void OnReceiveHelp(int questIdx, int boxIdx) {
			uiHelper.OnReceiveHelp(questIdx, boxIdx);
		}

		// 팝업 닫기 
		public void OnHidePopup() {
			// Closes all three popup kinds together, whichever one is showing.
			Popup.SetActive(false);
			PopupHelp.SetActive(false);
			PopupHelpedInfo.SetActive(false);
		}

		// "응원하기" 미션 슬롯 클릭 
		public void OnHelp() {
			uiHelper.OnHelp();
		}

		// "조각 배달하기" 미션 슬롯을 선택한 상태로 진행 중지 
		public void OnPartlyComplete() {
			uiHelper.OnPartlyComplete();
		}

		// npc퀘스트 설명창
		public void OnShowGuide() {
			UIManager.Instance.Open<NpcQuestGuideUI>();
		}

		// NPC퀘스트 보유 유저 방문 
		public void OnVisit() {
			uiHelper.OnVisit();
		}

		// NPC 순찰 체크 
		public bool IsNpcMoving(int questIdx, string msgKey) {
			// Returns true after showing the localized message under msgKey, so callers can stop
			// an action while that slot's NPC is still moving; with no NpcQuestManager it always
			// returns false.
			if (Farm.Farm.Instance.NpcQuestManager != null && Farm.Farm.Instance.NpcQuestManager.IsNpcMoving(questIdx)) {
				FloatingMessage.Create(L.Get(msgKey), gameObject);
				return true;
			}
			return false;
		}


		/*
		 * Npc 퀘스트 애니메이션 관련 
		 * */
		// NPC 나타남 
		IEnumerator ShowNpc(GameObject npc, int questIdx) {
			// Grows the NPC from 0 to its slot scale; the 0.5 s wait lets callers that yield on
			// this coroutine go on only after the tween.
			PlayNpcTween(npc, 0f, npcScale[questIdx]);
			yield return new WaitForSeconds(0.5f);
		}

		// NPC 숨김 
		IEnumerator HideNpc(GameObject npc, int questIdx) {
			PlayNpcTween(npc, npcScale[questIdx], 0f);
			yield return new WaitForSeconds(0.5f);
		}

		/// <summary>
		/// Scales only x and y; z stays 0. Objects without a TweenScale are left as they are.
		/// </summary>
		void PlayNpcTween(GameObject npc, float from, float to) {
			TweenScale tween = npc.GetComponent<TweenScale>();
			if (tween == null) return;
			// Resetting first lets the same tween replay from its new start values on each call.
			tween.ResetToBeginning();
			tween.from = new Vector3(from, from, 0f);
			tween.to = new Vector3(to, to, 0f);
			tween.PlayForward();
		}

		// 보상대기 펑펑 효과 시작 
		IEnumerator WaitStart(int questIdx) {
			// Out-of-range slots or ones missing the wait objects skip the effect, and the
			// caller's yield ends at once.
			if (!IsWaitAnimPossible(questIdx)) yield break;
			NpcQuestSlot questSlot = Slot[questIdx];
			questSlot.WaitContent.SetActive(false);
			questSlot.Wait.SetActive(true);
			// 옆 구름 효과 없을때 50, 있을때 700
			WaitTweenWidth(questSlot.WaitTweenWidth, 50, 700);
			// The two side pieces move apart from x -20/20 to -350/350 at a fixed y of 8 while the
			// width grows, so the cloud spreads out from the centre.
			WaitTweenPos(questSlot.WaitTweenPos1, -20f, -350f);
			WaitTweenPos(questSlot.WaitTweenPos2, 20f,  350f);
			yield return new WaitForSeconds(0.4f);
		}

		// 보상대기 펑펑 효과 종료 
		IEnumerator WaitEnd(int questIdx) {
			if (!IsWaitAnimPossible(questIdx)) yield break;
			NpcQuestSlot questSlot = Slot[questIdx];
			questSlot.WaitContent.SetActive(false);
			questSlot.Wait.SetActive(true);
			// 옆 구름 효과 없을때 50, 있을때 700
			WaitTweenWidth(questSlot.WaitTweenWidth, 700, 50);
			WaitTweenPos(questSlot.WaitTweenPos1, -350f, -20f);
			WaitTweenPos(questSlot.WaitTweenPos2, 350f, 20f);
			yield return new WaitForSeconds(0.4f);
			// Only the closing effect hides the wait object; WaitStart leaves it showing.
			questSlot.Wait.SetActive(false);
		}

		// 보상대기 펑펑 애니메이션 가능 체크 
		bool IsWaitAnimPossible(int questIdx) {
			// Unlike Start's check, this also guards against calls made with a questIdx past the
			// slot list.
			if (Slot == null || questIdx >= Slot.Count) return false;
			NpcQuestSlot questSlot = Slot[questIdx];
			if (questSlot == null || questSlot.Wait == null || questSlot.WaitContent == null) return false;
			return true;
		}

		void WaitTweenWidth(TweenWidth tween, int from, int to) {
			if (tween == null) return;
			tween.ResetToBeginning();
			tween.from = from;
			tween.to = to;
			tween.PlayForward();
		}

		void WaitTweenPos(TweenPosition tween, float from, float to) {
			if (tween == null) return;
			tween.ResetToBeginning();
			tween.from = new Vector3(from, 8f, 0f);
			tween.to = new Vector3(to, 8f, 0f);
			tween.PlayForward();
		}

		// 미션 완료 애니메이션 시작 
		public void CompleteAnim(int questIdx, GameObject npc, int questBoxCount, List<NpcQuestBoxSlot> boxes) {
			// Ignored while this slot's completion animation is running; NpcLeave is only called
			// for a request that is accepted.
			if (Slot[questIdx].isAnimatingCompleteAnim) return;
			if (Farm.Farm.Instance.NpcQuestManager != null) {
				Farm.Farm.Instance.NpcQuestManager.NpcLeave(questIdx);
			}
			StartCoroutine(CompleteAnimCoroutine(questIdx, npc, questBoxCount, boxes));
		}

		// 미션 완료 애니메이션(진행)
		IEnumerator CompleteAnimCoroutine(int questIdx, GameObject npc, int questBoxCount, List<NpcQuestBoxSlot> boxes) {
			// Order of steps: boxes fly into the NPC, the NPC shrinks, the wait clouds open, then
			// the slot is rebuilt.
			Slot[questIdx].isAnimatingCompleteAnim = true;
			// 보상 배달하기
			yield return StartCoroutine(BezierCurveToNpc(0, questBoxCount, boxes, null));
			// npc 숨김 
			yield return StartCoroutine(HideNpc(npc, questIdx));
			// 보상 대기 
			yield return StartCoroutine(WaitStart(questIdx));
			// npc 퀘스트 재시작 
			Restart(questIdx);
			// Cleared only after Restart, so a new completion request for this slot is refused
			// until the slot is rebuilt.
			Slot[questIdx].isAnimatingCompleteAnim = false;
		}


		// 보상을 배달해주지 않고 즉시 박스만 보여줄때 
		public void HideRewardAndShowBoxAnim(int questIdx) {
			// NpcShowBasket and the quest list check run before the slot checks below, so they
			// happen even when no animation follows.
			if (Slot[questIdx].isAnimatingHideRewardAndShowBoxAnim) return;
			if (Farm.Farm.Instance.NpcQuestManager != null) {
				Farm.Farm.Instance.NpcQuestManager.NpcShowBasket(questIdx);
			}
			FarmUI.Instance.questList.EventCheckItem();
			if (Slot == null || questIdx >= Slot.Count) return;
			NpcQuestSlot questSlot = Slot[questIdx];
			if (questSlot.Box == null || questSlot.Reward == null) return;
			var quests = User.Instance.NpcQuest;
			// Reads the quest at the same index from User.Instance.NpcQuest; a missing quest still
			// returns without starting the coroutine.
			var quest = (quests != null && questIdx < quests.Count) ? quests[questIdx] : null;
			if (quest != null) {
				int questBoxCount = (quest.Box != null) ? quest.Box.Count : 0;
				int questRewardCount = (quest.Reward != null) ? quest.Reward.Count : 0;
				StartCoroutine(HideRewardAndShowBoxAnimCoroutine(questIdx, questSlot.Box, questSlot.Reward, questBoxCount, questRewardCount));
			}
		}

		// 보상을 배달해주지 않고 즉시 박스만 보여줄때(진행) 
		IEnumerator HideRewardAndShowBoxAnimCoroutine(int questIdx, List<NpcQuestBoxSlot> boxes, List<NpcQuestRewardSlot> rewards, int questBoxCount, int questRewardCount) {
			Slot[questIdx].isAnimatingHideRewardAndShowBoxAnim = true;
			// Rewards fly into the NPC in order from index 0 up to the reward count.
			yield return StartCoroutine(BezierCurveToNpc(0, questRewardCount, null, rewards));
			// Then boxes fly out from the NPC, starting at the highest index; e.g. a count of 3
			// runs indexes 2, 1, 0.
			yield return StartCoroutine(BezierCurveFromNpc(questBoxCount, 0, boxes, null));
			Restart(questIdx);
			Slot[questIdx].isAnimatingHideRewardAndShowBoxAnim = false;
		}


		// 대기 끝나고 상자보여주는 애니메이션 
		public void EndWaitAndShowBox(int questIdx, GameObject npc, int count, List<NpcQuestBoxSlot> boxes, List<NpcQuestRewardSlot> rewards) {
			// Guarded by its own busy flag, separate from the other animation flags, so different
			// animations of one slot are not blocked by each other.
			if (Slot[questIdx].isAnimatingEndWaitAndShowBoxAnim) return;
			StartCoroutine(EndWaitAndShowBoxCoroutine(questIdx, npc, count, boxes, rewards));
		}

		// 대기 끝나고 상자보여주는 애니메이션(진행) 
		IEnumerator EndWaitAndShowBoxCoroutine(int questIdx, GameObject npc, int count, List<NpcQuestBoxSlot> boxes, List<NpcQuestRewardSlot> rewards) {
			// Clouds close first, then the window opens and the NPC appears before the boxes fly
			// out of it.
			Slot[questIdx].isAnimatingEndWaitAndShowBoxAnim = true;
			// 보상 대기 종료 
			yield return StartCoroutine(WaitEnd(questIdx));
			// 창문 열기
			if (Slot != null && questIdx < Slot.Count && Slot[questIdx].Open != null) {
				Slot[questIdx].Open.SetActive(true);
			}
			// npc 등장 
			yield return StartCoroutine(ShowNpc(npc, questIdx));
			// 박스 보여주기 
			yield return StartCoroutine(BezierCurveFromNpc(count, 0, boxes, rewards));
			// npc 퀘스트 재시작 
			Restart(questIdx);
			Slot[questIdx].isAnimatingEndWaitAndShowBoxAnim = false;
		}


		// 수리 종료하고 즉시 박스 보여주는 애니메이션 
		public void EndRepairAndShowBox(int questIdx, GameObject npc, int count, List<NpcQuestBoxSlot> boxes) {
			// Skipped while the repair-end animation of this slot is still running.
			if (Slot[questIdx].isAnimatingEndRepairAndShowBoxAnim) return;
			StartCoroutine(EndRepairAndShowBoxCoroutine(questIdx, npc, count, boxes));
		}

		// 수리 종료하고 즉시 박스 보여주는 애니메이션(진행) 
		IEnumerator EndRepairAndShowBoxCoroutine(int questIdx, GameObject npc, int count, List<NpcQuestBoxSlot> boxes) {
			Slot[questIdx].isAnimatingEndRepairAndShowBoxAnim = true;
			// NPC arrival and the quest list check happen at once, before the NPC scale-in and box
			// flight.
			if (Farm.Farm.Instance.NpcQuestManager != null) {
				Farm.Farm.Instance.NpcQuestManager.NpcCome(questIdx);
			}
			FarmUI.Instance.questList.EventCheckItem();
			if (Slot != null && questIdx < Slot.Count) {
				// 수리중 끝 
				if (Slot[questIdx].Repairing != null) {
					Slot[questIdx].Repairing.SetActive(false);
				}
				// 창문 열면서 수리 마무리 
				if (Slot[questIdx].Open != null) {
					Slot[questIdx].Open.SetActive(true);
				}
			}
			// npc 등장 
			yield return StartCoroutine(ShowNpc(npc, questIdx));
			// 박스 보여주기 
			yield return StartCoroutine(BezierCurveFromNpc(count, 0, boxes, null));
			// npc 퀘스트 재시작 
			Restart(questIdx);
			Slot[questIdx].isAnimatingEndRepairAndShowBoxAnim = false;
		}


		// NPC -> 박스 날라가는 애니메이션 
		IEnumerator BezierCurveFromNpc(int idxFrom, int idxTo, List<NpcQuestBoxSlot> boxes, List<NpcQuestRewardSlot> rewards) {
			// Flying from the NPC clears each slot before it appears at its own position.
			yield return BezierCurve(true, idxFrom, idxTo, boxes, rewards);
		}

		// 박스 -> NPC 날라가는 애니메이션 
		IEnumerator BezierCurveToNpc(int idxFrom, int idxTo, List<NpcQuestBoxSlot> boxes, List<NpcQuestRewardSlot> rewards) {
			yield return BezierCurve(false, idxFrom, idxTo, boxes, rewards);
		}

		// 날라가는 애니메이션 
		IEnumerator BezierCurve(bool isFrom, int idxFrom, int idxTo, List<NpcQuestBoxSlot> boxes, List<NpcQuestRewardSlot> rewards) {
			// Builds the half-open index range [min, max); e.g. from 3 to 0 gives 0, 1, 2,
			// reversed below to 2, 1, 0, and equal ends give no items.
			List<int> indexes = new List<int>();
			int idxMin = Mathf.Min(idxFrom, idxTo);
			int idxMax = Mathf.Max(idxFrom, idxTo);
			for (int i = idxMin; i < idxMax; i++) {
				indexes.Add(i);
			}
			if (idxFrom > idxTo) {
				indexes.Reverse(0, indexes.Count);
			}
			for (int i = 0; i < indexes.Count; i++) {
				int idx = indexes[i];
				if (isFrom) {
					// When boxes is given, rewards is ignored; rewards is used only when boxes is
					// null.
					if (boxes != null) {
						boxes[idx].Clear();
					} else {
						rewards[idx].Clear();
					}
				}
				GameObject obj = (boxes != null) ? boxes[idx].gameObject : rewards[idx].gameObject;
				// From the NPC the path starts at npcPos and ends at the object's current local
				// position; toward the NPC the ends are swapped.
				Vector3 p0 = isFrom ? npcPos : obj.transform.localPosition;
				Vector3 p2 = isFrom ? obj.transform.localPosition : npcPos;
				// Items leaving the NPC grow from 0 to 1; items flying to it shrink from 1 to 0.
				float scaleFrom = isFrom ? 0f : 1f;
				StartCoroutine(BezierCoroutine(isFrom, obj, p0, p2, scaleFrom));
				// Each flight runs on its own coroutine, started 0.17 s apart, so items leave one
				// after another and overlap.
				yield return new WaitForSeconds(0.17f);
			}
			// Extra wait so the last flight, about 0.56 s long, is mostly done before the caller
			// goes on.
			yield return new WaitForSeconds(0.45f);
		}

		// 날라가는 애니메이션(진행) 
		IEnumerator BezierCoroutine(bool isFrom, GameObject obj, Vector3 p0, Vector3 p2, float scaleFrom) {
			// The collider is turned off during the flight so the moving item cannot be clicked,
			// and turned back on when it lands.
			obj.SetActive(true);
			BoxCollider collider = obj.GetComponent<BoxCollider>();
			if (collider != null) collider.enabled = false;
			// Control point sits halfway between the ends in x at a fixed height of 120, giving an
			// arc over both.
			Vector3 p1 = new Vector3((p0.x + p2.x) / 2f, 120f, 0f);
			Transform t = obj.transform;
			float time = 0f;
			while (time < 1f) {
				t.localPosition = GetPoint(time, p0, p1, p2);
				t.localScale = GetScaleFromNpc(time, scaleFrom, 1f - scaleFrom);
				yield return null;
				// Time runs at 1.8 per second, so a flight lasts about 1/1.8 ≈ 0.56 s.
				time += Time.deltaTime * 1.8f;
			}
			// Both directions end back at the object's own slot position: from the NPC that is p2,
			// toward it p0.
			Vector3 p = isFrom ? p2 : p0;
			obj.transform.localPosition = new Vector3(p.x, p.y, p.z);
			// Items sent to the NPC end hidden; items coming from it stay shown.
			obj.SetActive(isFrom);
			if (collider != null) collider.enabled = true;
		}

		/// <summary>
		/// Quadratic Bezier point; t is clamped because the last frame's time may pass 1.
		/// </summary>
		Vector3 GetPoint(float t, Vector3 p0, Vector3 p1, Vector3 p2) {
			t = Mathf.Clamp01(t);
			return (1 - t) * (1 - t) * p0 + 2 * (1 - t) * t * p1 + t * t * p2;
		}

		Vector3 GetScaleFromNpc(float t, float from, float to) {
			// Linear blend of scale from from to to over t, with z fixed at 1.
			float scale = (1 - t) * from + t * to;
			return new Vector3(scale, scale, 1);
		}
	}

	/// <summary> NPC퀘스트 (친구집) </summary>
	public class NpcQuestUIFriend : NpcQuestUIHelper {
		/// <summary>
		/// Friend-farm variant of the helper; both arguments go to the base, which provides MainUI,
		/// NpcQuest and the selection fields.
		/// </summary>
		public NpcQuestUIFriend(NpcQuestUI ui, List<NpcQuestModel> npcQuest) : base(ui, npcQuest) {}

		/// <summary> 초기화 </summary>
		public override void OnStart() {
			// Every slot is initialised in friend mode with its own index, then the storage label
			// is refreshed.
			for (int i = 0; i < MainUI.Slot.Count; i++) {
				MainUI.Slot[i].InitFriend(MainUI, this, i);
			}
			MainUI.UpdateStorageLabel();
		}

		/// <summary> 퀘스트 재시작 </summary>
		public override void OnStart(int questIdx) {
			// Without a window or slot list nothing is rebuilt and the storage label is not
			// touched.
			if (MainUI == null || MainUI.Slot == null) return;
			if (questIdx >= 0 && questIdx < MainUI.Slot.Count) {
				MainUI.Slot[questIdx].InitFriend(MainUI, this, questIdx);
			} else {
				OnStart();
			}
			MainUI.UpdateStorageLabel();
		}

		/// <summary> 미션 슬롯 선택 - 응원/보상 완료 </summary>
		public override void OnSelectBox(int questIdx, int boxIdx, GameObject obj) {
			// The help popup is hidden first, so clicking a box that fails the checks below leaves
			// no popup open.
			MainUI.PopupHelp.SetActive(false);
			if (NpcQuest == null || questIdx >= NpcQuest.Count || obj == null) return;
			NpcQuestModel quest = NpcQuest[questIdx];
			if (quest == null || quest.Box == null || boxIdx >= quest.Box.Count) return;
			BoxInfo boxInfo = quest.Box[boxIdx];
			// Only boxes for which IsHelpedSlot is true and that are not yet completed open the
			// popup.
			if (!quest.IsHelpedSlot(questIdx, boxIdx) || boxInfo.Completed) return;

			// Slots 0 and 1 are the upper row: the popup opens below the box with the arrow at y
			// 45; slot 2 opens it above at 285 with the arrow flipped 180 degrees at y -186.
			bool isUpperSlot = questIdx < 2;
			MainUI.PopupHelp.SetActive(true);
			// Reparenting keeps the world scale, so the local scale is set back to 1 to show the
			// popup at its normal size under the new parent.
			MainUI.PopupHelp.transform.parent = obj.transform;
			MainUI.PopupHelp.transform.localScale = new Vector3(1f, 1f, 1f);
			MainUI.PopupHelp.transform.localPosition = isUpperSlot ? new Vector3(0f, -120f, 0f) : new Vector3(0f, 285f, 0f);
			int y = isUpperSlot ? 45 : -186;
			int rotate = isUpperSlot ? 0 : 180;
			MainUI.PopupHelpArrow.transform.localPosition = new Vector3(0f, y, 0f);
			MainUI.PopupHelpArrow.transform.localRotation = Quaternion.Euler(0f, 0f, rotate);

			// 배달 가능 여부 체크 
			int myCount = User.Instance.GetItemCount(boxInfo.DataId);
			// The owned count is colored by whether it covers the required count, using NGUI color
			// tags; e.g. 2 owned of 5 shows "[FF5753]2[714432]/5".
			string color = (myCount >= boxInfo.Count) ? "714432" : "FF5753";
			MainUI.LabelCountPopupHelp.text = string.Format("[{0}]{1}[714432]/{2}", color, myCount, boxInfo.Count);
			UIHelper.SetItemIcon(MainUI.IconPopupHelp, boxInfo.DataId, 0.7f);

			// 보상 수량 체크 
			ItemData data;
			if (ConstData.Instance.Item.TryGetValue(boxInfo.DataId, out data)) {
				// Reward = item Cash × required count × the setting value (5.4 is passed as its
				// default); e.g. Cash 10, count 3 gives 162, exp (int)(162 × 0.2) = 32, money 130.
				float currencyGameMoney = SettingData.GetSettingValueAsFloat("cashProductionExchangeRate", 5.4f);
				int gameMoney = (int) ((float) data.Cash * boxInfo.Count * currencyGameMoney);
				int exp = (int) (gameMoney * 0.2f);
				int money = gameMoney - exp;
				MainUI.LabelExp.text = exp.ToString();
				MainUI.LabelGameMoney.text = money.ToString();
			}

			// 미션 스크립트 백업 
			selectedId = quest.Id;
			selectedQuestIdx = questIdx;
			selectedBoxIdx = boxIdx;
			selectedBox = obj;
		}

		/// <summary> '응원하기' 미션 슬롯 이벤트 </summary>
		public override void OnHelp() {
			// NOP 
		}

		/// <summary> '일부만 배달하기' 미션 슬롯을 선택한 상태로 진행 중지 </summary>
		public override void OnPartlyCompleteStart(Dictionary<string, int> lackMaterial) {
			// Runs on the window, since the helper is not a component and cannot start coroutines
			// itself.
			MainUI.StartCoroutine(OnPartlyCompleteCoroutine(lackMaterial));
		}

		IEnumerator OnPartlyCompleteCoroutine(Dictionary<string, int> lackMaterial) {
			UIManager.Instance.ShowIndicator();
			// The request carries the visited user's id and the materials map passed in, together
			// with the quest id and the selected quest and box indexes.
			string friendUserId = User.Instance.VisitingUserId;
			var action = new NpcQuestPartlyCompleteAction(User.Instance.Context, selectedId, selectedQuestIdx, selectedBoxIdx, friendUserId, lackMaterial) {
        GameObject = MainUI.gameObject
			};
			var helper = new ActionHelper<ResponseNpcQuest>(action);
			// The first callback runs for a successful reply and the second for a failed one; both
			// hide the loading indicator first.
			yield return helper.StartCoroutine(response => {
				UIManager.Instance.HideIndicator();
				// 성공 UI 처리 
				AfterPartlyComplete(response.NpcQuest, response.UserInfo);
				if (response.GiftCoinList != null) {
           User.Instance.EventEarnCurrency(action.GameObject , "10900000", 1, true);
					User.Instance.GiftCoinList = response.GiftCoinList;
				}
				return true;
			}, response => {
				UIManager.Instance.HideIndicator();

				// 팝업을 띄울 미션 (자재가 부족한 미션) 
				if (response.Result == Types.ResultType.AlreadyCompleted) {
					// AlreadyCompleted is handled like a success: the message is shown, then the
					// reply's quest is applied.
					FloatingMessage.Create(L.Get("Adv.AlreadyCompleted"), selectedBox);

					AfterPartlyComplete(response.NpcQuest, response.UserInfo);
					return true;
				} else if (response.Result == Types.ResultType.ExpiredPeriod) {
					FloatingMessage.Create(L.Get("Adv.AlreadyCompleted"), selectedBox);

					// For an expired period the reply's quest is not used; the box is taken from
					// the visited user's own data after its indexes are bounds-checked.
					UserSchema userSchema = User.Instance.VisitingUser;
					if (selectedQuestIdx < userSchema.NpcQuest.Count && selectedBoxIdx < userSchema.NpcQuest[selectedQuestIdx].Box.Count) {
						NpcQuestModel quest = userSchema.NpcQuest[selectedQuestIdx];
						BoxInfo boxInfo = quest.Box[selectedBoxIdx];

						// 기간 만료 완료처리 / 중복 클릭 방지 
						boxInfo.Completed = true;

						AfterPartlyComplete(quest, response.UserInfo);
					}
					return true;
				}
				// Any other failure result returns false to the action helper without touching
				// local state.
				return false;
			}, false);
			// Selection is reset after the request finishes, whatever its outcome, so a later call
			// cannot reuse a stale box.
			selectedBox = null;
			selectedId = -1;
			selectedBoxIdx = -1;
			selectedQuestIdx = -1;
			selectedHelpedUserId = string.Empty;
		}

		public override void OnReceiveHelp(int questIdx, int boxIdx) {
		}

		/// <summary> 부분배달 종료 후 처리 </summary>
		void AfterPartlyComplete(NpcQuestModel quest, Struct.UserPartInfo userInfo) {
			// 내 quest 작업 
			if (quest.Box != null && selectedBoxIdx < quest.Box.Count) {
				// The box is marked completed in the quest that was passed in before it is copied
				// to the other lists.
				quest.Box[selectedBoxIdx].Completed = true;
			}

			// 도움 완료된 quest 업데이트 
			if (selectedBoxIdx < NpcQuest[selectedQuestIdx].Box.Count) {
				// The same box is written into this helper's quest list and, below, into the
				// visited user's data, so all three agree.
				NpcQuest[selectedQuestIdx].Box[selectedBoxIdx] = quest.Box[selectedBoxIdx];
			}

			// 방문 유저 quest 업데이트 
			if (selectedBoxIdx < User.Instance.VisitingUser.NpcQuest[selectedQuestIdx].Box.Count) {
				User.Instance.VisitingUser.NpcQuest[selectedQuestIdx].Box[selectedBoxIdx] = quest.Box[selectedBoxIdx];
			}

			// 도와준 기록 or 도움 요청 기록 
			UpdateReceivedHelpRequest(userInfo);
			// Help state for the visited user is refreshed after the help records are updated from
			// userInfo.
			User.Instance.RefreshHelpState(User.Instance.VisitingUserId);

			// '도움완료가가능하다.' 뱃지 갱신 
			FarmUI.Instance.friendState.CheckBtnHelpNpcQuestAvailable();

			// UI 갱신 
			MainUI.Restart(selectedQuestIdx);

			// NPC 갱신 
			NpcQuestManager manager = Farm.Farm.Instance.NpcQuestManager;
			// The farm NPC for this slot is refreshed only when a manager exists; the UI slot is
			// rebuilt either way.
			if (manager != null) {
				manager.Refresh(selectedQuestIdx);
			}
		}
	}

}

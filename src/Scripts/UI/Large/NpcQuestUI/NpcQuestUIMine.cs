/*
 * Drives the player's own NPC quest board. Slots are initialised from the quest list, and tapping
 * a box opens either a request popup or a helper's profile, storing the chosen quest, box and
 * object in inherited selection fields. The help request, partial completion and help receipt
 * coroutines then read those fields, so OnSelectBox or OnReceiveHelp has to run first. Each
 * coroutine shows the indicator, sends one action through ActionHelper and refreshes boxes, slots
 * and the farm's baskets from the reply.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Melvator.Action;
using Melvator.Farm;
using Melvator.GameAction.NpcQuest;
using Melvator.Model;
using Melvator.Response;
using Melvator.Struct;
using Melvator.Types;
using Melvator.UI;
using Melvator.UI.Screen;
using Melvator.UI.Slot;
using Melvator.Util;
using UnityEngine;
namespace Melvator
{
	namespace UI
	{
		namespace Large
		{
			public class NpcQuestUIMine : NpcQuestUIHelper
			{
				/// <summary>
				/// Set while a help-receipt request is running, so repeated taps are ignored until
				/// its coroutine ends.
				/// </summary>
				private bool IsReceiveHelp;
				public NpcQuestUIMine(NpcQuestUI ui, List<NpcQuestModel> npcQuest)
					: base(ui, npcQuest)
				{
				}
				public override void OnStart()
				{
					if (null == MainUI || null == MainUI.Slot)
						return;
					// A null quest list counts as zero quests, and every slot is still initialised
					// with its own index and this count.
					int questListCount = null != this.NpcQuest ? this.NpcQuest.Count : 0;
					for (int idx = 0; idx < MainUI.Slot.Count; ++idx)
					{
						MainUI.Slot[idx].Init(MainUI, this, idx, questListCount);
					}
					MainUI.UpdateStorageLabel();
				}
				public override void OnStart(int questIdx)
				{
					if (null == MainUI || null == MainUI.Slot)
						return;
					// An index outside the slot range falls back to initialising every slot
					// instead of failing.
					if (questIdx >= 0 && questIdx < MainUI.Slot.Count)
					{
						int questListCount = null != this.NpcQuest ? this.NpcQuest.Count : 0;
						MainUI.Slot[questIdx].Init(MainUI, this, questIdx, questListCount);
					}
					else
						OnStart();
					MainUI.UpdateStorageLabel();
				}
				public override void OnSelectBox(int questIdx, int boxIdx, GameObject obj)
				{
					// Both popups are hidden first, so at most one is shown and an early return
					// leaves neither open.
					MainUI.Popup.SetActive(false);
					MainUI.PopupHelpedInfo.SetActive(false);
					if (null == this.NpcQuest || questIdx >= this.NpcQuest.Count || null == obj)
						return;
					NpcQuestModel quest = this.NpcQuest[questIdx];
					if (null == quest || null == quest.Box || boxIdx >= quest.Box.Count)
						return;
					BoxInfo box = quest.Box[boxIdx];
					UserHelpRequestInfo helpedInfo = quest.GetHelpedSlot(questIdx, boxIdx);
					// A completed box with no helper record has nothing to show.
					if (box.Completed && null == helpedInfo)
						return;
					// Quests 0 and 1 place the popup below the box with an unrotated arrow; any
					// other index places it above, with the arrow turned 180 degrees.
					bool isTopBox = questIdx < 2;
					if (!box.Completed)
					{
						MainUI.Popup.SetActive(true);
						MainUI.Popup.transform.parent = obj.transform;
						MainUI.Popup.transform.localScale = new Vector3(1.0f, 1.0f, 1.0f);
						MainUI.Popup.transform.localPosition = isTopBox ? new Vector3(0.0f, -52.0f, 0.0f) : new Vector3(0.0f, 345.0f, 0.0f);
						int arrowY = isTopBox ? -17 : -265;
						int arrowR = isTopBox ? 0 : 180;
						MainUI.PopupArrow.transform.localPosition = new Vector3(0.0f, arrowY, 0.0f);
						MainUI.PopupArrow.transform.localRotation = Quaternion.Euler(0.0f, 0.0f, arrowR);
						int itemCount = User.Instance.GetItemCount(box.DataId);
						// NGUI colour tags wrap the count: with 3 held of 5 needed the label reads
						// "[FF5753]3[714432]/5", and the first colour switches to the second once
						// the held count reaches the required count.
						string color = itemCount >= box.Count ? "714432" : "FF5753";
						MainUI.LabelCountPopup.text = string.Format("[{0}]{1}[714432]/{2}", color, itemCount, box.Count);
						UIHelper.SetItemIcon(MainUI.IconPopup, box.DataId, 0.7f, false);
						// The help button is offered only while the quest has no helped slot yet;
						// OnHelp checks the same condition again before sending.
						bool HasHelpedSlot = quest.HasHelpedSlot(questIdx);
						MainUI.BtnHelpEnabled.SetActive(!HasHelpedSlot);
						MainUI.BtnHelpDisabled.SetActive(HasHelpedSlot);
					}
					else
					{
						MainUI.PopupHelpedInfo.SetActive(true);
						MainUI.PopupHelpedInfo.transform.parent = obj.transform;
						MainUI.PopupHelpedInfo.transform.localScale = new Vector3(1.0f, 1.0f, 1.0f);
						MainUI.PopupHelpedInfo.transform.localPosition = isTopBox ? new Vector3(0.0f, -120.0f, 0.0f) : new Vector3(0.0f, 270.0f, 0.0f);
						int arrowY = isTopBox ? 44 : -153;
						int arrowR = isTopBox ? 0 : 180;
						MainUI.PopupHelpedInfoArrow.transform.localPosition = new Vector3(0.0f, arrowY, 0.0f);
						MainUI.PopupHelpedInfoArrow.transform.localRotation = Quaternion.Euler(0.0f, 0.0f, arrowR);
						Profile.SetProfile(MainUI, MainUI.HelpedProfileObj, helpedInfo.UserProfileUrl);
						MainUI.LabelHelpedLevel.text = helpedInfo.UserLevel.ToString();
						MainUI.LabelHelpedName.text = helpedInfo.UserName;
						selectedHelpedUserId = helpedInfo.UserId;
					}
					// The selection is stored after either popup opens, and OnHelp and
					// OnPartlyCompleteStart read it instead of taking arguments.
					selectedId = quest.Id;
					selectedQuestIdx = questIdx;
					selectedBoxIdx = boxIdx;
					selectedBox = obj;
				}
				public override void OnHelp()
				{
					if (null == NpcQuest || selectedQuestIdx >= NpcQuest.Count)
						return;
					NpcQuestModel quest = NpcQuest[selectedQuestIdx];
					if (null == quest || null == quest.Box || selectedBoxIdx >= quest.Box.Count)
						return;
					bool HasHelpedSlot = quest.HasHelpedSlot(selectedQuestIdx);
					if (HasHelpedSlot)
						return;
					// The request parameter joins quest id, quest index and box index with colons,
					// so quest 12, slot 1, box 2 gives "12:1:2".
					string helpParamValue = string.Format("{0}:{1}:{2}", quest.Id, selectedQuestIdx, selectedBoxIdx);
					MainUI.StartCoroutine(OnHelpCoroutine(helpParamValue));
				}
				private IEnumerator OnHelpCoroutine(string helpParamValue)
				{
					MainUI.Popup.SetActive(false);
					UIManager.Instance.ShowIndicator();
					ActionHelper<ResponseBase> helper = new ActionHelper<ResponseBase>(new NpcQuestHelpRequestAction(User.Instance.Context, helpParamValue, selectedQuestIdx, selectedBoxIdx)
					{
						GameObject = MainUI.gameObject
					});
					yield return helper.StartCoroutine(delegate (ResponseBase response)
					{
						UIManager.Instance.HideIndicator();
						UpdateBox(selectedQuestIdx, selectedBoxIdx);
						return true;
					}, delegate (ResponseBase response)
					{
						UIManager.Instance.HideIndicator();
						// AlreadyHelped is handled like success by refreshing the box and
						// returning true; any other failure returns false.
						if (response.Result == ResultType.AlreadyHelped)
						{
							UpdateBox(selectedQuestIdx, selectedBoxIdx);
							return true;
						}
						return false;
					});
				}
				public override void OnPartlyCompleteStart(Dictionary<string, int> lackMaterial)
				{
					MainUI.StartCoroutine(OnPartlyCompleteCoroutine(lackMaterial));
				}
				private IEnumerator OnPartlyCompleteCoroutine(Dictionary<string, int> lackMaterial)
				{
					UIManager.Instance.ShowIndicator();
					ActionHelper<ResponseNpcQuest> helper = new ActionHelper<ResponseNpcQuest>(new NpcQuestPartlyCompleteAction(User.Instance.Context, selectedId, selectedQuestIdx, selectedBoxIdx, string.Empty, lackMaterial)
					{
						GameObject = MainUI.gameObject
					});
					yield return helper.StartCoroutine(delegate (ResponseNpcQuest response)
					{
						UIManager.Instance.HideIndicator();
						AfterPartlyComplete(response.NpcQuest, response.UserInfo);
						FarmUI.Instance.questList.UpdateNpcQuest();
						// A successful reply can still report that the box was finished already,
						// which only adds a floating notice over the tapped box.
						if (response.IsAlreadyCompleted)
							FloatingMessage.Create(L.Get("Adv.AlreadyCompleted"), selectedBox);
						return true;
					}, delegate (ResponseNpcQuest response)
					{
						UIManager.Instance.HideIndicator();
						// An AlreadyCompleted failure applies the returned quest state just as
						// success does, and returns true.
						if (response.Result == ResultType.AlreadyCompleted)
						{
							AfterPartlyComplete(response.NpcQuest, response.UserInfo);
							FarmUI.Instance.questList.UpdateNpcQuest();
							FloatingMessage.Create(L.Get("Adv.AlreadyCompleted"), selectedBox);
							return true;
						}
						return false;
					});
					// The selection is cleared only after the awaited request has finished, so
					// another box must be selected before the next request.
					selectedBox = null;
					selectedId = -1;
					selectedBoxIdx = -1;
					selectedQuestIdx = -1;
					selectedHelpedUserId = string.Empty;
				}
				public override void OnReceiveHelp(int questIdx, int boxIdx)
				{
					if (IsReceiveHelp)
						return;
					IsReceiveHelp = true;
					// Stores the selection here instead of through OnSelectBox, because the
					// coroutine and its callback read it.
					NpcQuestModel quest = NpcQuest[questIdx];
					selectedId = quest.Id;
					selectedQuestIdx = questIdx;
					selectedBoxIdx = boxIdx;
					MainUI.StartCoroutine(OnReceiveHelpCoroutine());
				}
				private IEnumerator OnReceiveHelpCoroutine()
				{
					UIManager.Instance.ShowIndicator();
					ActionHelper<ResponseBase> helper = new ActionHelper<ResponseBase>(new NpcQuestHelpReceivedAction(User.Instance.Context, selectedId, selectedQuestIdx, selectedBoxIdx)
					{
						GameObject = MainUI.gameObject
					});
					yield return helper.StartCoroutine(delegate (ResponseBase response)
					{
						UIManager.Instance.HideIndicator();
						UpdateBox(selectedQuestIdx, selectedBoxIdx);
						
						// After the box refresh, this quest's basket indicator reflects whether
						// anyone has helped, and the slot runs its completion step once every box
						// is done.
						NpcQuestModel quest = User.Instance.NpcQuest[selectedQuestIdx];
						NpcQuestSlot questSlot = MainUI.Slot[selectedQuestIdx];
						Farm.Farm.Instance.NpcQuestManager.BasketControllers[selectedQuestIdx].SetIndicator(quest.SomeoneHelped());
						
						if (quest.IsCompletedAll())
						{
							questSlot.OnComplete();
						}
						return true;
					}, null);
					// The flag is released after the awaited request returns, whatever its
					// outcome.
					IsReceiveHelp = false;
				}
				/// <summary>
				/// Applies a partly completed box from the server. It marks the selected box
				/// completed in the returned quest, copies that box into both this helper's list
				/// and the user's list, updates received help requests, restarts the UI, and
				/// reinitialises every basket through NpcQuestManager when one exists.
				/// </summary>
				private void AfterPartlyComplete(NpcQuestModel quest, UserPartInfo userInfo)
				{
					// Each list's bounds are checked separately, because the returned quest and
					// the two stored lists are tested independently.
					if (null != quest.Box && selectedBoxIdx < quest.Box.Count)
						quest.Box[selectedBoxIdx].Completed = true;
					if (selectedBoxIdx < NpcQuest[selectedQuestIdx].Box.Count)
						NpcQuest[selectedQuestIdx].Box[selectedBoxIdx] = quest.Box[selectedBoxIdx];
					if (selectedBoxIdx < User.Instance.NpcQuest[selectedQuestIdx].Box.Count)
						User.Instance.NpcQuest[selectedQuestIdx].Box[selectedBoxIdx] = quest.Box[selectedBoxIdx];
					UpdateReceivedHelpRequest(userInfo);
					MainUI.Restart();
					NpcQuestSlot questSlot = MainUI.Slot[selectedQuestIdx];
					// OnComplete runs only when the returned quest reports every box completed.
					if (quest.IsCompletedAll())
					{
						questSlot.OnComplete();
					}
					NpcQuestManager npcManager = Farm.Farm.Instance.NpcQuestManager;
					if( null != npcManager )
					{
						npcManager.InitAll();
					}
				}
			}
		}
	}
}

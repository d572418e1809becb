/*
 * Provides a shared base for NPC quest screen logic that works on an NpcQuestUI and its quest
 * list. Subclasses supply starting, box selection, help requests, the actual partial-completion
 * request and received help. OnPartlyComplete hides the popups, checks the selected quest and box,
 * then either warns, offers to buy missing materials, asks for a last-use confirmation, or goes
 * straight to OnPartlyCompleteStart. UpdateReceivedHelpRequest and UpdateBox let subclasses write
 * help results into the model and redraw one box slot. Nothing here assigns the selection fields
 * beyond their initial values, so they must be set before the methods that read them are called.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

using Melvator;
using Melvator.Action;
using Melvator.Data;
using Melvator.Farm;
using Melvator.GameAction.NpcQuest;
using Melvator.Model;
using Melvator.Network;
using Melvator.Response;
using Melvator.Util;
using Melvator.Struct;
using Melvator.UI.Slot;
using Melvator.UnityUtils;

namespace Melvator.UI.Large
{
    public abstract class NpcQuestUIHelper {
        protected NpcQuestUI MainUI;
        /// <summary>
        /// Holds the list reference it is given; UpdateNpcQuest swaps in a new reference.
        /// </summary>
        protected List<NpcQuestModel> NpcQuest;
        protected GameObject selectedBox;

        /// <summary>
        /// -1 means nothing is selected.
        /// </summary>
        protected int selectedId                        = -1;
        protected int selectedQuestIdx                  = -1;
        protected int selectedBoxIdx                    = -1;
        /// <summary>
        /// An empty string means no helper is selected, and OnVisit does nothing.
        /// </summary>
        protected string selectedHelpedUserId           = string.Empty;

        public NpcQuestUIHelper(NpcQuestUI ui, List<NpcQuestModel> npcQuest) {
            this.MainUI         = ui;
            this.NpcQuest       = npcQuest;
        }

        /// <summary>
        /// replace quest list
        /// </summary>
        /// <param name="npcQuest"></param>
        public void UpdateNpcQuest(List<NpcQuestModel> npcQuest) {
            this.NpcQuest       = npcQuest;
        }

        /// <summary>
        /// get quest by index (null when out of range)
        /// </summary>
        /// <param name="questIdx"></param>
        /// <returns></returns>
        public NpcQuestModel GetQuest(int questIdx) {
            if (NpcQuest == null || questIdx >= NpcQuest.Count) return null;
            return NpcQuest[questIdx];
        }

        /// <summary>
        /// on start npc quest (complete logic)
        /// </summary>
        public abstract void OnStart();
        public abstract void OnStart(int questIdx);

        /// <summary>
        /// when single box is selected.
        /// </summary>
        /// <param name="questIdx"></param>
        /// <param name="boxIdx"></param>
        /// <param name="obj"></param>
        public abstract void OnSelectBox(int questIdx, int boxIdx, GameObject obj);

        /// <summary>
        /// on request border for help.
        /// </summary>
        public abstract void OnHelp();

        /// <summary>
        /// provided implementation
        /// </summary>
        public void OnPartlyComplete() {
            // All three popups are hidden first, even when a later check returns early.
            this.MainUI.Popup.SetActive(false);
            this.MainUI.PopupHelp.SetActive(false);
            this.MainUI.PopupHelpedInfo.SetActive(false);
            if (NpcQuest == null || selectedQuestIdx >= NpcQuest.Count) return;
            NpcQuestModel quest         = NpcQuest[selectedQuestIdx];
            // An invalid quest or box selection stops here without any message.
            if (quest == null || quest.Box == null || selectedBoxIdx >= quest.Box.Count) return;
            BoxInfo box                 = quest.Box[selectedBoxIdx];

            // A box that is already completed only gets an alert; no request is sent.
            if (box.Completed) {
                UI.small.AlertUI alert  = UIManager.Instance.Open<UI.small.AlertUI>();
                if (alert != null) {
                    alert.Show(L.Get("Adv.AlreadyCompleted", true));
                }
                return;
            }

            // A shortfall opens the buy screen for the missing amount. For example, a box needing
            // 5 with 2 owned lists 3, and OnPartlyCompleteStart is the buy screen's callback.
            int ownCount                = User.Instance.GetItemCount(box.DataId);
            // check material remains
            if (ownCount < box.Count) {
                Dictionary<string, int> lackMaterial    = new Dictionary<string, int>();
                lackMaterial.Add(box.DataId, box.Count - ownCount); // not owned

                UI.small.BuyResourceUI buyUi        = UIManager.Instance.Open<UI.small.BuyResourceUI>();
                if (buyUi != null) {
                    buyUi.SetInfoWithoutAction(lackMaterial, OnPartlyCompleteStart, null);
                    buyUi.Show(lackMaterial, string.Empty, string.Empty);
                }
                return;
            }

            // check last use
            string lastUse          = string.Empty;
            // When CheckWillRemain returns false, ShowLastUse asks for confirmation with lastUse,
            // and confirming calls OnPartlyCompleteStart(null).
            if (!User.Instance.CheckWillRemain(box.DataId, box.Count, true, out lastUse)) {
                CommonHelper.ShowLastUse(lastUse, new EventDelegate(delegate() {
                    OnPartlyCompleteStart(null);
                }));
                return;
            }

            // Every check has passed; null means no materials are missing.
            OnPartlyCompleteStart(null);
        }

        /// <summary>
        /// Called here with null once materials suffice, and also handed to the buy screen as its
        /// callback.
        /// </summary>
        public abstract void OnPartlyCompleteStart(Dictionary<string, int> lackMaterial);

        /// <summary>
        /// when receive help from surprise slot
        /// </summary>
        /// <param name="questIdx"></param>
        /// <param name="boxIdx"></param>
        public abstract void OnReceiveHelp(int questIdx, int boxIdx);

        /// <summary>
        /// update model when help was completed.
        /// </summary>
        /// <param name="userInfo"></param>
        protected void UpdateReceivedHelpRequest(UserPartInfo userInfo) {
            // Reads the current selection rather than taking parameters. The helped-slot record is
            // changed in place, so a later UpdateBox shows the new helper.
            NpcQuestModel quest         = NpcQuest[selectedQuestIdx];
            UserHelpRequestInfo helped  = quest.GetHelpedSlot(selectedQuestIdx, selectedBoxIdx);            
            if (helped != null && userInfo != null) {
                helped.UserId           = userInfo.UserId;
                helped.UserLevel        = userInfo.Level;
                helped.UserName         = userInfo.Name;
                helped.UserProfileUrl   = userInfo.ProfileUrl;
            }
        }

        /// <summary>
        /// update box slot.
        /// </summary>
        /// <param name="questIdx"></param>
        /// <param name="boxIdx"></param>
        protected void UpdateBox(int questIdx, int boxIdx) {
            // Skips the update when either the slot list or the quest list has no entry at
            // questIdx.
            if (MainUI.Slot == null || questIdx >= MainUI.Slot.Count || NpcQuest == null || questIdx >= NpcQuest.Count) return;
            NpcQuestModel quest         = NpcQuest[questIdx];

            NpcQuestSlot slot           = MainUI.Slot[questIdx];
            // Also skips it when the slot or the quest has no box at boxIdx.
            if (slot == null || slot.Box == null || boxIdx >= slot.Box.Count || quest == null || quest.Box == null || boxIdx >= quest.Box.Count) return;
            BoxInfo box                 = quest.Box[boxIdx];

            NpcQuestBoxSlot boxSlot     = slot.Box[boxIdx];
            UserHelpRequestInfo helped  = quest.GetHelpedSlot(questIdx, boxIdx);
            // The box slot is redrawn with the box data and any helper record for that position.
            boxSlot.Show(MainUI, questIdx, boxIdx, box, helped);

            // show quest arrow
            NpcQuestManager manager     = Farm.Farm.Instance.NpcQuestManager;
            if (manager != null) {
                // The quest arrow refresh uses selectedQuestIdx, and only runs when the farm has a
                // quest manager.
                manager.Refresh(selectedQuestIdx);
            }
        }

        /// <summary>
        /// visit helped neighbor
        /// </summary>
        public void OnVisit() {
            // Does nothing when no helper is selected or the helper is the current user.
            if (string.IsNullOrEmpty(selectedHelpedUserId) || User.Instance.UserId == selectedHelpedUserId) return;
            FriendVisitHelper.Visit(selectedHelpedUserId);
        }
    }
}

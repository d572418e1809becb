/*
 * Shows one delivery box of an NPC quest. Show stores the quest index, box index and box, then
 * notes whether another user was asked for help (a non-null helpedSlot). IsHelpCompleted decides
 * whether that help counts as done. The check mark, helper profile, help-received marker, cover
 * and icon are toggled one way when visiting another farm and another way on the player's own
 * farm. OnSelectBox routes taps: on the own farm, a helped, completed box whose help is not yet
 * received calls OnReceiveHelp, and every other tap calls OnSelectBox. Clear hides the parts
 * before reuse.
 */
using Melvator.Data;
using Melvator.Farm;
using Melvator.Model;
using Melvator.Struct;
using Melvator.Types;
using Melvator.UI.Large;
using Melvator.Util;
using UnityEngine;

namespace Melvator.UI.Slot
{
    public class NpcQuestBoxSlot : MonoBehaviour
    {
        public UISprite Icon;
        public UILabel LabelCount;
        public GameObject Cover;
        public GameObject HelpObj;
        public GameObject ProfileObj;
        public GameObject Check;
        public GameObject HelpReceiveObj;

        private NpcQuestUI ui;
        private int questIdx;
        private int boxIdx;
        private bool isHelped;
        /// <summary>
        /// These fields are kept from the last Show call so that OnSelectBox can route a tap
        /// without new arguments.
        /// </summary>
        private BoxInfo box;

        public void Clear()
        {
            Icon.gameObject.SetActive(false);
            Cover.SetActive(false);
            HelpObj.SetActive(false);
            ProfileObj.SetActive(false);
            Check.SetActive(false);
            HelpReceiveObj.SetActive(false);
        }

        public void Show(NpcQuestUI ui, int questIdx, int boxIdx, BoxInfo box, UserHelpRequestInfo helpedSlot)
        {
            this.ui = ui;
            this.questIdx = questIdx;
            this.boxIdx = boxIdx;
            this.box = box;

            isHelped = helpedSlot != null;

            bool isHelpCompleted = IsHelpCompleted(box.Completed, helpedSlot);

            // This compares the user's own stock of the box's item with the amount the box asks
            // for.
            bool itemCountEnough = User.Instance.GetItemCount(box.DataId) >= box.Count;
            // A box can be checked while visiting only when help was asked for it, that help is
            // not yet completed, and the box is still open.
            bool needCheck = isHelped && !isHelpCompleted && !box.Completed;
            if (User.Instance.IsVisiting)
            {
                // A visitor sees the check mark only on boxes they could fill for the host. The
                // helper's profile appears once the help is completed.
                Check.SetActive(needCheck && itemCountEnough);
                ProfileObj.SetActive(isHelpCompleted);
                if (isHelped && box.Completed)
                {
                    Profile.SetProfile(ui, ProfileObj, helpedSlot.UserProfileUrl);
                }
            }
            else
            {
                // On the own farm, any open box the user has enough items for is checked. A
                // completed help shows the profile once received, or the receive marker while
                // still pending.
                Check.SetActive(!box.Completed && itemCountEnough);
                ProfileObj.SetActive(isHelpCompleted && box.IsHelpReceived == true);
                HelpReceiveObj.SetActive(isHelpCompleted == true && box.IsHelpReceived == false);
                if (isHelped && box.Completed && box.IsHelpReceived == true)
                {
                    Profile.SetProfile(ui, ProfileObj, helpedSlot.UserProfileUrl);
                }
            }

            // A completed box shows its cover and hides both the icon and the count.
            Cover.SetActive(box.Completed);
            Icon.gameObject.SetActive(!box.Completed);
            LabelCount.gameObject.SetActive(!box.Completed);

            if (!box.Completed)
            {
                UIHelper.SetItemIcon(Icon, box.DataId, 0.65f);
                LabelCount.text = string.Format("x{0}", box.Count);
            }

            // The help marker flags a box that still has an open help request.
            HelpObj.SetActive(isHelped && !box.Completed);
        }

        private bool IsHelpCompleted(bool isBoxCompleted, UserHelpRequestInfo helpObject)
        {
            // Help counts as completed only for a completed box with a helper whose user id is not
            // empty.
            if (helpObject == null || !isBoxCompleted)
            {
                return false;
            }

            if (string.IsNullOrEmpty(helpObject.UserId))
            {
                return false;
            }

            // On the own farm, a helper id equal to the player's own id is not counted, so no
            // profile or receive marker appears for the player themselves.
            if (!User.Instance.IsVisiting && 
                !string.IsNullOrEmpty(helpObject.UserId) 
                && helpObject.UserId == User.Instance.UserId)
            {
                return false;
            }
            return true;
        }

        public void OnSelectBox()
        {
            // Taps are ignored while the quest NPC is moving; the key is passed to IsNpcMoving.
            if (ui == null || ui.IsNpcMoving(questIdx, "NpcQuest.Wait.Come"))
            {
                return;
            }

            if (isHelped)
            {
                if (box.Completed && box.IsHelpReceived == false)
                {
                    if (!User.Instance.IsVisiting)
                    {
                        ui.OnReceiveHelp(questIdx, boxIdx);
                        return;
                    }
                }
            }
            ui.OnSelectBox(questIdx, boxIdx, gameObject);
        }
    }
}

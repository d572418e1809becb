/*
 * Shows one step of the newbie event mission list in one of three states. SetCurrent shows the
 * active mission with either a submit or a complete button, and switches it to a yellow shortcut
 * look when the requirement is not met. SetPrev dims a finished mission and shows a clear mark and
 * a full bar. SetNext shows a locked placeholder with the step's position in the list. SetCurrent
 * and SetPrev both end in Init, which scales and places the mission icon, fills the shared
 * QuestMissionSlot from the event's progress count, and shows the owned item count for submit
 * missions.
 */
using UnityEngine;
using Melvator.Types;
using Melvator.Data;
using Melvator.Farm;
using Melvator.UI.Screen;
using Melvator.Struct;
using Melvator.Util;

namespace Melvator.UI.Slot
{
    public class EventNewbieSlot : MonoBehaviour
    {
        public UIWidget Widget;

        public GameObject LockObj;

        public QuestMissionSlot MissionSlot;

        public GameObject Clear;
        public UIButton BtnSubmit;
        public UILabel LabelBtnSubmit;

        public UIButton BtnComplete;
        public UILabel LabelBtnComplete;
        public UILabel LabelListCount;

        //미션요구사항이 인벤토리에서 오는 경우 보유중인 수량을 남겨줌
        public UILabel OwnCount;

        /// <summary>
        /// Button and label in use for the current mission, chosen in SetCurrent between the submit
        /// and complete pair.
        /// </summary>
        UIButton btn;
        UILabel labelBtn;
        /// <summary>
        /// Set only by SetPrev and passed on to MissionSlot.SetData.
        /// </summary>
        bool isPrev;

        public void SetCurrent(int index, QuestMissionData mission)
        {
            Widget.alpha = 1f;
            LockObj.SetActive(false);

            EventNewbieInfo eventNewbie = User.Instance.EventNewbie;
            // Without event data the slot keeps its alpha and lock state but gets no buttons or
            // mission data.
            if (null == eventNewbie)
            {
                return;
            }

            if (null == BtnSubmit || null == BtnComplete || null == LabelBtnSubmit || null == LabelBtnComplete)
            {
                return;
            }

            // The mission counts as done when the event's progress count has reached the mission's
            // required count.
            bool enabled = eventNewbie.Count >= mission.Count;
            bool isSubmit = MissionType.EventQuestSubmit == mission.Type;
            // Gather and board-quest missions that are not done get a shortcut button instead of a
            // disabled one.
            bool isMission = ((MissionType.FieldGather == mission.Type) || (MissionType.BoardQuestComplete == mission.Type));

            BtnSubmit.gameObject.SetActive(isSubmit);
            LabelBtnSubmit.gameObject.SetActive(isSubmit);
            BtnComplete.gameObject.SetActive(!isSubmit);
            LabelBtnComplete.gameObject.SetActive(!isSubmit);

            btn = isSubmit ? BtnSubmit : BtnComplete;
            labelBtn = isSubmit ? LabelBtnSubmit : LabelBtnComplete;

            var btnSprite = btn.GetComponent<UISprite>();
            if(isSubmit)
            {
                // A submit mission whose item the user owns none of becomes a shortcut; with items
                // owned, the submit button keeps its existing label and sprite.
                if(User.Instance.GetItemCount(mission.ParamId) <= 0)
                { 
                    labelBtn.text = L.Get("Btn.Shortcut");
                    labelBtn.effectColor = ConstButtonColor.labelOutlineEnabledYellow;
                    btn.normalSprite = "button_yellow";
                }
            }
            else if(isMission && !enabled)
            {
                labelBtn.text = L.Get("Btn.Shortcut");
                labelBtn.effectColor = ConstButtonColor.labelOutlineEnabledYellow;
                btn.normalSprite = "button_yellow";
            }
            else
            {
                // In the remaining cases the button is enabled only when done. Its sprite drops to
                // 150/255 alpha when not done, and the outline uses the enabled or disabled green.
                btn.isEnabled = enabled;
                if(null != btnSprite && !enabled)
                {
                    btnSprite.alpha = 150f / 255f;
                }
                labelBtn.effectColor = enabled ? ConstButtonColor.labelOutlineEnabledGreen : ConstButtonColor.labelOutlineDisabledGreen;
            }
            
            Clear.SetActive(false);

            MissionSlot.progressBar.gameObject.SetActive(true);
            MissionSlot.icon.gameObject.SetActive(true);

            Init(index, mission);
        }

        public void SetPrev(int index, QuestMissionData mission)
        {
            Widget.alpha = 0.35f;
            LockObj.SetActive(false);

            BtnSubmit.gameObject.SetActive(false);
            LabelBtnSubmit.gameObject.SetActive(false);
            BtnComplete.gameObject.SetActive(false);
            LabelBtnComplete.gameObject.SetActive(false);

            Clear.SetActive(true);

            MissionSlot.progressBar.gameObject.SetActive(true);
            MissionSlot.progressBar.backgroundWidget.enabled = false;
            MissionSlot.icon.gameObject.SetActive(true);

            isPrev = true;
            Init(index, mission);

            // Set after Init so the bar is full no matter what SetData filled in.
            MissionSlot.progressBar.value = 1f;
        }

        public void SetNext(int index, int total)
        {
            Widget.alpha = 1f;
            LockObj.SetActive(true);

            BtnSubmit.gameObject.SetActive(false);
            LabelBtnSubmit.gameObject.SetActive(false);
            BtnComplete.gameObject.SetActive(false);
            LabelBtnComplete.gameObject.SetActive(false);

            Clear.SetActive(false);

            MissionSlot.progressBar.gameObject.SetActive(false);
            MissionSlot.icon.gameObject.SetActive(false);

            // The position is shown 1-based, so index 2 of 7 passes 3 and 7 to the format.
            LabelListCount.text = L.Format("Label.EventQuestWeeklyListCount", index + 1, total);
        }

        void Init(int index, QuestMissionData mission)
        {
            EventNewbieInfo eventNewbie = User.Instance.EventNewbie;
            if (null == eventNewbie)
            {
                return;
            }

            bool isSubmit = MissionType.EventQuestSubmit == mission.Type;
            // Submit mission icons are drawn smaller (0.64) and raised 14 units; all other
            // missions use scale 1 and y 0.
            if (isSubmit)
            {
                MissionSlot.IconScale = 0.64f;
            }
            else
            {
                MissionSlot.IconScale = 1f;
            }
            MissionSlot.SetData(mission, eventNewbie.Count, isPrev);
            // The icon is only moved while active; SetCurrent and SetPrev both activate it before
            // calling Init.
            if(MissionSlot.icon.gameObject.activeSelf)
            {
                Vector3 localPosition = MissionSlot.icon.transform.localPosition;
                localPosition.y = (isSubmit ? 14f : 0f);
                MissionSlot.icon.transform.localPosition = localPosition;
            }

            //데코가 아니고 아이템인 경우 보유중인 수량도 UI에 남겨줌
            if(null != OwnCount)
            {
                OwnCount.gameObject.SetActive(isSubmit);
                if (isSubmit)
                {
                    OwnCount.text = User.Instance.GetItemCount(mission.ParamId).ToString();
                }
            }
        }
    }
}

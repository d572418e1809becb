/*
 * A quest sidebar button reused for four roles: an ordinary quest through SetData, the adventure
 * through SetAsAdv, the board quest through SetAsBoardQuest and the NPC quest through
 * SetAsNpcQuest. Each of these starts with Init to reset visuals and flags. Awake adds a gentle
 * pulsing scale. Start localises the tag labels and, for the role flagged at that moment,
 * subscribes a checker to item earn and spend events so CheckMark tracks whether items can be
 * handed in now; OnDestroy removes that subscription. In the adventure role a coroutine refreshes
 * the remaining-time label every second while the object is enabled.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Melvator.Data;
using Melvator.Farm;
using Melvator.GameEvent;
using Melvator.Model;
using Melvator.Struct;
using Melvator.UnityUtils;
using Melvator.Util;
using UnityEngine;

namespace Melvator.UI.Screen
{
    public class QuestListButton : MonoBehaviour
    {
        /// <summary>
        /// Background sprite names: index 0 for normal buttons, index 1 for social quests.
        /// </summary>
        private string[] btnBg=new string[2]{"UI_lefticon_bg", "UI_151223_lefticon_bg2" };
        // public
        public GameObject Bg;
        public GameObject Effect;
        public Transform Portraits;
        public GameObject PortraitBoardQuest;
        public GameObject PortraitSocialQuest;
        public GameObject PortraitNpcQuest;
        public GameObject Adv;
        public GameObject NewTag;
        public GameObject CompleteTag;
        public GameObject ProgressTag;
        public UILabel NewLabel;
        public UILabel CompleteLabel;
        public UILabel ProgressLabel;
        public UILabel TimeLabel;
        public UILabel Label;
        public UILabel LabelSocial;
        public GameObject CheckMark;

        public string QuestType;
        public string QuestId;
        public bool IsForAdv;
        public bool IsItemRequestQuest;
        public bool IsAdvNewTag;
        public bool IsForBoardQuest;
        public bool IsForNpcQuest;
        public bool EventQuestTimerCoroutine;

        // private variables
        private TweenScale tween;
        private UISprite btnSprite;

        // protected, private methods
        private void Awake()
        {
            // The tween ping-pongs over one second between normal scale and 4% larger in x and y,
            // giving a constant pulse.
            tween = gameObject.AddComponent<TweenScale>();

            tween.style = UITweener.Style.PingPong;
            tween.duration = 1.0f;
            tween.from = Vector3.one;
            tween.to = new Vector3(1.04f, 1.04f, 1.0f);
            tween.ResetToBeginning();

            tween.PlayForward();
            // The sprite is optional; every use of it is null-checked.
            btnSprite = gameObject.GetComponent<UISprite>();
        }

        private void Start()
        {
            UISprite newTag = NewTag.GetComponent<UISprite>();
            UISprite completeTag = CompleteTag.GetComponent<UISprite>();
            UISprite progressTag = ProgressTag.GetComponent<UISprite>();

            // Each tag is sized to its localised text plus 50 pixels of padding. A missing label
            // or sprite leaves that tag untouched.
            if (newTag != null && NewLabel != null)
            {
                NewLabel.text = L.Get("New!", true);
                newTag.width = NewLabel.width + 50;
            }

            if (completeTag != null && CompleteLabel != null)
            {
                CompleteLabel.text = L.Get("Complete!", true);
                completeTag.width = CompleteLabel.width + 50;
            }

            if (progressTag != null && ProgressLabel != null)
            {
                ProgressLabel.text = L.Get("Progress!", true);
                progressTag.width = ProgressLabel.width + 50;
            }

            // Only one checker is wired, chosen by the flags as they stand when Start runs, so the
            // role has to be set before the first frame for the check mark to follow item changes.
            // The direct call draws the initial state.
            if (IsForAdv)
            {
                GameEvent.GameEvent.ItemEarn += CheckItemAdv;
                GameEvent.GameEvent.ItemSpend += CheckItemAdv;
                CheckItemAdv(null, null);
            }
            else if (IsForBoardQuest)
            {
                GameEvent.GameEvent.ItemEarn += CheckItemBoardQuest;
                GameEvent.GameEvent.ItemSpend += CheckItemBoardQuest;
                CheckItemBoardQuest(null, null);
            }
            else if (IsForNpcQuest)
            {
                GameEvent.GameEvent.ItemEarn += CheckItemNpcQuest;
                GameEvent.GameEvent.ItemSpend += CheckItemNpcQuest;
                CheckItemNpcQuest(null, null);
            }
        }

        private void OnDestroy()
        {
            if (IsForAdv)
            {
                GameEvent.GameEvent.ItemEarn -= CheckItemAdv;
                GameEvent.GameEvent.ItemSpend -= CheckItemAdv;
            }
            else if (IsForBoardQuest)
            {
                GameEvent.GameEvent.ItemEarn -= CheckItemBoardQuest;
                GameEvent.GameEvent.ItemSpend -= CheckItemBoardQuest;
            }
            else if (IsForNpcQuest)
            {
                GameEvent.GameEvent.ItemEarn -= CheckItemNpcQuest;
                GameEvent.GameEvent.ItemSpend -= CheckItemNpcQuest;
            }
        }

        // ==============================================
        // public

        public void CheckItemAdv(object sender, ItemEventArgs e)
        {
            if (!IsForAdv)
            {
                return;
            }

            // Without an adventure or its order list the check mark is left as it was.
            if (User.Instance.AdvQuest == null || User.Instance.AdvQuest.Orders == null)
            {
                return;
            }

            bool enable = false;

            if (User.Instance.AdvQuest.IsInProgress())
            {
                // The mark lights if any open order can be filled from stock. For example, an
                // order for 3 of an item lights it when 3 or more are held. Completed orders are
                // skipped.
                List<AdvQuestPartInfo> orders = User.Instance.AdvQuest.Orders;
                for (int i = 0; i < orders.Count; i++)
                {
                    if (orders[i].IsCompleted)
                    {
                        continue;
                    }

                    int count = User.Instance.GetItemCount(orders[i].DataId);
                    if (count >= orders[i].Count)
                    {
                        enable = true;
                        break;
                    }
                }
            }

            CheckMark.SetActive(enable);
        }

        public void CheckItemBoardQuest(object sender, ItemEventArgs e)
        {
            if (!IsForBoardQuest)
            {
                return;
            }

            // Board quest state lives on the farm board's BoardQuestObject. The mark lights at the
            // first slot whose BoardQuestCheck passes.
            BoardQuestObject BQObj = Farm.Farm.Instance.Board.GetComponent<BoardQuestObject>();

            if (BQObj == null)
            {
                return;
            }

            bool enable = false;

            for (int i = 0; i < BQObj.Quests.Length; i++)
            {
                if (BQObj.BoardQuestCheck(i))
                {
                    enable = true;
                    break;
                }
            }

            CheckMark.SetActive(enable);
        }

        public void CheckItemNpcQuest(object sender, ItemEventArgs e)
        {
            if (!IsForNpcQuest)
            {
                return;
            }

            List<NpcQuestModel> quests = User.Instance.NpcQuest;
            if (quests == null)
            {
                return;
            }

            bool enable = false;
            long timestamp = Timer.GetTimestamp();
            // Quests not yet started, fully completed or with a reward waiting are ignored. The
            // first remaining quest that CanFillBox lights the mark.
            foreach (NpcQuestModel quest in quests)
            {
                if (timestamp < quest.StartedAt)
                {
                    continue;
                }

                if (quest.IsCompletedAll())
                {
                    continue;
                }

                if (quest.HasReward())
                {
                    continue;
                }

                if (quest.CanFillBox())
                {
                    enable = true;
                    break;
                }
            }

            CheckMark.SetActive(enable);
        }

        private IEnumerator UpdateAdvTime()
        {
            // Loops until the coroutine is stopped, which Unity does when the object is disabled.
            // OnEnable starts it again in the adventure role.
            while (true)
            {
                if (TimeLabel != null)
                {
                    TimeLabel.text = Timer.ToString(StaticObjects.Instance.AdvRemainTime);
                }

                yield return new WaitForSeconds(1.0f);
            }
        }

        public void Init()
        {
            // Resets to a blank normal button. CheckMark, PortraitNpcQuest and TimeLabel are
            // optional and null-checked.
            HideAllTags();

            Bg.SetActive(true);
            Portraits.gameObject.SetActive(false);
            PortraitBoardQuest.SetActive(false);
            PortraitSocialQuest.SetActive(false);

            if (CheckMark != null)
            {
                CheckMark.SetActive(false);
            }

            if (PortraitNpcQuest != null)
            {
                PortraitNpcQuest.SetActive(false);
            }

            Label.text = string.Empty;

            if (null != TimeLabel)
            {
                TimeLabel.text = string.Empty;
            }

            Adv.SetActive(false);
            Effect.SetActive(false);

            if (null != btnSprite) btnSprite.spriteName = btnBg[0];

            // Identity and role flags are cleared so a reused button drops its earlier role.
            QuestType = null;
            QuestId = null;
            IsForAdv = false;
            IsAdvNewTag = false;
            IsForBoardQuest = false;
        }

        public void HideAllTags()
        {
            NewTag.SetActive(false);
            ProgressTag.SetActive(false);
            CompleteTag.SetActive(false);
            Effect.SetActive(false);
        }

        public void SetData(string questType, string questId, bool isNew, bool isComplete, bool isProgress = false)
        {
            Init();

            // Renames the GameObject after the quest type.
            name = questType;

            // Complete wins over new for the tag, while the glow effect shows for either.
            NewTag.SetActive(!isComplete && isNew);
            CompleteTag.SetActive(isComplete);
            Effect.SetActive(isNew || isComplete);

            // The progress tag appears for two seconds, and only for a quest that is in progress
            // but neither new nor complete.
            if (!isComplete && !isNew && isProgress)
            {
                StartCoroutine(ShowProgressTag());
            }
            else
            {
                ProgressTag.gameObject.SetActive(false);
            }

            Label.text = L.Get("Label.Quest", true);

            QuestData data;
            // An unknown quest id keeps the default quest label and shows no portrait.
            if (Data.ConstData.Instance.Quest.TryGetValue(questId, out data))
            {
                if (data.Missions != null && data.Missions.Count > 0)
                {
                    QuestMissionData info = data.Missions[0];

                    // Only the first mission decides the look. A Social quest type, or a first
                    // mission of VisitFarmQuest or BoardWrite, makes a social button: social
                    // portrait and background, with no portrait icon or label.
                    bool isSocialQuest = data.Type.Equals("Social") || info.Type == Types.MissionType.VisitFarmQuest ||
                                         info.Type == Types.MissionType.BoardWrite;
                    PortraitSocialQuest.SetActive(isSocialQuest);
                    if (isSocialQuest)
                    {
                        if (null != LabelSocial)
                            LabelSocial.text = L.Get("Label.SocialQuest", true);
                    }

                    Portraits.gameObject.SetActive(!isSocialQuest);
                    if (Portraits.gameObject.activeSelf)
                    {
                        SetIcon(data.Portrait);
                    }

                    Label.gameObject.SetActive(!isSocialQuest);
                    if (btnSprite != null)
                        btnSprite.spriteName = isSocialQuest ? btnBg[1] : btnBg[0];

                    // Also taken from the first mission only.
                    IsItemRequestQuest = (info.Type == Types.MissionType.ItemRequest);
                }
            }

            // Stored after Init, which cleared them at the start.
            QuestId = questId;
            QuestType = questType;
        }

        private void SetIcon(string childName)
        {
            // Shows only the portrait child whose name matches; with no match all of them are
            // hidden.
            for (int i = 0; i < Portraits.childCount; i++)
            {
                Transform child = Portraits.GetChild(i);
                child.gameObject.SetActive(child.name.Equals(childName));
            }
        }

        public void SetAsAdv(bool hasNewAdv)
        {
            Init();

            name = "_Adv";

            Adv.gameObject.SetActive(true);
            if (null != btnSprite) btnSprite.spriteName = btnBg[0];
            
            
            Label.text = L.Get("Title.Adv", true);
            Label.gameObject.SetActive(true);

            IsForAdv = true;

            // The timer label shows only when an adventure exists, and its countdown runs only
            // when not visiting.
            if (User.Instance.AdvQuest != null)
            {
                if (null != TimeLabel)
                {
                    TimeLabel.gameObject.SetActive(true);
                }
if (!User.Instance.IsVisiting)
                {
                    StartCoroutine(UpdateAdvTime());
                }
            }
            else if (null != TimeLabel)
            {
                TimeLabel.gameObject.SetActive(false);
            }

            // A finished adventure shows the complete tag and glow and suppresses the new tag,
            // even if hasNewAdv was passed.
            bool complete = AdvQuestCompleteCheck();
            CompleteTag.SetActive(complete);
            Effect.SetActive(complete);

            if (complete)
            {
                hasNewAdv = false;
            }

            NewTag.SetActive(hasNewAdv);

            // Draws the check mark right away rather than waiting for an item event.
            CheckItemAdv(null, null);
        }

        private IEnumerator ShowProgressTag()
        {
            ProgressTag.SetActive(true);
            yield return new WaitForSeconds(2.0f);
            ProgressTag.SetActive(false);
        }

        private bool AdvQuestCompleteCheck()
        {
            if (User.Instance.AdvQuest == null)
            {
                return false;
            }

            AdvInfo info = User.Instance.AdvQuest;
            int completedCount = info.Orders.Count(x => x.IsCompleted);
            // An empty order list counts as complete, since 0 >= 0.
            bool result = completedCount >= info.Orders.Count;

            return result;
        }

        public void SetAsBoardQuest()
        {
            Init();

            name = "_BoardQuest";

            // No item check runs here, so the check mark left off by Init stays off until
            // CheckItemBoardQuest is next called.
            IsForBoardQuest = true;

            if (PortraitBoardQuest != null)
            {
                PortraitBoardQuest.SetActive(true);
            }

            if (null != btnSprite) btnSprite.spriteName = btnBg[0];
            Label.text = L.Get("Label.BoardQuest", true);
            Label.gameObject.SetActive(true);
        }
        
        public void SetAsNpcQuest()
        {
            Init();

            name = "_NpcQuest";

            // As with the board quest, the check mark waits for the next CheckItemNpcQuest call.
            IsForNpcQuest = true;

            if (PortraitNpcQuest != null)
            {
                PortraitNpcQuest.SetActive(true);
            }
            
            if (null != btnSprite) btnSprite.spriteName = btnBg[0];
            Label.text = L.Get("Label.NpcQuest", true);
            Label.gameObject.SetActive(true);
        }

        private void OnEnable()
        {
            // Restarts the countdown, because disabling the object stopped its coroutines.
            if (IsForAdv)
            {
                StartCoroutine(UpdateAdvTime());
            }
        }
        
        public void ShowProgress()
        {
            // While visiting, the progress tag is not shown.
            if (User.Instance.IsVisiting)
            {
                return;
            }
            
            StartCoroutine(ShowProgressTag());
        }
    }
}

/*
 * Builds and keeps up an NGUI grid of quest buttons. It holds one button per eligible regular
 * quest, cloned from a template child, plus single reusable buttons for the adventure, board-work
 * and NPC-quest entries. Start must run first: it finds the grid and the template, which every
 * builder checks before doing anything, and it subscribes to quest and item-spend events. Those
 * events add, drop or refresh regular buttons and may open the quest window, and clicks route to
 * the window that matches the button's kind. Adding or removing buttons sets listDirty, and the
 * Sort coroutine reorders the grid only while that flag is set.
 */
using UnityEngine;

using Melvator.Data;
using Melvator.Farm;
using Melvator.GameEvent;
using Melvator.Model;
using Melvator.Tutorial;
using Melvator.UI.Large;
using Melvator.UI.small;
using Melvator.Util;
using System;
using System.Collections;
using System.Collections.Generic;

namespace Melvator.UI.Screen
{
    public class QuestListUI : MonoBehaviour
    {
        /// <summary>
        /// Holds only regular-quest buttons; the three special buttons live in their own fields and
        /// never enter this list, so Sort and OnQuest handle them separately.
        /// </summary>
        public List<GameObject> questButtons;

        private UIGrid grid;
        private GameObject btnTemplate;
        /// <summary>
        /// Each special button is created once by its Update method and reused afterwards; null
        /// means that entry has not been shown yet.
        /// </summary>
        private GameObject advObj;
        private GameObject boardQuestObj; // 대장장이/아틀리에 근무 퀘스트
        private GameObject npcQuestObj;

        private bool isLoaded = false;
        /// <summary>
        /// Starts true so the first Sort after building actually runs; Sort clears it, and each add
        /// or removal sets it again.
        /// </summary>
        private bool listDirty = true;

        public bool IsLoaded
        {
            get { return isLoaded; }
        }

        #region ORG

        /// <summary>
        /// Special flags are checked before the fallback, so a button marked as a special entry
        /// never opens a regular quest.
        /// </summary>
        public void OnButtonClick(GameObject target)
        {
            QuestListButton questButton = target.GetComponent<QuestListButton>();
            if (null == questButton)
                return;

            questButton.HideAllTags();

            // Clears any QuestUI already pushed on the UI stack before a new window opens.
            UIManager.Instance.ClearPushed<QuestUI>();
            if (questButton.IsForAdv)
            {
                OpenAdv();
            }
            else if (questButton.IsForBoardQuest)
            {
                OpenBoardQuest();
            }
            else if (questButton.IsForNpcQuest)
            {
                OpenNpcQuest();
            }
            else
            {
                OpenQuest(questButton.QuestType, questButton.QuestId);
            }
        }

        /// <summary>
        /// Returns without work if the object is inactive, if Start has not yet found the grid and
        /// template, or if buttons already exist, so repeated calls cannot duplicate the list.
        /// </summary>
        public void Init()
        {
            if (!gameObject.activeSelf)
                return;


            if (null == grid || null == btnTemplate)
                return;

            if (0 < questButtons.Count)
                return;

            QuestData questData;
            foreach (KeyValuePair<string, QuestModel> pair in User.Instance.Quests)
            {
                QuestModel questModel = pair.Value;
                if (questModel.RewardReceived)
                    continue;

                // Quest ids with no ConstData entry get no button, and the same goes for quests
                // above the player's level or whose previous quest check fails.
                if(ConstData.Instance.Quest.TryGetValue(questModel.Id, out questData) == false)
                    continue;

                if (questData.UnlockLevel > User.Instance.Info.Level)
                    continue;

                if (!User.Instance.CheckPrevQuest(questData.Type)) continue;

                GameObject button = NGUITools.AddChild(grid.gameObject, btnTemplate);
                QuestListButton questButton = button.GetComponent<QuestListButton>();
                if (null == questButton)
                    continue;

                button.SetActive(true);
                bool isComplete = User.Instance.CheckQuestComplete(pair.Key);
                // The dictionary key is the quest type; buttons built here start with the new tag
                // off.
                questButton.SetData(pair.Key, questModel.Id, false, isComplete);
                this.questButtons.Add(button);
            }


            // 모험
            this.UpdateAdv();

            // 근무
            this.UpdateBoardQuest();

            // npc퀘스트
            this.UpdateNpcQuest();

            // A coroutine can start only on an object active in the hierarchy; otherwise OnEnable
            // starts Sort once the object is shown.
            if (gameObject.activeInHierarchy)
                StartCoroutine(Sort());
        }

        /// <summary>
        /// Passing a null event makes OnQuest re-check every regular button against
        /// User.Instance.Quests.
        /// </summary>
        public void UpdateQuest()
        {
            this.OnQuest(null, null);
        }

        /// <summary>
        /// Sets the flag that UpdateAdv reads; the adventure button shows as complete only while
        /// this flag is true.
        /// </summary>
        public void showAdvNewTag(bool show)
        {
            if (null == this.advObj)
                return;

            var questButton = this.advObj.GetComponent<QuestListButton>();
            if (questButton.IsForAdv)
            {
                questButton.IsAdvNewTag = show;
            }
        }

        public void UpdateAdv()
        {
            if (null == grid || null == btnTemplate)
                return;

            // Falls back to 14 when the setting is absent; the entry appears only at or above that
            // level and after the dock repair is complete.
            int unlockLevel = SettingData.GetSettingValueAsInteger("AdvUnlockLevel", 14);
            if (User.Instance.Info.Level < unlockLevel || !User.Instance.AdvDockRepiarIsComplete)
                return;

            if (null == this.advObj)
            {
                this.advObj = NGUITools.AddChild(grid.gameObject, btnTemplate);
                this.advObj.SetActive(true);
                this.listDirty = true;
            }

            var questButton = this.advObj.GetComponent<QuestListButton>();
            if (null == questButton)
                return;

            bool isComplete = false;
            if (User.Instance.AdvQuest == null)
            {
                isComplete = true;
            }
            else
            {
                // Example: StartedAt 1000 and now 1200 give sec -200, so complete; StartedAt 1300
                // gives 100, not complete. No AdvQuest at all counts as complete.
                long currentTimeStamp = Timer.GetTimestamp();
                int sec = (int)(User.Instance.AdvQuest.StartedAt - currentTimeStamp);
                isComplete = sec <= 0;
            }

            if (!questButton.IsAdvNewTag)
                isComplete = false;

            questButton.HideAllTags();
            questButton.SetAsAdv(isComplete);

            if(gameObject.activeInHierarchy)
                StartCoroutine(Sort());
        }

        // 대장장이/아틀리에 근무
        public void UpdateBoardQuest()
        {
            // The board entry has no level or state gate: once the grid and template exist, the
            // button is created and reset.
            if (null == grid || null == btnTemplate)
                return;

            if (null == boardQuestObj)
            {
                boardQuestObj = NGUITools.AddChild(grid.gameObject, btnTemplate);
                boardQuestObj.SetActive(true);
                listDirty = true;
            }

            var questButton = boardQuestObj.GetComponent<QuestListButton>();
            if (null == questButton)
                return;

            questButton.HideAllTags();
            questButton.SetAsBoardQuest();

            if(gameObject.activeInHierarchy)
                StartCoroutine(Sort());
        }

        // Npc 퀘스트
        public void UpdateNpcQuest()
        {
            if (null == grid || null == btnTemplate)
                return;

            NpcQuestData npcQuestData;
            // The gate reads only the NpcQuest data entry with key 1, the same check OpenNpcQuest
            // makes, so the button and its click agree.
            if (!ConstData.Instance.NpcQuest.TryGetValue(1, out npcQuestData))
                return;

            // 레벨 미달
            if (User.Instance.Info.Level < npcQuestData.Level)
                return;

            // 발견한 npc가 없습니다.
            var currentFarmUser = User.Instance.CurrentFarmUser;
            if (null == currentFarmUser.NpcQuest || 0 == currentFarmUser.NpcQuest.Count)
                return;

            if (null == npcQuestObj)
            {
                npcQuestObj = NGUITools.AddChild(grid.gameObject, btnTemplate);
                npcQuestObj.SetActive(true);
                listDirty = true;
            }

            var questButton = npcQuestObj.GetComponent<QuestListButton>();
            if (null == questButton)
                return;

            // 버튼 초기화
            questButton.HideAllTags();
            questButton.SetAsNpcQuest();

            // 퀘스트 중인 npc가 있다면
            if (null != currentFarmUser.NpcQuest)
            {
                // Quests whose StartedAt is still later than now are skipped and leave the tags
                // untouched.
                var currentTimeInTicks = Timer.GetTimestamp();

                // Tags are written per quest in list order, so a later quest can overwrite an
                // earlier one. For example, a completed quest turns CompleteTag on, then a later
                // quest with a reward turns it off and NewTag on. CheckMark is only ever turned on
                // here.
                foreach (NpcQuestModel quest in currentFarmUser.NpcQuest)
                {
                    // 퀘스트 진행중
                    if (currentTimeInTicks < quest.StartedAt)
                        continue;

                    // 퀘스트 완료
                    if (quest.IsCompletedAll())
                    {
                        questButton.NewTag.SetActive(false);
                        questButton.CompleteTag.SetActive(true);
                        continue;
                    }

                    // 보상이 있는 경우
                    if (quest.HasReward())
                    {
                        questButton.CompleteTag.SetActive(false);
                        questButton.NewTag.SetActive(true);
                        continue;
                    }

                    // 진행중
                    if (quest.CanFillBox())
                        questButton.CheckMark.SetActive(true);
                }
            }

            if (gameObject.activeInHierarchy)
                StartCoroutine(Sort());
        }

        #endregion

        #region EventHandler

        /// <summary>
        /// Handler for GameEvent.Quest and the refresh path. A null e re-validates every regular
        /// button, while a non-null e applies one quest change and may open the quest window.
        /// </summary>
        private void OnQuest(object sender, QuestEventArgs e)
        {
            if (null == grid || null == btnTemplate)
                return;

            // 방문중이면 무시
            if (User.Instance.IsVisiting || !gameObject.activeSelf)
            {
                // 튜토리얼에서 방문말고 옮겨갈 일이 없긴하지만
                // i) 한 프레임에 방문 여부가 바뀐다던가
                // ii) 퀘스트 ui가 오픈하지 않은 상태에서 퀘스트가 오픈할 경우
                // 방문여부에 상관없이 퀘스트를 완료하면 퀘스트 ui를 열도록
                // 수정함.
                if (e != null && e.OpenUI && e.IsComplete)
                    OpenQuest(e.Type, e.DataId, false, true);
                // While visiting or hidden, the list itself is left unchanged; only a completed
                // quest flagged OpenUI is pushed open.
                return;
            }

            if (null == e)
            {
                for (int index = 0; index < questButtons.Count; ++index)
                {
                    GameObject btn = questButtons[index];
                    if (null == btn)
                        continue;

                    QuestListButton questButton = btn.GetComponent<QuestListButton>();
                    if (null == questButton)
                        continue;

                    // NOTICE 갱신되지 않은 퀘스트는 퀘스트 종류가 primary key
                    if (string.IsNullOrEmpty(questButton.QuestType) || !User.Instance.Quests.ContainsKey(questButton.QuestType))
                        continue;

                    // The type key may now map to a later quest than the one the button was built
                    // for, so the id is compared next.
                    QuestModel quest = User.Instance.Quests[questButton.QuestType];

                    // 보상 받음
                    if (quest.Id != questButton.QuestId || (quest.RewardReceived))
                    {
                        // A changed id under the same type, or a received reward, drops the
                        // button; the index steps back so the element shifted into this slot is
                        // not skipped.
                        questButtons.Remove(btn);
                        --index;
                        btn.SetActive(false);
                        Destroy(btn);
                        this.listDirty = true;
                    }
                    else
                    {
                        bool isComplete = User.Instance.CheckQuestComplete(questButton.QuestType);
                        // The current new-tag state is kept while only the complete state is
                        // recomputed.
                        questButton.SetData(questButton.QuestType, questButton.QuestId, questButton.NewTag.activeSelf, isComplete);
                    }
                }
            }
            else
            {
                if (e.IsNew)
                {
                    // Any button already holding this quest type is removed first, so the new
                    // quest replaces the old one of its type.
                    for (int index = 0; index < questButtons.Count; ++index)
                    {
                        GameObject btn = questButtons[index];
                        if (null == btn)
                            continue;

                        QuestListButton questButton = btn.GetComponent<QuestListButton>();
                        if (null == questButton)
                            continue;

                        if (e.Type != questButton.QuestType)
                            continue;

                        questButtons.Remove(btn);
                        --index;
                        btn.SetActive(false);
                        Destroy(btn);
                        this.listDirty = true;
                    }

                    GameObject button = NGUITools.AddChild(grid.gameObject, btnTemplate);
                    QuestListButton newButton = button.GetComponent<QuestListButton>();
                    if (null != newButton)
                    {
                        bool isComplete = User.Instance.CheckQuestComplete(e.Type);
                        // The new tag shows only when the event will not open the window itself.
                        newButton.SetData(e.Type, e.DataId, !e.OpenUI, isComplete);
                        questButtons.Add(button);
                        this.listDirty = true;
                    }
                }
                else
                {
                    for (int index = 0; index < questButtons.Count; ++index)
                    {
                        GameObject btn = questButtons[index];
                        if (null == btn)
                            continue;

                        QuestListButton questButton = btn.GetComponent<QuestListButton>();
                        if (null == questButton)
                            continue;

                        if (e.DataId != questButton.QuestId)
                            continue;

                        // Buttons are matched by data id here, and the completion state comes from
                        // the event rather than being recomputed.
                        questButton.SetData(questButton.QuestType, questButton.QuestId, questButton.NewTag.activeSelf, e.IsComplete, true);
                    }
                }

                // Opens one frame later; a new quest shows its story before the quest window, and
                // other quests push QuestUI directly.
                if (e.OpenUI && gameObject.activeSelf)
                    StartCoroutine(OpenQuestDelay(e.Type, e.DataId, e.IsNew, true));
            }

            if (gameObject.activeInHierarchy)
                StartCoroutine(Sort());
        }
        
        // 아이템을 소모했을 때 체크
        private void OnItemSpend(object sender, ItemEventArgs e)
        {
            // Any item-request quest button triggers a full refresh through UpdateQuest, which
            // re-checks every regular button.
            for (int index = 0; index < questButtons.Count; ++index)
            {
                GameObject btn = questButtons[index];
                if (null == btn)
                    continue;

                QuestListButton questButton = btn.GetComponent<QuestListButton>();
                if (null == questButton)
                    continue;

                // 아이템 수집 퀘스트 갱신
                if (questButton.IsItemRequestQuest)
                {
                    this.UpdateQuest();
                }
            }
        }

        #endregion

        #region Open

        /// <summary>
        /// Yields one frame so the window opens after the current event handling has returned.
        /// </summary>
        private IEnumerator OpenQuestDelay(string type, string questId, bool showStory, bool push)
        {
            yield return null;

            OpenQuest(type, questId, showStory, push);
        }

        /// <summary>
        /// Empty type or id opens nothing. Story shows StoryUI then pushes QuestUI; push alone
        /// pushes QuestUI; otherwise a tutorial-type quest runs the tutorial check and any other
        /// quest opens QuestUI.
        /// </summary>
        private void OpenQuest(string type, string questId, bool showStory = false, bool push = false)
        {
            if (string.IsNullOrEmpty(type) || string.IsNullOrEmpty(questId))
                return;
            if (showStory)
            {
                // Story key example: quest id Q7 gives Story.Quest.Q7.
                string storyPath = string.Format("Story.Quest.{0}", questId);
                StoryUI ui = UIManager.Instance.Push<StoryUI>();
                if (null != ui)
                    ui.Show(storyPath);
                // 퀘스트창 바로 열리도록 추가
                QuestUI questUI = UIManager.Instance.Push<QuestUI>();
                if (null != questUI)
                    questUI.Show(type, false);
            }
            else if (push)
            {
                QuestUI ui = UIManager.Instance.Push<QuestUI>();
                if (null != ui)
                    ui.Show(type, false);
            }
            else
            {
                // 데이터 형 게임 진행에 들어가는 튜토리얼
                if (this.IsMelvatorTutorial(type))
                {
                    // Quests whose first mission is a MelvatorTutorial start the tutorial check
                    // instead of opening a window.
                    Tutorial.Tutorial.Instance.CheckMelvatorTutorial();
                }
                else
                {
                    QuestUI ui = UIManager.Instance.Open<QuestUI>();
                    if (null != ui)
                        ui.Show(type, true);
                }
            }
        }
        
        /// <summary>
        /// Precondition: type must be a key of User.Instance.Quests, since the indexer throws
        /// KeyNotFoundException otherwise. Returns true only when the quest's data exists and its
        /// first mission has type MelvatorTutorial.
        /// </summary>
        private bool IsMelvatorTutorial(string type)
        {
            var quest = User.Instance.Quests[type];
            QuestData questData;

            return ConstData.Instance.Quest.TryGetValue(quest.Id, out questData) &&
                questData.Missions != null &&
                questData.Missions.Count > 0 &&
                questData.Missions[0].Type == Types.MissionType.MelvatorTutorial;
        }
        
        /// <summary>
        /// With no adventure quest, the first one is created. While the airship moves, an alert is
        /// shown. Otherwise IsInProgress picks AdvMainUI when true and AdvWaitUI when false.
        /// </summary>
        private void OpenAdv()
        {
            if (User.Instance.AdvQuest == null)
            {
                Farm.Farm.Instance.AdvManager.CreateFirstQuest();
            }
            else
            {
                var isComplete = User.Instance.AdvQuest.IsInProgress();
                
                // 비행선이 움직이는 상태
                if (Farm.Farm.Instance.AdvManager.AdvAirship.IsMoving)
                {
                    // 비행선이 움직이는 메시지
                    var ui = UIManager.Instance.Open<AlertUI>();
                    if (null != ui)
                    {
                        // The message key follows IsInProgress: Adv.Wait.Come when true,
                        // Adv.Wait.Leave when false, localized through L.Get.
                        string value = isComplete ? "Adv.Wait.Come" : "Adv.Wait.Leave";
                        ui.Show(L.Get(value));
                    }
                }
                else
                {
                    if (isComplete)
                    {
                        // 모험 중
                        UIManager.Instance.Open<AdvMainUI>();
                    }
                    else
                    {
                        // 마을에 돌아와있음
                        UIManager.Instance.Open<AdvWaitUI>();
                    }
                }
            }
        }

        private void OpenBoardQuest()
        {
            // The camera moves to the board facility before the window opens.
            CommonHelper.MoveToFacility(Farm.Farm.Instance.Board.transform);
            var ui = UIManager.Instance.Open<BoardQuestUI>();
            if (null != ui)
                ui.Show();
        }

        // npc 퀘스트
        private void OpenNpcQuest()
        {
            // Same gates as UpdateNpcQuest, so the window opens only when that button could exist.
            NpcQuestData npcQuestData;
            if (!ConstData.Instance.NpcQuest.TryGetValue(1, out npcQuestData))
                return;

            // 레벨 미달
            if (User.Instance.Info.Level < npcQuestData.Level)
                return;

            // 발견한 npc가 없습니다.
            var currentFarmUser = User.Instance.CurrentFarmUser;
            if (null == currentFarmUser.NpcQuest || 0 == currentFarmUser.NpcQuest.Count)
                return;

            CommonHelper.MoveToFacility(Farm.Farm.Instance.NpcQuestManager.transform);
            UIManager.Instance.Open<NpcQuestUI>();
        }

        #endregion

        /// <summary>
        /// Reorders the grid: regular buttons follow the key order of User.Instance.Quests, and the
        /// special entries go on top.
        /// </summary>
        private IEnumerator Sort()
        {
            if (!listDirty)
                yield break;

            // The flag is cleared before yielding, so when several Sort coroutines start in one
            // frame, as Init does through each Update call, only the first runs the body.
            listDirty = false;

            yield return null;

            var keyList = new List<string>(User.Instance.Quests.Keys);

            // Descending by each button's GameObject name position in keyList; a name absent from
            // the keys gets -1 and sorts last. Example: positions 0, 3 and 5 sort to 5, 3, 0.
            questButtons.Sort((GameObject a, GameObject b) =>
            {
                int v1 = keyList.IndexOf(a.name);
                int v2 = keyList.IndexOf(b.name);
                return v2.CompareTo(v1);
            });

            for (int index = 0; index < questButtons.Count; ++index)
            {
                GameObject go = questButtons[index];
                if (null == go)
                    continue;

                // Moving each button to first sibling in list order reverses the list on screen.
                // Sorted 5, 3, 0 ends as 0, 3, 5, with any -1 buttons above them.
                go.transform.SetAsFirstSibling();
                go.SetActive(true);
            }

            // The special entries are moved last, so they end on top in the order adv, npc, board.
            if (null != boardQuestObj)
            {
                boardQuestObj.transform.SetAsFirstSibling();
            }
            if (null != npcQuestObj)
            {
                npcQuestObj.transform.SetAsFirstSibling();
            }
            if (null != this.advObj)
            {
                this.advObj.transform.SetAsFirstSibling();
            }
            // Reposition lays the grid out again in the new sibling order.
            grid.Reposition();
        }

        // 튜토리얼 다른 유아이 열때 여기 호출해줌
        public void EventCheckItem()
        {
            // Asks each existing special button to re-check its items, passing null sender and
            // args as an event call would.
            var boardQuest = null != boardQuestObj ? boardQuestObj.GetComponent<QuestListButton>() : null;
            if (null != boardQuest)
            {
                boardQuest.CheckItemBoardQuest(null, null);
            }

            var npcQuest = null != npcQuestObj ? npcQuestObj.GetComponent<QuestListButton>() : null;
            if (null != npcQuest)
            {
                npcQuest.CheckItemNpcQuest(null, null);
            }

            var adv = null != advObj ? advObj.GetComponent<QuestListButton>() : null;
            if (null != adv)
            {
                adv.CheckItemAdv(null, null);
            }
        }

        #region Unity

        private void Start()
        {
            // isLoaded stays false until the grid and template lookup below has finished.
            isLoaded = false;
            GameEvent.GameEvent.Quest += OnQuest;
            GameEvent.GameEvent.ItemSpend += OnItemSpend;

            // Buttons still held in the serialized list are destroyed so the list is rebuilt only
            // from live quest data.
            for (int index = 0; index < this.questButtons.Count; ++index)
            {
                if (null != this.questButtons[index])
                    Destroy(this.questButtons[index]);
            }
            this.questButtons.Clear();

            grid = GetComponentInChildren<UIGrid>();
            // Includes inactive children; the first QuestListButton found becomes the template
            // that every button is cloned from.
            QuestListButton[] buttons = GetComponentsInChildren<QuestListButton>(true);
            if (0 < buttons.Length)
            {
                btnTemplate = buttons[0].gameObject;
                BoxCollider bc = btnTemplate.GetComponent<BoxCollider>();
                if (null != bc)
                {
                    // Sizing the collider on the template gives every clone the same 115 x 115 x 1
                    // hit area.
                    bc.size = new Vector3(115, 115, 1);
                }
                // The template is hidden and only cloned, never shown itself.
                btnTemplate.SetActive(false);
            }

            isLoaded = true;
        }

        private void OnDestroy()
        {
            // Unsubscribes so the static events no longer call into a destroyed component.
            GameEvent.GameEvent.Quest -= OnQuest;
            GameEvent.GameEvent.ItemSpend -= OnItemSpend;
        }

        private void OnEnable()
        {
            // Re-sorts whenever the list is shown again; it does nothing unless listDirty is set.
            StartCoroutine(Sort());
        }

        #endregion
    }
}

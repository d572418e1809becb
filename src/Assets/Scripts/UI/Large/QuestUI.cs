/*
 * Shows the current quest of one quest type as a popup: an NPC portrait and balloon, one slot per
 * mission with the player's progress, and the rewards. A caller opens the UI and calls Show with a
 * quest type. Show stores that type as reuse data, and the Open coroutine started from OnEnable
 * reads it a frame later to fill the view. OK either sends a quest-complete action or just closes.
 * The shortcut button is bound to one of many private handlers that move the farm camera to a
 * facility, open a shop or open another UI, and then closes the popup. Every exit goes through
 * OnClose, which resets the widgets, refreshes the farm quest list and closes the UI.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

using Melvator.Action;
using Melvator.Data;
using Melvator.Farm;
using Melvator.GameAction.Quest;
using Melvator.Model;
using Melvator.Response;
using Melvator.Tutorial;
using Melvator.Types;
using Melvator.UI.Screen;
using Melvator.UI.Slot;
using Melvator.UnityUtils;
using Melvator.Util;

namespace Melvator.UI.Large
{
    public class QuestUI : ReusableUI
    {
        public ProgressLabel labelBalloon;                                                      /// NPC balloon
        public QuestMissionSlot[] missionSlots;                                                 /// 미션 슬롯
        public UILabel labelRewardGameMoney;                                                    /// 게임머니 보상 텍스트
        public UILabel labelRewardExp;                                                          /// 경험치 보상 텍스트
        public UILabel labelRewardItem;                                                         /// 아이템 보상 텍스트
        public UISprite rewardItemIcon;                                                         /// 아이템 보상 아이콘
        public UILabel labelBtn;                                                                /// 완료, 닫기 버튼 텍스트
        public UIGrid gridReward;                                                               /// 보상 Grid
        public UIButton btnOk;                                                                  /// OK button
        public UIButton btnShortcut;                                                            /// Shortcut button
        public Transform Portraits;                                                             /// 포트레이트 정보
        public GameObject CloseBtnContainer;                                                    /// 모두 달성 버튼 배경
        
        public string QuestType { get; set; }                                                   /// 의뢰 Type
        public string QuestId { get; set; }                                                     /// 의뢰 ID
        public bool IsComplete { get; set; }                                                    /// 완료 여부

        /// <summary>
        /// Set by CheckShortcut from the mission it is binding. The shortcut handlers read it only
        /// when clicked, so it holds the ParamId of the last mission that CheckShortcut processed.
        /// </summary>
        private string missionParamId;                                                          /// 미션 ParamId
        /// <summary>
        /// Copied from Show's clear argument. When it is true, OnClose also drops this UI's reuse
        /// data and every pushed QuestUI; OnReplay's re-pushed instance passes false so that it is
        /// kept.
        /// </summary>
        private bool clearPushedUI;                                                             /// PushedUI 제거 여부

        public override void OnBackBtn()
        {
            OnClose();
        }
        
        /// <summary>
        /// Also runs as the failure path for every validation in Open, so it must cope with a
        /// half-filled view: null mission slots are skipped and every label and button is reset
        /// whatever state it is in.
        /// </summary>
        public void OnClose()
        {
            if(clearPushedUI)
            {
                ClearReuseData();
                UIManager.Instance.ClearPushed<QuestUI>();
            }
            
            for(var i = 0; i < missionSlots.Length; i++)
            {
                var ui = missionSlots[i];
                if(null == ui)
                    continue;
                
                ui.Clear();
            }
            
            labelRewardGameMoney.text = string.Empty;
            labelRewardExp.text = string.Empty;
            labelRewardItem.text = string.Empty;
            
            Portraits.gameObject.SetActive(false);
            labelBalloon.gameObject.SetActive(false);
            btnOk.gameObject.SetActive(false);
            btnShortcut.gameObject.SetActive(false);
            
            // Refreshes the farm's quest list before closing, so any completion sent just before
            // this call is reflected there.
            FarmUI.Instance.questList.UpdateQuest();
            
            UIManager.Instance.Close(this);
        }
        
        /// <summary>
        /// IsComplete is computed in Open. While it is false, the OK button only closes the popup.
        /// </summary>
        public void OnOk()
        {
            if(IsComplete)
            {
                StartCoroutine(CompleteAndClose());
            }
            else
            {
                OnClose();
            }
        }
        
        /// <summary>
        /// Checks again that the quest type still exists and still holds the quest this popup
        /// showed. If the quest changed since Open, nothing is sent and the popup just closes.
        /// </summary>
        private IEnumerator CompleteAndClose()
        {
            if(!User.Instance.Quests.ContainsKey(QuestType))
            {
                OnClose();
                yield break;
            }
            
            var model = User.Instance.Quests[QuestType];
            if(model.Id != QuestId)
            {
                OnClose();
                yield break;
            }
            
            var action = new QuestCompleteAction(User.Instance.Context, QuestType);
            action.GameObject = gameObject;
            var actionHelper = new ActionHelper<ResponseBase>(action);
            // The request is started without waiting for its response. The popup closes in the
            // same frame, and the action's own handling deals with the result.
            actionHelper.StartCoroutine();
            
            OnClose();
        }
        
        /// <summary>
        /// Closes this popup and plays the quest's story package, named from the quest ID (quest X
        /// gives "Story.Quest.X"). It then pushes a fresh QuestUI for the same type with
        /// clear=false, so the popup comes back after the story.
        /// </summary>
        public void OnReplay()
        {
            OnClose();
            
            var packagPath = string.Format("Story.Quest.{0}", QuestId);
            var storyUI = UIManager.Instance.Open<StoryUI>();
            if(null != storyUI)
                storyUI.Show(packagPath);
            
            var questUI = UIManager.Instance.Push<QuestUI>();
            if(null != questUI)
                questUI.Show(QuestType, false);
        }
        
        /// <summary>
        /// Must be called right after the UI is opened. Open waits one frame before it reads the
        /// reuse data, which gives the caller time to store it here.
        /// </summary>
        public void Show(string type, bool clear)
        {
            clearPushedUI = clear;
            
            // With clear=true, earlier reuse entries are dropped first, so the entry added below
            // is the one GetReuseData returns.
            if(clear)
                ClearReuseData();

            AddReuseData(new QuestUIReuseData(){ QuestType = type });
        }
        
        private void OnEnable()
        {
            StartCoroutine(Open());
        }
        
        private IEnumerator Open()
        {
            // Waits one frame so that Show, called by the opener after activation, has stored the
            // reuse data before it is read.
            yield return null;
            
            FarmUI.Instance.questList.UpdateQuest();
            
            var reuseData = GetReuseData() as QuestUIReuseData;
            if(null == reuseData)
            {
                OnClose();
                yield break;
            }

            QuestType = reuseData.QuestType;
            if(!User.Instance.Quests.ContainsKey(QuestType))
            {
                OnClose();
                yield break;
            }

            var quest = User.Instance.Quests[QuestType];
            
            QuestId = quest.Id;
            if(!ConstData.Instance.Quest.ContainsKey(quest.Id))
            {
                OnClose();
                yield break;
            }

            if(!ConstData.Instance.Quest.ContainsKey(QuestId))
            {
                OnClose();
                yield break;
            }

            var data = ConstData.Instance.Quest[QuestId];
            // The popup closes if the quest has been replaced or its reward has already been
            // received, because there is nothing left to show or claim.
            if(!User.Instance.Quests.ContainsKey(QuestType) ||
                QuestId != User.Instance.Quests[QuestType].Id ||
                User.Instance.Quests[QuestType].RewardReceived)
            {
                OnClose();
                yield break;
            }

            // Decides the button layout: a completed quest shows OK and hides the shortcut, and an
            // incomplete one does the reverse (see CheckShortcut).
            IsComplete = User.Instance.CheckQuestComplete(QuestType, false);
            
            SetNpcIcon(data.Portrait);
            var questDescKey = string.Format("Quest.{0}.Desc", QuestId);

            labelBalloon.gameObject.SetActive(true);
            labelBalloon.Show(L.Get(questDescKey));

            // Slots beyond the quest's mission count are hidden. CheckShortcut runs once per shown
            // mission, and each call rebinds the button, so the last mission decides the shortcut
            // target. With no missions it never runs, and OK and the shortcut stay hidden as
            // OnClose left them.
            for(var i = 0; i < missionSlots.Length; i++)
            {
                var slot = missionSlots[i];
                if(null == slot)
                    continue;
                
                slot.gameObject.SetActive(i < data.Missions.Count);
                if(i >= data.Missions.Count)
                    continue;

                var missionData = data.Missions[i];
                var current = User.Instance.GetQuestMissionCount(QuestType, i);
                slot.SetData(missionData, current, false);
                
                CheckShortcut(missionData);
            }
            
            labelRewardGameMoney.text = data.RewardGameMoney.ToString();
            labelRewardExp.text = data.RewardExp.ToString();
            
            // An item reward shows only when both an item ID and a positive count are set. Three
            // reward cells then use the narrower 160 width; with only money and exp, the two cells
            // widen to 260.
            if(!string.IsNullOrEmpty(data.RewardItemId) && data.RewardItemCount > 0)
            {
                labelRewardItem.gameObject.SetActive(true);
                
                labelRewardItem.text = data.RewardItemCount.ToString();
                UIHelper.SetItemIcon(rewardItemIcon, data.RewardItemId,  0.6f);
                if(null != gridReward)
                    gridReward.cellWidth = 160.0f;
            }
            else
            {
                labelRewardItem.gameObject.SetActive(false);
                if(null != gridReward)
                    gridReward.cellWidth = 260.0f;
            }
            
            if(null != gridReward)
                gridReward.Reposition();

            if(null != CloseBtnContainer)
                CloseBtnContainer.SetActive(!IsComplete);

            // Waits another frame after filling the view before hiding the farm HUD.
            yield return null;
            
            FarmUI.Instance.Hide();
        }
        
        /// <summary>
        /// Puts the shop's focus on the given facility and opens the tab that matches its facility
        /// type. Unknown facility IDs do nothing. Types not listed here set the focus but open no
        /// shop.
        /// </summary>
        private void OpenShop(string facilityId)
        {
            if(!ConstData.Instance.Facility.ContainsKey(facilityId))
                return;
            
            FarmUI.Instance.bottom.shop.FocusItemId = facilityId;
            var data = ConstData.Instance.Facility[facilityId];
            
            if(data.Type == FacilityType.Field || data.Type == FacilityType.Factory)
            {
                FarmUI.Instance.ShowShop(ShopType.Facility);
            }
            else if(data.Type == FacilityType.Cage)
            {
                FarmUI.Instance.ShowShop(ShopType.Livestock);
            }
            else if(data.Type == FacilityType.Livestock)
            {
                FarmUI.Instance.ShowShop(ShopType.Livestock);
                
                // For livestock, also moves the camera to the first cage whose DataId equals the
                // first string parameter and that is not full. The target point is (-2, 0, -2) in
                // the cage's local space, converted to world coordinates.
                if(data.StrParams.Count > 0)
                {
                    foreach(var it in Farm.Farm.Instance.Terrain.Facilities)
                    {
                        var cage = it.Value as Cage;
                        if(null == cage || cage.DataId != data.StrParams[0] || cage.IsFull)
                            continue;
                        
                        MainCamera.Instance.MoveTo(cage.transform.TransformPoint(-2.0f, 0.0f,-2.0f), 1.0f);
                        break;
                    }
                }
            }
            else if(data.Type == FacilityType.FruitTree || data.Type == FacilityType.FruitBush)
            {
                FarmUI.Instance.ShowShop(ShopType.FruitTree);
            }
            else if(data.Type == FacilityType.Deco)
            {
                FarmUI.Instance.ShowShop(ShopType.Deco);
            }
            else if(data.Type == FacilityType.Melvator)
            {
                FarmUI.Instance.ShowShop(ShopType.Melvator);
            }
        }

        /// NPC 아이콘 변경
        private void SetNpcIcon(string childName)
        {
            // Enables only the portrait child whose name equals childName. If no child matches,
            // the container is shown with every portrait hidden.
            if(null == Portraits)
                return;
                
            Portraits.gameObject.SetActive(true);
            for(var i = 0; i < Portraits.childCount; i++)
            {
                var child = Portraits.GetChild(i);
                child.gameObject.SetActive(child.name.Equals(childName));
            }
        }

        /// 바로가기 미션타입 체크
        private void CheckShortcut(QuestMissionData missionData)
        {
            // Runs once per mission from Open. Each call clears the button's previous delegates,
            // so only the last call's binding survives.
            btnOk.gameObject.SetActive(IsComplete);
            if(IsComplete)
            {
                btnShortcut.gameObject.SetActive(false);
                return;
            }
            
            btnShortcut.gameObject.SetActive(true);
            btnShortcut.onClick.Clear();

            missionParamId = missionData.ParamId;
            // While visiting another farm, every mission type's shortcut just returns home instead
            // of acting on a farm the player does not own.
            if(User.Instance.IsVisiting)
            {
                btnShortcut.onClick.Add(new EventDelegate(() =>
                    {
                        Home();
                    }));
            }
            else if(missionData.Type == MissionType.ItemGather)
            {
                btnShortcut.onClick.Add(new EventDelegate(() =>
                    {
                        ItemGather();
                    }));
            }
            else if(missionData.Type == MissionType.FacilityCount || missionData.Type == MissionType.LivestockCount)
            {
                btnShortcut.onClick.Add(new EventDelegate(() =>
                    {
                        FacilityCount();
                    }));
            }
            else if(missionData.Type == MissionType.BoardQuestComplete)
            {
                btnShortcut.onClick.Add(new EventDelegate(() =>
                    {
                        BoardQuestComplete();
                    }));
            }
            else if(missionData.Type == MissionType.DestroyObstacle)
            {
                btnShortcut.onClick.Add(new EventDelegate(() =>
                    {
                        DestroyObstacle();
                    }));
            }
            else if(missionData.Type == MissionType.ItemProduce)
            {
                btnShortcut.onClick.Add(new EventDelegate(() =>
                    {
                        ItemProduce();
                    }));
            }
            else if(missionData.Type == MissionType.VisitFarmQuest)
            {
                btnShortcut.onClick.Add(new EventDelegate(() =>
                    {
                        VisitFarmQuest();
                    }));
            }
            else if(missionData.Type == MissionType.DecoBuy)
            {
                btnShortcut.onClick.Add(new EventDelegate(() =>
                    {
                        DecoBuy();
                    }));
            }
            else if(missionData.Type == MissionType.RoadsideShopAdvertise)
            {
                btnShortcut.onClick.Add(new EventDelegate(() =>
                    {
                        RoadsideShopAdvertise();
                    }));
            }
            else if(missionData.Type == MissionType.ItemRequest)
            {
                btnShortcut.onClick.Add(new EventDelegate(() =>
                    {
                        ItemRequest();
                    }));
            }
            else if(missionData.Type == MissionType.GachaUse)
            {
                btnShortcut.onClick.Add(new EventDelegate(() =>
                    {
                        GachaUse();
                    }));
            }
            else if(missionData.Type == MissionType.Follow)
            {
                btnShortcut.onClick.Add(new EventDelegate(() =>
                    {
                        Follow();
                    }));
            }
            else if(missionData.Type == MissionType.CommentChange)
            {
                btnShortcut.onClick.Add(new EventDelegate(() =>
                    {
                        CommentChange();
                    }));
            }
            else if(missionData.Type == MissionType.BoardWrite)
            {
                btnShortcut.onClick.Add(new EventDelegate(() =>
                    {
                        BoardWrite();
                    }));
            }
            else if(missionData.Type == MissionType.AdvComplete)
            {
                btnShortcut.onClick.Add(new EventDelegate(() =>
                    {
                        AdvComplete();
                    }));
            }
            else if(missionData.Type == MissionType.AdvHelp)
            {
                btnShortcut.onClick.Add(new EventDelegate(() =>
                    {
                        AdvHelp();
                    }));
            }
            else if(missionData.Type == MissionType.DecoMove)
            {
                btnShortcut.onClick.Add(new EventDelegate(() =>
                    {
                        DecoMove();
                    }));
            }
            else if(missionData.Type == MissionType.FruitTreeBuy)
            {
                btnShortcut.onClick.Add(new EventDelegate(() =>
                    {
                        FruitTreeBuy();
                    }));
            }
            else if(missionData.Type == MissionType.LivestockFeed)
            {
                btnShortcut.onClick.Add(new EventDelegate(() =>
                    {
                        LivestockFeed();
                    }));
            }
            else if(missionData.Type == MissionType.FarmExpand)
            {
                btnShortcut.onClick.Add(new EventDelegate(() =>
                    {
                        FarmExpand();
                    }));
            }
            else if(missionData.Type == MissionType.WarehouseExpand)
            {
                btnShortcut.onClick.Add(new EventDelegate(() =>
                    {
                        WarehouseExpand();
                    }));
            }
            else if(missionData.Type == MissionType.RepairFacility)
            {
                btnShortcut.onClick.Add(new EventDelegate(() =>
                    {
                        FacilityRepair();
                    }));
            }
            else if(missionData.Type == MissionType.MelvatorFeed)
            {
                btnShortcut.onClick.Add(new EventDelegate(() =>
                    {
                        MelvatorFeed();
                    }));
            }
            else
            {
                // Unsupported mission types hide the shortcut. The close delegate below is still
                // added.
                btnShortcut.gameObject.SetActive(false);
            }
            
            // Added after the mission action, so a click first runs the action and then closes
            // this popup.
            btnShortcut.onClick.Add(new EventDelegate(() =>
                {
                    OnClose();
                }));
        }

        /// 내 농장 출입
        private void Home()
        {
            FarmUI.Instance.OnClickHome();
        }
        
        /// 아이템 수집 가능 위치
        private void ItemGather()
        {
            // Looks for a facility to focus on for the item's producing facility type. A facility
            // whose first production slot already holds this item is preferred; otherwise the
            // first facility of that type is used. If neither exists, the camera stays put.
            if(!ConstData.Instance.Item.ContainsKey(missionParamId))
                return;
            
            Facility target = null;
            var itemData = ConstData.Instance.Item[missionParamId];
                
            foreach(var it in Farm.Farm.Instance.Terrain.Facilities)
            {
                if(null == it.Value || it.Value.DataId != itemData.FacilityId || it.Value.Model.Producing.Count == 0 || it.Value.Model.Producing[0] != missionParamId)
                    continue;
                
                target = it.Value;
                break;
            }
            
            if(null == target)
            {
                foreach(var it in Farm.Farm.Instance.Terrain.Facilities)
                {
                    if(null == it.Value || it.Value.DataId != itemData.FacilityId)
                        continue;
                    
                    target = it.Value;
                    break;
                }
            }
            
            if(null != target)
                MainCamera.Instance.MoveTo(target.transform.position, 1.0f);
        }
        
        /// 설치된 시설물 수량 확인
        private void FacilityCount()
        {
            // Here the mission's ParamId is used directly as a facility ID for the shop focus.
            OpenShop(missionParamId);
        }

        /// 집 게시판 퀘스트 완료 체크
        private void BoardQuestComplete()
        {
            // With no board on the farm, the board quest list opens as a UI. Otherwise the camera
            // moves to the board, and a press followed by a click on its UIFacility component
            // opens it as if the player had tapped it.
            if(null == Farm.Farm.Instance.Board)
            {
                var ui = UIManager.Instance.Open<BoardQuestUI>();
                if(null != ui)
                    ui.Show();
            }
            else
            {
                MainCamera.Instance.MoveTo(Farm.Farm.Instance.Board.transform.position, 1.0f);
                
                var uif = Farm.Farm.Instance.Board.GetComponent<UIFacility>();
                uif.OnPress(true);
                uif.OnClick();
            }
        }

        /// 장애물 제거 체크
        private void DestroyObstacle()
        {
            QuestData data;
            if(ConstData.Instance.Quest.TryGetValue(QuestId, out data))
            {
                // The tutorial hook runs only for quests whose ID begins with "105" and whose
                // first mission is of this type.
                if(data.Id.StartsWith("105") && data.Missions != null && data.Missions.Count > 0 && data.Missions[0].Type == MissionType.DestroyObstacle)
                    Tutorial.Tutorial.Instance.CheckDestroyObstacleTutorial();
            }
        
            // Of the matching facilities that IsLandable accepts, it picks the one with the lowest
            // Row, and the highest Col among those. For example, (row 2, col 1), (row 1, col 3)
            // and (row 1, col 5) give row 1, col 5.
            Facility target = null;
            foreach(var it in Farm.Farm.Instance.Terrain.Facilities)
            {
                var fac = it.Value;
                if(null == fac || fac.DataId != missionParamId || !User.Instance.IsLandable(fac.Col, fac.Row, fac.ColSize, fac.RowSize, fac.ObjectId, fac.Data))
                    continue;
                
                if(null == target || fac.Row < target.Row || (fac.Row == target.Row && fac.Col > target.Col))
                    target = fac;
            }
            
            if(null != target)
                MainCamera.Instance.MoveTo(target.transform.position, 1.0f);
        }

        /// 아이템 생산 가능 시설물
        private void ItemProduce()
        {
            if(!ConstData.Instance.Item.ContainsKey(missionParamId))
                return;
                
            var itemData = ConstData.Instance.Item[missionParamId];
            // The camera goes to the first facility of the item's producing type found in
            // iteration order. Only when none is placed does the shop open focused on that
            // facility.
            var enumerator = Farm.Farm.Instance.Terrain.Facilities.GetEnumerator();
                
            while(enumerator.MoveNext())
            {
                var it = enumerator.Current;
                if(it.Value.DataId != itemData.FacilityId)
                    continue;
                
                MainCamera.Instance.MoveTo(it.Value.transform.position, 1.0f);
                return;
            }
            
            OpenShop(itemData.FacilityId);
        }

        /// 다른사람 집 방문 체크
        private void VisitFarmQuest()
        {
            // Opens the friends UI on the Follow tab, from which other farms can be visited.
            var ui = UIManager.Instance.Open<FriendsUI>();
            if(null != ui)
                ui.SelectTab(FriendsUITab.Follow);
        }
        
        /// 소품 구입
        private void DecoBuy()
        {
           FarmUI.Instance.ShowShop(ShopType.Deco);
        }

        /// 노점상 광고
        private void RoadsideShopAdvertise()
        {
            // Same pattern as BoardQuestComplete: with no roadside shop placed, its UI opens
            // directly; otherwise the camera moves to it and a tap is simulated.
            var ob = Farm.Farm.Instance.RoadsideShop;
            if(null == ob)
            {
                var ui = UIManager.Instance.Open<RoadSideShopUI>();
                if(null != ui)
                    ui.Show();
            }
            else
            {
                MainCamera.Instance.MoveTo(ob.transform.position, 1.0f);

                var uif = ob.GetComponent<UIFacility>();
                uif.OnPress(true);
                uif.OnClick();
            }
        }

        /// 아이템 납품
        private void ItemRequest()
        {
            if(!ConstData.Instance.Item.ContainsKey(missionParamId))
                return;
                
            var itemData = ConstData.Instance.Item[missionParamId];
            // Same lookup as ItemProduce: the first placed producer of the item, or else the shop
            // for that facility.
            var enumerator = Farm.Farm.Instance.Terrain.Facilities.GetEnumerator();
                
            while(enumerator.MoveNext())
            {
                var it = enumerator.Current;
                if(it.Value.DataId != itemData.FacilityId)
                    continue;
                
                MainCamera.Instance.MoveTo(it.Value.transform.position, 1.0f);
                return;
            }
            
            OpenShop(itemData.FacilityId);
        }

        /// 꿀벌가챠 가동
        private void GachaUse()
        {
            // 사용 레벨이 아직 안됐다면 리턴
            var sequence = Util.CommonHelper.GetUnlockLevel(Define.GachaId);
            // Below the gacha facility's unlock level, the shortcut does nothing apart from the
            // close delegate added after it.
            if(User.Instance.Info.Level < sequence)
                return;

            // When nothing matches, FirstOrDefault on the key/value pairs yields a default pair
            // whose Value is null, which the next line turns into a null object.
            var it = Farm.Farm.Instance.Terrain.Facilities.Where(x => x.Value.DataId == Define.GachaId).FirstOrDefault();
            var ob = null != it.Value ? it.Value.gameObject : null;
            if(ob == null)
            {
                UIManager.Instance.Open<GachaUI>();
            }
            else
            {
                MainCamera.Instance.MoveTo(ob.transform.position, 1.0f);

                var bobj = ob.GetComponent<BasicObj>();
                if(null != bobj)
                    bobj.OnClickFromOther();
            }
        }

        /// 방명록 팔로우 체크
        private void Follow()
        {
            var ui = UIManager.Instance.Open<FriendsUI>();
            if(null != ui)
                ui.SelectTab(FriendsUITab.Recommend);
        }

        /// 방명록 댓글 체크
        private void CommentChange()
        {
            var ui = UIManager.Instance.Open<ProfileUI>();
            if(null != ui)
                ui.ShowCommentIndicator();
        }

        /// 게시판 방명록 작성 체크
        private void BoardWrite()
        {
            var ui = UIManager.Instance.Open<FriendsUI>();
            if(null != ui)
                ui.SelectTab(FriendsUITab.Follow);
        }

        /// 모험보드 완료 체크
        private void AdvComplete()
        {
            // With no adventure quest, a floating message appears. An adventure in progress opens
            // the main adventure UI; any other state opens the waiting UI.
            if(User.Instance.AdvQuest == null)
                FloatingMessage.Create(L.Get("Adv.Wait.Come"));
            else if(User.Instance.AdvQuest.IsInProgress())
                UIManager.Instance.Open<AdvMainUI>();
            else
                UIManager.Instance.Open<AdvWaitUI>();
        }

        /// 모험보드 친구의뢰 체크
        private void AdvHelp()
        {
            var ui = UIManager.Instance.Open<FriendsUI>();
            if(null != ui)
                ui.SelectTab(FriendsUITab.Help);
        }
        
        /// 소품 배치 체크
        private void DecoMove()
        {
            // The tutorial check runs first. The camera then goes to the first Deco facility in
            // iteration order, or stays put if none is placed.
            Tutorial.Tutorial.Instance.CheckBuildingMoveTutorial();
            
            var enumerator = Farm.Farm.Instance.Terrain.Facilities.GetEnumerator();
            while (enumerator.MoveNext())
            {
                var item = enumerator.Current;
                if(item.Value.Data.Type != FacilityType.Deco)
                    continue;
                
                var target = item.Value;
                MainCamera.Instance.MoveTo(target.transform.position, 1.0f);
                return;
            }
        }

        /// 과실나무 시설물 바로가기
        private void FruitTreeBuy()
        {
            OpenShop(missionParamId);
        }
        
        /// Cage 바로가기
        private void LivestockFeed()
        {
            var cage = string.Empty;
            // Maps the mission's ParamId to a cage ID from a fixed table. Any other value leaves
            // cage empty, and the method returns without moving.
            switch(missionParamId)
            {
                case "20400010":
                    cage = Define.ChickenCageId;
                    break;
                case "20400020":
                    cage = Define.CowCageId;
                    break;
                case "20400030":
                    cage = Define.BeeCageId;
                    break;
                case "20400040":
                    cage = Define.PigCageId;
                    break;
            }
            
            if(string.IsNullOrEmpty(cage))
                return;
                
            var enumerator = Farm.Farm.Instance.Terrain.Facilities.GetEnumerator();
                
            while(enumerator.MoveNext())
            {
                var it = enumerator.Current;
                if(!(it.Value is Cage))
                    continue;
                
                var ob = it.Value as Cage;
                if(null == ob || ob.DataId != cage)
                    continue;
                
                // Uses the same offset point as OpenShop's livestock branch: (-2, 0, -2) in the
                // cage's local space.
                MainCamera.Instance.MoveTo(ob.transform.TransformPoint(-2.0f, 0.0f,-2.0f), 1.0f);
                break;
            }
        }

        /// 구역 확장 바로가기
        private void FarmExpand()
        {
            // The two bridge entries in FarmBridge, each covering an AreaIdMin to AreaIdMax range.
            var bridgeIds = new List<string> { "0", "1" };
            
            var enumerator = Farm.Farm.Instance.AreaManager.areaObject.GetEnumerator();
            while(enumerator.MoveNext())
            {
                var it = enumerator.Current;
                // Only active area objects whose keys parse as integers are considered. The first
                // one in dictionary order that qualifies gets the camera.
                if(null == it.Value || !it.Value.activeSelf)
                    continue;
                
                int areaId;
                if(!int.TryParse(it.Key, out areaId))
                    continue;
                
                // 풀섶
                if(areaId < ConstData.Instance.FarmBridge["0"].AreaIdMin)
                {
                    MainCamera.Instance.MoveTo(it.Value.transform.position, 1.0f);
                    return;
                }
                
                for(var i = 0; i < bridgeIds.Count; i++)
                {
                    var bridgeId = bridgeIds[i];
                    var data = ConstData.Instance.FarmBridge[bridgeId];
                    
                    // An area inside a bridge's range qualifies only once that bridge is repaired.
                    // Areas outside both ranges never qualify.
                    if(data.AreaIdMin <= areaId && areaId <= data.AreaIdMax)
                    {
                        if(User.Instance.Area.IsRepairedBridge(bridgeId))
                        {
                            MainCamera.Instance.MoveTo(it.Value.transform.position, 1.0f);
                            return;
                        }
                    }
                }
            }
        }

        /// 창고 바로가기
        private void WarehouseExpand()
        {
            // With no ParamId, a storage facility is picked at random from those placed; with none
            // placed, nothing happens. With a ParamId, the first facility with that DataId is
            // used.
            if(string.IsNullOrEmpty(missionParamId))
            {
                var Keys = Farm.Farm.Instance.Terrain.Facilities.Values.Where(x => x.Data.Type == FacilityType.Storage).ToList();
                if (Keys.Count <= 0)
                    return;

                var k = RandomHelper.Instance.Next(0, Keys.Count);
                MainCamera.Instance.MoveTo(Keys[k].transform.position, 1.0f);
            }
            else
            {
                var target = Farm.Farm.Instance.Terrain.Facilities.Values.Where(x => x.DataId == missionParamId).FirstOrDefault();
                if(null == target)
                    return;
                
                MainCamera.Instance.MoveTo(target.transform.position, 1.0f);
            }
        }

        /// 시설물 수리 바로가기
        private void FacilityRepair()
        {
            // An empty ParamId or no placed facility with that DataId leaves the camera where it
            // is.
            if(string.IsNullOrEmpty(missionParamId))
                return;
            
            var target = Farm.Farm.Instance.Terrain.Facilities.Values.Where(x => x.DataId == missionParamId).FirstOrDefault();
            if(null == target)
                return;
            
            MainCamera.Instance.MoveTo(target.transform.position, 1.0f);
        }
        
        /// 큘톤 먹이주기 바로가기
        private void MelvatorFeed()
        {
            var dic = Farm.Farm.Instance.Terrain.Facilities.Values;
            
            // With no ParamId, the order is: the factory, if placed and its model's level is above
            // 0; else the first Melvator-type facility; else the Melvator shop tab.
            if(string.IsNullOrEmpty(missionParamId))
            {
                // 큘톤 팩토리가 지어진 상태에서는 큘톤 팩토리로 이동
                FacilityModel model;
                var qtFac = dic.Where(x => x.DataId == Define.MelvatorFactoryId).FirstOrDefault();
                if(null != qtFac && User.Instance.IsFacilityExist(Define.MelvatorFactoryId, out model) && model.Level > 0)
                {
                    MainCamera.Instance.MoveTo(qtFac.transform.position, 1.0f);
                    return;
                }

                // 큘톤팩토리가 짓지 않은 상태 또는 짓다가 만 상태라면 큘톤팩토리 시설물로 이동
                var melvatorFac = dic.Where(x => x.Data.Type == FacilityType.Melvator).FirstOrDefault();
                if(null != melvatorFac)
                {
                    MainCamera.Instance.MoveTo(melvatorFac.transform.position, 1.0f);
                    return;
                }

                FarmUI.Instance.ShowShop(ShopType.Melvator);
                return;
            }

            // With a ParamId, the camera goes to the first placed facility with that DataId.
            // Otherwise the shop opens focused on it.
            var target = dic.Where(x => x.DataId == missionParamId).FirstOrDefault();
            if(null != target)
            {
                MainCamera.Instance.MoveTo(target.transform.position, 1.0f);
                return;
            }
            
            OpenShop(missionParamId);
        }
    }
}

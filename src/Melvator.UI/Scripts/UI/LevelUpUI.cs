/*
 * Builds the level-up reward window. Awake fills a grid with slots for sales entries, items and
 * bonuses unlocked at the current level, and Start animates them in one after another. Items and
 * facilities that the player is granted are collected in earnItems and earnFacilities while the
 * slots are built. When the window closes, those grants are dispatched as game events, party and
 * quest state are refreshed, and a follow-up story or account-link prompt may open.
 */
using UnityEngine;
using Melvator.Data;
using Melvator.UI.Slot;
using CodeStage.AntiCheat.ObscuredTypes;
using Melvator.Util;
using System.Collections;
using Melvator.Farm;
using Melvator.Action;
using Melvator.GameAction.Quest;
using Melvator.Response;
using Melvator.GameEvent;
using System;
using System.Collections.Generic;
using Melvator.Model;
using Melvator.Tutorial;
using Melvator.UI.Medium;
using Melvator.UI.Screen;
using Melvator.Sound;

namespace Melvator.UI.Large
{
    public class LevelUpUI : UIBase
    {
        public UILabel labelPrevLevel;
        public UILabel labelCurrLevel;
        public UILabel labelBtn;
        public TweenPosition BtnTweenPosition;
        public UIGrid grid;
        public GameObject slotPrefab;

        /// <summary>
        /// Slots in creation order: unlocked facilities, then unlocked items, then unlocked
        /// decorations, then bonuses. Start staggers their pop-in animation in this order.
        /// </summary>
        private List<GameObject> slots;
        /// <summary>
        /// Set on the first Close so that repeated back presses cannot start a second Closing
        /// coroutine.
        /// </summary>
        private bool isClose;
        /// <summary>
        /// Granted item id mapped to the amount to dispatch on close. It is filled by AddUnlockItem
        /// and AddBonus.
        /// </summary>
        private Dictionary<string, int> earnItems = new Dictionary<string, int>();
        private List<string> earnFacilities = new List<string>();
        /// <summary>
        /// Start delay of the first slot's scale tween. Each later slot waits 0.3s longer than the
        /// one before it.
        /// </summary>
        private float delay = 1.4f;

        public override void OnBackBtn()
        {
            Close();
        }

        public void Close()
        {
            if (isClose == false)
            {
                isClose = true;
                StartCoroutine(Closing());
            }
        }

        /// <summary>
        /// Keeps the busy indicator up while the grants are dispatched, which takes 0.2s per grant.
        /// The quest request is started here but not waited on. The follow-up window opens only
        /// after this one has been closed.
        /// </summary>
        IEnumerator Closing()
        {
            UIManager.Instance.ShowIndicator();
            yield return StartCoroutine(DispatchEvents());
            if (Tutorial.Tutorial.Instance.IsEnable())
            {
                RequestQuestList();
            }
            Farm.Farm.Instance.MelvatorManager.SetMelvatorParty();
            UIManager.Instance.HideIndicator();
            Farm.Farm.Instance.TryToShowAppReviewDialogForGlobal();
            UIManager.Instance.Close(this);

            if (User.Instance.IsMaxLevel())
            {
                var ui = UIManager.Instance.Open<StoryUI>();
                if (ui != null)
                {
                    ui.Show("Story.FullExp.1");
                }
            }
            else if (User.Instance.Info.Level == Data.SettingData.GetSettingValueAsInteger("SuggestPlatformLinkLevel", 8) &&
                Struct.SDKTypeUtil.GetSdkType() == Struct.SDKType.GLOBAL &&
                Social.SocialPlugin.GetInstance(Types.SocialType.GOOGLE).IsLoggedIn() == false &&
                Social.SocialPlugin.GetInstance(Types.SocialType.FACEBOOK).IsLoggedIn() == false)
            {
                var ui = UIManager.Instance.Open<WarningPlatformLinkUI>();
                if (ui != null)
                {
                    ui.Init(L.Get("GuestWarning.Title"), L.Get("GuestWarning.Text.1"), false);
                }
            }
        }

        void Awake()
        {
            // The previous level is shown as one below the current level, so the window assumes a
            // single-level gain.
            ObscuredInt level = User.Instance.Info.Level;
            labelPrevLevel.text = (level - 1).ToString();
            labelCurrLevel.text = level.ToString();
            slots = new List<GameObject>();

            // Only sale entries unlocked exactly at this level that are actually sold. The same
            // sorted list feeds both the facility and the deco passes.
            var salesList = ConstData.Instance.SalesInformation.FindAll(x => x.UnlockLevel == level && x.ShopType != ShopType.NonSale);
            SortSalesList(ref salesList);
            AddUnlockFacility(ref salesList);
            AddUnlockItem(level);
            AddUnlockDeco(ref salesList);
            AddBonus(level);
        }

        /// <summary>
        /// Orders entries by their position in ThreeDShopType. A type missing from that list, such
        /// as FacilitySpecial, gets index -1 and sorts ahead of all listed types. List.Sort is not
        /// stable, so the order of entries with the same type is not guaranteed.
        /// </summary>
        void SortSalesList(ref List<SalesInformationData> salesList)
        {
            var ThreeDShopType = new List<ShopType>() { ShopType.Melvator, ShopType.Facility, ShopType.Livestock, ShopType.FruitTree, ShopType.UseDeco, ShopType.Deco, ShopType.RoadFence };
            salesList.Sort((x, y) =>
            {
                var xIndex = ThreeDShopType.FindIndex(z => z == x.ShopType);
                var yIndex = ThreeDShopType.FindIndex(z => z == y.ShopType);
                if (xIndex > yIndex)
                {
                    return 1;
                }
                else if (xIndex < yIndex)
                {
                    return -1;
                }
                return 0;
            });
        }

        IEnumerator Start()
        {
            // Waits one frame so the slots added in Awake exist before the grid lays them out.
            // Then it waits one more frame before shrinking them.
            yield return null;
            grid.Reposition();
            yield return null;

            SoundManager.Instance.PlayEffectSoundWithSettingBGMVolumeVeryLow("jingle001_lvup.ogg");

            for (int i = 0; i < slots.Count; i++)
            {
                // Each slot starts at zero scale and grows in through its own TweenScale.
                slots[i].transform.localScale = new Vector3(0, 0, 0);
                var tweenScale = slots[i].GetComponent<TweenScale>();
                tweenScale.GetComponent<TweenScale>().delay = delay;
                tweenScale.PlayForward();
                delay += 0.3f;
            }

            // Btn
            var btnDelay = delay - 0.3f + 0.5f;
            BtnTweenPosition.delay = btnDelay;
            BtnTweenPosition.PlayForward();
        }

        /// <summary>
        /// Instantiates a slot under the grid and records it in slots so that Start animates it.
        /// The prefab must carry a LevelUpSlot component.
        /// </summary>
        private LevelUpSlot CreateSlot()
        {
            var obj = Instantiate(slotPrefab);
            obj.SetActive(true);
            grid.AddChild(obj.transform);
            slots.Add(obj);
            return obj.GetComponent<LevelUpSlot>();
        }

        /// <summary>
        /// Adds a slot marked as new for each facility-like sale entry. The other sale types are
        /// left for AddUnlockDeco.
        /// </summary>
        private void AddUnlockFacility(ref List<SalesInformationData> salesList)
        {
            foreach (var sales in salesList)
            {
                if (sales.ShopType != ShopType.Facility &&
                    sales.ShopType != ShopType.FruitTree &&
                    sales.ShopType != ShopType.Livestock &&
                    sales.ShopType != ShopType.Melvator &&
                    sales.ShopType != ShopType.FacilitySpecial)
                {
                    continue;
                }
                var slot = CreateSlot();
                if (slot.iconNew != null)
                {
                    slot.iconNew.SetActive(true);
                }
                // Facility and FacilitySpecial icons scale to 0.7 for the field and 0.8 otherwise.
                // Melvator icons use 0.75, and fruit trees and livestock keep 1.
                float scale = sales.ShopType == ShopType.Facility || sales.ShopType == ShopType.FacilitySpecial ? (sales.ObjectId == Define.FieldId ? 0.7f : 0.8f) : 1;
                scale = sales.ShopType == ShopType.Melvator ? 0.75f : scale;
                UIHelper.SetFacilityIcon(slot.iconItem, sales.ObjectId, scale);
                slot.labelCount.text = string.Empty;
                // 밭, 닭장
                if (sales.ObjectId.Equals(Define.FieldId) || sales.ShopType == ShopType.Livestock)
                {
                    // A count such as "+3" is shown only when the maximum count is above one.
                    slot.labelCount.text = sales.MaxCount > 1 ? string.Format("+{0}", sales.MaxCount) : string.Empty;
                }
            }
        }

        /// <summary>
        /// Adds a slot marked as new for each decoration sale entry. Landmark decorations are shown
        /// with the highest PrefabIdx among their landmark rows, and other decorations use the
        /// facility icon.
        /// </summary>
        private void AddUnlockDeco(ref List<SalesInformationData> salesList)
        {
            foreach (var sales in salesList)
            {
                if (sales.ShopType != ShopType.Deco && sales.ShopType != ShopType.RoadFence && sales.ShopType != ShopType.UseDeco)
                {
                    continue;
                }
                var slot = CreateSlot();
                if (slot.iconNew != null)
                {
                    slot.iconNew.SetActive(true);
                }
                var decoHandled = false;
                if (ConstData.Instance.Facility.ContainsKey(sales.ObjectId) && ConstData.Instance.Facility[sales.ObjectId].DecoType == Types.DecoType.Landmark)
                {
                    var landmarks = ConstData.Instance.Landmark.FindAll(t => t.DataId == sales.ObjectId);
                    if (landmarks != null)
                    {
                        // Starts at 1, so a landmark whose rows are all at index 1 or lower, or
                        // that has no rows, shows index 1.
                        int maxPrefabIdx = 1;
                        for (int i = 0; i < landmarks.Count; i++)
                        {
                            if (landmarks[i].PrefabIdx > maxPrefabIdx)
                            {
                                maxPrefabIdx = landmarks[i].PrefabIdx;
                            }
                        }
                        decoHandled = true;
                        UIHelper.SetDecoIcon(slot.iconItem, sales.ObjectId, maxPrefabIdx);
                    }
                }
                if (!decoHandled)
                {
                    UIHelper.SetFacilityIcon(slot.iconItem, sales.ObjectId);
                }
                slot.labelCount.text = string.Empty;
            }
        }

        /// <summary>
        /// Adds a slot for each item unlocked at this level that has no ItemMapping entry.
        /// Vegetables and livestock feed also come with a free stock of "FreeCountByUnlockLevel"
        /// (default 6), shown as "+6" and queued for dispatch.
        /// </summary>
        void AddUnlockItem(int level)
        {
            var freeCount = Data.SettingData.GetSettingValueAsInteger("FreeCountByUnlockLevel", 6);
            foreach (var item in ConstData.Instance.Item)
            {
                if (item.Value.UnlockLevel != level ||
                    ConstData.Instance.ItemMapping.ContainsKey(item.Key))
                {
                    continue;
                }
                var slot = CreateSlot();
                if (slot.iconNew != null)
                {
                    slot.iconNew.SetActive(true);
                }
                UIHelper.SetItemIcon(slot.iconItem, item.Value.Id, 0.9f);
                slot.labelCount.text = string.Empty;
                if (item.Value.Type == Types.ItemType.Vegetable || item.Value.Type == Types.ItemType.LivestockFeed)
                {
                    slot.labelCount.text = string.Format("+{0}", freeCount);
                    earnItems.Add(item.Value.Id, freeCount);
                }
            }
        }

        /// <summary>
        /// Adds the bonuses defined for this level in the player table. A level with no entry adds
        /// nothing. Bonus slots do not show the new icon.
        /// </summary>
        void AddBonus(int level)
        {
            PlayerData playerData = null;
            if (!ConstData.Instance.Player.TryGetValue(level, out playerData))
            {
                return;
            }
            if (playerData.BonusItems != null)
            {
                foreach (var item in playerData.BonusItems)
                {
                    var slot = CreateSlot();
                    if (slot.iconNew != null)
                    {
                        slot.iconNew.SetActive(false);
                    }
                    UIHelper.SetItemIcon(slot.iconItem, item.DataId, 1f);
                    // A bonus item count of one shows no label, but the item is still queued with
                    // that count.
                    slot.labelCount.text = item.Count > 1 ? string.Format("+{0}", item.Count) : string.Empty;
                    earnItems.Add(item.DataId, item.Count);
                }
            }
            if (playerData.BonusFacilityIds != null)
            {
                foreach (var item in playerData.BonusFacilityIds)
                {
                    var slot = CreateSlot();
                    if (slot.iconNew != null)
                    {
                        slot.iconNew.SetActive(false);
                    }
                    // The field icon uses scale 0.9, and every other bonus facility uses 0.625.
                    float scale = item.Equals(Define.FieldId) ? 0.9f : 0.625f;
                    UIHelper.SetFacilityIcon(slot.iconItem, item, scale);
                    slot.labelCount.text = "+1";
                    earnFacilities.Add(item);
                }
            }
        }

        /// <summary>
        /// Raises one event per queued grant, spaced 0.2s apart. Items go first, then facilities.
        /// Three items and two facilities take about one second.
        /// </summary>
        IEnumerator DispatchEvents()
        {
            foreach (var item in earnItems)
            {
                User.Instance.EventEarnItem(gameObject, item.Key, item.Value);
                yield return new WaitForSeconds(0.2f);
            }
            foreach (var facility in earnFacilities)
            {
                GameEvent.GameEvent.OnDecoEarn(gameObject, new CommonEventArgs(facility));
                yield return new WaitForSeconds(0.2f);
            }
        }

        /// <summary>
        /// Requests the quest list for the current level. Only quests whose ids exist in the quest
        /// table replace entries in User.Instance.Quests. The quest index is then rebuilt by Type
        /// before the quests are recreated.
        /// </summary>
        void RequestQuestList()
        {
            var questListAction = new QuestListAction(User.Instance.Context, User.Instance.Info.Level);
            var action = new ActionHelper<ResponseQuestList>(questListAction, false, false);
            questListAction.GameObject = this.gameObject;
            action.StartCoroutine((res) =>
            {
                foreach (var model in res.Quests)
                {
                    if (ConstData.Instance.Quest.ContainsKey(model.Value.Id))
                    {
                        User.Instance.Quests[model.Key] = model.Value;
                    }
                }
                ConstData.Instance.Quest.CreateIndex("Type");

                User.Instance.CreateQuest();
                return true;
            });
        }
    }
}

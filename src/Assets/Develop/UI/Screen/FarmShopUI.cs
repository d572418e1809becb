/*
 * Drives the farm shop panel: it picks which catalog entries from the constant sales data appear
 * under the selected tab, renders them into one of three scroll lists, and tracks per-tab "new
 * item" badges that persist in PlayerPrefs. Tab toggles, the sub-type arrows and the sort menu all
 * change state and then funnel into RefreshList. RefreshList rebuilds the item ids, activates the
 * matching list, updates the sub-type header and renders the data. Finally it clears the current
 * tab's badge. Start must run before any tab is selected, because it fills newCount and newDataId
 * with one entry per tab, and every badge method indexes those lists by tab index.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Melvator.Data;
using Melvator.Farm;
using Melvator.Util;
using Melvator.Types;
using Melvator.Sound;
using Melvator.Net.Base;
using Melvator.GameEvent;
using Melvator.UI.Slot;

namespace Melvator.UI.Screen
{
    public class FarmShopUI : MonoBehaviour
    {
        public FarmBottomUI BottomUI;

        /// <summary>
        /// Default list; it is used when the tab has no sub-types and is not the shop's gacha tab.
        /// </summary>
        public ScrollList list;
        /// <summary>
        /// List of big slots, shown only in the shop on the gacha tab.
        /// </summary>
        public ScrollList ListBig;
        /// <summary>
        /// List used for tabs where HasSubTypes is true; it takes priority over the other two
        /// lists.
        /// </summary>
        public ScrollList ListSubType;
        public List<GameObject> tabs;
        public List<GameObject> DisableNames;  // 편집모드시 DisableState 되는 label object
        public List<GameObject> Selecteds;
        public List<UILabel> LabelNewCount;
        public List<UISprite> BgNewCount;
        public GameObject ContainerCategory;
        public GameObject ContainerSortTypes;
        /// <summary>
        /// Local Y for the bottom shop and deco buttons while the category bar is visible;
        /// BtnDefaultPosY is used otherwise.
        /// </summary>
        public int BtnUpPosY = 54;
        public int BtnDefaultPosY = -6;
        public Transform SubTypes;
        public UILabel LabelSubTypeNumber;
        public UILabel LabelCurrentSortType;
        public Transform SortMenuArrow;
        public GameObject GachaSubTypes;
        public GameObject GachaMiniImage;
        public UILabel LabelGachaTheme;
        public UILabel TabStateLabel;

        /// <summary>
        /// Formatted with the user id and a tab key; Start also reads the older form keyed by
        /// numeric tab index.
        /// </summary>
        private readonly string PlayerPrefsNewCountKey = "{0}.ShopSlotTab{1}.NewCount";
        private readonly string PlayerPrefsNewDataIdKey = "{0}.ShopSlotTab{1}.NewDataId";

        /// <summary>
        /// Object ids for the current tab in display order; slot index i in the active scroll list
        /// shows items[i].
        /// </summary>
        public List<string> items = new List<string>();

        /// <summary>
        /// Ids in items that are still marked new for the current tab; it is rebuilt on every
        /// FindItems pass.
        /// </summary>
        private HashSet<string> newItems = new HashSet<string>();
        /// <summary>
        /// Per tab index, the sub-type values offered by the category arrows; entry 0 always means
        /// all kinds. It is built once per tab by ArrangeSubTypeList.
        /// </summary>
        protected Dictionary<int, List<int>> decoTypesInTab = new Dictionary<int, List<int>>();
        /// <summary>
        /// Per tab index, the position within decoTypesInTab[tab] that is currently selected.
        /// </summary>
        protected Dictionary<int, int> CurrentSubType = new Dictionary<int, int>();
        /// <summary>
        /// One dictionary per tab, in tab order, mapping a new item's ObjectId to its UnlockLevel.
        /// </summary>
        private List<Dictionary<string, int>> newDataId = new List<Dictionary<string, int>>();
        /// <summary>
        /// Badge count per tab, kept parallel to newDataId.
        /// </summary>
        private List<int> newCount = new List<int>();
        /// <summary>
        /// Badge background widths indexed by digit count minus one, so a count of 7 gets 30 and 12
        /// gets 40.
        /// </summary>
        protected readonly List<int> newCountBgSize = new List<int> { 30, 40, 50 };
        protected bool isShop;
        /// <summary>
        /// Tab index treated as the gacha tab, where the big list and the gacha sub-type header
        /// apply.
        /// </summary>
        protected readonly int GachaTab = 7;
        protected bool isSortMenuOpened;
        protected SortType CurrentSortType;

        /// <summary>
        /// init, initBig and initSubType ensure each scroll list is given its slot callback only
        /// once.
        /// </summary>
        protected bool init;
        private bool initBig;
        
        protected bool initSubType;
        private int prevLevel;

        private Struct.EventInfo eventHarvestInfo;

        public int CurrentTab { get; protected set; }
        public string FocusItemId { get; set; }

        /// <summary>
        /// Maps the old numeric tab index to the ShopType whose name now forms the PlayerPrefs key;
        /// it is filled in Start.
        /// </summary>
        private Dictionary<int, ShopType> mapping = new Dictionary<int, ShopType>();

        public void SelectTabIndex(int tabIndex)
        {
            // The index is clamped so that out-of-range requests select the first or last tab.
            tabIndex = Mathf.Clamp(tabIndex, 0, tabs.Count - 1);
            var ds = new List<UIToggle>();
            for (int i = 0; i < tabs.Count; i++)
            {
                // Tabs missing from UIToggle.list are registered only for this switch and removed
                // again at the end, so the list is left as it was found.
                if (UIToggle.list.Contains(tabs[i].GetComponent<UIToggle>()) == false)
                {
                    UIToggle.list.Add(tabs[i].GetComponent<UIToggle>());
                    ds.Add(tabs[i].GetComponent<UIToggle>());
                }
            }

            // Setting a toggle that is already the current tab would not change anything, so in
            // that case the list is refreshed directly, keeping the scroll position.
            if (CurrentTab != tabIndex)
            {
                tabs[tabIndex].GetComponent<UIToggle>().value = true;
            }
            else
            {
                RefreshList(false);
            }

            for (int i = 0; i < ds.Count; i++)
            {
                var d = ds[i];
                UIToggle.list.Remove(d);
            }
        }

        public void SelectShopType(ShopType shopType)
        {
            // The ShopType's integer value is used directly as the tab index, clamped to the tabs
            // that exist.
            var id = Mathf.Clamp((int) shopType, 0, tabs.Count - 1);
            SelectTabIndex(id);
        }

        public void SelectTab(GameObject go)
        {
            var toggle = go.GetComponent<UIToggle>();
            // Toggle callbacks also fire when a tab is switched off; only the tab being switched
            // on proceeds.
            if (!toggle.value)
                return;

            if (!Farm.Farm.Instance.IsFirstLoad)
                SoundManager.Instance.PlaySound("tab_change.ogg", SoundType.E_EFFECT_TYPE);

            var changeTab = tabs.IndexOf(go);

            // The list repositions only when the tab actually changed; re-selecting the same tab
            // keeps the scroll position.
            var isChangeTab = CurrentTab != changeTab;
            CurrentTab = changeTab;

            RefreshList(isChangeTab);
        }

        public void SetEditModeTab(bool isEditModeOn)
        {
            // In edit mode the affected tabs are drawn at about half alpha, and their colliders
            // and selected markers are turned off.
            var changeTabColor = isEditModeOn
                ? 127
                : 255;
            var tabColor = new Color32(255, 255, 255, (byte)changeTabColor);

            TabState(!isEditModeOn, 0, tabColor);
            DisableLabelState(isEditModeOn, 0);
            TabState(!isEditModeOn, 2, tabColor);
            DisableLabelState(isEditModeOn,2);
            TabState(!isEditModeOn, 1, tabColor);
            DisableLabelState(isEditModeOn, 1);
            TabState(!isEditModeOn, GachaTab, tabColor);
            DisableLabelState(isEditModeOn, GachaTab);

            // Leaving edit mode returns to the Facility tab; entering it jumps to Deco.
            var currentTab = (ShopType)(isEditModeOn ? (int) ShopType.Deco : (int) ShopType.Facility);
            SelectShopType(currentTab);
        }

        public void DisableLabelState(bool isOn, int index)
        {
            // Missing or short DisableNames lists are tolerated, so a tab index with no label is
            // skipped.
            if (DisableNames == null)
            {
                return;
            }
            
            if (DisableNames.Count <= index)
            {
                return;
            }

            DisableNames[index].SetActive(isOn);
        }

        public void TabState(bool isOn, int index , Color color)
        {
            // Unlike DisableLabelState, this has no bounds guard: tabs and Selecteds need an entry
            // at index.
            var tabRenderer = tabs[index].GetComponent<UISprite>();
            
            var tabSelect = Selecteds[index].gameObject;
            var tabCollider = tabs[index].GetComponent<BoxCollider>();
            
            tabSelect.SetActive(isOn);
            tabRenderer.color = color;
            tabCollider.enabled = isOn;
        }

        public virtual void ClearCurrentTabNewCount()
        {
            // CurrentTab is -1 until the first tab is chosen. Viewing a tab clears its whole
            // badge, subtracts it from the bottom bar total and persists the empty state.
            if (CurrentTab != -1 && newCount[CurrentTab] > 0)
            {
                BottomUI.ChangeNewCountShop(-newCount[CurrentTab]);
                newCount[CurrentTab] = 0;
                newDataId[CurrentTab].Clear();
                LabelNewCount[CurrentTab].gameObject.SetActive(false);
                SaveToPlayerPrefs(CurrentTab, 0, string.Empty);
            }
        }

        public void RefreshList(bool reposition)
        {
            // An empty item list forces repositioning, so the first fill of a tab starts at the
            // top.
            if (items.Count == 0)
            {
                reposition = true;
            }

            // FindItems must come first: it builds decoTypesInTab, which the sub-type header
            // reads, and fills items for rendering. The badge is cleared last because FindItems
            // uses the stored new ids to fill newItems.
            FindItems();

            ActiveScrollListAndInit();
            ShowSubTypeIconLabel();

            RefreshListRender(reposition);
            ClearCurrentTabNewCount();
        }

        private void ActiveScrollListAndInit()
        {
            // All three lists are hidden first, and then exactly one is shown, in priority order:
            // sub-type list, the shop's gacha big list, then the default list.
            if (list != null)
                list.gameObject.SetActive(false);

            if (ListBig != null)
                ListBig.gameObject.SetActive(false);

            if (ListSubType != null)
                ListSubType.gameObject.SetActive(false);

            if (ListSubType != null && HasSubTypes())
            {
                ListSubType.gameObject.SetActive(true);
                if (!initSubType)
                {
                    initSubType = true;
                    // Lists are initialised with zero entries; the real count arrives later
                    // through UpdateData in RefreshListRender.
                    ListSubType.Init(0, InitSlot, Vector3.zero);
                }

            }
            else if (isShop && ListBig != null && CurrentTab == GachaTab)
            {
                ListBig.gameObject.SetActive(true);
                if (!initBig)
                {
                    initBig = true;
                    ListBig.Init(0, InitBigSlot, Vector3.zero);
                }
            }
            else if (list != null)
            {
                list.gameObject.SetActive(true);
                if (!init)
                {
                    init = true;
                    list.Init(0, InitSlot, Vector3.zero);
                }
            }

            var hasSubType = HasSubTypes();

            if (ContainerCategory != null)
                ContainerCategory.SetActive(hasSubType);
            if (ContainerSortTypes != null)
                ContainerSortTypes.SetActive(false);
            isSortMenuOpened = false;

            var btnPosY = hasSubType
                ? BtnUpPosY
                : BtnDefaultPosY;

            // Both bottom buttons are lifted to BtnUpPosY when the category bar is visible, and
            // dropped to BtnDefaultPosY otherwise.
            var btnShop = BottomUI.btnShop.transform.localPosition;
            btnShop.y = btnPosY;
            var btnDeco = BottomUI.btnDeco.transform.localPosition;
            btnDeco.y = btnPosY;
            BottomUI.btnShop.transform.localPosition = btnShop;
            BottomUI.btnDeco.transform.localPosition = btnDeco;
        }

        protected virtual void ShowSubTypeIconLabel()
        {
            // Nothing is shown until ArrangeSubTypeList has built this tab's sub-types and
            // selection.
            if (SubTypes == null || CurrentSubType.ContainsKey(CurrentTab) == false || decoTypesInTab.ContainsKey(CurrentTab) == false || decoTypesInTab[CurrentTab] == null)
                return;

            var count = decoTypesInTab[CurrentTab].Count;
            var curr = CurrentSubType[CurrentTab];
            if (curr >= count)
                return;

            if (LabelSubTypeNumber != null)
                LabelSubTypeNumber.text = string.Format("{0}/{1}", curr + 1, count);

            // The gacha header replaces the deco-type icons only when isShop is false.
            var isGacha = !isShop && CurrentTab == GachaTab;
            SubTypes.gameObject.SetActive(false == isGacha);
            if( GachaSubTypes != null)
                GachaSubTypes.SetActive(isGacha);

            if (isGacha)
            {
                if (GachaSubTypes != null && LabelGachaTheme != null)
                {
                    var gachaId = decoTypesInTab[CurrentTab][curr];

                    var isNoGacha = GachaSubTypes.GetComponent<UISprite>();
                    if (isNoGacha != null)
                        isNoGacha.enabled = ( gachaId == 0 );
                    var gachaIcon = GachaSubTypes.GetComponentInChildren<UITexture>();
                    if( gachaIcon != null )
                        gachaIcon.enabled = ( gachaId > 0 );

                    if ( GachaMiniImage != null && ConstData.Instance.Gacha.TryGetValue(decoTypesInTab[CurrentTab][curr], out var data) ) 
                    {
                        Profile.SetImageByMapping(this, GachaMiniImage, data.MiniImgFilename );
                    }

                    // Position 0 is the all-kinds entry and uses the total label; other positions
                    // use the gacha theme key for their id.
                    var themeKey = curr != 0
                        ? string.Format("GachaId.{0}", decoTypesInTab[CurrentTab][curr])
                        : "Deco.Total";

                    LabelGachaTheme.text = L.Get(themeKey);
                }
            }
            else
            {
                // Icons are matched by name: only the child of SubTypes whose name equals the
                // DecoType enum name stays active.
                var decoType = ((DecoType)decoTypesInTab[CurrentTab][curr]).ToString();
                var count2 = SubTypes.childCount;
                for (var i = 0; i < count2; i++)
                {
                    var obj = SubTypes.GetChild(i).gameObject;
                    if (obj != null)
                        obj.SetActive(obj.name == decoType);
                }
            }
        }

        public virtual void RefreshListRender(bool reposition)
        {
            if (TabStateLabel != null)
            {
                // The empty-state label is shown when the filtered list is empty; tab 1 uses its
                // own message.
                TabStateLabel.gameObject.SetActive(items.Count == 0);
                TabStateLabel.text = CurrentTab == 1
                    ? L.Get("Farm.SpecialFacilityTabState")
                    : L.Get("Farm.ShopTabState");
            }

            // Only the list made active by ActiveScrollListAndInit receives the new count.
            if (list != null && list.gameObject.activeSelf)
            {
                list.UpdateData(items.Count, reposition);
                return;
            }

            if (ListBig != null && ListBig.gameObject.activeSelf)
            {
                ListBig.UpdateData(items.Count, reposition);
                return;
            }

            if (ListSubType != null && ListSubType.gameObject.activeSelf)
            {
                ListSubType.UpdateData(items.Count, reposition);
            }
        }

        public void FocusItem()
        {
            if (string.IsNullOrEmpty(FocusItemId))
                return;

            // The choice of list here matches ActiveScrollListAndInit for the gacha tab.
            var index = items.IndexOf(FocusItemId);
            if (CurrentTab == GachaTab && ListBig != null)
            {
                ListBig.MoveToIndex(index);
            }
            else
            {
                list.MoveToIndex(index);
            }
        }

        protected virtual void FindItems()
        {
            // Installed counts are shown for these tabs, and the road-fence variant is flagged
            // separately.
            var isInstalledShow = CurrentTab == (int) ShopType.Deco ||
                          CurrentTab == (int) ShopType.Melvator ||
                          CurrentTab == (int) ShopType.RoadFence ||
                          CurrentTab == (int) ShopType.UseDeco;

            BottomUI.EnableDecoInstalledCount(isInstalledShow, CurrentTab == (int)ShopType.RoadFence);
            
            var isBigList = CurrentTab == GachaTab && ListBig != null;
            BottomUI.EnableMelvatorInstalledCount(isBigList );
            BottomUI.SetActiveDPContainer(CurrentTab == (int)ShopType.Deco || CurrentTab == (int)ShopType.UseDeco || CurrentTab == (int)ShopType.Facility || isBigList );
            
            // Candidates are enabled sales entries with an object id whose ShopType value equals
            // the current tab index.
            var dataAll = ConstData.Instance.SalesInformation.FindAll(x =>
                string.IsNullOrEmpty(x.ObjectId) == false && x.IsEnable == 1 && (int) x.ShopType == CurrentTab);
            // Sorting runs before filtering, so items ends up in sorted order. The sub-type list
            // is built from the unfiltered entries so that every kind stays reachable.
            SortItems(dataAll);
            ArrangeSubTypeList(dataAll);
            FindItems(false, dataAll);
        }

        private void FindItems(bool isEventTab, List<SalesInformationData> salesInformation)
        {
            items.Clear();
            newItems.Clear();

            var now = Timer.UtcNow();
            foreach (var info in salesInformation)
            {
                if (isEventTab)
                {
                    if (Melvator.Util.Event.IsBoostDeco(info.ObjectId, eventHarvestInfo.Number) == false)
                        continue;
                }

                if (items.Contains(info.ObjectId))
                    continue;

                if (info.OpenDate == null || info.CloseDate == null)
                    continue;

                var openDate = DateTime.Parse(info.OpenDate);
                var closeDate = DateTime.Parse(info.CloseDate);

                // The sale window is inclusive at both ends, and dates come from DateTime.Parse of
                // the stored strings.
                if (now < openDate || now > closeDate)
                    continue;
                
                if (HasSubTypes())
                {
                    // On sub-type tabs, an entry also needs facility data whose DecoType matches
                    // the selected sub-type; position 0 accepts all.
                    if (ConstData.Instance.Facility.TryGetValue(info.ObjectId, out var data) == false || IsCurrentSubType(data.DecoType) == false)
                        continue;
                }

                items.Add(info.ObjectId);

                if (IsItemNew(info.ObjectId))
                    newItems.Add(info.ObjectId);
            }
        }

        private void SortItems(List<SalesInformationData> dataAll)
        {
            // Sorting applies only to sub-type tabs, and Default keeps the sales data order.
            if (!HasSubTypes())
                return;

            if (CurrentSortType == SortType.Default)
                return;

            dataAll.Sort(delegate(SalesInformationData x, SalesInformationData y) {
                switch (CurrentSortType)
                {
                    case SortType.PriceIncr:
                    case SortType.PriceDecr:
                        // When both entries share a first price currency, they order by price and
                        // then by Id. Otherwise MelvatorPoint entries go after all other
                        // currencies, and Cash goes after the rest.
                        if (x.PriceInfo == null || x.PriceInfo.Count <= 0 || y.PriceInfo == null || y.PriceInfo.Count <= 0)
                            return 0;
                        var xCurrency = x.PriceInfo[0].Currency;
                        var yCurrency = y.PriceInfo[0].Currency;
                        if (xCurrency == yCurrency)
                        {
                            var xPrice = x.PriceInfo[0].Price;
                            var yPrice = y.PriceInfo[0].Price;
                            if (xPrice == yPrice)
                                return x.Id.CompareTo(y.Id);
                            return xPrice.CompareTo(yPrice);
                        }
                        if (xCurrency == CurrencyType.MelvatorPoint)
                            return 1;
                        if (yCurrency == CurrencyType.MelvatorPoint)
                            return -1;
                        if (xCurrency == CurrencyType.Cash)
                            return 1;

                        return -1;
                }
                return -1;
            });
            // Descending order is the ascending result reversed.
            if (CurrentSortType == SortType.PriceDecr)
                dataAll.Reverse();

            // Entries the user cannot unlock yet are moved to the end, ordered by unlock level. At
            // level 10, for example, items unlocking at 15 and 12 end up last, as 12 then 15.
            var userLevel = Farm.User.Instance.Info.Level;
            var existsList = dataAll.Where(x => userLevel < x.UnlockLevel).OrderBy(x=>x.UnlockLevel).ToList();
            dataAll.RemoveAll(x=> userLevel < x.UnlockLevel);
            dataAll.AddRange(existsList);
        }

        /// <summary>
        /// Display order for sub-types; values not in this list get IndexOf -1 and sort before
        /// None.
        /// </summary>
        protected readonly List<DecoType> subTypeOrder = new List<DecoType>
        {
            DecoType.None,
            DecoType.Fence,
            DecoType.Road,
            DecoType.Flower,
            DecoType.Tree,
            DecoType.Topiary,
            DecoType.Table,
            DecoType.Lamp,
            DecoType.Etc,
            DecoType.Landmark,
            DecoType.Chair,
            DecoType.Bed,
            DecoType.Waterpool,
        };

        private void ArrangeSubTypeList(List<SalesInformationData> dataAll)
        {
            // A tab's sub-types are built once; later refreshes keep the existing list and
            // selection.
            if (!HasSubTypes() || decoTypesInTab.ContainsKey(CurrentTab))
                return;

            var subTypes = new List<int>();
            subTypes.Add(0); // 종류 전체

            decoTypesInTab[CurrentTab] = subTypes;
            CurrentSubType[CurrentTab] = 0;
            for (var i = 0; i < dataAll.Count; i++)
            {
                var d = dataAll[i];
                if (!ConstData.Instance.Facility.TryGetValue(d.ObjectId, out FacilityData data))
                    continue;
                // Only deco facilities contribute kinds, and each DecoType is added once.
                if ( data.Type != FacilityType.Deco || subTypes.Contains((int)data.DecoType))
                    continue;
                subTypes.Add((int)data.DecoType);
            }

            subTypes.Sort(delegate(int x, int y)
            {
                var ix = subTypeOrder.IndexOf((DecoType) x);
                var iy = subTypeOrder.IndexOf((DecoType) y);
                if (ix < iy)
                    return -1;
                if (ix > iy)
                    return 1;
                return 0;
            });
        }

        protected void Start()
        {
            // These handlers are detached again in OnDestroy.
            GameEvent.GameEvent.FacilityAdded += FacilityAdded;
            GameEvent.GameEvent.FacilityRemoved += FacilityRemoved;
            GameEvent.GameEvent.Level += OnLevel;
            // -1 marks that no tab is selected yet; ClearCurrentTabNewCount checks for it.
            CurrentTab = -1;
            isShop = true;

            var userId = Farm.User.Instance.UserId;

            mapping.Add(0, ShopType.Facility);
            mapping.Add(1, ShopType.Livestock);
            mapping.Add(2, ShopType.FruitTree);
            mapping.Add(3, ShopType.RoadFence);
            mapping.Add(4, ShopType.Deco);
            mapping.Add(5, ShopType.UseDeco);
            mapping.Add(6, ShopType.Melvator);

            // Each tab first moves old numeric-index keys to ShopType-name keys. It then loads the
            // badge from the name keys.
            for (var i = 0; i < tabs.Count; i++)
            {
                // 기존 Key value에서 mapping Key value로 변경
                var oldNewCount = PlayerPrefs.GetInt(string.Format(PlayerPrefsNewCountKey, userId, i), 0);
                if (oldNewCount > 0)
                {
                    PlayerPrefs.SetInt(string.Format(PlayerPrefsNewCountKey, userId, mapping[i]), oldNewCount);
                    PlayerPrefs.DeleteKey(string.Format(PlayerPrefsNewCountKey, userId, i));
                    PlayerPrefs.Save();
                }

                var oldNewDataId = PlayerPrefs.GetString(string.Format(PlayerPrefsNewDataIdKey, userId, i), string.Empty);
                if (string.IsNullOrEmpty(oldNewDataId) == false)
                {
                    PlayerPrefs.SetString(string.Format(PlayerPrefsNewDataIdKey, userId, mapping[i]), oldNewDataId);
                    PlayerPrefs.DeleteKey(string.Format(PlayerPrefsNewDataIdKey, userId, i));
                    PlayerPrefs.Save();
                }

                var oldCnt = PlayerPrefs.GetInt(string.Format(PlayerPrefsNewCountKey, userId, ((ShopType) i).ToString()), 0);
                // Stored ids are '|' separated, matching SetDataIdString.
                var oldDataIds = PlayerPrefs.GetString(string.Format(PlayerPrefsNewDataIdKey, userId, ((ShopType) i).ToString()), string.Empty)
                    .Split('|');
                var oldData = new Dictionary<string, int>();
                foreach (var newItemId in oldDataIds)
                {
                    if (string.IsNullOrEmpty(newItemId))
                        continue;
                    var sd = ConstData.Instance.SalesInformation.Find(x => x.ObjectId == newItemId);
                    // Ids that are no longer sold, or that unlock above the current level, are
                    // dropped.
                    if (sd == null || sd.UnlockLevel > (int) Farm.User.Instance.Info.Level)
                        continue;
                    oldData.Add(newItemId, sd.UnlockLevel);
                }

                // The count is capped at the ids that survive and rewritten when they differ. For
                // example, a stored count of 3 with ids "a|b|c", where b is gone, becomes 2.
                // Entries are appended in tab order, so list index equals tab index.
                newCount.Add(Math.Min(oldCnt, oldData.Count));
                newDataId.Add(oldData);
                if (oldCnt != oldData.Count)
                    SaveToPlayerPrefs(i, newCount[i], SetDataIdString(i));
            }

            ShowNewCountLabel();
        }

        protected void OnDestroy()
        {
            GameEvent.GameEvent.FacilityAdded -= FacilityAdded;
            GameEvent.GameEvent.FacilityRemoved -= FacilityRemoved;
            GameEvent.GameEvent.Level -= OnLevel;
        }

        protected virtual void OnLevel(object sender, LevelEventArgs e)
        {
            // Only actual level gains add new items.
            if (e.LevelUp > 0)
            {
                UpdateItem(e.LevelUp);
            }
        }

        protected void FacilityAdded(object sender, FacilityEventArgs e)
        {
            // Installing changes only slot state, not the item set, so the active list is
            // re-rendered without repositioning.
            if (CurrentTab == GachaTab && ListBig != null)
            {
                ListBig.UpdateData(items.Count, false);
            }
            else
            {
                list.UpdateData(items.Count, false);
            }
        }

        protected void FacilityRemoved(object sender, FacilityEventArgs e)
        {
            // Moves are ignored; a real removal rebuilds the list and scrolls it back to the top.
            if (e.IsMove)
                return;
            RefreshList(true);
        }

        /// <summary>
        /// A lighter RefreshList: it rebuilds items and re-renders, but leaves list activation, the
        /// sub-type header and the badge alone.
        /// </summary>
        public void CheckItemList(bool reposition)
        {
            FindItems();

            RefreshListRender(reposition);
        }

        private void UpdateItem(int levelUp)
        {
            CheckNewItems(levelUp);

            RefreshList(true);
        }


        private void CheckNewItems(int levelUp)
        {
            // Newly unlocked items are those with UnlockLevel in (prevLevel, level]. Going from
            // level 6 to 8, with levelUp 2, picks up unlock levels 7 and 8.
            prevLevel = (int) Farm.User.Instance.Info.Level - levelUp;

            var now = Timer.UtcNow();
            var salesInformation = ConstData.Instance.SalesInformation.FindAll(x => prevLevel < x.UnlockLevel && x.UnlockLevel <= (int)Farm.User.Instance.Info.Level);

            foreach (var info in salesInformation)
            {
                if(info.OpenDate == null || info.CloseDate == null)
                    continue;

                var openDate = DateTime.Parse(info.OpenDate);
                var closeDate = DateTime.Parse(info.CloseDate);
                if (now < openDate || now > closeDate)
                    continue;

                var currentTab = (int) info.ShopType;
                // Entries whose ShopType has no tab are skipped, and ids already marked are not
                // counted twice.
                if (currentTab < 0 || currentTab >= tabs.Count)
                    continue;

                if (newDataId[currentTab].ContainsKey(info.ObjectId))
                    continue;

                newDataId[currentTab].Add(info.ObjectId, info.UnlockLevel);
                newCount[currentTab]++;
            }

            ShowNewCountLabel();

            // Every tab is saved, since one level-up can add items to several tabs.
            for (int i = 0, max = newCount.Count; i < max; i++)
            {
                SaveToPlayerPrefs(i, newCount[i], SetDataIdString(i));
            }
        }

        private string SetDataIdString(int tabNumber)
        {
            // The id keys are joined with '|', the same form that Start splits back apart.
            return string.Join("|", newDataId[tabNumber].Select(x => x.Key).ToArray());
        }

        private void ShowNewCountLabel()
        {
            var totalCnt = 0;
            // Totals all tabs for the bottom bar and shows each tab's label only when its count is
            // positive.
            for (int i = 0, max = newCount.Count; i < max; i++)
            {
                totalCnt += newCount[i];

                LabelNewCount[i].gameObject.SetActive(newCount[i] > 0);
                if (newCount[i] > 0)
                {
                    LabelNewCount[i].text = newCount[i].ToString();
                    // The background width is chosen by the number of digits in the count.
                    BgNewCount[i].width = newCountBgSize[LabelNewCount[i].text.Length - 1];
                }
            }

            BottomUI.SetNewCountShop(totalCnt);
        }

        protected virtual void InitSlot(ScrollListItem item, int index)
        {
            var slot = item as FarmShopSlot;
            slot.ShowShop(items[index]);
            slot.separateLine.gameObject.SetActive(items.Count > index);
        }

        protected virtual void InitBigSlot(ScrollListItem item, int index)
        {
            var slot = item as FarmShopBigSlot;
            slot.ShowShop(items[index]);
            slot.separateLine.gameObject.SetActive(items.Count > index);
        }

        private bool IsItemNew(string dataId)
        {
            // An item stops being new once its install limit is reached, or when its stored unlock
            // level is above the user's level. It is then removed from the badge right away.
            Farm.User.Instance.FindSalesInfo(dataId, out var installCnt, out var limitCnt);
            var isNew = newDataId[CurrentTab].ContainsKey(dataId);
            if (limitCnt > 0 && installCnt >= limitCnt ||
                isNew && newDataId[CurrentTab][dataId] > (int)Farm.User.Instance.Info.Level)
            {
                RemoveObjectFromNewList(dataId);
                ShowNewCountLabel();
                return false;
            }

            return isNew;
        }

        public void RemoveObjectFromNewList(string dataId)
        {
            // The guard keeps the count from going below zero and ignores ids that are not marked
            // new in the current tab.
            if (newCount[CurrentTab] <= 0 || !newDataId[CurrentTab].ContainsKey(dataId))
                return;

            newDataId[CurrentTab].Remove(dataId);

            newCount[CurrentTab]--;
            BottomUI.ChangeNewCountShop(-1);

            LabelNewCount[CurrentTab].gameObject.SetActive(newCount[CurrentTab] > 0);

            SaveToPlayerPrefs(CurrentTab, newCount[CurrentTab], SetDataIdString(CurrentTab));
        }

        public void HideNewCountAll()
        {
            // Only hides the labels; counts stay stored, and ShowNewCountLabel can show them
            // again.
            for (int i = 0, max = LabelNewCount.Count; i < max; i++)
            {
                LabelNewCount[i].gameObject.SetActive(false);
            }
        }

        private void SaveToPlayerPrefs(int tab, int count, string newDataIds)
        {
            var userId = Farm.User.Instance.UserId;
            // Keys combine the user id and the ShopType name for the tab index, the same keys
            // Start reads.
            PlayerPrefs.SetInt(string.Format(PlayerPrefsNewCountKey, userId, ((ShopType) tab).ToString()), count);
            PlayerPrefs.SetString(string.Format(PlayerPrefsNewDataIdKey, userId , ((ShopType) tab).ToString()), newDataIds);
            PlayerPrefs.Save();
        }

        protected virtual bool HasSubTypes()
        {
            // These tabs get the category bar, the sub-type filter and price sorting.
            return CurrentTab == (int)ShopType.Deco || CurrentTab == (int)ShopType.UseDeco || CurrentTab == (int)ShopType.Melvator;
        }

        protected bool IsCurrentSubType(DecoType type)
        {
            // Without built sub-types for the tab, every type passes; position 0 also accepts all.
            if (CurrentSubType.ContainsKey(CurrentTab) == false || decoTypesInTab.ContainsKey(CurrentTab) == false)
                return true;
            var curr = CurrentSubType[CurrentTab];
            return curr == 0 || decoTypesInTab[CurrentTab][curr] == (int) type;
        }

        public void OnPrevSubType()
        {
            if (CurrentSubType.ContainsKey(CurrentTab) == false)
                return;
            var curr = CurrentSubType[CurrentTab];
            // Wraps from the first position to the last, so with four sub-types, going back from 0
            // lands on 3.
            curr--;
            if (curr < 0)
            {
                if (decoTypesInTab.ContainsKey(CurrentTab) == false || decoTypesInTab[CurrentTab] == null || decoTypesInTab[CurrentTab].Count <= 0)
                    return;
                curr = decoTypesInTab[CurrentTab].Count - 1;
            }

            if (curr == CurrentSubType[CurrentTab])
                return;
            CurrentSubType[CurrentTab] = curr;

            RefreshList(true);
        }

        public void OnNextSubType()
        {
            if (CurrentSubType.ContainsKey(CurrentTab) == false || decoTypesInTab.ContainsKey(CurrentTab) == false || decoTypesInTab[CurrentTab] == null || decoTypesInTab[CurrentTab].Count <= 0)
                return;
            var curr = CurrentSubType[CurrentTab];
            curr++;
            // Wraps past the last position to 0. With a single sub-type the position doesn't
            // change, and no refresh happens.
            if (curr >= decoTypesInTab[CurrentTab].Count)
                curr = 0;

            if (curr == CurrentSubType[CurrentTab])
                return;
            CurrentSubType[CurrentTab] = curr;

            RefreshList(true);
        }

        public void OnShowSortTypes()
        {
            // Each call flips the menu open or closed.
            isSortMenuOpened = !isSortMenuOpened;
            SetSortMenu();
        }

        public void OnSelectSortType(GameObject obj)
        {
            if (obj == null || string.IsNullOrEmpty(obj.name))
                return;

            var changeType = SortType.Default;
            // The sort type is taken from the button's name, case-insensitively. A name containing
            // "price" and "incr" gives PriceIncr, "price" alone gives PriceDecr, and any other
            // name gives Default.
            var objName = obj.name.ToLower();
            if (objName.Contains("price"))
                changeType = objName.Contains("incr") ? SortType.PriceIncr : SortType.PriceDecr;

            isSortMenuOpened = false;
            SetSortMenu();

            if (changeType != CurrentSortType)
            {
                CurrentSortType = changeType;
                if (LabelCurrentSortType != null)
                    LabelCurrentSortType.text = L.Get(string.Format("Sort.{0}", CurrentSortType));

                // A new sort keeps the scroll position, and choosing the current sort again does
                // not refresh.
                RefreshList(false);
            }
        }

        private void SetSortMenu()
        {
            if (ContainerSortTypes != null)
                ContainerSortTypes.SetActive(isSortMenuOpened);

            if (SortMenuArrow != null)
            {
                // The arrow's rotation z component and its y offset follow the open state.
                var r = SortMenuArrow.localRotation;
                r.z = isSortMenuOpened ? 180 : 0;
                SortMenuArrow.localRotation = r;

                var p = SortMenuArrow.localPosition;
                p.y = isSortMenuOpened ? 1 : -1;
                SortMenuArrow.localPosition = p;
            }
        }
    }
}

/*
 * Fills one shop or inventory slot for a facility id and turns presses and drags on it into
 * placing that facility on the farm. ShowShop and ShowStored both begin with Init, which resets
 * the optional widgets and the focus tween. They then look up the facility and landmark rows,
 * switch on only the labels that apply, and pass the summed green points to ShowDPInfo. IsEnabled
 * dims the icon and gates the press tweens, and OnPress and OnDrag read it together with
 * isStoredDeco from the last Show call. OnPress stores the pressed id in a static field shared by
 * every slot, and OnDrag creates nothing until that id is set.
 */
namespace Melvator.UI.Slot
{
	using Melvator.Data;
	using Melvator.Farm;
	using Melvator.Types;
	using Melvator.UI.FloatingUI;
	using Melvator.UI.Large;
	using Melvator.UI.Screen;
	using Melvator.UnityUtils;
	using Melvator.Util;
	using System.Collections;
	using System.Collections.Generic;
	using System.Linq;
	using UnityEngine;

	public class FarmShopSlot : ScrollListItem
	{
		public GameObject IconEvent;
		public UILabel LabelDP;
		public UILabel LabelSize;
		public UILabel labelCountSlash;
		public UILabel labelCount;
		public UILabel labelCountMax;
		public UISprite icon;
		public UISprite alphaContainer;
		public UISprite separateLine;
		public UISprite Bg;
		public UILabel LabelName;
		public UILabel LabelPrice;
		public GameObject IconCash;
		public GameObject IconGameMoney;
		public GameObject IconMelvatorPoint;
		public UILabel LabelPriceDP1;
		public UILabel LabelStock;
		public UILabel LabelUnlock;
		/// <summary>
		/// The name moves to the upper position whenever a second line (stock, unlock text or
		/// price) is shown under it, and stays centred otherwise.
		/// </summary>
		public Vector3 PosNameUpper;
		public Vector3 PosNameCenter;
		public Vector3 PosPriceLeft;
		public Vector3 PosPriceCenter;
		public Vector3 PosStockLeft;
		public Vector3 PosStockCenter;
		public Color LabelNormal;
		public Color LabelGreen;
		public Color BgNormal;
		public Color BgGreen;
		public Color BgInventory;
		public GameObject BtnMelvatorDesc;
		public Vector3 PosGeneralLeft;  // 도감, 건물 설명 버튼이 있는 DP
		public Vector3 PosGeneralCenter;
		public Vector3 PosGeneralRight; // 도감, 건물 설명 버튼이 있는 DP
		public UILabel LandmarkDesc;	// 건물 건설비 아래쪽에 시간 감소 효과 표시

        public GameObject LimitedSell;
        public UILabel LimitedSellTimeLabel;
        /// <summary>
        /// Set by Init only after the id passes its checks; OnShowDesc and OnDrag read it, and
        /// StartTimer stops once it no longer matches the timer's facility.
        /// </summary>
        public string dataId { get; private set; }

		/// <summary>
		/// Limits OnDrag to one facility creation per press; OnPress clears it on both press and
		/// release.
		/// </summary>
		private bool created = false;
		private static readonly Color disabledColor = new Color(1f, 1f, 1f, 0.4f);
		private static readonly Color enabledColor = new Color(1f, 1f, 1f, 1f);
		private bool isEnabled;
        private TweenScale tweenScale;
        private UIPlayTween[] playTweens;
        private bool isStoredDeco = false;
		/// <summary>
		/// Static, so it is shared by all slots: only the slot whose object is the special storage
		/// writes it, and every other slot reads the value left by the last such ShowShop, so the
		/// storage slot must be shown before facility-special slots for their lock state to be
		/// current.
		/// </summary>
		private static bool isSpecialStorageInstalled = false;
		bool isFacilitySpecial = false;
		bool isFacilitySpecialDisabled = false;
		/// <summary>
		/// Facility row from the last successful lookup in ShowShop or ShowStored; OnShowDesc does
		/// nothing while it is null.
		/// </summary>
		Melvator.Data.FacilityData data = null;
		/// <summary>
		/// Static and shared by every slot: set on press, cleared on release, and required by
		/// OnDrag before anything is created.
		/// </summary>
		private static string pressedDataId = string.Empty;		// 임시 동물/건물 설치를 위해
		private bool isDragging = false;
		/// <summary>
		/// World position of the icon before a drag starts, restored on release or when OnDrag
		/// creates the facility.
		/// </summary>
		Vector3 originPos;

		/// <summary>
		/// Setting the value also tints icon and alphaContainer (alpha 0.4 when disabled) and
		/// toggles every UIPlayTween collected in Start; before Start runs, playTweens is null and
		/// only the tint changes.
		/// </summary>
		public bool IsEnabled
		{
			get { return isEnabled; }
			set
			{
				isEnabled = value;
				if (isEnabled)
				{
					icon.color = enabledColor;
					alphaContainer.color = enabledColor;
				}
				else
				{
					icon.color = disabledColor;
					alphaContainer.color = disabledColor;
				}

				if (playTweens != null)
				{
					foreach (var t in playTweens)
					{
						t.enabled = isEnabled;
					}
				}
			}
		}

        /// <summary>
        /// Returns early, leaving the slot as Init reset it, if the id fails Init, has no facility
        /// row, has no sales info, or is a landmark with no landmark rows; num and storageTotal
        /// from FindSalesInfo drive the count label, the price display and IsEnabled.
        /// </summary>
        public void ShowShop(string dataId)
        {
            if (Init(dataId) == false)
            {
                return;
            }
            if (ConstData.Instance.Facility.TryGetValue(dataId, out data) == false)
            {
                return;
            }
            var user = User.Instance;
            int num = 0;
            int storageTotal = 0;
            bool isMelvatorItem = data.Type == FacilityType.Melvator;
            SalesInformationData info = user.FindSalesInfo(dataId, isMelvatorItem, out num, out storageTotal);
            if (info == null)
            {
                return;
            }

            // 마을회관인 경우에는 Level에 따라 달라지는 Icon, Desc등을 설정해야 함
            LandmarkData landmarkData = null;
            bool isLandmark = data.DecoType == DecoType.Landmark;
            if (isLandmark)
			{
                var landmarkList = ConstData.Instance.Landmark.FindAll((t)=> { return t.DataId == dataId; });
                if (landmarkList.Count == 0)
                    return;
				// With several levels for the id, sorting by Level and taking the last row picks
				// the highest, e.g. levels 3, 1, 2 give the level-3 row, whose icon, reduce and
				// green points are then used.
				landmarkList.Sort((x, y) => { return x.Level.CompareTo(y.Level); });
                landmarkData = landmarkList[landmarkList.Count - 1];
            }

			// Ids beginning with "9" take the deco icon path; all others take the facility icon
			// path.
			bool isDeco = dataId.StartsWith("9");
			if (isDeco)
			{
                if (isLandmark)
                    UIHelper.SetDecoIcon(icon, landmarkData.DataId, landmarkData.PrefabIdx, 1.166666611f, false, false);
                else
                    UIHelper.SetDecoIcon(icon, dataId, 1.166666611f, false, false);
            }
			else
			{
				UIHelper.SetFacilityIcon(icon, dataId, 1f);
			}
            icon.MakePixelPerfect();
            if ((LabelSize != null) && (data.Type != FacilityType.Melvator) && (data.Type != FacilityType.Livestock))
            {
                LabelSize.gameObject.SetActive(true);
                LabelSize.text = string.Format("{0}x{1}", data.ColSize, data.RowSize);
            }
			// 보민 특수는 설치 되어 있어야 함
			if (info.ObjectId == Define.SpecialStorageId)
            {
				isSpecialStorageInstalled = num > 0;
            }

			isFacilitySpecial = info.ShopType == Melvator.Data.ShopType.FacilitySpecial
				&& info.ObjectId != Define.SpecialStorageId
				&& info.ObjectId != Define.MarketId;

			// 보민 특수는 설치 될 때까지 표시 안 함
			isFacilitySpecialDisabled = isFacilitySpecial && !isSpecialStorageInstalled;
			
			// 마을 회관은 단독 건설 가능한 카운트가 아니라서 개수를 표시하지 않는다
			if (storageTotal > 0 && info.ObjectId != Define.SpecialStorageId && info.ObjectId != Define.MelvatorFactoryId && !isLandmark)
            {
                // Shown only when there is a cap, e.g. num 2 and storageTotal 5 render 2 and 5
                // around the slash; a storageTotal of 0 means no cap and keeps the count hidden.
                labelCountSlash.gameObject.SetActive(true);
                labelCount.text = num.ToString();
                labelCountMax.text = storageTotal.ToString();
            }
            if (isLandmark && landmarkData != null && LandmarkDesc != null)
            {
                LandmarkDesc.gameObject.SetActive(true);
				// The first IntParams entry, if there is one, is added to the landmark level's
				// Reduce; with no params nothing is added.
				int plus = (data.IntParams != null && data.IntParams.Count > 0) ? data.IntParams[0] : 0;
                LandmarkDesc.text = L.Format("TimeReduce.4", plus + landmarkData.Reduce);
            }
            // dp is the facility's green points plus the chosen landmark level's; its sign decides
            // label positions and which of the cost or DP labels appears.
            int dp = data.GreenPoint;
            if (landmarkData != null)
                dp += landmarkData.GreenPoint;

            int numHaving = User.Instance.GetFacilityStoreCount(dataId);
            LabelName.transform.localPosition = PosNameCenter;
            LabelName.text = L.Facility(dataId);
            // Items already in storage show their stock instead of a price and are always enabled,
            // except Melvator items, which ignore the stored count.
            if (numHaving > 0 && data.Type != FacilityType.Melvator)
            {
                LabelName.transform.localPosition = PosNameUpper;
                LabelStock.gameObject.SetActive(true);
				LabelStock.transform.localPosition = dp < 0 ? PosStockLeft : PosStockCenter;
				LabelStock.text = L.Format("Shop.Stock", numHaving);
                isStoredDeco = true;
                IsEnabled = true;
            }
            else
            {
                bool isLocked = (info.UnlockLevel > (int)user.Info.Level) || isFacilitySpecialDisabled;
                if (isLocked)
                {
                    LabelName.transform.localPosition = PosNameUpper;
                    LabelUnlock.gameObject.SetActive(true);
                    // The level lock takes priority over the storage lock when choosing the unlock
                    // text.
                    if (info.UnlockLevel > (int)user.Info.Level)
                    {
                        LabelUnlock.text = L.Format("Item.UnlockAtLevel", info.UnlockLevel);
                    }
                    else
                    {
                        LabelUnlock.text = L.Format("Facility.UnlockByStorage", L.Facility(Define.SpecialStorageId));
                    }
                }
                else if (storageTotal == 0 || num < storageTotal)
                {
                    LabelName.transform.localPosition = PosNameUpper;
                    LabelPrice.gameObject.SetActive(true);
					LabelPrice.transform.localPosition = dp < 0 ? PosPriceLeft : PosPriceCenter;
					// Only the first price entry is displayed.
					if (info.PriceInfo != null && info.PriceInfo.Count > 0)
                    {
                        SalesPrice salesPrice = info.PriceInfo[0];
                        LabelPrice.text = salesPrice.Price.ToString();
                        Color color;
                        // The price turns red only for a MelvatorPoint price that CheckCurrency
                        // rejects; other currencies keep the normal colour whatever the balance.
                        string htmlString = ((salesPrice.Currency != CurrencyType.MelvatorPoint) || User.Instance.CheckCurrency(salesPrice.Id, salesPrice.Price)) ? "#714332FF" : "#FF0000FF";
                        if (ColorUtility.TryParseHtmlString(htmlString, out color))
                        {
                            LabelPrice.color = color;
                        }
                        IconCash.SetActive(salesPrice.Currency == CurrencyType.Cash);
                        IconGameMoney.SetActive(salesPrice.Currency == CurrencyType.GameMoney);
                        IconMelvatorPoint.SetActive(salesPrice.Currency == CurrencyType.MelvatorPoint);
                    }
                }
                // All three conditions must hold: level reached, under the cap (or uncapped), and
                // not storage-locked; e.g. user level 8 with UnlockLevel 10 gives false and a
                // dimmed background.
                IsEnabled = ((info.UnlockLevel <= (int)user.Info.Level) && ((storageTotal == 0) || (num < storageTotal))) && (isFacilitySpecialDisabled == false);
                Bg.alpha = IsEnabled ? 1f : 0.490196079f;
			}

			bool isNegative = dp < 0;
			// A negative total is a cost, shown as a positive number (e.g. -3 shows 3); because
			// num < storageTotal is false when storageTotal is 0, uncapped items never show it.
			if ((isNegative) && (num < storageTotal) && (isFacilitySpecialDisabled == false) && (LabelPriceDP1 != null))
            {
				LabelPriceDP1.gameObject.SetActive(true);
				LabelPriceDP1.text = Mathf.Abs(data.GreenPoint).ToString();
            }

            if (BtnMelvatorDesc != null)
            {
                BtnMelvatorDesc.SetActive(data.Type == FacilityType.Melvator || data.DecoType == DecoType.Landmark || data.Id == Define.MarketId);
            }
            // Melvator items override the left/centre price position chosen above with the outer
            // positions.
            if (data.Type == FacilityType.Melvator)
            {
                LabelPrice.transform.localPosition = PosGeneralLeft;
                LabelPriceDP1.transform.localPosition = PosGeneralRight;
            }
            // ShowDPInfo shows only positive totals, so this label and LabelPriceDP1 never appear
            // together.
            ShowDPInfo(ref dp);

			IconEvent.SetActive(Util.Event.IsEventDeco(User.Instance.HarvestInfo, dataId));

            const string DefaultUnrestrictTime = "2020-3-29 23:59:00";
            // A CloseDate equal to the UnrestrictedTime setting, or to the built-in default when
            // the setting is absent, means no deadline; any other value shows the limited-sale
            // badge and starts the countdown.
            string unrestrictTime = SettingData.GetSettingValue("UnrestrictedTime", DefaultUnrestrictTime);

            if (LimitedSell != null && LimitedSellTimeLabel != null)
            {
                LimitedSell.SetActive(info.CloseDate != unrestrictTime);
                if (LimitedSell.activeSelf)
                {
                    StartCoroutine(StartTimer(info, data));
                }
            }
        }

        /// <summary>
        /// Refreshes the countdown every 0.1 s until the close time passes, the badge is hidden or
        /// destroyed, or the slot has been re-shown for a different id.
        /// </summary>
        private IEnumerator StartTimer(SalesInformationData salesInfo, FacilityData data)
        {
            // DateTime.Parse throws on a CloseDate it cannot parse, which ends the coroutine.
            System.DateTime closeTime = System.DateTime.Parse(salesInfo.CloseDate);
            long closeTimeStamp = Timer.ToTimestamp(closeTime);
            while (true)
            {
                long now = Timer.GetTimestamp();
                long elapsed = closeTimeStamp - now;
                if(elapsed <= 0)
                {
                    break;
                }
                if(LimitedSell == null || !LimitedSell.activeSelf)
                {
                    break;
                }
                if(!dataId.Equals(data.Id))
                {
                    break;
                }

                System.TimeSpan elapsedDateTime = Timer.ToSpanTime(elapsed);
                string timeText = string.Empty;
                // With an hour or more left it shows days and hours, e.g. 1 day 5 hours; under an
                // hour it shows minutes and seconds, e.g. 4 min 20 s. The [00ff00]...[-] pairs are
                // NGUI colour markup around the numbers.
                if(elapsedDateTime.Days > 0 || elapsedDateTime.Hours > 0)
                {
                    timeText = string.Format("[00ff00]{0}[-]{1} [00ff00]{2}[-]{3}", elapsedDateTime.Days, L.Get("Time.Day"), elapsedDateTime.Hours, L.Get("Time.Hour"));
                }
                else
                {
                    timeText = string.Format("[00ff00]{0}[-]{1} [00ff00]{2}[-]{3}", elapsedDateTime.Minutes, L.Get("Time.Min"), elapsedDateTime.Seconds, L.Get("Time.Sec"));
                }
                LimitedSellTimeLabel.text = timeText;
                yield return new WaitForSeconds(0.1f);
            }
        }

        /// <summary>
        /// Inventory view: always shows the stock count instead of a price, uses the inventory
        /// background, and disables the slot when none remain. A landmark uses the row for the
        /// installed object's level, or level 1 when none is installed, and returns if no row has
        /// that level.
        /// </summary>
        public void ShowStored(string dataId)
        {
            if (Init(dataId) == false) {
                return;
            }

            if (ConstData.Instance.Facility.TryGetValue(dataId, out data) == false)
            {
                return;
            }

            LandmarkData landmarkData = null;
            bool isLandmark = data.DecoType == DecoType.Landmark;
            if (isLandmark)
            {
                string facilityId = User.Instance.GetFacilityObjectId(dataId);
                int level = (!string.IsNullOrEmpty(facilityId)) ? User.Instance.Facility[facilityId].Level : 1;
                landmarkData = ConstData.Instance.Landmark.Find((x) => { return x.DataId == dataId && x.Level == level; });
                if (landmarkData == null)
                    return;
            }

            if (data.Type == FacilityType.Deco)
            {
                if (isLandmark)
                {
                    UIHelper.SetDecoIcon(icon, landmarkData.DataId, landmarkData.PrefabIdx, 1.166666611f, false, false);

                    if (BtnMelvatorDesc != null)
                    {
                        BtnMelvatorDesc.SetActive(true);
                    }
                    if (LandmarkDesc != null)
                    {
                        LandmarkDesc.gameObject.SetActive(true);
                        int plus = (data.IntParams != null && data.IntParams.Count > 0) ? data.IntParams[0] : 0;
                        LandmarkDesc.text = L.Format("TimeReduce.1", plus + landmarkData.Reduce);
                    }
                }
                else
                {
                    UIHelper.SetDecoIcon(icon, dataId, 1.166666611f, false, false);
                }
            }
            else
            {
                UIHelper.SetFacilityIcon(icon, dataId, 1f);
            }
            icon.MakePixelPerfect();
            // Size
            if ((LabelSize != null) && (data.Type != FacilityType.Melvator) && (data.Type != FacilityType.Livestock))
            {
                LabelSize.gameObject.SetActive(true);
                LabelSize.text = string.Format("{0}x{1}", data.ColSize, data.RowSize);
            }
            int dp = data.GreenPoint;
            if (landmarkData != null)
                dp += landmarkData.GreenPoint;

            Bg.color = BgInventory;

            int numHaving = User.Instance.GetFacilityStoreCount(dataId);
            LabelName.transform.localPosition = PosNameUpper;
            LabelName.text = L.Facility(dataId);
            LabelStock.gameObject.SetActive(true);
            LabelStock.transform.localPosition = dp < 0 ? PosStockLeft : PosStockCenter;
			LabelStock.text = L.Format("Shop.Stock", numHaving);
            isStoredDeco = true;
            // Zero stock disables the slot, which also blocks OnDrag from creating anything.
            IsEnabled = numHaving > 0;
            if (dp < 0)
            {
                LabelPriceDP1.gameObject.SetActive(true);
                LabelPriceDP1.text = Mathf.Abs(data.GreenPoint).ToString();
            }
            ShowDPInfo(ref dp);
			IconEvent.SetActive(Util.Event.IsEventDeco(User.Instance.HarvestInfo, dataId));
			// Stored items never show the limited-sale badge; hiding it also ends any StartTimer
			// left running from an earlier ShowShop on this slot, since its loop checks
			// activeSelf.
			if(LimitedSell != null)
            {
                LimitedSell.SetActive(false);
            }
        }

        /// <summary>
        /// Shows a positive total on LabelDP only once the user level reaches the
        /// ShowGreenPointContainerLevel setting (default 7); zero or negative totals leave it as
        /// Init hid it. The ref value is not written back.
        /// </summary>
        private void ShowDPInfo(ref int dp)
        {
            if (dp <= 0)
            {
                return;
            }
			int minLevel = SettingData.GetSettingValueAsInteger("ShowGreenPointContainerLevel", 7);
			LabelDP.gameObject.SetActive((int)User.Instance.Info.Level >= minLevel);
			LabelDP.text = Mathf.Abs(dp).ToString();
        }

		private void ShowDPInfo(ref Melvator.Data.FacilityData data)
		{
			if (data == null || data.GreenPoint <= 0)
			{
				return;
			}
			int minLevel = SettingData.GetSettingValueAsInteger("ShowGreenPointContainerLevel", 7);
			LabelDP.gameObject.SetActive((int)User.Instance.Info.Level >= minLevel);
			LabelDP.text = Mathf.Abs(data.GreenPoint).ToString();
		}

		/// <summary>
		/// Covers the same three cases for which ShowShop enables BtnMelvatorDesc; the Melvator
		/// type is checked first, so it wins over the landmark case.
		/// </summary>
		public void OnShowDesc()
        {
            if (data == null)
                return;
            if (data.Type == FacilityType.Melvator)
            {
                MelvatorDescUI melvatorDesc = UIManager.Instance.Open<MelvatorDescUI>();
                if (melvatorDesc != null)
                    melvatorDesc.Init(dataId);
            }
            else if (data.DecoType == DecoType.Landmark)
            {
                LandmarkDescUI landmarkDesc = UIManager.Instance.Open<LandmarkDescUI>();
                if (landmarkDesc != null)
                    landmarkDesc.Init(dataId);
            }
            else if (data.Id == Melvator.Define.MarketId)
            {
                UIManager.Instance.Open<MarketGuideUI>();
            }
        }

		/// <summary>
		/// Rejects empty or unknown ids without touching the slot; otherwise records the id and
		/// hides every optional widget so a reused slot doesn't keep the previous item's labels.
		/// LabelDP, BtnMelvatorDesc and LandmarkDesc are null-checked, but the other labels must be
		/// assigned.
		/// </summary>
		private bool Init(string dataId)
        {
            if (string.IsNullOrEmpty(dataId))
            {
                return false;
            }
            if (!ConstData.Instance.Facility.ContainsKey(dataId))
            {
                return false;
            }
            this.dataId = dataId;
            isStoredDeco = false;
			IconEvent.SetActive(false);
            if (BtnMelvatorDesc != null)
            {
                BtnMelvatorDesc.SetActive(false);
            }
            if (LabelDP != null)
            {
                LabelDP.gameObject.SetActive(false);
            }
            LabelSize.gameObject.SetActive(false);
            LabelStock.gameObject.SetActive(false);
            LabelUnlock.gameObject.SetActive(false);
            labelCountSlash.gameObject.SetActive(false);
            LabelPrice.gameObject.SetActive(false);
            LabelPriceDP1.gameObject.SetActive(false);

            // The shop's focused item gets a looping 1 to 1.2 ping-pong scale on its icon, added
            // once and kept while focus stays; any other id resets the scale and destroys the
            // tween.
            if (FarmUI.Instance.bottom.shop.FocusItemId == this.dataId)
            {
                if (tweenScale == null)
                {
					tweenScale = icon.gameObject.AddComponent<TweenScale>();
					tweenScale.duration = 1.0f;
					tweenScale.from = Vector3.one;
					tweenScale.to = new Vector3(1.2f, 1.2f, 1.0f);
					tweenScale.style = UITweener.Style.PingPong;
					tweenScale.PlayForward();
				}
            }
            else
            {
                icon.transform.localScale = Vector3.one;
                if (null != tweenScale)
                {
                    Destroy(tweenScale);
                }
            }
            if (LandmarkDesc != null)
            {
                LandmarkDesc.gameObject.SetActive(false);
            }
            return true;
        }

        private void Start()
        {
            // Collected once here; IsEnabled turns these on or off with the slot's state.
            playTweens = gameObject.GetComponentsInChildren<UIPlayTween>();
        }

        /// <summary>
        /// Ignores presses made with more than one touch. A press stores the id for OnDrag and, on
        /// an enabled slot in tabs 0 or 2, starts moving the icon with the pointer; a release puts
        /// the icon back and clears both tooltips and the pressed id.
        /// </summary>
        private void OnPress(bool value)
		{
			if (value && Input.touchCount > 1
				|| !value && Input.touchCount > 1)
				return;

			created = false;
			if (value)
			{
				pressedDataId = this.dataId;
				int tabIndex = FarmUI.Instance.bottom.shop.CurrentTab;
				if (!isDragging && IsEnabled)
				{
					// 보민 상점(7)은 임시 설치 X
					// 기본 상점(0), 인벤토리상점(2)만 임시 설치
					if (tabIndex == 0 || tabIndex == 2)
					{
						isDragging = true;
						originPos = icon.transform.position;
						StartCoroutine(FollowMousePosition());
					}
				}
			}
			else
			{
				if (isDragging == true)
				{
					isDragging = false;
					icon.pivot = UIWidget.Pivot.Bottom;
					icon.transform.position = originPos;
				}
				FarmUI.Instance.bottom.balloon.SetTarget(null, null, string.Empty, true);
				FarmUI.Instance.bottom.FacilitySpecialTooltip.SetTarget(null, null, string.Empty, true);

				pressedDataId = string.Empty;
			}
		}

		/// <summary>
		/// A centred pivot keeps the icon under the pointer; each frame the pointer is mapped
		/// through the UI camera until isDragging is cleared.
		/// </summary>
		IEnumerator FollowMousePosition()
		{
			icon.pivot = UIWidget.Pivot.Center;
			while (isDragging == true)
			{
				icon.transform.position = MainCamera.Instance.uiCamera.ScreenToWorldPoint(Input.mousePosition);
				yield return null;
			}
		}

		private void OnDrag(Vector2 delta)
		{
			if (Input.touchCount != 1)
				return;
			if (string.IsNullOrEmpty(pressedDataId) || !IsEnabled)
				return;

			var POS = MainCamera.Instance.uiCamera.WorldToScreenPoint(FarmUI.Instance.bottom.btnShop.transform.position);
			var shopY = POS.y - 50f;
			bool isInDragArea = (Input.mousePosition.y - (shopY)) > 0f;
			if (!created && isInDragArea)
			{
				if(isDragging == true)
				{
					isDragging = false;
					icon.pivot = UIWidget.Pivot.Bottom;
					icon.transform.position = originPos;
				}

				created = true;
				FarmUI.Instance.bottom.balloon.SetTarget(null, null, string.Empty, true);
				FarmUI.Instance.bottom.FacilitySpecialTooltip.SetTarget(null, null, string.Empty, true);
				FloatingUI.Instance.HideAll();

				// Holds the camera and slides the bottom bar down before anything is placed.
				MainCamera.Instance.Hold();
				FarmUI.Instance.bottom.SlideDown();

				// OnPress when we drag (will create a temp facility from the shop drag)
				FacilityData facilityData = null;
				if (!ConstData.Instance.Facility.TryGetValue(pressedDataId, out facilityData))
					return; // can't find the pressed shop item in const data

				if (facilityData == null)
					return;

				// Floor types go through floor edit mode as a floating floor; other types create a
				// temporary facility, or for stored items place the stored model under its key.
				if (EditModeBase.IsFloorType(facilityData))
				{
					FarmUI.Instance.SelectEditModeState(FarmUI.Instance.BtnFloorMode);

					Facility floatingFloor;
					Farm.Instance.EditModeMgr.FloorMode.Clear();
					Farm.Instance.EditModeMgr.FloorMode.isContinueLandMode = false;
					Farm.Instance.EditModeMgr.FloorMode.isContinueLandModeWithPurchase = false;
					Farm.Instance.EditModeMgr.FloorMode.CreateFloatingFloor(out floatingFloor, pressedDataId);
				}
				else
				{
					if (!isStoredDeco)
					{
						Farm.Instance.CreateTempFacility(pressedDataId);
					}
					else
					{
						string storedKey;
						Melvator.Model.FacilityModel model;
						if (User.Instance.TryGetStoredFacility(pressedDataId, out storedKey, out model))
						{
							Farm.Instance.CreateFacility(storedKey, model);
						}
					}

                    facilityData = null;
                    // This lookup uses the slot's own dataId; the grid is shown for every type
                    // except livestock.
                    if (ConstData.Instance.Facility.TryGetValue(dataId, out facilityData))
                    {
                        if(facilityData == null || facilityData.Type != FacilityType.Livestock)
                        {
                            Farm.Instance.ShowGrid();
                        }
                    }
                }
            }
        }
	}
}

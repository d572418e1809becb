/*
 * A facility card in the farm shop list. ShowShop runs Init to reset the labels and the focus
 * tween. It then reads FacilityData and the sales info to show the icon, the count against the
 * limit, the lock level or the prices. Last it sets IsEnabled, which dims the card and switches
 * its child UIPlayTweens. A press stores the card's dataId in a static that all cards share.
 * Dragging that press above 45% of screen height starts placing the facility on the farm, once per
 * press.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic; 
using Melvator.Data;
using Melvator.Farm;
using Melvator.Manager;
using Melvator.Types;
using Melvator.UI.FloatingUI;
using Melvator.UI.Large;
using Melvator.UI.Screen;
using Melvator.UI.small;
using Melvator.UnityUtils;
using Melvator.Util;

namespace Melvator.UI.Slot
{
	public class FarmShopBigSlot : ScrollListItem
	{
		// 호출: FarmShopFacilityListUI.cs
        public string dataId { get; private set; }

        public UILabel LabelSize;
        public GameObject LabelCountSlash;
        public UILabel LabelCount;
        public UILabel LabelCountMax;
        public UISprite Icon;
		public UISprite alphaContainer;

		public UISprite separateLine;
		
		public UISprite Bg;
		public UILabel LabelName;
		
		public UILabel LabelPriceDP1;

		public UIGrid GridQP;
		public List<UILabel> LabelPriceQP;
		
		public UILabel LabelUnlock;
		
		public Vector3 PosNameUpper;
		public Vector3 PosNameCenter;
		
		public Vector3 PosPriceCenter;
		public Vector3 PosPriceBottom;

        public GameObject BtnMelvatorDesc;

        private bool created = false;
		private bool isEnabled = false;
        private TweenScale tweenScale;
        private UIPlayTween[] playTweens;
        private FacilityData data;
        private static readonly Color disabledColor = new Color(1, 1, 1, 0.4f);
        private static readonly Color enabledColor = new Color(1, 1, 1, 1f);
        /// <summary>
        /// Static, so OnDrag on any card knows which card the current touch began on. It is cleared
        /// on release.
        /// </summary>
        private static string pressedDataId = string.Empty;

		// 출력변수
		public bool IsEnabled
		{
			get
			{
				return isEnabled;
			}
			set
			{
				// 비활성화
				isEnabled = value;
				
                Color color = isEnabled ? enabledColor : disabledColor;
                float alpha = isEnabled ? 1.0f : 0.4f;
                Icon.color = color;
                alphaContainer.alpha = alpha;

                // playTweens is filled in Start, so setting IsEnabled before Start changes the
                // colors but not the tweens.
                if (null != playTweens)
                {
                    foreach (var tw in playTweens)
                        tw.enabled = isEnabled;
                }
			}
		}
		
		/// <summary>
		/// /// 하나의 시설을 보여준다. 페이지 이동시는 Clear 후 다시 시설을 가져와 출력해야한다.
		/// </summary>
		public void ShowShop(string dataId)
		{
			// 표시할 아이템이 없으면 종료
			if(!Init(dataId))
				return;

			if (false == ConstData.Instance.Facility.TryGetValue(dataId, out data))
				return;
			
			// 판매 정보 가져오기
			User user = User.Instance;
			int count = 0;
			int limitMax = 0;

            bool isMelvator = (FacilityType.Melvator == data.Type);
			// count and limitMax come back as the held amount and the holding limit. A null result
			// leaves the card with only what Init set.
			SalesInformationData salesInfo = user.FindSalesInfo(dataId, isMelvator, out count, out limitMax);
			if (null == salesInfo)
				return;

			// 아이템 아이콘 표시
            float scale = (FacilityType.Melvator == data.Type) ? 0.6f : 0.8f;
            UIHelper.SetFacilityIcon(Icon, dataId, scale);

            // 소지 물품 수량 / 최대 보유 수량
            if (0 < limitMax && FacilityType.Melvator == data.Type)
            {
                // The count over the limit is shown only for Melvator facilities with a positive
                // limit.
                LabelCountSlash.SetActive(true);
                LabelCount.text = count.ToString();
                LabelCountMax.text = limitMax.ToString();
            }

            // 그린피 가격
            int GpPrice = data.GreenPoint;

			
			// 아이템 이름 표시
			LabelName.text = L.Facility(dataId);
			
			// 잠김
			if (user.Info.Level < salesInfo.UnlockLevel)
			{
				// A locked card centers the name, shows the unlock level and draws no prices.
				LabelName.transform.localPosition = PosNameCenter;
				
				LabelUnlock.gameObject.SetActive(true);
				LabelUnlock.text = L.Format("Item.UnlockAtLevel", salesInfo.UnlockLevel);
			}
			// 열림
			else
			{
				// 가격 섹션 출력
				if(count < limitMax)
				{
					LabelName.transform.localPosition = isMelvator ? PosNameUpper : PosNameCenter;
					
					// 구매 가격
					for(int i = 0; i < salesInfo.PriceInfo.Count; ++i)
					{
						SalesPrice sp = salesInfo.PriceInfo[i];
						
						// Each listed currency id picks one of four price label slots. An unlisted
						// id leaves -1 and is skipped, and so is a slot beyond LabelPriceQP.
						int PriceTarget = -1;
                        switch (sp.Id) // cash는 포함되지 않는다.
						{
						case "10700000":
							PriceTarget = 0;
							break;
						case "10700010":
							PriceTarget = 1;
							break;
						case "10700020":
							PriceTarget = 2;
							break;
						case "10700030":
							PriceTarget = 3;
							break;
						}
						
						if (0 <= PriceTarget && PriceTarget < LabelPriceQP.Count)
						{
							LabelPriceQP[PriceTarget].gameObject.SetActive(true);
							LabelPriceQP[PriceTarget].text = sp.Price.ToString();
							
							// CheckCurrency chooses the price color: one color when the user can
							// pay this price, another when not.
							string strColor = Farm.User.Instance.CheckCurrency(sp.Id, sp.Price) ? "#714332FF" : "#FF0000FF";
							Color color;
							if (ColorUtility.TryParseHtmlString(strColor, out color))
							{
								LabelPriceQP[PriceTarget].color = color;
							}
						}
					}
					
					// 그리드 라인간 간격 조정
					GridQP.transform.localPosition = (0 != data.GreenPoint) ? PosPriceBottom : PosPriceCenter;
					
					// 그리드 재지정
					StartCoroutine(GridCoroutine());
				}
				// 판매 한도 초과
				else
				{
					// At or past the sales limit no prices are drawn, and the name moves to a
					// fixed spot.
					LabelName.transform.localPosition = new Vector3(0, -60, 0);
				}
			}
			
			// 열림?
			IsEnabled = (user.Info.Level >= salesInfo.UnlockLevel && count < limitMax);
			Bg.alpha = isEnabled ? 1.0f : 125f / 255f;
			
			// 그린피 출력
			if (0 > GpPrice && count < limitMax)
			{
				// Green points are shown only for a negative GreenPoint, as its absolute value
				// (-500 shows 500), and only while under the limit.
				LabelPriceDP1.gameObject.SetActive(true);
                LabelPriceDP1.text = Mathf.Abs(data.GreenPoint).ToString();
			}

            BtnMelvatorDesc.SetActive(isMelvator);
		}
		
		private IEnumerator GridCoroutine()
		{
			// Waiting one frame lets Reposition run after the price labels switched on in
			// ShowShop.
			yield return null;
			GridQP.Reposition();
		}

        public void OnShowDesc()
        {
            // data is set only once ShowShop finds the facility, so before that the description
            // does not open.
            if (null == data)
                return;

            var ui = UIManager.Instance.Open<MelvatorDescUI>();
            if (null != ui)
            {
                ui.Init(dataId);
            }
        }
		
		/// <summary>
		/// 데이터 초기화를 처리한다.
		/// </summary>
		private bool Init(string dataId)
		{
			// An empty or unknown id returns false, which stops ShowShop before any drawing.
			// Otherwise every optional label is hidden so a reused card starts blank.
			if (string.IsNullOrEmpty(dataId) || false == ConstData.Instance.Facility.ContainsKey(dataId))
				return false;
			
			this.dataId = dataId;

            BtnMelvatorDesc.SetActive(false);

            LabelSize.gameObject.SetActive(false);
			LabelUnlock.gameObject.SetActive(false);
			
			LabelCountSlash.SetActive(false);


			LabelPriceDP1.gameObject.SetActive(false);
			for(int i = 0; i < LabelPriceQP.Count; ++i)
			{
				LabelPriceQP[i].gameObject.SetActive(false);
			}
			
			// shop ui 로 이동해왔을때
			if(FarmUI.Instance.bottom.shop.FocusItemId == dataId)
			{
				// The card focused from the shop gets a ping-pong scale tween on its icon, from 1
				// to 1.2 over one second, added only once. Any other card resets the icon scale
				// and removes the tween.
				if(null == tweenScale)
				{
					tweenScale =Icon.gameObject.AddComponent<TweenScale>();
					tweenScale.duration = 1.0f;
					tweenScale.from = Vector3.one;
					tweenScale.to = new Vector3(1.2f, 1.2f, 1.0f);

					tweenScale.style = UITweener.Style.PingPong;
					tweenScale.PlayForward();
				}
			}
			else
			{
				Icon.transform.localScale = Vector3.one;
				if(null != tweenScale)
					Destroy(tweenScale);
			}

			return true;
		}

        private void Start()
        {
            if(null == playTweens)
            {
                playTweens = this.gameObject.GetComponentsInChildren<UIPlayTween>();
            }
        }
		
		private void OnPress(bool value)
		{
			// Both branches test the same thing, so any press or release made with more than one
			// touch is ignored.
			if((value == true && Input.touchCount > 1) || (value == false && Input.touchCount > 1))
				return;
			
			// created is reset on each press and release, so every new press can start one
			// placement.
			created = false;
			
			if(value)
			{
				pressedDataId = this.dataId;
			}
			else
			{
				// Releasing clears both tooltips and forgets the pressed card.
				FarmUI.Instance.bottom.balloon.SetTarget(null);

                // FacilitySpecialTooltip.cs 참고, 시설클릭 말풍선
                FarmUI.Instance.bottom.FacilitySpecialTooltip.SetTarget(null);

                pressedDataId = string.Empty;
			}
		}
		
		private void OnDrag(Vector2 delta)
		{
			// 이중터치 방지
			if(1 != Input.touchCount)
				return;
			
			// 해당 아이템 터치가 아닌 경우
			if(string.IsNullOrEmpty(pressedDataId))
				return;
			
			// 잠김 상태 아이템
			if(false == IsEnabled)
				return;
			
			// The pointer height is a fraction of the screen. At height 1000, y 460 gives 0.46 and
			// starts placement, while y 400 gives 0.4 and does nothing yet.
			float percentHeight = Input.mousePosition.y / UnityEngine.Screen.height;
			if (false == created && percentHeight > 0.45f)
			{
                // This is set first, so later drag events of the same press do nothing, even if
                // the lookup below fails.
                created = true;

                FarmUI.Instance.bottom.balloon.SetTarget(null);

                // FacilitySpecialTooltip.cs 참고, 시설클릭 말풍선
                FarmUI.Instance.bottom.FacilitySpecialTooltip.SetTarget(null);

                FloatingUI.FloatingUI.Instance.HideAll();
				
				MainCamera.Instance.Hold();
				FarmUI.Instance.bottom.SlideDown();

                FacilityData sfd;
                if (!ConstData.Instance.Facility.TryGetValue(pressedDataId, out sfd))
                    return;

                // Floor types go through floor edit mode, which resets its continue flags and then
                // creates a floating floor. All other facilities become a temporary facility with
                // the grid shown.
                if (EditModeBase.IsFloorType(sfd))
				{
                    FarmUI.Instance.SelectEditModeState(FarmUI.Instance.BtnFloorMode);

					Facility tempfloor = null;
                    Farm.Farm.Instance.EditModeMgr.FloorMode.Clear();
                    Farm.Farm.Instance.EditModeMgr.FloorMode.isContinueLandMode = false;
                    Farm.Farm.Instance.EditModeMgr.FloorMode.isContinueLandModeWithPurchase = false;
                    Farm.Farm.Instance.EditModeMgr.FloorMode.CreateFloatingFloor(out tempfloor, pressedDataId);
				}
				else
				{
					Farm.Farm.Instance.CreateTempFacility(pressedDataId);
					Farm.Farm.Instance.ShowGrid();
				}
			}
		}
	}
}

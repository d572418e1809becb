/*
 * Top-bar HUD showing the user's name, level, experience, currencies and slot tickets. Start
 * subscribes to currency and level events, polls once a second until login, then fills the labels;
 * OnDestroy removes the same handlers. The handlers redraw from User.Instance.Info rather than
 * from event data. Other methods toggle parts of the bar for screenshots and edit-mode shops, gate
 * the shop and profile buttons behind the tutorial, and swap the cash and game-money positions for
 * the gacha screen using positions captured by SettingUserStateUIPos.
 */
namespace Melvator.UI.Screen
{
	using UnityEngine;
	using System.Collections;
	using System.Collections.Generic;
	
	using Melvator;
	using Melvator.Farm;
	using Melvator.GameEvent;
	using Melvator.Model;
	using Melvator.Data;
    using Melvator.UI.Large;
    using Melvator.Tutorial;
	
	public class UserStateUI : MonoBehaviour 
	{
		public GameObject GoldContainer;
		public GameObject CashContainer;
		
		public GameObject Bg;
		public GameObject level;
		
		public GameObject GameMoneyIconUI;
		public GameObject CashIconUI;
		public GameObject CashAddBtn;
		public GameObject MelvatorPointObj;
		
		public UILabel labelGameMoney;
		public UILabel labelCash;
		public UILabel labelLevel;
		public UILabel labelName;
				
		public UILabel labelSlotTicket;
		
		public UIProgressBar progressExp;
		public UILabel labelExp;
		
		public Transform dropExp;
		public TweenScale tweenExp;
		
		public Transform dropItem;
		
		public Transform dropGameMoney;
		public TweenScale tweenGameMoney;
				
		public Transform dropCash;
		public TweenScale tweenCash;
		
		public Transform dropMelvatorPoint;
		public TweenScale tweenMelvatorPoint;
		
		public Transform dropSlotTicket;
		public TweenScale tweenSlotTicket;
		
		public GameObject StageChecker;
		
		Vector3 CashIconUIPos = Vector3.zero;
		Vector3 GameMoneyIconUIPos = Vector3.zero;
		Vector3 CashLabelUIPos = Vector3.zero;
		Vector3 GameMoneyLabelUIPos = Vector3.zero;
		
		IEnumerator Start()
		{
			// Handlers are attached before the login wait, so events arriving during the wait
			// still trigger Refresh.
			GameEvent.CurrencyEarn += OnCurrencyEarn;
			GameEvent.CurrencySpend += OnCurrencySpend;
			GameEvent.Level += OnLevel;
			
			while(User.Instance.Login == false)
			{
				yield return new WaitForSeconds(1.0f);
			}
			
			RefreshName();
			Refresh();
            
            if(null != StageChecker)
            {
                StageChecker.SetActive(SystemOption.IsForAppleReview);
            }
		}
		
		public void SettingUserStateUIPos()
		{
			// Captures world positions as the originals for ShowGachaUI and HideGachaUI. Until
			// this runs, those positions stay Vector3.zero and both methods return without doing
			// anything.
			CashIconUIPos = new Vector3(CashIconUI.transform.position.x, CashIconUI.transform.position.y, CashIconUI.transform.position.z);
			GameMoneyIconUIPos = new Vector3(GameMoneyIconUI.transform.position.x, GameMoneyIconUI.transform.position.y, GameMoneyIconUI.transform.position.z);
			CashLabelUIPos = new Vector3(labelCash.transform.position.x, labelCash.transform.position.y, labelCash.transform.position.z);
			GameMoneyLabelUIPos = new Vector3(labelGameMoney.transform.position.x, labelGameMoney.transform.position.y, labelGameMoney.transform.position.z);
		}
		
		public void ScreenShotModeVisible(bool visible)
		{
			if(CashContainer != null)
			{
				CashContainer.SetActive(visible);
			}
			if(GoldContainer != null)
			{
				GoldContainer.SetActive(visible);
			}
		}
		
		public void OnEditModeShopOpen(bool visible)
		{
			// With visible true, the HUD stays active but its background and level are hidden,
			// leaving only the currency parts. With false, the whole HUD is deactivated, so the Bg
			// and level states only matter once it is reactivated.
			gameObject.SetActive(visible);

			if(Bg != null)
			{
				Bg.gameObject.SetActive(!visible);
			}
			
			if(level != null)
			{
				level.gameObject.SetActive(!visible);
			}
		}
		
		public void OnEndEditMode()
		{
			// Reverses OnEditModeShopOpen by activating the HUD, its background and its level
			// together.
			gameObject.SetActive(true);

			if(Bg != null)
			{
				Bg.gameObject.SetActive(true);
			}
			
			if(level != null)
			{
				level.gameObject.SetActive(true);
			}
		}

		void OnDestroy()
		{
			GameEvent.CurrencyEarn -= OnCurrencyEarn;
			GameEvent.CurrencySpend -= OnCurrencySpend;
			GameEvent.Level -= OnLevel;
		}
		
		void OnCurrencyEarn(object sender, CurrencyEventArgs e)
		{
			// Earnings flagged ShowDropItem skip the redraw here.
			if(e.ShowDropItem) { return; }
			
			Refresh();
		}
		
		void OnCurrencySpend(object sender, CurrencyEventArgs e)
		{
			Refresh();
		}
		
		void OnLevel(object sender, LevelEventArgs e)
		{
			// Only a positive LevelUp triggers a redraw.
			if(e.LevelUp > 0)
			{
				Refresh();
			}
		}
		
		public void OnBuyGameMoney()
		{	
			// The shop buttons do nothing while the tutorial blocks this object.
			if(! global::Melvator.Tutorial.Tutorial.Instance.IsEnable(this))
			{
				return;
			}
			
			GameMoneyShopUI.OpenGameMoneyShop(null);
		}
		
		public void OnBuyCash()
		{
			if(! global::Melvator.Tutorial.Tutorial.Instance.IsEnable(this))
			{
				return;
			}
			
			CashShopUI.OpenCashShop(null, null);
		}
		
		public void OnMelvatorPoint()
		{
			if(! global::Melvator.Tutorial.Tutorial.Instance.IsEnable(this))
			{
				return;
			}
			
			UIManager.Instance.Open<MelvatorPointShopUI>();
		}
		
		public void OnProfile()
		{
			if(Tutorial.Instance.IsEnable(this))
			{
				UIManager.Instance.Open<ProfileUI>();
			}
		}
		
		public void RefreshName()
		{
			labelName.text = User.Instance.Info.Name;
		}
		
		public void Refresh() // 증가 갱신을 제외한 모든 갱신 처리.
		{
			UserInfoModel info = User.Instance.Info;
			int currExpMax = info.GetExpMax();
			
			// Level
			labelLevel.text = info.Level.ToString();
			
			// Currency
			labelGameMoney.text = info.GameMoney.ToString();
			labelCash.text = info.Cash.ToString();
			
			// Slot
			labelSlotTicket.text = info.SlotTicket.ToString();
            
			// Exp
			if(User.Instance.IsMaxLevel())
			{
				// At max level the bar is full and the text reads MAX instead of a ratio.
				progressExp.value = 1;
				labelExp.text = "MAX";
			}
			else
			{
				// Float division gives the fill fraction: 30 of 120 exp gives 0.25 and the text
				// "30/120", where integer division would give 0.
				progressExp.value = (float)info.Exp / (float)currExpMax;
				labelExp.text = string.Format("{0}/{1}", info.Exp, currExpMax);
			}
		}
		
		public void ShowGachaUI()
		{
			// Also returns early if SettingUserStateUIPos has not run, because every captured
			// position must be non-zero.
			if ( (null == GameMoneyIconUI) || ( null == CashIconUI) || (null == labelCash) || (null == labelGameMoney)|| Vector3.zero == CashIconUIPos || Vector3.zero == GameMoneyIconUIPos || Vector3.zero == CashLabelUIPos || Vector3.zero == GameMoneyLabelUIPos || (null == CashAddBtn))
			{	
				return;
			}
			
			// Swaps the two currencies: game money takes the cash icon and label spots, and cash
			// takes the game-money spots.
			GameMoneyIconUI.gameObject.transform.position = CashIconUIPos;
			CashIconUI.gameObject.transform.position = GameMoneyIconUIPos;
			labelGameMoney.gameObject.transform.position = CashLabelUIPos;
			labelCash.gameObject.transform.position = GameMoneyLabelUIPos;
			
			// The add button keeps its x and z but follows the cash icon's new height.
			Vector3 CashBtnPos = new Vector3( CashAddBtn.transform.position.x, CashIconUI.gameObject.transform.position.y,  CashAddBtn.transform.position.z);
			CashAddBtn.gameObject.transform.position = CashBtnPos;
		}
		
		public void HideGachaUI()
		{
			if ( (null == GameMoneyIconUI) || ( null == CashIconUI) || (null == labelCash) || (null == labelGameMoney)|| Vector3.zero == CashIconUIPos || Vector3.zero == GameMoneyIconUIPos || Vector3.zero == CashLabelUIPos || Vector3.zero == GameMoneyLabelUIPos || (null == CashAddBtn))
			{	
				return;
			}
			
			// Restores the captured positions, undoing ShowGachaUI, and realigns the add button to
			// the cash icon's original height.
			CashIconUI.gameObject.transform.position = CashIconUIPos;
			GameMoneyIconUI.gameObject.transform.position = GameMoneyIconUIPos;
			this.labelCash.gameObject.transform.position = CashLabelUIPos;
			this.labelGameMoney.gameObject.transform.position = GameMoneyLabelUIPos;
			
			Vector3 CashBtnPos = new Vector3( CashAddBtn.transform.position.x, CashIconUI.gameObject.transform.position.y,  CashAddBtn.transform.position.z);
			CashAddBtn.gameObject.transform.position = CashBtnPos;
		}
	}
}

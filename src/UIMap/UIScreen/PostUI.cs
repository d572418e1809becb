/*
 * A gift screen that shows the user's balance for currency "10500000", loads a letter list from
 * the server into the left page, and lists every gift box entry as a slot in a scrolling grid.
 * Buying a gift box is checked locally against a daily limit and the balance before a buy action
 * is sent. On success the server's values replace the user's gift coin, exchange count and box
 * contents, a delivery starts and the screen closes. On failure, two known results get their own
 * message.
 */
using UnityEngine;
using System.Collections;
using Melvator;
using Melvator.Farm;
using Melvator.Action;
using Melvator.Types;
using Melvator.Response;
using Melvator.Data;
using Melvator.UI;
using Melvator.UI.Large;
using Melvator.GameAction.GiftBox;
using Melvator.UI.small;
using Melvator.UI.Slot;

namespace Melvator.UI.Screen
{
    public class PostUI : UIBase
    {		
		public UIBook            book;
        public UILabel           LabelGiftCoin;
        public PostPage          LeftPage;
		public UILabel			 LabelGiftBoxPrice;
		public UIGrid			 Grid;
		public PostSlot 		 SlotPrefab;
		public UIScrollView		 ScrollView;
		
		public void Close()
        {
            UIManager.Instance.Close(this, string.Empty);
        }
		
		void Start ()
        {
			// The grid is built right after the letter fetch starts, so it fills while the request
			// is still pending.
			UpdateGiftCoin();
			Init();
			InitGiftBox();
		}

        public void UpdateGiftCoin()
        {
            this.LabelGiftCoin.text = User.Instance.GetCurrency("10500000").ToString();
        }

		void InitGiftBox ()
		{
			// The price label uses the same setting and default of 2000 that OnClickBuyGiftBox
			// checks against.
			LabelGiftBoxPrice.text = SettingData.GetSettingValueAsInteger("GiftBoxExchangeRequiredCoin", 2000).ToString();
			var data = ConstData.Instance.GiftBox;
			int total = data.Count;
			int index = 0;
			foreach(var pair in data)
			{
				index++;
				var obj = NGUITools.AddChild(Grid.gameObject, SlotPrefab.gameObject);
				obj.SetActive(true);
				PostSlot slot = obj.GetComponent<PostSlot>();
				if(slot!=null){
					// Other reward types leave the icon and label as the prefab set them.
					switch(pair.Value.RewardType)
					{
					case ObjectType.Item:
					case ObjectType.Cash:
					case ObjectType.Currency:
					case ObjectType.Various:
						if(pair.Value.RewardId == "10400000")
							slot.IconDeco.width = 67;
						UIHelper.SetItemIcon(slot.IconDeco, pair.Value.RewardId, 0.57f, true);
						slot.LabelDetail.text = string.Format("{0}x{1}", L.Item(pair.Value.RewardId), pair.Value.RewardCount);
						break;
					case ObjectType.Facility:
						UIHelper.SetDecoIcon(slot.IconDeco, pair.Value.RewardId, 0.57f, false, false);
						slot.LabelDetail.text = string.Format("{0}x{1}", L.Facility(pair.Value.RewardId), pair.Value.RewardCount);
						break;
					}
				}
				
				if(slot.Line != null){
					slot.Line.SetActive(index != total);
				}
			}
			// Reposition runs once after all children are added, and ResetPosition then scrolls
			// the view back to its start.
			Grid.Reposition();
			
			if(ScrollView != null){
				ScrollView.ResetPosition();
			}
		}
		
		void Init()
		{
			// Turns off the indicator on the farm's post mail object once this screen opens.
			if(Farm.Farm.Instance.PostMail != null){
				UIPost post = Farm.Farm.Instance.PostMail.GetComponent<UIPost>();
				if(post != null){
					post.SetActiveIndicator(false);
				}
			}
			StartCoroutine(InitCoroutine());
		}
		
		IEnumerator InitCoroutine()
        {
            UIManager.Instance.ShowIndicator();
			
            GiftCoinLetterFetchAction action = new GiftCoinLetterFetchAction(User.Instance.Context);
            ActionHelper<ResponseGiftCoinLetterList> helper = new ActionHelper<ResponseGiftCoinLetterList>(action, false, false);
            // The callback fills the left page from the response's user list; HideIndicator runs
            // only after this yield returns.
            yield return helper.StartCoroutine((response) =>
            {
                this.LeftPage.Init(response.UserInfoList);
                return true;
            }, null, false);
			
			UIManager.Instance.HideIndicator();
        }
		
		public void OnClickBuyGiftBox ()
		{
			string limit = SettingData.GetSettingValue("GiftBoxExchangeMaxCountPerDay");
			// The stored count is compared with the setting's limit before any request, and the
			// raw limit string is shown in the message.
			if(User.Instance.GiftBoxExchangeMaxCountPerDay >= int.Parse(limit)){
				CommonUI.Show(L.Get("Title.GiftBoxExchange.Max"),
				              L.Format("Text.GiftBoxExchange.Max", limit));
				return;
			}
			
			var needGiftCoin = SettingData.GetSettingValueAsInteger("GiftBoxExchangeRequiredCoin", 2000);
			// This is a local check only; a server-side shortage is handled again in the failure
			// callback.
			if (!User.Instance.CheckCurrency("10500000", needGiftCoin))
			{
				var alert = UIManager.Instance.Open<AlertUI>();
				if (alert != null)
				{
					alert.Show(L.Get("Alert.NotEnoughCoin"));
				}
				return;
			}
			
			StartCoroutine(BuyGiftBox());
		}
		
		IEnumerator BuyGiftBox ()
		{
			UIManager.Instance.ShowIndicator();
			var action = new GiftBoxBuyAction(User.Instance.Context){
				GameObject = this.gameObject
			};
			ActionHelper<ResponseGiftContent> helper = new ActionHelper<ResponseGiftContent>(action, false, false);
			yield return helper.StartCoroutine((response) => 
			{
				// The indicator is hidden inside each callback rather than after the yield.
				UIManager.Instance.HideIndicator();
				
				var user = User.Instance;
				// These values come from the response, so UpdateGiftCoin below redraws the label
				// from the updated user.
				user.Info.GiftCoin = response.GiftCoin;
				user.GiftBoxExchangeMaxCountPerDay = response.GiftBoxExchangeMaxCountPerDay;
				user.GiftBoxItem = response.GiftBoxContent;

				Farm.Farm.Instance.pelican.Delivery();
				UpdateGiftCoin();
				Close();
				return true;
			},
			(response) => 
			{
				UIManager.Instance.HideIndicator();
				
				// Only not-enough-coin and exceed-count-limit return true; any other result
				// returns false and is left unhandled here.
				if (helper.Response.Result == ResultType.NotEnoughCoin)
				{
					var alert = UIManager.Instance.Open<AlertUI>();
					if (alert != null)
					{
						alert.Show(L.Get("Alert.NotEnoughCoin"));
					}
					return true;
				}
				else if (response.Result == ResultType.ExceedCountLimit)
				{
					string limit = SettingData.GetSettingValue("GiftBoxExchangeMaxCountPerDay");
					CommonUI.Show(L.Get("Title.GiftBoxExchange.Max"),
					              L.Format("Text.GiftBoxExchange.Max", limit));
					return true;
				}
				return false;
			}, false);
		}
		
		public void OpenGiftCoinGuide()
		{
			// Opens the guide screen without closing this one.
			UIManager.Instance.Open<GiftCoinGuideUI>();
		}
    }
}

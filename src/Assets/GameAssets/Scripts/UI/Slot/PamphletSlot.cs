/*
 * Shows one advertised shop listing on a book page: seller profile, level and name, plus the item,
 * quantity and price. Visited listings are greyed and marked. The profile is set in Init and set
 * again on the first enable after Init. A click visits the seller and writes the result back into
 * the user's advertisement list at this slot's index.
 */
using UnityEngine;
using Melvator.Util;
using Melvator.UnityUtils;
using Melvator.Struct;
using Melvator.Farm;

namespace Melvator.UI.Slot
{
	public class PamphletSlot : UIBookPageSlot
	{
		public GameObject ProfileObject;
		public UILabel LabelLevel;
		public UILabel LabelName;
		public UILabel LabelItem;
		public UISprite Icon;
		public UILabel LabelCount;
		public UILabel LabelPrice;
		public UISprite IconVisit;
		
		private int index;
		
		private AdvertiseInfo data;
		private bool isInit = false;
		private bool isProfileLoaded = false;
		
		public void Init(int index, AdvertiseInfo data)
		{
			this.index = index;
			this.data = data;
			
			Melvator.Util.Profile.SetProfile(this, ProfileObject, data.ProfileUrl, data.UserId, data.IsProvideUserInfo);
			LabelLevel.text = data.Level.ToString();
			LabelName.text = data.Name;
			
			LabelItem.text = L.Item(data.UserShop.ItemID); 
			UIHelper.SetItemIcon(Icon, data.UserShop.ItemID, 0.7f);
			LabelCount.text = data.UserShop.Quantity.ToString();
			LabelPrice.text = data.UserShop.Price.ToString();
			
			IconVisit.gameObject.SetActive(data.IsVisit);
			
			if(data.IsVisit == true)
			{
				var btn = gameObject.GetComponent<UIButton>();
				// Equal default, hover and pressed colors (235/255 grey) keep the button from
				// reacting visually on a visited listing.
				btn.defaultColor = new Color(235.0f/255.0f, 235.0f/255.0f, 235.0f/255.0f);
				btn.hover = new Color(235.0f/255.0f, 235.0f/255.0f, 235.0f/255.0f);
				btn.pressed = new Color(235.0f/255.0f, 235.0f/255.0f, 235.0f/255.0f);
			}
			
			this.isInit = true;
		}
		
		private void OnClick()
		{
			if(this.data == null || this.data.UserId == null)
				return;
			
			var isSuccess = FriendVisitHelper.Visit(this.data.UserId, true);
			// index must match this listing's position in User.Instance.Advertisements.
			User.Instance.Advertisements[this.index].IsVisit = isSuccess;
		}
		
		private void OnEnable()
		{
			if(this.isInit == false || isProfileLoaded == true)
				return;
			
			Melvator.Util.Profile.SetProfile(this, ProfileObject, data.ProfileUrl, data.UserId, data.IsProvideUserInfo);
			isProfileLoaded = true;
		}
	}
}

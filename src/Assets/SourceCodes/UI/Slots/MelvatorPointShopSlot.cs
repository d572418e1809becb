/*
 * Shows one point-shop item with its owned count, locked below a player level. Buying opens a
 * purchase window whose success callback credits one unit and refreshes the count.
 */
using UnityEngine;
using Melvator.UI;
using Melvator.UI.small;
using Melvator.Util;
using Melvator.Farm;
using Melvator.Data;

namespace Melvator.UI.Slot
{
	public class MelvatorPointShopSlot : MonoBehaviour {
		public UISprite Icon;
		public UILabel LabelCount;

		public GameObject Open;
		public UILabel LabelCash;
		public UILabel LabelUnlockLevel;

		private string dataId;
		public void Init(string dataId, int unlockLevel, int cashAmount)
		{
			this.dataId = dataId;
			UIHelper.SetItemIcon(this.Icon, dataId, 1.5f, false);
			this.LabelCount.text = User.Instance.GetCurrency(dataId).ToString();

			// Locked when the player level is below unlockLevel, for example level 5 against 7. A
			// locked slot dims the icon to 0.3 alpha, hides the Open part and shows the needed
			// level.
			bool open = (int)User.Instance.Info.Level >= unlockLevel;

			this.Icon.alpha = open ? 1f : 0.3f;
			this.Open.SetActive(open);
			this.LabelCash.text = cashAmount.ToString();
			this.LabelUnlockLevel.gameObject.SetActive(!open);
			this.LabelUnlockLevel.text = L.Format("Need.Level", unlockLevel);
		}

		public void OnBuy()
		{
			BuyResourceUI ui = UIManager.Instance.Open<BuyResourceUI>();
			if (null != ui)
			{
				ui.Show(this.dataId, 1, "MelvatorPointShop");
				ui.SetInfo(new BuyResourceUI.CallbackDelegateNoParm(this.SuccessCallback));
			}
		}

		/// <summary>
		/// Credits exactly one unit of this dataId, then reads the currency again so the label
		/// shows the new total.
		/// </summary>
		private void SuccessCallback()
		{
			// 캐시로 꾈토인트 아이템 사면 즉시 얻기.
			User.Instance.EventEarnCurrency(this.gameObject, dataId, 1, true);
			this.LabelCount.text = User.Instance.GetCurrency(dataId).ToString();
		}
	}
}

/*
 * Shows a work result: the facility icon for the given data id, the experience gained, the energy
 * spent and a single reward, then grants that reward when the panel closes. Init fills the labels
 * and switches on the reward label that fits. OnClose fires the matching earn event once, using
 * the level and reward saved by Init, and then closes the panel.
 */
using UnityEngine;
using Melvator.Types;
using Melvator.Data;
using Melvator.Farm;
using Melvator.Struct;

namespace Melvator.UI.Medium
{
	public class MelvatorWorkResultUI : UIBase
	{
		public UISprite MelvatorSprite;
		public UISprite Item;
		public UILabel LabelItemCount;
		public UILabel LabelExp;
		public UILabel LabelGameMoney;
		public UILabel LabelCash;
		public UILabel LabelMelvatorPoint;
		public UISprite IconMelvatorPoint;
		public UILabel Exp;
		public UILabel Energy;
		
		bool isClosed;
		
		int earnedLevel;
		DataInfo reward;
		
		public void Init(string melvatorDataId, int exp, int energy, int earnedLevel, DataInfo reward)
		{
			this.earnedLevel = earnedLevel;
			this.reward = reward;
			UIHelper.SetFacilityIcon(this.MelvatorSprite, melvatorDataId, 1.3f);
			this.Exp.text = string.Format("+{0}", exp);
			this.Energy.text = string.Format("-{0}", energy);
			
			CurrencyData currencyData = null;
			// Currency data is looked up only when the reward has an id. It drives both the
			// game-money and point labels and the Currency branch below.
			if (!string.IsNullOrEmpty(reward.DataId))
				ConstData.Instance.Currency.TryGetValue(reward.DataId, out currencyData);
			
			this.LabelItemCount.gameObject.SetActive(reward.ObjectType == ObjectType.Item);
			this.LabelExp.gameObject.SetActive(reward.ObjectType == ObjectType.Exp);
			// The game-money and point labels follow the currency's type rather than ObjectType,
			// so they turn on whenever the id resolves to such a currency.
			this.LabelGameMoney.gameObject.SetActive(currencyData != null && currencyData.Type == CurrencyType.GameMoney);
			this.LabelCash.gameObject.SetActive(reward.ObjectType == ObjectType.Cash);
			this.LabelMelvatorPoint.gameObject.SetActive(currencyData != null && currencyData.Type == CurrencyType.MelvatorPoint);

			switch (reward.ObjectType)
			{
				case ObjectType.Item:
					UIHelper.SetItemIcon(this.Item, reward.DataId);
					this.LabelItemCount.text = string.Format ("x {0}", reward.Count);
					break;
					
				case ObjectType.Exp: this.LabelExp.text = string.Format ("x {0}", reward.Count); break;
				case ObjectType.Cash: this.LabelCash.text = string.Format ("x {0}", reward.Count); break;
				
				case ObjectType.Currency:
					if (currencyData != null)
					{
						if (currencyData.Type == CurrencyType.MelvatorPoint)
						{
							LabelMelvatorPoint.text = string.Format ("x {0}", reward.Count);
							UIHelper.SetItemIcon(this.IconMelvatorPoint , reward.DataId , 0.8f);
						}
						else if (currencyData.Type == CurrencyType.GameMoney)
						{
							LabelGameMoney.text = string.Format ("x {0}", reward.Count);
						}
					}
					break;
			}
		}
		
		public void OnClose()
		{
			// Repeated calls return here, so the reward is granted only once.
			if (this.isClosed == true)
				return;
			
			this.isClosed = true;
			
			switch (reward.ObjectType)
			{
				case ObjectType.Exp: User.Instance.EventEarnExp(gameObject, reward.Count, earnedLevel); break;
				// Cash rewards are granted under a fixed currency id, the same id that
				// RewardReceiveUI uses for cash.
				case ObjectType.Cash: User.Instance.EventEarnCurrency(gameObject, "10200000", reward.Count); break;
				case ObjectType.Currency: User.Instance.EventEarnCurrency(gameObject, reward.DataId, reward.Count); break;
				case ObjectType.Item: User.Instance.EventEarnItem(gameObject, reward.DataId, reward.Count); break;
			}
			
			UIManager.Instance.Close(this);
		}
	}
}

using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Melvator.Data;
using Melvator.Farm;
using Melvator.IAP;
using Melvator.Log;
using Melvator.Response;
using Melvator.Types;
using Melvator.UI.small;

namespace Melvator.UI.Large
{
public class RecommendPackageUI : UIBase
{
	public GameObject Banner;
	public GameObject ContainerLabels;
	public UILabel LabelPricePrev;
	public UILabel LabelPriceNow;

	private RecommendData beginnerData;
	private bool isPurchased = false;
	
	public override void OnBackBtn()
	{
		this.OnClose();
	}
	
	public void OnClose()
	{
		if (isPurchased) return;
		UIManager.Instance.Close(this, string.Empty);
	}
	
	void Start()
	{	
		OnClose();
	}
	
	public void OnBuyBeginner()
	{
		if (isPurchased) return;
		
		PurchaseUIUtils.TryPurchase(this, beginnerData.ProductId, 
				
			delegate(ResponseBase response)
			{
				isPurchased = true;
				PurchaseUIUtils.ShowAlertUI(L.Get("Recommend.Bought", true), new EventDelegate(BuyCallback));
				
#if UNITY_ANDROID && !UNITY_EDITOR
				IgaworksUnity.IgaworksUnityWrapper.Adbrix.buy(beginnerData.ProductId);
#endif						
			},

			delegate(ResponseBase response)
			{
				if (response.Result == Types.ResultType.AlreadyCompleted)
				{
					PurchaseUIUtils.ShowAlertUI(L.Get("Recommend.AlreadyBought", true));
					return true;
				}
				else
				{
					PurchaseUIUtils.UnLockRefresh();
					return false;
				}
			});
	}
	
	public void BuyCallback()
	{
		StartCoroutine(BuyCallbackCoroutine());
	}
	
	private IEnumerator BuyCallbackCoroutine()
	{
        if (beginnerData.Cash > 0)
        {
			User.Instance.EventEarnCurrency(this.gameObject, "10200000", beginnerData.Cash, true);			
			yield return new WaitForSeconds(0.05f);
        }
		
        if (beginnerData.GameMoney > 0)
        {
			User.Instance.EventEarnCurrency(this.gameObject, "10100000", beginnerData.GameMoney, true);					
			yield return new WaitForSeconds(0.05f);
        }
		
        foreach(CountData item in beginnerData.Items)
		{

            if (item.DataId.Equals("10700000")
                || item.DataId.Equals("10400000")
                || item.DataId.Equals("10600000"))
            {
				User.Instance.EventEarnCurrency(this.gameObject, item.DataId, item.Count, true);			
            }
            else
            {
				ItemData itemData;
				if(ConstData.Instance.Item.TryGetValue(item.DataId, out itemData))
				{
					User.Instance.EventEarnItem(this.gameObject, item.DataId, item.Count);		
				}
            }
			
			yield return new WaitForSeconds(0.05f);
		}
		
		UIManager.Instance.Close(this, string.Empty);
		yield break;
	}	
}
}

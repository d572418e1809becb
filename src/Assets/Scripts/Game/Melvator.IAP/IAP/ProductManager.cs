/*
 * Keeps the catalogue of store products and carries a purchase from the store result to server
 * confirmation and consumption. ProductManager is a lazily built singleton. Its Products map
 * starts with product ids from Korea-region metadata, and the store plugin's inventory reply fills
 * in those entries and the RemainedProducts list. PurchaseUIUtils.TryPurchase locks reconnects and
 * asks the SDK to buy. It then runs Purchase, which sends the receipt to the server and consumes
 * the item on success. Owned but unconsumed purchases are replayed through the same Purchase
 * coroutine by Consume.
 */
using Melvator.Action;
using Melvator.Analytics;
using Melvator.Data;
using Melvator.GameAction.User;
using Melvator.Helper.SDKHelper;
using Melvator.Response;
using Melvator.Struct;
using Melvator.Types;
using Melvator.UI;
using Melvator.Util;
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;

using Melvator.UI.small;
using System.Text;

using Error = Melvator.Helper.SDKHelper.Error;

namespace Melvator.IAP
{
	#region ProductInfo

	/// <summary>
	/// Store-side details for one product: Price is the decimal amount, PriceStr is the store's own
	/// formatted price text, and Type is checked against "inapp" before an item is consumed.
	/// </summary>
	public class ProductInfo
	{
		public string Title { get; set; }
		public string Description { get; set; }
		public string IsoCurrencyCode { get; set; }
		public decimal Price { get; set; }
		public string PriceStr { get; set; }
		public string Type { get; set; }
	}
	#endregion

	#region ProductManager

	public class ProductManager
	{
		private static ProductManager _instance;
		/// <summary>
		/// Built on first access, with Initialize run before the manager is stored in _instance.
		/// </summary>
		public static ProductManager Instance
		{
			get
			{
				if (null == _instance)
				{
					var manager = new ProductManager();
					manager.Initialize();
					_instance = manager;
				}

				return _instance;
			}
		}

		// Product List to Purchase
		public Dictionary<string, ProductInfo> Products;

		// Product List to Consume
		public List<Product> RemainedProducts;

		/// <summary>
		/// Clears both collections and maps each Korea-region product id to null. The values stay
		/// null until the inventory reply replaces them, so lookups must handle null entries. If no
		/// such metadata is loaded, it logs the metadata file's length or the missing path and
		/// leaves Products empty.
		/// </summary>
		private void Initialize()
		{
			if (null == Products)
				Products                = new Dictionary<string, ProductInfo>();
			Products.Clear();

            if (null == RemainedProducts)
                RemainedProducts        = new List<Product>();
            RemainedProducts.Clear();

			var metaData                = ConstData.Instance.ProductMeta.FindAll(x => x.Region == RegionType.Korea);
			if (null == metaData || metaData.Count == 0)
            {
                var productMetaPath     = Path.Combine(ResourceHelper.Path, "ProductMetaData.qlt");
                string logMsg;
                if (File.Exists(productMetaPath))
                {
                    var fileInfo        = new FileInfo(productMetaPath);
                    logMsg              = string.Format("fileLength: {0}", fileInfo.Length);
                }
                else
                {
                    logMsg              = string.Format("NotExists {0}", ResourceHelper.Path);
                }

				Common.LogException(string.Format("ProductMeta is empty. {0} {1}", ConstData.Instance.ProductMeta.Count, logMsg), false);
				return;
            }

			// Indexer assignment, so a repeated product id just leaves one key.
			for (int i = 0; i < metaData.Count; ++i)
				Products[metaData[i].ProductId] = null;
		}

		public void Consume()
		{
            if (null == RemainedProducts || RemainedProducts.Count <= 0)
                return;
            Farm.Farm.Instance.StartCoroutine(ConsumeCoroutine());
		}

		/// <summary>
		/// Replays each remaining purchase one at a time, waiting for each Purchase coroutine
		/// before starting the next, and records the indexes the server accepted. Failures are only
		/// logged and stay in RemainedProducts for a later call.
		/// </summary>
		private IEnumerator ConsumeCoroutine()
		{
            var consumedIndex = new List<int>();
			for (int i = 0; i < RemainedProducts.Count; ++i)
			{
                var product = RemainedProducts[i];
                if (null == product)
                    continue;

                yield return Farm.Farm.Instance.StartCoroutine(PurchaseUIUtils.Purchase(product,
					(successResponse) =>
					{
						consumedIndex.Add(i);
					},
					(errorResponse) =>
					{
						Common.LogException(string.Format("Error ConsumeProducts[{0}] - {1}", errorResponse.Result, product.ToString()), false);
						return false;
					}));
			}

            // The titles are read from Products, so every accepted product needs a filled
            // ProductInfo there.
            if (consumedIndex.Count > 0)
            {
                StringBuilder sb = new StringBuilder();
                for (int i = 0; i < consumedIndex.Count; ++i)
                {
                    var idx         = consumedIndex[i];
                    var productId   = this.RemainedProducts[idx].ProductId;
                    var productInfo = Products[productId];
                    sb.AppendLine(productInfo.Title);
                }

                PurchaseUIUtils.ShowAlertUI(string.Format("{0}\n{1}", L.Get("Purchase.Complete"), sb.ToString()));

                // Indexes are removed from the highest down so that each removal leaves the lower
                // ones in place; with 0 and 2 recorded, item 2 goes first, then item 0.
                for (int i = consumedIndex.Count - 1; i >= 0; --i)
                    RemainedProducts.RemoveAt(consumedIndex[i]);
            }
		}

		/// <summary>
		/// Returns 0 for a missing map, an unknown id or info that has not been filled yet, so 0
		/// can also mean "not loaded".
		/// </summary>
		public decimal GetPrice(string productId)
		{
			ProductInfo info;
			if (null == Products || !Products.TryGetValue(productId, out info) || null == info)
				return 0M;

			return info.Price;
		}
		
		public string GetPriceStr(string productId)
		{
			ProductInfo info;
			if (null == Products || !Products.TryGetValue(productId, out info) || null == info)
				return string.Empty;

			return info.PriceStr;
		}
	}
	#endregion


	#region PurchaseUIUtils

	public static class PurchaseUIUtils
	{
		/// <summary>
		/// Picks the first specific culture whose region uses currencyCode, compared
		/// case-insensitively, and prints its symbol, a space and the amount in that culture's
		/// currency pattern. With no match, it appends the amount to whatever
		/// StringHelper.RemovePriceNumber leaves of priceStr, grouped and with at most two
		/// decimals, so 1234.5 becomes 1,234.5 under comma grouping.
		/// </summary>
		public static string FormatPrice(decimal amount, string priceStr, string currencyCode)
		{
			var cultureInfo = System.Globalization.CultureInfo.GetCultures(System.Globalization.CultureTypes.SpecificCultures)
											.Select(c => new { c = c, r = new System.Globalization.RegionInfo(c.LCID) })
											.Where(a => a.r != null && a.r.ISOCurrencySymbol.ToUpper() == currencyCode.ToUpper())
											.Select(a => a.c)
											.FirstOrDefault();
			if (cultureInfo != null)
			{
				var cur = "{0:C}";
				var curSymbol = cultureInfo.NumberFormat.CurrencySymbol;
				// Blanked so {0:C} yields only the number and the symbol is not printed twice.
				cultureInfo.NumberFormat.CurrencySymbol = string.Empty;

				return string.Format(cultureInfo, curSymbol + " " + cur, amount);
			}

			var result = StringHelper.RemovePriceNumber(priceStr).Trim();
			return string.Format("{0} {1:#,##0.##}", result, amount);
		}

		/// <summary>
		/// Hides the indicator and opens an alert with UnLockRefresh passed to Open; returns null
		/// without showing anything if Open gives none.
		/// </summary>
		public static AlertUI ShowAlertUI(string message)
		{
            UIManager.Instance.HideIndicator();
			var alertUI		= UIManager.Instance.Open<AlertUI>(UnLockRefresh);

            if (null != alertUI)
                alertUI.Show(message);

			return alertUI;
		}

		public static AlertUI ShowAlertUI(string message, EventDelegate callback)
		{
            UIManager.Instance.HideIndicator();
            var alertUI     = UIManager.Instance.Open<AlertUI>(UnLockRefresh);

			if( null != alertUI )
                alertUI.Show(message, callback);

			return alertUI;
		}
        
        /// <summary>
        /// The guest warning appears only on the GLOBAL SDK and only when neither Google nor
        /// Facebook is logged in.
        /// </summary>
        public static void ShowConfirmLoginUI(EventDelegate.Callback callback)
        {
            if (SDKTypeUtil.GetSdkType() != SDKType.GLOBAL)
                return;

            if (Social.SocialPlugin.GetInstance(SocialType.GOOGLE).IsLoggedIn() ||
                Social.SocialPlugin.GetInstance(SocialType.FACEBOOK).IsLoggedIn())
                return;

            var warningUI   = UIManager.Instance.Open<Melvator.UI.Medium.WarningPlatformLinkUI>();
            if (null != warningUI)
                warningUI.Init(L.Get("GuestWarning.Title"), L.Get("GuestWarning.Text.1"));
        }

		/// <summary>
		/// A user cancellation gets its own text; any other code is shown inside the failure
		/// message.
		/// </summary>
		public static AlertUI ShowAlertUI(Error error)
		{
		    var message     = error.code == IabPlugin.ERROR_USER_CANCELLED 
							? L.Get("IAP.Cancelled")
							: L.Format("IAP.Failed", error.code);

		    return ShowAlertUI(message);
		}

		public static UI.Medium.RewardReceiveUI ShowRewardReceiveUI(Struct.DataInfo dataInfo, string titleKey, string textKey)
		{
            UIManager.Instance.HideIndicator();
			var rewardReceiveUI = UIManager.Instance.Open<Melvator.UI.Medium.RewardReceiveUI>(UnLockRefresh);

            if (null != rewardReceiveUI)
				rewardReceiveUI.Show(new List<Struct.DataInfo> { dataInfo }, titleKey, textKey);

			return rewardReceiveUI;
		}

		/// <summary>
		/// Pair with UnLockRefresh: this shows the indicator and sets the Farm flags that hold off
		/// reconnecting and mark a purchase pause.
		/// </summary>
		public static void LockRefreshForPurchase()
		{
			UIManager.Instance.ShowIndicator();
			Farm.Farm.Instance.IsPreventReconnect = true;
			Farm.Farm.Instance.isPausedForPurchase = true;
		}
		
		public static void UnLockRefresh()
		{
			UIManager.Instance.HideIndicator();
			Farm.Farm.Instance.IsPreventReconnect = false;
			Farm.Farm.Instance.isPausedForPurchase = false;
		}

        /// <summary>
        /// Locks first, and both SDK callbacks unlock before doing anything else. A store success
        /// hands the product to Purchase on mono. An already-owned error finds that id in
        /// RemainedProducts and replays it the same way. Any other error shows the failure alert.
        /// </summary>
        public static void TryPurchase(UnityEngine.MonoBehaviour mono, string productId, System.Action<ResponseBase> successCallback, Func<ResponseBase, bool> errorCallback)        
        {
            LockRefreshForPurchase();
            var sdk = SDKFactory.GetSDK();
            sdk.StartProductPurchase(productId,
                (product) =>
                {
                    UnLockRefresh();
                    mono.StartCoroutine(Purchase(product, successCallback, errorCallback));
                },
                (error) => 
                {
                    UnLockRefresh();
                    Common.LogException(error.message, false);
                    if (error.code == IabPlugin.ERROR_ALREADY_OWNED) 
                    {
                        var products = ProductManager.Instance.RemainedProducts;
                        if (null != products)
                        {
                            var remainedProduct = products.Find(x => x.ProductId == productId);
                            mono.StartCoroutine(Purchase(remainedProduct, successCallback, errorCallback));
                        }
                    }
                    else
                    {   
                        ShowAlertUI(error); 
                    }
                });            
        }

		/// <summary>
		/// Stops with a log if the id is not in Products. Otherwise it sends the product with the
		/// store's currency code and price to the server. On success it logs the transaction,
		/// consumes the store item and calls successCallback.
		/// </summary>
		public static IEnumerator Purchase(Product product, System.Action<ResponseBase> successCallback, Func<ResponseBase, bool> errorCallback)
		{
			var meta 			= ProductManager.Instance.Products;
			if( !meta.ContainsKey(product.ProductId) )
			{
				Common.LogException(string.Format("Error : No Products - {0}", product.ToString()), false);
				yield break;
			}

			ProductInfo info	= meta[product.ProductId];

			UIManager.Instance.ShowIndicator();
			var action          = new PurchaseProductAction(Farm.User.Instance.Context, product, info.IsoCurrencyCode, (double)info.Price);
			var helper          = new ActionHelper<ResponseBase>(action, false, false);
			yield return helper.StartCoroutine(
				(successResponse) =>
				{
					Common.LogTransaction(product);
					IabPlugin.Instance.Consume(product);

					if( null != successCallback )
						successCallback(successResponse);

					return true;
				},
				(errorResponse) =>
				{
					Common.LogException(string.Format("Error PurchaseProductAction[{0}] - {1}", errorResponse.Result.ToString(), product.ToString()), false);
					UnLockRefresh();
					// On AlreadyCompleted the store item is still consumed. The generic alert
					// appears only when an errorCallback exists and returns false.
					if (errorResponse.Result == ResultType.AlreadyCompleted)
					{
						if(null != errorCallback && !errorCallback(errorResponse))
                        {
						    ShowAlertUI(L.Get("Recommend.AlreadyBought"));
                        }
                        IabPlugin.Instance.Consume(product);
						return true;
					}
					else
					{
						// Other errors leave the item unconsumed and return the errorCallback's
						// answer, or false when there is none.
						if( null != errorCallback )
							return errorCallback(errorResponse);

						return false;
					}
				}, true);
		}
	}

	#endregion
}

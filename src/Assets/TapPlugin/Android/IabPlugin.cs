/*
 * Bridges Unity to the Android billing code in the current activity. C# calls activity methods by
 * name, and the Java side answers through the public On methods of this singleton. Init must run
 * first, since it sets activity and sends the public key with the comma-joined ids from
 * ProductManager.Products. The inventory reply fills ProductInfo entries and RemainedProducts,
 * then starts ProductManager.Consume. Purchase keeps the caller's callbacks for the native reply,
 * and Consume sends a purchase token back to be consumed; on China builds none of these native
 * calls are made.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

using Melvator.Analytics;
using Melvator.IAP;
using Melvator.Types;

using LanneRo.Convert;

using SimpleJSON;

using Error = Melvator.Helper.SDKHelper.Error;

class IabPlugin : MonoBehaviour
{
    private readonly string Base64EncodedPublicKeyGlobal = "YOUR_GOOGLE_PLAY_PUBLIC_KEY_GLOBAL";
    private readonly string Base64EncodedPublicKeyGlobalPub = "YOUR_GOOGLE_PLAY_PUBLIC_KEY_GLOBAL_PUB";

    private readonly string ActivityCallInitIab = "initIab";
    private readonly string ActivityCallPurchase = "purchase";
    private readonly string ActivityCallConsume = "consume";

    private static IabPlugin _instance;
    /// <summary>
    /// Reuses an IabPlugin already in the scene; otherwise it creates one on a new GameObject that
    /// is kept across scene loads.
    /// </summary>
    public static IabPlugin Instance
    {
        get
        {
            if (!_instance)
            {
                _instance = FindObjectOfType(typeof(IabPlugin)) as IabPlugin;
                if (!_instance)
                {
                    var go = new GameObject { name = "IabPlugin" };
                    _instance = go.AddComponent(typeof(IabPlugin)) as IabPlugin;
                    DontDestroyOnLoad(_instance);
                }
            }
            return _instance;
        }
    }

    /// <summary>
    /// The PRODUCTION_GLOBAL_PUB deploy target gets its own key; every other target uses the global
    /// one.
    /// </summary>
    private string Base64EncodedPublicKey
    {
        get 
        {
            switch (Melvator.Version.DeployTarget)
            {
                case DeployTarget.PRODUCTION_GLOBAL_PUB:
                    return Base64EncodedPublicKeyGlobalPub;

                default:
                    return Base64EncodedPublicKeyGlobal;
            }
        }
    }

    /// <summary>
    /// Only one pair of callbacks is held, so each Purchase call replaces the previous pair and
    /// native replies go to the latest caller.
    /// </summary>
    private Action<Product> PurchaseSuccessCallback;
    private Action<Error> PurchaseErrorCallback;
    private AndroidJavaObject activity;

    /// <summary>
    /// Compared by PurchaseUIUtils: the cancellation code selects the cancelled message, and the
    /// already-owned code triggers the replay of a remaining product.
    /// </summary>
    public static int ERROR_USER_CANCELLED = -1005;
    public static int ERROR_ALREADY_OWNED = 7;

    public void Init()
    {
        if (Melvator.SystemOption.IsChinaBuild)
            return;

        AndroidJavaClass jc = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
        activity = jc.GetStatic<AndroidJavaObject>("currentActivity");

        string[] skus = ProductManager.Instance.Products.Select(x => x.Key).ToArray();
        activity.Call(ActivityCallInitIab, new object[] { Base64EncodedPublicKey, string.Join(",", skus) });
    }

    public void Purchase(string sku, string payload, Action<Product> successCallback, Action<Error> errorCallback)
    {
        PurchaseSuccessCallback = successCallback;
        PurchaseErrorCallback = errorCallback;

        // On China builds the error callback fires at once with code -999, after the callbacks
        // have been stored.
        if (Melvator.SystemOption.IsChinaBuild)
        {
            if (null != PurchaseErrorCallback)
                PurchaseErrorCallback(new Error { code = -999, message = "Can't Google Purchase" });
            return;
        }
        
        activity.Call(ActivityCallPurchase, new object[] { sku, payload });
    }

    // Sent from UnityAndroid
    public void OnPurchaseSuccess(string result)
    {
        if (null == PurchaseSuccessCallback)
            return;

        // Turns the Java purchase JSON into a Product whose receipt is the unified JSON from
        // FormatUnifiedReceipt; a missing orderId falls back to an id built from purchaseTime. Any
        // parse error is logged and reported as code -999.
        try
        {
            Purchase purchase = JsonConverter.ToObject<Purchase>(result);

            Product product = new Product {
                ProductId = purchase.productId,
                Receipt = FormatUnifiedReceipt(purchase),
                TransactionId = purchase.orderId ?? string.Format("sandbox_melvator_{0}", purchase.purchaseTime)
            };

            PurchaseSuccessCallback(product);
        }
		catch(Exception e)
		{
            Common.LogException(e.Message, true);

            if( null != PurchaseErrorCallback )
                PurchaseErrorCallback(new Error { code = -999, message = e.Message });
		}
    }

    // Sent from UnityAndroid
    public void OnPurchaseFailure(string result)
    { 
        if (null == PurchaseErrorCallback)
            return;

        // Expects mResponse as an integer code and mMessage as text; a reply that does not parse
        // becomes code -999.
        try
        {
            var node                = JSON.Parse(result);
            PurchaseErrorCallback(new Error { code = int.Parse(node["mResponse"]), message = node["mMessage"] });
        }
        catch (Exception e)
        {
            Common.LogException(e.Message, true);
            PurchaseErrorCallback(new Error { code = -999, message = e.Message });
        }
    }

    public void Consume(Product product)
    {
        if (Melvator.SystemOption.IsChinaBuild)
            return;

        // Only items with a receipt and a ProductInfo of Type "inapp" are consumed; others,
        // including products whose info is unfilled, are left alone. The token is read back from
        // the unified receipt.
        if (!product.HasReceipt)
            return;

        var productInfo = ProductManager.Instance.Products.ContainsKey(product.ProductId)
                        ? ProductManager.Instance.Products[product.ProductId]
                        : null;
        if (productInfo == null || productInfo.Type != "inapp")
            return;

        var purchase        = JsonConverter.ToObject<Dictionary<string, string>>(product.Receipt);
        var token           = purchase["Token"];
        activity.Call(ActivityCallConsume, new object[] { product.ProductId, token });
    }

    // Sent from UnityAndroid
    public void OnInitSuccess(string result) { }
    /// <summary>
    /// Init and consume results from Java are received but not acted on.
    /// </summary>
    public void OnInitFailure(string result) { }

    // Sent from UnityAndroid
    public void OnConsumeSucces(string result) { }
    public void OnConsumeFailure(string result) { }

    public void OnQueryInventorySuccess(string result)
    {
        // Every SKU in the reply replaces or adds its ProductInfo, and an owned purchase of it is
        // queued in RemainedProducts. After all SKUs, Consume replays the queue. An exception is
        // logged, skips that Consume call and keeps the entries already written.
        try
        {
            Inventory inventory         = JsonConverter.ToObject<Inventory>(result);
            foreach (var pair in inventory.skuMap)
            {
                var skuDetail           = pair.Value;
                var productId           = skuDetail.productId;
                // priceAmountMicros counts millionths of the currency unit, so 1990000 becomes a
                // Price of 1.99.
                ProductManager.Instance.Products[productId] 
                                        = new ProductInfo 
                                        {
                                            Title = skuDetail.title,
                                            Description = skuDetail.description,
                                            IsoCurrencyCode = skuDetail.priceCurrencyCode,
                                            Price = skuDetail.priceAmountMicros / 1000000M,
                                            PriceStr = skuDetail.price,
                                            Type = skuDetail.type
                                        };

                Purchase purchase;
                if (inventory.purchaseMap.TryGetValue(productId, out purchase))
                {
                    ProductManager.Instance.RemainedProducts.Add(new Product 
                                        { 
                                            ProductId = productId, 
                                            Receipt = FormatUnifiedReceipt(purchase),
                                            TransactionId = purchase.orderId ?? string.Format("sandbox_melvator_{0}", purchase.purchaseTime)
                                        });
                }
            }

            ProductManager.Instance.Consume();
        }
        catch(Exception e)
        {
            Melvator.Log.Logger.Instance.LogException("OnQueryInventorySuccess", e, string.Empty);
        }
    }

    /// <summary>
    /// Builds the receipt JSON sent to the server and read back by Consume, with Store set to
    /// GooglePlay and a null payload or token written as an empty string.
    /// </summary>
    public static string FormatUnifiedReceipt(Purchase purchase)
    {
        Dictionary<string, object> dic  = new Dictionary<string, object>();

        dic["Store"]                    = StoreType.GooglePlay.ToString();
        dic["TransactionId"]            = purchase.orderId ?? string.Format("sandbox_melvator_{0}", purchase.purchaseTime);
        dic["Payload"]                  = purchase.developerPayload ?? string.Empty;
        dic["Token"]                    = purchase.purchaseToken ?? string.Empty;

        return JsonConverter.ToJSON(dic, false);
    }
}

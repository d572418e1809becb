/*
 * Shows the materials or currencies a player is short of, totals their price in cash, and buys
 * them all in one server request. Callers pick a mode first with SetInfo or SetInfoWithoutAction,
 * then call Show with the shortage list; Show builds one grid entry per item and sums the cost.
 * OnBuyMaterial either hands the list straight to the stored material callback in no-action mode
 * or runs BuyMaterial. BuyMaterial sends the purchase, logs cash usage per entry and then runs the
 * follow-up callback. Closing without buying, or a failed purchase, passes the tried item id to
 * failCallback.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

using Melvator.Action;
using Melvator.Table;
using Melvator.Types;
using Melvator.Util;
using Melvator.Farm;
using Melvator.Effect;
using Melvator.Response;
using Melvator.GameAction.User;
using Melvator.Data;
using Melvator.Sound;
using CashUsage = Melvator.Analytics.Logger.CashUsage;
using Melvator.UI.Large;
using Melvator.UI.Screen;

namespace Melvator.UI.small
{
    public class BuyResourceUI : UIBase
    {
        public delegate void CallbackDelegate(string itemId);

        public delegate void CallbackDelegateMaterial(Dictionary<string, int> material);

        public delegate void CallbackDelegateNoParm();

        /// <summary>
        /// Analytics tag passed with the purchase action; Show overwrites it each time.
        /// </summary>
        private string logInfo = string.Empty;

        /// <summary>
        /// Blocks repeated purchase taps until the current request or callback has finished.
        /// </summary>
        private bool IsSendBuyCash = false;
        public GameObject itemPrefab;
        public GameObject gameMoneyPrefab;
        public GameObject MelvatorPointPrefab;

        public UIGrid grid;
        public UILabel npcLabel;
        public UILabel cashLabel;
        public UIButton buyMaterialBtn;

        /// <summary>
        /// Shortage list from the last Show; BuyMaterial sends exactly this dictionary.
        /// </summary>
        private Dictionary<string, int> materials;
        
        /// <summary>
        /// List stored by SetInfoWithoutAction and handed back unchanged to tryCallbackMaterial.
        /// </summary>
        private Dictionary<string, int> tryMaterial;

        // 追加でアクションはなく、購入するだけの場合のコールバック(私の) 仕掛中の作物があるためやり方を変えた
        private CallbackDelegateMaterial tryCallbackMaterial;

        /// <summary>
        /// When true, OnBuyMaterial sends no request and leaves the buying to tryCallbackMaterial.
        /// </summary>
        private bool isNoAction;

        /// <summary>
        /// Id handed to tryCallback and failCallback; the parameterless SetInfo sets it to an empty
        /// string.
        /// </summary>
        private string tryItemId;

        // 追加でアクションはなく、購入するだけの場合のコールバック(私の)
        private CallbackDelegateNoParm tryCallbackNoParm;

        // 追加で実行したい処理を呼び出す場合のコールバック
        private CallbackDelegate tryCallback;

        // ゲーム通貨が足りなくて実行できない場合のコールバック
        private CallbackDelegate failCallback;

        /// <summary>
        /// 素材購入画面を表示する（素材の時のみ）
        /// </summary>
        public bool Show( string id, int count , string logInfoStr)
        {
            // Wraps one id and count, for example ("A", 3), into a one-entry dictionary so the
            // dictionary display path can be reused.
            Dictionary<string, int> dict = new Dictionary<string, int>();
            dict.Add(id, count);
            this.logInfo = logInfoStr;
            return Show(dict, string.Empty, string.Empty);
        }

        /// <summary>
        /// 素材購入画面を表示する
        /// （足りていない素材を購入し、追加で渡された処理を実行する場合）
        /// </summary>
        public void SetInfoWithoutAction(Dictionary<string, int> material, CallbackDelegateMaterial callback = null, CallbackDelegate failCallback = null)
        {
            this.tryMaterial = material;
            this.tryCallbackMaterial = callback;
            this.failCallback = failCallback;
            // This is the only place isNoAction is set, and nothing here resets it.
            this.isNoAction = true;
        }


        /// <summary>
        /// 素材購入画面を表示する
        /// （素材が足りない場合、素材を購入し、以下の処理を実行する場合）
        /// </summary>
        public void SetInfo(CallbackDelegateNoParm callback = null)
        {
            // With the id cleared, a failCallback set earlier receives an empty string.
            this.tryItemId = string.Empty;
            this.tryCallbackNoParm = callback;
        }

        /// <summary>
        /// 素材購入画面を表示する
        /// （素材が足りない場合、素材を購入し、以下の処理を実行する場合）
        /// </summary>
        public void SetInfo(string itemId, CallbackDelegate callback = null)
        {
            this.tryItemId = itemId;
            this.tryCallback = callback;
        }

        /// <summary>
        /// 素材購入画面を表示する
        /// </summary>
        public void SetInfo(string itemId, CallbackDelegate okCallback, CallbackDelegate failCallback)
        {
            this.tryItemId = itemId;
            this.tryCallback = okCallback;
            this.failCallback = failCallback;
        }

        /// <summary>
        /// Adds one grid entry per dictionary item and sums the cash needed; it returns true in
        /// every case, even after closing itself.
        /// </summary>
        public bool Show(Dictionary<string, int> dict, string itemId = "", string logInfoStr = "")
        {
            npcLabel.text = L.Get("NotEnoughResource");
            
            this.materials = dict;
            this.logInfo = logInfoStr;

            int totalCash = 0;
            foreach (var item in dict)
            {
                var itemId_ = item.Key;
                var itemCount_ = item.Value;

                // Items use the default prefab; ids found in the currency table switch to the
                // game-money or point prefab.
                GameObject itemPrefab_ = itemPrefab;

                CurrencyData currencyData=null;
                if ( ConstData.Instance.Currency.TryGetValue(itemId_,out currencyData))
                {
                    if ( currencyData.Type == CurrencyType.GameMoney)
                    {
                        itemPrefab_ = gameMoneyPrefab;
                    }else if ( currencyData.Type == CurrencyType.MelvatorPoint)
                    {
                        itemPrefab_ = MelvatorPointPrefab;
                    }
                }

                var obj = NGUITools.AddChild(grid.gameObject, itemPrefab_);
                obj.gameObject.SetActive(true);
                
                // Except for that one fixed id, the entry whose id equals the itemId argument has
                // its Produce child hidden.
                if (!itemId_.Equals("10100000"))
                {
                    if (!string.IsNullOrEmpty(itemId) && itemId_.Equals(itemId))
                    {
                        Transform produce = obj.transform.FindChild("Produce");
                        if (produce != null)
                        {
                            produce.gameObject.SetActive(false);
                        }
                    }
                }
                var sprite = obj.GetComponentInChildren<UISprite>();
                var label = obj.GetComponentInChildren<UILabel>();
                var button = obj.GetComponentInChildren<UIButton>();
                // Per-entry buttons are hidden while the user is visiting.
                if (button != null)
                {
                    button.gameObject.SetActive(!User.Instance.IsVisiting);
                }
                // Point currencies use the id itself as the sprite name; the rest go through
                // SetItemIcon at scale 1 for the fixed id and 0.8 otherwise.
                if (currencyData!=null && currencyData.Type == CurrencyType.MelvatorPoint)
                {
                    sprite.spriteName = itemId_;
                }else
                {
                    float scale = itemId_.Equals("10100000") ? 1f : 0.8f;
                    UIHelper.SetItemIcon(sprite, itemId_, scale);
                }
                label.text = string.Format("x{0}", itemCount_);
                    
                // Game money and points convert through Calculator; table items cost InstantCash
                // times count, so an item at 5 cash with count 3 adds 15.
                ItemData itemData = null;
                if (currencyData != null)
                {
                    if ( currencyData.Type == CurrencyType.GameMoney)
                    {
                        totalCash += Calculator.GameMoneyToCashValue(itemCount_);
                    }else if (currencyData.Type == CurrencyType.MelvatorPoint)
                    {
                        totalCash += Calculator.MelvatorPointToCashValue(itemId_, itemCount_);
                    }else if ( currencyData.Type == CurrencyType.Cash)
                    {
                        // A shortage of cash cannot be bought here, so the cash shop opens and
                        // this popup closes.
                        CashShopUI.OpenCashShop(null, "buy_resource");
                        FarmUI.Instance.IsCashUsageAlerted = false;
                        OnClose();
                    }
                }
                else if (ConstData.Instance.Item.TryGetValue(itemId_, out itemData))
                {
                    totalCash += itemData.InstantCash * itemCount_;
                }
                else
                {
                    // An id found in neither the currency nor the item table closes the popup.
                    OnClose();
                }
            }
            cashLabel.text = totalCash.ToString();
            grid.Reposition();
            return true;
        }

        public void OnBuyMaterial()
        {
            // Set before branching so taps during the callback or request are ignored.
            if (IsSendBuyCash) return;
            IsSendBuyCash = true;
            
            // In no-action mode the callback receives the stored list, the popup closes and the
            // guard is cleared at once.
            if (isNoAction)
            {
                if (tryCallbackMaterial != null)
                {
                    this.tryCallbackMaterial(this.tryMaterial);
                }
                UIManager.Instance.Close(this);
                IsSendBuyCash = false;
            }
            else
            {
                StartCoroutine(BuyMaterial());
            }
        }
        
        public override void OnBackBtn()
        {
            OnClose();
        }

        public void OnClose()
        {
            // Closing without buying is reported to failCallback like a failed purchase.
            if (failCallback != null)
            {
                this.failCallback(this.tryItemId);
            }
            UIManager.Instance.Close(this);
        }

        /// <summary>
        /// Sends one purchase for the whole materials dictionary. On success it plays sounds and
        /// logs spending per entry, then runs tryCallback if set, else tryCallbackNoParm, else
        /// refreshes the user state, and closes. On failure failCallback runs first; a
        /// not-enough-cash result closes every UI and opens the cash shop, and the error handler
        /// returns true for that case and false otherwise.
        /// </summary>
        IEnumerator BuyMaterial()
        {
            var loader = new ActionHelper<ResponseBase>(new BuyResourceAction(User.Instance.Context, this.materials, this.logInfo) { GameObject = gameObject });
            yield return loader.StartCoroutine(response =>
            {
                // Play Sound Effect
                SoundManager.Instance.PlaySound("spend_currency.ogg");

                // 購入した素材をAnalyticsログに送信
                foreach( var item in materials)
                {
                    var itemId = item.Key;
                    CurrencyData currencyData = null;
                    ConstData.Instance.Currency.TryGetValue(itemId, out currencyData);
                    // The five listed ids take the currency branch below; any other id is looked
                    // up in the item table and skipped if it is absent.
                    if ( "10100000" != itemId &&
                        "10200000" != itemId &&
                        "10300000" != itemId &&
                        "10400000" != itemId &&
                        "10500000" != itemId)
                    {
                        ItemData item_data = null;
                        if (!ConstData.Instance.Item.TryGetValue(itemId,out item_data))
                        {
                            continue;
                        }
                        if(item_data.Type == ItemType.Vegetable)
                        {
                            SoundManager.Instance.PlaySound("se053_get_vegetable.ogg");
                            // A vegetable plays its own sound and leaves the loop, so entries
                            // after it are not logged.
                            break;
                        }
                        else if (item_data.Type == ItemType.StorageExpansionMaterial)
                        {
                            // The same response.SpendCash value is logged with every entry.
                            CashUsage.Common("warehouse_upgrade_item", item_data.Id, response.SpendCash);
                        }
                        else if (item_data.Type == ItemType.StorageExpansionMaterial)
                        {
                            CashUsage.Common("area_extend_item", item_data.Id, response.SpendCash);
                        }
                        else
                        {
                            CashUsage.Common("item", item_data.Id, response.SpendCash);
                        }
                    }else 
                    {
                        if ( currencyData != null)
                        {
                            if ( currencyData.Type == CurrencyType.GameMoney)
                            {
                                CashUsage.Common("gamemoney", itemId, response.SpendCash);
                            }else if ( currencyData.Type == CurrencyType.MelvatorPoint)
                            {
                                CashUsage.Common("melvatorPoint", itemId, response.SpendCash);
                            }
                        }
                    }
                    SoundManager.Instance.PlaySound("spend_currency.ogg");
                }

                if (tryCallback != null)
                {
                    this.tryCallback(this.tryItemId);
                }
                else if (tryCallbackNoParm != null)
                {
                    this.tryCallbackNoParm();
                }
                else
                {
                    FarmUI.Instance.userState.Refresh();
                }

                UIManager.Instance.Close(this);
                return true;
            },
            response =>
            {
                if (failCallback != null)
                {
                    this.failCallback(this.tryItemId);
                }

                if (loader.Response.Result == ResultType.NotEnoughCash)
                {
                    UIManager.Instance.CloseAll();
                    CashShopUI.OpenCashShop(null, "resource_buy");
                    return true;
                }
                return false;
            });
            // Cleared after either outcome so another purchase can be started.
            IsSendBuyCash = false;
        }

        // 作物のボタンを押すと　生産画面に飛ぶ
        public void ProduceNotEnoughItem(UISprite item)
        {
            // The tapped entry's sprite name is passed to MoveToFacility to choose the facility
            // screen.
            var spriteName = item.spriteName;

            // 設備画面への移動
            CommonHelper.MoveToFacility(spriteName, true);
        }
    }
}

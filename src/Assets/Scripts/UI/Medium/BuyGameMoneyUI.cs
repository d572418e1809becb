using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Melvator.Action;
using Melvator.Data;
using Melvator.Farm;
using Melvator.GameAction.User;
using Melvator.Response;
using Melvator.Sound;
using Melvator.Types;
using Melvator.UI.Large;
using Melvator.Util;

namespace Melvator.UI.Medium
{
    /// <summary>
    /// Popup offered when only game money is missing: shows the missing game money and its cash price. Confirming
    /// buys it with BuyResourceAction and runs the success callback, or, after SetNoAction, only runs the callback
    /// (the caller's own action then pays the missing game money with cash).
    /// </summary>
    public class BuyGameMoneyUI : UIBase
    {
        public delegate void DelegateCallbackStrParam(string param);

        public delegate void DelegateCallbackIntParam(int param);

        public UILabel LabelText;
        public UILabel LabelGameMoney;
        public UILabel LabelCash;

        private Dictionary<string, int> materials;
        private string logInfo = string.Empty;
        private int cashPrice;
        private bool isNoAction;
        private bool isSending;
        private bool isClosed;

        private DelegateCallbackStrParam strCallback;
        private string strParam;
        private DelegateCallbackIntParam intCallback;
        private int intParam;

        /// <summary>
        /// Callback run with the given parameter once the game money is bought.
        /// </summary>
        public void SetSuccessCallback(DelegateCallbackStrParam callback, string param)
        {
            this.strCallback = callback;
            this.strParam = param;
            this.intCallback = null;
        }

        /// <summary>
        /// Callback run with the given parameter once the game money is bought.
        /// </summary>
        public void SetSuccessCallback(DelegateCallbackIntParam callback, int param)
        {
            this.intCallback = callback;
            this.intParam = param;
            this.strCallback = null;
        }

        /// <summary>
        /// No purchase is sent from this popup: confirming only runs the success callback.
        /// </summary>
        public void SetNoAction()
        {
            this.isNoAction = true;
        }

        public void Show(Dictionary<string, int> materials, string logInfo)
        {
            this.materials = materials;
            this.logInfo = logInfo;

            int gameMoney = 0;
            cashPrice = 0;
            if (materials != null)
            {
                foreach (var pair in materials)
                {
                    CurrencyData currencyData;
                    if (ConstData.Instance.Currency.TryGetValue(pair.Key, out currencyData) && currencyData.Type == CurrencyType.GameMoney)
                    {
                        gameMoney += pair.Value;
                        cashPrice += Calculator.GameMoneyToCashValue(pair.Value);
                    }
                }
            }

            LabelText.text = L.Get("NotEnoughResource");
            LabelGameMoney.text = string.Format("x{0}", gameMoney);
            LabelCash.text = cashPrice.ToString();
        }

        public void OnBuy()
        {
            if (isSending || isClosed)
            {
                return;
            }

            if (!CashHelper.GetHelper().CheckCash(User.Instance, cashPrice))
            {
                OnClose();
                CashShopUI.OpenCashShop(null, "buy_gamemoney");
                return;
            }

            if (isNoAction)
            {
                isClosed = true;
                UIManager.Instance.Close(this);
                RunSuccessCallback();
                return;
            }

            isSending = true;
            StartCoroutine(BuyCoroutine());
        }

        private IEnumerator BuyCoroutine()
        {
            var loader = new ActionHelper<ResponseBase>(new BuyResourceAction(User.Instance.Context, this.materials, this.logInfo) { GameObject = gameObject });
            yield return loader.StartCoroutine(response =>
            {
                SoundManager.Instance.PlaySound("spend_currency.ogg");

                isClosed = true;
                UIManager.Instance.Close(this);
                RunSuccessCallback();
                return true;
            },
            response =>
            {
                if (loader.Response != null && loader.Response.Result == ResultType.NotEnoughCash)
                {
                    isClosed = true;
                    UIManager.Instance.CloseAll();
                    CashShopUI.OpenCashShop(null, "buy_gamemoney");
                    return true;
                }
                return false;
            });
            isSending = false;
        }

        private void RunSuccessCallback()
        {
            if (strCallback != null)
            {
                strCallback(strParam);
            }
            else if (intCallback != null)
            {
                intCallback(intParam);
            }
        }

        public override void OnBackBtn()
        {
            OnClose();
        }

        public void OnClose()
        {
            if (isClosed)
            {
                return;
            }
            isClosed = true;

            UIManager.Instance.Close(this);
        }
    }
}

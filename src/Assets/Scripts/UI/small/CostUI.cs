using UnityEngine;
using Melvator.Data;
using Melvator.Farm;
using Melvator.Types;
using Melvator.UI.Large;
using Melvator.Util;

namespace Melvator.UI.small
{
    /// <summary>
    /// Generic "spend currency" confirmation: a title, an optional warning line, a description, an optional time,
    /// the price with its currency icon and a labelled confirm button that runs the Callback the caller set.
    /// </summary>
    public class CostUI : UIBase
    {
        public UILabel labelTitle;
        public UILabel labelWarning;
        public UILabel labelDesc;
        public UILabel labelTime;
        public UILabel labelCost;
        public UISprite iconCurrency;
        public UILabel labelBtnOk;

        private CurrencyType currencyType;
        private int cost;
        private bool isClosed = false;

        /// <summary>
        /// Run when the player confirms.
        /// </summary>
        public EventDelegate Callback
        {
            get;
            set;
        }

        public void Show(string title, string warning, string desc, string btnText, int time, CurrencyType currencyType, int cost)
        {
            this.currencyType = currencyType;
            this.cost = cost;

            labelTitle.text = title;

            labelWarning.gameObject.SetActive(!string.IsNullOrEmpty(warning));
            labelWarning.text = warning;

            labelDesc.text = desc;

            labelTime.gameObject.SetActive(time > 0);
            if (time > 0)
            {
                labelTime.text = Timer.ToString(time);
            }

            UIHelper.SetCurrencyIcon(iconCurrency, currencyType, 1f);
            labelCost.text = cost.ToString();

            labelBtnOk.text = btnText;
        }

        public void OnOk()
        {
            if (isClosed)
            {
                return;
            }

            if (currencyType == CurrencyType.Cash && !CashHelper.GetHelper().CheckCash(User.Instance, cost))
            {
                OnClose();
                CashShopUI.OpenCashShop(null, "cost_confirm");
                return;
            }

            isClosed = true;
            UIManager.Instance.Close(this);

            if (Callback != null)
            {
                Callback.Execute();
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

using System.Collections;
using UnityEngine;
using Melvator.Farm;
using Melvator.Sound;
using Melvator.UI.Large;
using Melvator.Util;

namespace Melvator.UI.Medium
{
    /// <summary>
    /// Confirmation popup for calling the airship back at once ("dash"): shows the time left until it returns and
    /// its cash price, refreshed every second; confirming runs the callback the caller passed to Show.
    /// </summary>
    public class AdvDashUI : UIBase
    {
        public UILabel LabelRemainTime;
        public UILabel LabelCashPrice;
        public UILabel LabelInstantComplete;

        private EventDelegate callback;
        private int cashPrice;
        private bool isClosed = false;

        public void Show(EventDelegate callback)
        {
            this.callback = callback;

            Refresh();
            StartCoroutine(RefreshCoroutine());
        }

        private IEnumerator RefreshCoroutine()
        {
            while (!isClosed)
            {
                yield return new WaitForSeconds(1f);
                Refresh();
            }
        }

        private void Refresh()
        {
            long remainTime = StaticObjects.Instance.AdvRemainTime;
            if (remainTime < 0)
            {
                remainTime = 0;
            }

            LabelRemainTime.text = Timer.ToString(remainTime);

            cashPrice = Calculator.TimeToCashValue((int)remainTime);
            LabelCashPrice.gameObject.SetActive(cashPrice > 0);
            LabelInstantComplete.gameObject.SetActive(cashPrice <= 0);
            if (cashPrice > 0)
            {
                LabelCashPrice.text = cashPrice.ToString();
            }
        }

        public void OnDash()
        {
            if (isClosed)
            {
                return;
            }

            Refresh();
            if (!User.Instance.CheckCurrency("10200000", cashPrice))
            {
                OnClose();
                CashShopUI.OpenCashShop(null, "adv_dash");
                return;
            }

            isClosed = true;
            SoundManager.Instance.PlaySound("spend_currency.ogg", SoundType.E_EFFECT_TYPE);
            UIManager.Instance.Close(this);

            if (callback != null)
            {
                callback.Execute();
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

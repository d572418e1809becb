/*
 * Confirms a gacha purchase paid in cash or tickets, showing the price only on the matching
 * button; OnGachaBuy runs the stored callback, if set, and then closes.
 */
using UnityEngine;
using Melvator.Types;

namespace Melvator.UI.small
{
    public class GachaCheckBuyUI : UIBase
    {
        public UIButton BuyWithCash;
        public UIButton BuyWithTicket;
        
        public UILabel CashLabel;
        public UILabel TicketLabel;

        EventDelegate callback;
        
        public void OnClose()
        {
            UIManager.Instance.Close(this);
        }

        public void Show(GachaBuyType type, int price, EventDelegate callback)
        {
            this.callback = callback;

            // Any type other than Cash is shown as a ticket purchase.
            if (type == GachaBuyType.Cash)
            {
                CashLabel.text = price.ToString();

                BuyWithCash.gameObject.SetActive(true);
                BuyWithTicket.gameObject.SetActive(false);
            }
            else
            {
                TicketLabel.text = price.ToString();

                BuyWithCash.gameObject.SetActive(false);
                BuyWithTicket.gameObject.SetActive(true);
            }
        }

        public void OnGachaBuy()
        {
            if (callback != null) callback.Execute();
            OnClose();
        }
    }
}

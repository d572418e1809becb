/*
 * Cash purchase confirmation. Show sets the message, price and callback, and OnBuy runs the
 * callback, plays the spend sound and closes. OnClose alone runs nothing.
 */
using UnityEngine;
using Melvator.Sound;
using Melvator.Farm;

namespace Melvator.UI.small
{
    public class MelvatorCheckCashUI : UIBase
    {
        public UILabel LabelText;
        public UILabel LabelCash;

        private EventDelegate callback;

        public void OnClose()
        {
            UIManager.Instance.Close(this);
        }
				
        public void Show(string text, int cashPrice, EventDelegate callback) 
        { 
            this.callback = callback;
            LabelText.text = text;
            LabelCash.text = cashPrice.ToString(); 
        }

        public void OnBuy()
        {
            // A null callback is allowed; the sound and close still happen.
            if (callback != null)
            {
                callback.Execute();
            }

            SoundManager.Instance.PlaySound("spend_currency.ogg", SoundType.E_EFFECT_TYPE);
            this.OnClose();
        }
    }
}

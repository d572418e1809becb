/*
 * Confirms a multi-draw purchase by showing its cash price; Show must be called first to store the
 * callback, which OnGachaBuy runs, if set, before closing.
 */
using UnityEngine;
using Melvator.Types;

namespace Melvator.UI.small
{
    public class GachaCheckBuyManyUI : UIBase
    {
        public UILabel LabelCashCount;

        EventDelegate callback;
        
        public void OnClose()
        {
            UIManager.Instance.Close(this);
        }

        public void Show(int price, EventDelegate callback)
        {
            this.callback = callback;

            LabelCashCount.text = price.ToString();
        }

        public void OnGachaBuy()
        {
            if (callback != null) callback.Execute();
            OnClose();
        }
    }
}

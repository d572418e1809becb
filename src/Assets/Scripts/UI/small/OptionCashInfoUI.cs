/*
 * Popup listing the user's paid, free and total cash, read once in Start. The total is Info.Cash
 * as stored, not a sum of the other two.
 */
using UnityEngine;
using Melvator.Farm;

namespace Melvator.UI.small
{
    public class OptionCashInfoUI : UIBase
    {
        public UILabel LabelCountPaidCash = null;
        public UILabel LabelCountFreeCash = null;
        public UILabel LabelCountTotal = null; 
	
        void Start()
        {
            var info = User.Instance.Info;

            LabelCountPaidCash.text = info.PaidCash.ToString();
            LabelCountFreeCash.text = info.FreeCash.ToString();
            LabelCountTotal.text = info.Cash.ToString();

        }

        public void Close()
        {
            UIManager.Instance.Close(this);
        }
    }
}

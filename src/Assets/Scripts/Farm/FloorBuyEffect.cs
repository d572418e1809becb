using Melvator.Data;
using Melvator.UI;
using Melvator.UnityUtils;
using UnityEngine;

namespace Melvator.Farm
{
    /// <summary>
    /// The price that pops up over a floor bought in edit mode: the amount spent and the icon of its currency, placed
    /// over the floor on the screen.
    /// </summary>
    public class FloorBuyEffect : MonoBehaviour
    {
        public UILabel LabelPrice;
        public UISprite IconCurrency;

        public void Init(Vector3 worldPosition, SalesPrice price)
        {
            if (MainCamera.Instance != null)
            {
                this.transform.position = MainCamera.Instance.WorldToUIPoint(worldPosition);
            }

            if (price == null)
            {
                return;
            }

            if (this.LabelPrice != null)
            {
                this.LabelPrice.text = string.Format("-{0}", price.Price);
            }
            if (this.IconCurrency != null)
            {
                UIHelper.SetCurrencyIcon(this.IconCurrency, price.Currency, 1f);
            }
        }
    }
}

using UnityEngine;
using Melvator.Data;
using Melvator.Farm;
using Melvator.Model;

namespace Melvator.UI.Medium
{
    /// <summary>
    /// Quick-complete popup of an order-board quest: lists the ordered items the player still lacks and the cash
    /// that buys them; confirming runs the Callback the board set (which completes the order with cash).
    /// </summary>
    public class BoardQuestCashUI : UIBase
    {
        public UILabel LabelText;
        public UILabel LabelCash;
        public UIGrid Grid;
        public GameObject ItemPrefab;

        private bool isClosed = false;

        /// <summary>
        /// Run when the player confirms paying with cash.
        /// </summary>
        public EventDelegate Callback
        {
            get;
            set;
        }

        public void Show(BoardQuestModel quest)
        {
            LabelText.text = L.Get("NotEnoughResource");

            int totalCash = 0;
            if (quest != null && quest.Orders != null)
            {
                foreach (BoardQuestOrderModel order in quest.Orders)
                {
                    int own = User.Instance.GetItemCount(order.DataId);
                    if (own >= order.Count)
                    {
                        continue;
                    }

                    ItemData itemData;
                    if (!ConstData.Instance.Item.TryGetValue(order.DataId, out itemData))
                    {
                        continue;
                    }

                    int lack = order.Count - own;
                    totalCash += itemData.InstantCash * lack;

                    GameObject obj = NGUITools.AddChild(Grid.gameObject, ItemPrefab);
                    obj.SetActive(true);

                    UISprite sprite = obj.GetComponentInChildren<UISprite>();
                    if (sprite != null)
                    {
                        UIHelper.SetItemIcon(sprite, order.DataId, 0.8f);
                    }

                    UILabel label = obj.GetComponentInChildren<UILabel>();
                    if (label != null)
                    {
                        label.text = string.Format("x{0}", lack);
                    }
                }
            }

            LabelCash.text = totalCash.ToString();
            Grid.Reposition();
        }

        public void OnOk()
        {
            if (isClosed)
            {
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

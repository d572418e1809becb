using UnityEngine;
using Melvator.Data;
using Melvator.Farm;
using Melvator.Sound;

namespace Melvator.UI.Medium
{
    /// <summary>
    /// Reward screen of a completed airship delivery: shows the exp, game money, Melvator points and special item
    /// earned; closing it plays the earn events so the rewards fly into the player's counters.
    /// </summary>
    public class AdvRewardUI : UIBase
    {
        public UILabel LabelExp;
        public UILabel LabelGameMoney;
        public GameObject ContainerMelvatorPoint;
        public UISprite IconMelvatorPoint;
        public UILabel LabelMelvatorPoint;
        public GameObject ContainerItem;
        public UISprite IconItem;
        public UILabel LabelItemCount;
        public UIGrid Grid;

        private int exp;
        private int earnedLevel;
        private int gameMoney;
        private int melvatorPoint;
        private string melvatorPointId;
        private CountData item;
        private bool isClosed = false;

        public void Init(int exp, int earnedLevel, int gameMoney, int melvatorPoint, CountData item, string melvatorPointId)
        {
            this.exp = exp;
            this.earnedLevel = earnedLevel;
            this.gameMoney = gameMoney;
            this.melvatorPoint = melvatorPoint;
            this.melvatorPointId = melvatorPointId;
            this.item = item;

            LabelExp.text = string.Format("x {0}", exp);
            LabelGameMoney.text = string.Format("x {0}", gameMoney);

            bool hasMelvatorPoint = melvatorPoint > 0 && !string.IsNullOrEmpty(melvatorPointId);
            ContainerMelvatorPoint.SetActive(hasMelvatorPoint);
            if (hasMelvatorPoint)
            {
                UIHelper.SetItemIcon(IconMelvatorPoint, melvatorPointId, 0.8f);
                LabelMelvatorPoint.text = string.Format("x {0}", melvatorPoint);
            }

            bool hasItem = item != null && !string.IsNullOrEmpty(item.DataId) && item.Count > 0;
            ContainerItem.SetActive(hasItem);
            if (hasItem)
            {
                UIHelper.SetItemIcon(IconItem, item.DataId, 0.8f);
                LabelItemCount.text = string.Format("x {0}", item.Count);
            }

            Grid.Reposition();

            SoundManager.Instance.PlaySound("jingle003_ev_complete_lv.ogg", SoundType.E_EFFECT_TYPE);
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

            User user = User.Instance;
            if (exp > 0 || earnedLevel > 0)
            {
                user.EventEarnExp(gameObject, exp, earnedLevel);
            }
            if (gameMoney > 0)
            {
                user.EventEarnCurrency(gameObject, "10100000", gameMoney);
            }
            if (melvatorPoint > 0 && !string.IsNullOrEmpty(melvatorPointId))
            {
                user.EventEarnCurrency(gameObject, melvatorPointId, melvatorPoint);
            }
            if (item != null && !string.IsNullOrEmpty(item.DataId) && item.Count > 0)
            {
                user.EventEarnItem(gameObject, item.DataId, item.Count);
            }

            UIManager.Instance.Close(this);
        }
    }
}

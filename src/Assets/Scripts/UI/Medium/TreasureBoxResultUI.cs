using UnityEngine;
using Melvator.GameEvent;
using Melvator.Sound;
using Melvator.Struct;
using Melvator.Types;

namespace Melvator.UI.Medium
{
    /// <summary>
    /// Result of opening the treasure box: shows the reward of GetTreasureBoxAction's response (icon and count);
    /// closing it hands the reward icon to the caller's callback, which plays the earn events from there.
    /// </summary>
    public class TreasureBoxResultUI : UIBase
    {
        public delegate void CloseCallback(GameObject obj);

        public UISprite IconReward;
        public UILabel LabelCount;

        private CloseCallback callback;
        private bool isClosed = false;

        public void Show(DataInfo reward, CloseCallback callback)
        {
            this.callback = callback;

            if (reward == null)
            {
                OnClose();
                return;
            }

            switch (reward.ObjectType)
            {
                case ObjectType.Facility:
                    UIHelper.SetDecoIcon(IconReward, reward.DataId, 0.8333333f);
                    GameEvent.GameEvent.OnDecoEarn(gameObject, new CommonEventArgs(reward.DataId));
                    break;

                case ObjectType.Item:
                case ObjectType.Currency:
                case ObjectType.Various:
                    UIHelper.SetItemIcon(IconReward, reward.DataId, 1f);
                    break;

                case ObjectType.Cash:
                    UIHelper.SetItemIcon(IconReward, "10200000", 1f);
                    break;

                case ObjectType.Exp:
                    UIHelper.SetItemIcon(IconReward, "clover", 1f);
                    break;
            }

            bool isHide = reward.ObjectType == ObjectType.Facility && 1 >= reward.Count;
            LabelCount.gameObject.SetActive(!isHide);
            if (!isHide)
            {
                LabelCount.text = string.Format("x{0}", reward.Count);
            }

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

            if (callback != null)
            {
                callback(IconReward.gameObject);
            }

            UIManager.Instance.Close(this);
        }
    }
}

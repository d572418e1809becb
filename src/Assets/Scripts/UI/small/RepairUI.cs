using System.Collections.Generic;
using UnityEngine;
using Melvator.Data;
using Melvator.Farm;
using Melvator.Sound;
using Melvator.UI.Slot;
using Melvator.Util;

namespace Melvator.UI.small
{
    /// <summary>
    /// Repair popup of a broken special building (market, mine, laboratory, airship dock...): shows the repair cost
    /// (game money, or the laboratory's jewels) and the repair time; the repair button runs the Callback the caller set.
    /// </summary>
    public class RepairUI : UIBase
    {
        public UILabel LabelText;
        public UILabel LabelTime;
        public UILabel LabelPrice;
        public GameObject ContainerGameMoney;
        public GameObject ContainerJewel;
        public GameObject Materials;
        public GameObject BtnInfo;

        private EventDelegate infoCallback;
        private bool isClosed = false;

        /// <summary>
        /// Run when the player confirms the repair.
        /// </summary>
        public EventDelegate Callback
        {
            get;
            set;
        }

        /// <summary>
        /// Repair paid with game money.
        /// </summary>
        public void Show(int price, int time, string text, bool hasInfo, EventDelegate infoCallback = null)
        {
            Init(time, text, hasInfo, infoCallback);

            ContainerGameMoney.SetActive(true);
            ContainerJewel.SetActive(false);

            bool enough = User.Instance.CheckCurrency("10100000", price);
            LabelPrice.text = enough ? price.ToString() : string.Format("[FD0000FF]{0}[-]", price);
        }

        /// <summary>
        /// Repair paid with materials (the laboratory's jewels).
        /// </summary>
        public void ShowJewel(List<CountData> materials, int time, string text, bool hasInfo, EventDelegate infoCallback = null)
        {
            Init(time, text, hasInfo, infoCallback);

            ContainerGameMoney.SetActive(false);
            ContainerJewel.SetActive(true);

            MaterialSlot[] slots = Materials.GetComponentsInChildren<MaterialSlot>(true);
            for (int i = 0; i < slots.Length; i++)
            {
                MaterialSlot slot = slots[i];
                bool used = materials != null && i < materials.Count;
                slot.gameObject.SetActive(used);
                if (!used)
                {
                    continue;
                }

                CountData need = materials[i];
                slot.Init(need.DataId, User.Instance.GetItemCount(need.DataId), need.Count);
            }
        }

        private void Init(int time, string text, bool hasInfo, EventDelegate infoCallback)
        {
            this.infoCallback = infoCallback;

            LabelText.text = text;
            LabelTime.text = Timer.ToString(time);
            BtnInfo.SetActive(hasInfo && infoCallback != null);
        }

        public void OnRepair()
        {
            if (isClosed)
            {
                return;
            }
            isClosed = true;

            SoundManager.Instance.PlaySound("se042_button_positive.ogg", SoundType.E_EFFECT_TYPE);
            UIManager.Instance.Close(this);

            if (Callback != null)
            {
                Callback.Execute();
            }
        }

        public void OnInfo()
        {
            if (infoCallback != null)
            {
                infoCallback.Execute();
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

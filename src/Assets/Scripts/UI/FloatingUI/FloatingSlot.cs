using System.Collections.Generic;
using UnityEngine;
using Melvator.Data;
using Melvator.Farm;
using Melvator.Model;
using Melvator.Util;

namespace Melvator.UI.FloatingUI
{
    /// <summary>
    /// The production slots of a factory under it: the items made (done first, then the one in progress, then
    /// those waiting), the item being dragged from the menu in the next free slot, the empty slots, the progress
    /// of the current item with its time left, and the button that finishes it at once for cash.
    /// </summary>
    public class FloatingSlot : FloatingUIBase
    {
        public UISprite[] slots;
        public UIProgressBar progressbar;
        public UILabel labelTime;
        public UIButton btnComplete;

        private const float IconScale = 0.8f;

        private EventDelegate onInstantComplete;
        private string objectId;
        private int time;

        /// <summary>
        /// What the complete button does; null: it is hidden.
        /// </summary>
        public EventDelegate OnInstantComplete
        {
            get
            {
                return this.onInstantComplete;
            }
            set
            {
                this.onInstantComplete = value;
                UpdateButton();
            }
        }

        /// <summary>
        /// The seconds left of the item in progress, shown on the time label.
        /// </summary>
        public int Time
        {
            get
            {
                return this.time;
            }
            set
            {
                this.time = Mathf.Max(value, 0);
                if (this.labelTime != null)
                {
                    this.labelTime.text = this.time > 0 ? Timer.ToString(this.time) : string.Empty;
                }
                UpdateButton();
            }
        }

        protected override void Awake()
        {
            base.Awake();

            // A prefab without its slot icons gets one for every slot a factory can have.
            if (this.slots == null || this.slots.Length == 0)
            {
                this.slots = new UISprite[Define.FactoryMaxSlotCount];
                for (int i = 0; i < this.slots.Length; ++i)
                {
                    this.slots[i] = NGUITools.AddChild<UISprite>(gameObject);
                    this.slots[i].name = string.Format("Slot{0}", i);
                }
            }

            if (this.btnComplete != null)
            {
                EventDelegate.Set(this.btnComplete.onClick, OnClickButton);
            }
        }

        /// <summary>
        /// Shows the slots of the factory; the complete button waits for OnInstantComplete.
        /// </summary>
        public void Show(GameObject obj, string objectId)
        {
            base.Show(obj);

            this.objectId = objectId;
            OnInstantComplete = null;
            Refresh(null);
        }

        /// <summary>
        /// Draws the slots again from the factory's state, with the dragged item (or none) in the next free slot.
        /// </summary>
        public void Refresh(string previewId)
        {
            FacilityModel model;
            User user = User.Instance;
            if (string.IsNullOrEmpty(this.objectId) || user.Facility == null || !user.Facility.TryGetValue(this.objectId, out model))
            {
                return;
            }

            List<string> producing = model.Producing ?? new List<string>();
            int slotCount = Mathf.Min(model.SlotCount + model.DisposableSlotCount, this.slots.Length);
            int completed = model.GetCompletedCount(user);

            for (int i = 0; i < this.slots.Length; ++i)
            {
                UISprite slot = this.slots[i];
                if (slot == null)
                {
                    continue;
                }

                slot.gameObject.SetActive(i < slotCount);
                if (i >= slotCount)
                {
                    continue;
                }

                string itemId = null;
                if (i < producing.Count)
                {
                    itemId = producing[i];
                }
                else if (i == producing.Count && !string.IsNullOrEmpty(previewId))
                {
                    itemId = previewId;
                }

                slot.enabled = itemId != null;
                if (itemId != null)
                {
                    UIHelper.SetItemIcon(slot, itemId, IconScale);
                    // Done items are bright, the rest (in progress, waiting, dragged) dimmed.
                    slot.alpha = i < completed ? 1f : 0.5f;
                }
            }

            if (this.progressbar != null)
            {
                this.progressbar.gameObject.SetActive(completed < producing.Count);
            }
            UpdateButton();
        }

        private void UpdateButton()
        {
            if (this.btnComplete != null)
            {
                this.btnComplete.gameObject.SetActive(this.onInstantComplete != null && this.time > 0);
            }
        }

        private void OnClickButton()
        {
            if (this.onInstantComplete != null)
            {
                this.onInstantComplete.Execute();
            }
        }
    }
}

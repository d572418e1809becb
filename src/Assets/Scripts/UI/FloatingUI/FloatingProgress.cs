using UnityEngine;
using Melvator.Util;

namespace Melvator.UI.FloatingUI
{
    /// <summary>
    /// The progress bar over a farm object that is working (growing, producing, building, repairing): its title,
    /// the part done, the time left and the button that finishes it at once for cash. The object sets
    /// OnInstantComplete when finishing is possible (the button shows only then) and calls OnClickComplete once it
    /// went through.
    /// </summary>
    public class FloatingProgress : FloatingUIBase
    {
        public UILabel labelTitle;
        public UIProgressBar progressbar;
        public UILabel labelTime;
        public UIButton btnComplete;

        private EventDelegate onInstantComplete;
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
                if (this.btnComplete != null)
                {
                    this.btnComplete.gameObject.SetActive(value != null);
                }
            }
        }

        /// <summary>
        /// The part done, 0 to 1.
        /// </summary>
        public float Value
        {
            get
            {
                return this.progressbar != null ? this.progressbar.value : 0f;
            }
            set
            {
                if (this.progressbar != null)
                {
                    this.progressbar.value = Mathf.Clamp01(value);
                }
            }
        }

        /// <summary>
        /// The seconds left, shown on the time label.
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
                    this.labelTime.text = Timer.ToString(this.time);
                }
            }
        }

        protected override void Awake()
        {
            base.Awake();
            if (this.btnComplete != null)
            {
                EventDelegate.Set(this.btnComplete.onClick, OnClickButton);
            }
        }

        /// <summary>
        /// Shows the progress of the object under the title; the complete button waits for OnInstantComplete.
        /// </summary>
        public void Show(GameObject obj, string title)
        {
            base.Show(obj);

            if (this.labelTitle != null)
            {
                this.labelTitle.text = title;
            }
            OnInstantComplete = null;
        }

        /// <summary>
        /// The work was finished at once: the bar is full, no time is left and the button goes.
        /// </summary>
        public void OnClickComplete()
        {
            OnInstantComplete = null;
            Value = 1f;
            Time = 0;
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

using System.Collections;
using UnityEngine;
using Melvator.Farm;
using Melvator.Util;

namespace Melvator.UI.Medium
{
    /// <summary>
    /// Count picker for submitting an item to an event quest (newbie, weekly, monthly): the player sets how many of
    /// the item to hand in, between 0 and MaxCount, and OK passes the item and the count to the caller's callback.
    /// </summary>
    public class EventQuestSubmitSelectUI : UIBase
    {
        public delegate void SubmitSelectDelegate(string itemId, int count);

        public UILabel LabelTitle;
        public UISprite ItemIcon;
        public UILabel LabelCount;
        public UILabel LabelOwnCount;
        public UIButton BtnMinus;
        public UIButton BtnPlus;

        private const string CoroutineMinus = "Minus";
        private const string CoroutinePlus = "Plus";

        private SubmitSelectDelegate callback;
        private string itemId;
        private int currentCount;
        private int maxCount;
        private bool isClosed = false;

        /// <summary>
        /// Highest count the player may pick (what is still needed, bounded by what is owned).
        /// </summary>
        public int MaxCount
        {
            get { return this.maxCount; }
            set
            {
                this.maxCount = Mathf.Max(0, value);
                this.CurrentCount = this.currentCount;
            }
        }

        /// <summary>
        /// The picked count.
        /// </summary>
        public int CurrentCount
        {
            get { return this.currentCount; }
            set
            {
                this.currentCount = Mathf.Clamp(value, 0, this.maxCount);
                this.LabelCount.text = this.currentCount.ToString();
                this.SetBtnState();
            }
        }

        public void Show(SubmitSelectDelegate callback, string itemId, int currentCount)
        {
            this.callback = callback;
            this.itemId = itemId;

            int own = User.Instance.GetItemCount(itemId);
            this.LabelTitle.text = L.Item(itemId);
            this.LabelOwnCount.text = own.ToString();
            UIHelper.SetItemIcon(this.ItemIcon, itemId, 0.8f);

            this.maxCount = own;
            this.CurrentCount = currentCount;
        }

        public void OnOK()
        {
            if (isClosed)
            {
                return;
            }

            string message;
            if (this.currentCount > 0 && !User.Instance.CheckWillRemain(this.itemId, this.currentCount, true, out message))
            {
                CommonHelper.ShowLastUse(message, new EventDelegate(UseOk));
                return;
            }

            this.UseOk();
        }

        private void UseOk()
        {
            if (isClosed)
            {
                return;
            }
            isClosed = true;

            UIManager.Instance.Close(this);

            if (this.callback != null)
            {
                SubmitSelectDelegate call = this.callback;
                this.callback = null;
                call(this.itemId, this.currentCount);
            }
        }

        public override void OnBackBtn()
        {
            Close();
        }

        public void Close()
        {
            if (isClosed)
            {
                return;
            }
            isClosed = true;

            UIManager.Instance.Close(this);
        }

        private void SetBtnState()
        {
            this.BtnMinus.isEnabled = this.currentCount > 0;
            this.BtnPlus.isEnabled = this.currentCount < this.maxCount;
        }

        public void OnPressMinus()
        {
            if (this.currentCount <= 0)
            {
                return;
            }
            this.StartCoroutine(CoroutineMinus);
        }

        public void OnReleaseMinus()
        {
            this.StopCoroutine(CoroutineMinus);
        }

        public void OnPressPlus()
        {
            if (this.currentCount >= this.maxCount)
            {
                return;
            }
            this.StartCoroutine(CoroutinePlus);
        }

        public void OnReleasePlus()
        {
            this.StopCoroutine(CoroutinePlus);
        }

        // Held button: one step, then steps of one every 0.1 s, then steps of five.
        private IEnumerator Minus()
        {
            CurrentCount--;
            yield return new WaitForSeconds(0.2f);

            int count = 0;
            while (CurrentCount > 0)
            {
                if (count > 6 && CurrentCount % 5 == 0)
                {
                    break;
                }

                CurrentCount--;
                count++;
                yield return new WaitForSeconds(0.1f);
            }

            while (CurrentCount > 0)
            {
                CurrentCount -= 5;
                yield return new WaitForSeconds(0.1f);
            }
        }

        private IEnumerator Plus()
        {
            CurrentCount++;
            yield return new WaitForSeconds(0.2f);

            int count = 0;
            while (CurrentCount < MaxCount)
            {
                if (count > 6 && CurrentCount % 5 == 0)
                {
                    break;
                }

                CurrentCount++;
                count++;
                yield return new WaitForSeconds(0.1f);
            }

            while (CurrentCount < MaxCount)
            {
                CurrentCount += 5;
                yield return new WaitForSeconds(0.1f);
            }
        }
    }
}

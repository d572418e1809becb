/*
 * Lets the player pick how many of one item to submit, from 0 up to the number held, and returns
 * the choice through a callback. Show stores the callback and item id, takes the maximum from
 * User.Instance and fills the labels. The plus and minus buttons run named coroutines that repeat
 * while held and stop on release. Every change made through CurrentCount is clamped, updates the
 * label and button states, and fires OnChange. OnOK may first route through a last-use
 * confirmation before UseOk delivers the count once and closes.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

using Melvator.Data;
using Melvator.Farm;
using Melvator.Helper;
using Melvator.Struct;
using Melvator.Util;

namespace Melvator.UI.Large
{
// 収穫イベント 素材提出 選択 UI.
    public class HarvestSubmitSelectUI : UIBase
    {
        public UILabel LabelTitle;
        public UISprite ItemIcon;
        public UILabel LabelCount;
        public UIButton BtnMinus;
        public UIButton BtnPlus;

        /// <summary>
        /// Set by Show and cleared after its first call in UseOk, so the count is delivered at most
        /// once.
        /// </summary>
        protected HarvestSubmitSelectDelegate callback;

        protected string itemId;

        protected int currentCount;

        /// <summary>
        /// 最大値.( 所持数 )
        /// </summary>
        /// <value>The max count.</value>
        public int MaxCount { get; set; }

        /// <summary>
        /// 現在数.( 選択数 )
        /// </summary>
        /// <value>The current count.</value>
        public int CurrentCount
        {
            get { return this.currentCount; }
            set
            {
                var minCount = 0;
                var maxCount = this.MaxCount;
                // Clamp keeps the value within 0..MaxCount; with MaxCount 12, setting 15 stores 12
                // and setting -2 stores 0.
                this.currentCount = Mathf.Clamp(value, minCount, maxCount);
                this.LabelCount.text = this.currentCount.ToString();

                this.SetBtnState(minCount, maxCount);

                // 値の変更通知
                if (this.OnChange != null)
                {
                    // OnChange fires on every set, including sets the clamp leaves unchanged.
                    this.OnChange(this.itemId, this.currentCount);
                }
            }
        }

        /// <summary>
        /// 値が変更された場合に呼び出されるデリゲート.
        /// </summary>
        /// <value>The on change.</value>
        public HarvestSubmitSelectDelegate OnChange { get; set; }

        public void Show(HarvestSubmitSelectDelegate callback, string itemId, int currentCount)
        {
            this.callback = callback;

            this.itemId = itemId;
            // Writes the field rather than the property, so opening the dialog neither clamps the
            // starting count nor fires OnChange.
            this.currentCount = currentCount;

            // The maximum is the number of this item the user holds.
            this.MaxCount = User.Instance.GetItemCount(itemId);

            this.LabelTitle.text = L.Item(itemId);
            UIHelper.SetItemIcon(this.ItemIcon, itemId);
            this.LabelCount.text = currentCount.ToString();

            this.SetBtnState(0, MaxCount);
        }

        public void OnOK()
        {
            string message;
            // When CheckWillRemain returns false, its message is shown through ShowLastUse with
            // UseOk as the delegate, and the count is not delivered here.
            if (!User.Instance.CheckWillRemain(this.itemId, this.currentCount, true, out message))
            {
                CommonHelper.ShowLastUse(message, new EventDelegate(UseOk));
                return;
            }

            this.UseOk();
        }

        private void UseOk()
        {
            if (this.callback != null)
            {
                this.callback(this.itemId, this.currentCount);
                this.callback = null;
            }

            this.Close();
        }

        public void Close()
        {
            UIManager.Instance.Close(this);
        }

        protected void SetBtnState(int min, int max)
        {
            // Reads the property, so the button states reflect the value after clamping.
            this.BtnMinus.isEnabled = CurrentCount > min;
            this.BtnPlus.isEnabled = CurrentCount < max;
        }

        public void OnPressMinus()
        {
            if (CurrentCount <= 0) return;
            // Started by name so that OnReleaseMinus can stop it with StopCoroutine using the same
            // string.
            this.StartCoroutine (CoroutineMinus);
        }

        /// <summary>
        /// One step on press, a 0.2 s pause, then single steps every 0.1 s; after more than six
        /// repeats it stops at the next multiple of 5 and continues in steps of 5. Starting from
        /// 30, this gives 29, then 28 down to 20, then 15, 10, 5 and 0; a step past 0 is clamped to
        /// 0.
        /// </summary>
        private IEnumerator Minus()
        {
            CurrentCount--;
            yield return new WaitForSeconds(0.2f);

            var count = 0;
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

        public void OnReleaseMinus()
        {
            this.StopCoroutine (CoroutineMinus);
        }

        public void OnPressPlus()
        {
            if (CurrentCount >= MaxCount)return;
            this.StartCoroutine (CoroutinePlus);
        }

        /// <summary>
        /// Mirrors Minus: starting from 0 with MaxCount 40, it goes 1, 2 and on to 10, then 15, 20
        /// and up to 40; a step of 5 that overshoots is clamped to MaxCount.
        /// </summary>
        private IEnumerator Plus()
        {
            CurrentCount++;
            yield return new WaitForSeconds(0.2f);

            var count = 0;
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

        public void OnReleasePlus()
        {
            this.StopCoroutine (CoroutinePlus);
        }

        /// <summary>
        /// These strings must match the method names Minus and Plus, because the coroutines are
        /// started and stopped by name.
        /// </summary>
        private const string CoroutineMinus = "Minus";
        private const string CoroutinePlus = "Plus";
    }
}

/*
 * Lets the player drag one pending ranking-result sticker onto a blank slot of the sticker book.
 * SetData stores the result to place. While the sticker is dragged it follows the pointer, a
 * raycast finds the StickerSlot under it, and a red tint plays when that slot is already filled.
 * Releasing over a blank slot fills that slot, clears the held result, updates the book and plays
 * the particle. Every release reverses the scale and tint and puts the sticker back at local
 * position (0, 15, 0).
 */
using UnityEngine;
using Melvator.UI.Large;
using Melvator.Types;
using Melvator.Struct;
using Melvator.Message;

namespace Melvator.UI.Slot {

    public class StickerDrag : MonoBehaviour {

        public StickerBookUI Book;
        public TweenScale PressScale;
        public TweenColor RedColor;
        public GameObject Particle;

        /// <summary>
        /// The slot last found under the pointer by OnDrag; OnPress reads it on release.
        /// </summary>
        private StickerSlot currentSlot;
        private SeveralRankResultInfo info;

        public void SetData(SeveralRankResultInfo info) {
            this.info = info;
        }

        private void OnPress(bool state) {
            // The book's blank slots are shown while the sticker is pressed and hidden on release.
            this.Book.ShowBlankSlots(state);

            if (state) {
                this.PressScale.PlayForward();
            } else {
                // Placement needs both a slot under the pointer and that slot being blank. The
                // result is handed over with playTween true, and then cleared here.
                if (null != this.currentSlot && this.currentSlot.IsBlank) {
                    this.currentSlot.SetData(this.info, true);
                    this.info = null;
                    this.Book.ShowNewSticker();
                    this.Book.AddCount();

                    // The particle is moved to the drop point before its tweens restart from the
                    // beginning.
                    this.Particle.transform.localPosition = this.transform.localPosition;
                    this.Particle.SetActive(true);
                    var tweens = this.Particle.GetComponents<UITweener>();
                    for (int i = 0; i < tweens.Length; ++i) {
                        tweens[i].ResetToBeginning();
                        tweens[i].PlayForward();
                    }
                }

                this.PressScale.PlayReverse();
                this.RedColor.PlayReverse();

                this.transform.localPosition = new Vector3(0, 15, 0);
            }
        }

        private void OnDrag(Vector2 delta) {
            // The sticker's world position is taken from the mouse position through the current UI
            // camera, not from the drag delta.
            this.transform.position = UICamera.currentCamera.ScreenToWorldPoint(Input.mousePosition);

            // A red tint plays only over a filled slot; no slot or a blank slot reverses it.
            this.currentSlot = GetHoverSlot();
            if (this.currentSlot == null) {
                this.RedColor.PlayReverse();
                return;
            }

            if (!this.currentSlot.IsBlank) {
                this.RedColor.PlayForward();
            } else {
                this.RedColor.PlayReverse();
            }
        }

        private StickerSlot GetHoverSlot() {
            StickerSlot slot = null;
            RaycastHit[] hits;

            // RaycastAll returns hits in no guaranteed order. Every hit is checked, and the last
            // one that has a StickerSlot on itself or a parent is the one kept.
            hits = Physics.RaycastAll(UICamera.currentCamera.ScreenPointToRay(Input.mousePosition));
            foreach (var hit in hits) {
                if (hit.collider == null) {
                    continue;
                }

                var tmp = hit.collider.gameObject.GetComponentInParent<StickerSlot>();
                if (null != tmp) {
                    slot = tmp;
                }
            }

            return slot;
        }
    }
}

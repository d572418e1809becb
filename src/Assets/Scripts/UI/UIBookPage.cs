/*
 * Lets a cloned book page be turned by dragging. OnPress starts or ends a gesture, and OnDrag adds
 * up the movement and squashes the page horizontally against its collider width. Once the scale
 * drops below 0.4, the page asks the parent UIBook to go back (left page) or forward (right page),
 * or springs back if it is the first or last page. AutoDrag makes the same turn with a tween. The
 * parent's PageLock blocks all of this, and the parent and width are only set in Start.
 */
using UnityEngine;
using Holoville.HOTween;
using Melvator.Sound;

namespace Melvator.UI
{
    [RequireComponent(typeof(UIPanel))]
    public class UIBookPage : MonoBehaviour
    {
        private UIBook parent;

        public int Index { get; set; }
        public bool IsLeft { get; set; }
        public bool IsLast { get; set; }

        private float width;
        private bool pressed;
        private Vector2 dragDelta = Vector2.zero;

        public void OnPress(bool state)
        {
            if (parent.PageLock)
            {
                return;
            }

            // On release the page tweens back to full width, which undoes a drag that stopped
            // short of the threshold.
            if (state == false)
            {
                HOTween.To(transform, 0.1f, "localScale", new Vector3(1, 1, 1));
            }

            // The accumulated movement restarts with every press and every release.
            dragDelta = Vector2.zero;
            pressed = state;
        }

        public void OnDrag(Vector2 delta)
        {
            if (parent.PageLock)
            {
                return;
            }

            if (pressed == false)
            {
                return;
            }

            dragDelta += delta;

            var sizeX = transform.localScale;
            // A left page shrinks as it is dragged right, and a right page shrinks as it is
            // dragged left. For example, with width 400 a right page dragged by -260 gets
            // (400-260)/400 = 0.35, which turns the page.
            if ( IsLeft )
            {
                sizeX.x = ( width - dragDelta.x ) / width;
            }
            else
            {
                sizeX.x = ( width + dragDelta.x ) / width;
            }
            // Dragging past the full width can flip the scale negative, but never below -1.
            sizeX.x = Mathf.Clamp(sizeX.x, -1.0f, 1.0f);
            gameObject.transform.localScale = sizeX;
            
			if( gameObject.transform.localScale.x < 0.4f)
            {
				// The first and last pages spring back, and pressed is cleared so the rest of the
				// gesture is ignored.
				if(!IsLast)
                {
					if(IsLeft)
                    {
						parent.PrevPage();
					}
                    else
                    {
						parent.NextPage();
					}
				}
                else
                {
					HOTween.To(transform, 0.1f, "localScale", new Vector3(1, 1, 1));
                    pressed = false;
				}
                // The sound plays whenever the threshold is crossed, even on a spring-back, and
                // the parent's type string chooses which sound; other types play nothing.
                if (parent.type.Equals("Pamphlet"))
                {
                    SoundManager.Instance.PlaySound("se086_newspaper_turnover.ogg");
                }
                else if (parent.type.Equals("Post"))
                {
                    SoundManager.Instance.PlaySound("se092_giftcatalog_turnover.ogg");
                }
			}
        }

        public void AutoDrag()
        {
            if (parent.PageLock)
            {
                return;
            }

            // Both sides tween to the same 0.4 squash that a drag turns at, and then make the turn
            // in the callback.
            if (IsLeft)
            {
                HOTween.To(transform, 0.1f, new TweenParms().Prop("localScale", new Vector3(0.4f, 1, 1)).OnComplete(AutoDragCallback));
            }
            else
            {
                HOTween.To(transform, 0.1f, new TweenParms().Prop("localScale", new Vector3(0.4f, 1, 1)).OnComplete(AutoDragCallback));
            }
        }

        private void AutoDragCallback()
        {
            if (!IsLast)
            {
                if (IsLeft)
                {
                    parent.PrevPage();
                }
                else
                {
                    parent.NextPage();
                }
            }
            else
            {
                HOTween.To(transform, 0.1f, "localScale", new Vector3(1, 1, 1));
                pressed = false;
            }
        }

        private void Start ()
        {
            parent = transform.GetComponentInParent<UIBook>();
            // The collider's width is the drag distance that would close the page completely.
            width = GetComponent<BoxCollider>().size.x;
        }
    }
}

/*
 * Shows a balloon that follows a hovered scene object. SetTarget fills the text, fades the balloon
 * in through the tween and starts a per-frame coroutine that places it above or beside the target.
 * A null target fades it out, and the coroutine ends on its next frame because it loops only while
 * a target is set. The offset and horizontal-fix setters take effect through that coroutine, which
 * reads them every frame.
 */
using System.Collections;

using UnityEngine;

using Melvator.Data;

namespace Melvator.UI
{
	//! 장식, 구조물에 마우스를 올려두었을 때에 보여지는 풍선
	public class FarmShopBalloon : MonoBehaviour
	{
		public UISprite sprite = null ; //!< 풍선 UISprite 정보
		public UILabel  label = null ; //!< 풍선 UILabel 정보
        public UILabel labelDesc = null; //!< 풍선 UILabel 정보
		
		public UISprite Icon = null; //!< 풍선 아이콘
		public TweenAlpha tween = null; //!< 풍선 애니메이션
		                
		GameObject target = null ;
        bool isFixedHorizontally;

        float offsetY;
        float offsetX;

		public void SetTarget(GameObject go, string text = null, string desc = "", bool isVertical = true)
		{
			this.gameObject.SetActive(true);

			target = go ;
            // The offsets and the fixed flag are reset on each SetTarget, so SetOffsetY,
            // SetOffsetX and SetFixedHorizontally must be called after it.
            isFixedHorizontally = false;

            offsetY = 0f;
            offsetX = 0F;

			if( go == null)
            {
                tween.PlayReverse();
            }
			else
			{
				UIHelper.ChangeFont(label.gameObject);
                tween.PlayForward();

				label.text = text ;

                // An empty desc leaves the description label and the icon as they were for the
                // previous target.
                if(labelDesc != null && string.IsNullOrEmpty(desc) == false)
                {
                    labelDesc.text = desc;
                }

                if (Icon != null && string.IsNullOrEmpty(desc) == false)
				{
                    Icon.spriteName = string.Empty;
					UITexture texture = Icon.GetComponentInChildren<UITexture>();
					if(texture != null)
					{
						texture.mainTexture = null;
					}

                    UIHelper.SetDecoIcon(Icon, desc);
				}

                StartCoroutine(UpdatePosition(isVertical));
			}
		}

		public void SetFixedHorizontally(bool val)
		{
			isFixedHorizontally = val;
		}

        public void SetOffsetY(float offsetY)
        {
            this.offsetY = offsetY;
        }

        public void SetOffsetX(float offsetX)
        {
            this.offsetX = offsetX;
        }

        void Start()
        {
            // The balloon sprite starts fully transparent, so it appears only through the tween.
            sprite.alpha = 0.0F;
        }

		IEnumerator UpdatePosition(bool isVertical)
		{
			while (null != target)
			{
                Vector3 pos = target.transform.position;

                if (isVertical)
                {
                    pos.y = target.transform.position.y + 0.4f + offsetY;
                transform.position = pos;

					float xRatio = Input.mousePosition.x / UnityEngine.Screen.width;
					float tx = 0f;
					
					// Near a screen edge the label is pushed inward. A mouse in the left fifth
					// gives tx = +0.3 of the label width, the right fifth gives -0.3, and anywhere
					// else gives 0; e.g. width 200 at xRatio 0.1 gives tx 60.
					if( !isFixedHorizontally)
					{
						if( xRatio < 0.2f) {
							tx = label.width * 0.3f;
						} else if( xRatio > 0.8f) {
							tx = -label.width * 0.3f;
						}
				    }
				    
                Vector3 labelPos = label.transform.localPosition;
					// Eases 20% of the remaining distance each frame, so a label at x 0 heading
					// for 60 moves to 12, then to 21.6.
					labelPos.x += 0.2f * (tx - labelPos.x);
                label.transform.localPosition = labelPos;
                }
                else
                {
                    // Horizontal placement keeps the target's height and sits 0.1 left of it, plus
                    // offsetX.
                    pos.x = target.transform.position.x - 0.1f + offsetX;

                    transform.position = pos;
			    }
				
				yield return null;
			}
		}
	}
}

/*
 * Shows a tooltip with a time label and an item icon above a target object, and hides it when
 * given null. SetTarget resets offsetY, so SetOffsetY must follow it. The coroutine then keeps the
 * tooltip 0.4 above the target, plus that offset, every frame until the target is cleared.
 */
using System.Collections;

using UnityEngine;

using Melvator.Data;

namespace Melvator.UI
{
    //! 특별한 건물 정보 툴팁
    public class FarmShopFacilitySpecialTooltip : MonoBehaviour
    {
        public UILabel LabelTime = null; //!< 시간 정보
        public UISprite Icon = null; //!<  건물 아이콘

        GameObject target = null;

        float offsetY;

        public void SetTarget(GameObject go, string dataId = null, string time = "", bool isVertical = true)
        {
            // A null target deactivates the tooltip and returns before the coroutine starts.
            this.gameObject.SetActive((go != null));

            target = go;
            if (target == null)
            {
                return;
            }

            offsetY = 0f;

            UIHelper.ChangeFont(LabelTime.gameObject);
            LabelTime.text = time;

            UIHelper.SetItemIcon(Icon, dataId, 0.5f, false);

            StartCoroutine(UpdatePosition(isVertical));
        }

        public void SetOffsetY(float offsetY)
        {
            this.offsetY = offsetY;
        }

        IEnumerator UpdatePosition(bool isVertical)
        {
            while (null != target)
            {
                Vector3 pos = target.transform.position;
                pos.y = target.transform.position.y + 0.4f + offsetY;
                transform.position = pos;

                yield return null;
            }
        }
    }
}

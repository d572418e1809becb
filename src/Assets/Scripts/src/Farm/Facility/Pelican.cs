/*
 * Drives the pelican that delivers gift boxes. Delivery starts the fly animation, shows a
 * delivered message at the post box, and marks the pelican as delivering and not openable.
 * SetPostBox stores the delivery in the farm's post box and allows opening again, and
 * EndOfDelivering clears the delivering flag. Tapping plays one of two sounds.
 */
using Melvator.Sound;
using Melvator.UI.Screen;
using UnityEngine;

namespace Melvator.Farm
{
    /// <summary>
    /// ペリカンの配達制御クラス(+こっそりアニメーション制御もしてくれる)
    /// </summary>
    public class Pelican : MonoBehaviour
    {
        public Animator animator;
        public bool IsDelivering;
        public bool IsPossibleToOpen;
        public GameObject Post; //郵送箱(ペリカンの足)
        
        /// <summary>
        /// Init
        /// </summary>
        void Start()
        {
            // Both flags start idle: not delivering and openable.
            IsDelivering = false;
            IsPossibleToOpen = true;
        }

        /// <summary>
        /// 配達を開始します
        /// </summary>
        public void Delivery()
        {
            animator.SetTrigger("fly");
            FloatingMessage.Create(L.Get("FloatingMsg.BuyGiftBox"), Post); //配達されました
            IsDelivering = true;
            IsPossibleToOpen = false;
        }

        protected void OnPress(bool state)
        {
            // Only the press plays a sound, not the release.
            if (false == state)
            {
                return;
            }

            // Random.Range with ints excludes the upper bound, so random is 0 to 99 and the first
            // sound plays for 10 of those 100 values.
            int random = Random.Range(0, 100);
            if (random < 10)
            {
                //feat. モブハニの中の人
                SoundManager.Instance.PlaySound("se090_tap_pelikan_2.ogg", SoundType.E_EFFECT_TYPE);
            }
            else
            {
                //その通常はこの子
                SoundManager.Instance.PlaySound("se089_tap_pelikan_1.ogg", SoundType.E_EFFECT_TYPE);
            }
        }

        /// <summary>
        /// 郵便箱にアイテム配達(データ追加)
        /// </summary>
        public void SetPostBox()
        {
            Farm.Instance.SetPostBox();
            IsPossibleToOpen = true;
        }

        /// <summary>
        /// 配達終了
        /// </summary>
        public void EndOfDelivering()
        {
            IsDelivering = false;
        }
    }
}

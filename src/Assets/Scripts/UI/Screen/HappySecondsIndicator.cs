/*
 * A UI bubble anchored over a decoration that shows profile pictures for its queued
 * HappySecondsInfo entries, along with a count badge. Create builds it under the UI root and wires
 * its button to the decoration's ReceiveGiftCoin only on the player's own farm. Start registers it
 * in the shared StaticObjects list that FriendFarmUI toggles. Receive takes entries from the front
 * of the queue. When the queue empties, the indicator leaves the list and is destroyed after any
 * effect, and the receive-all button is removed once the list is empty. Clear destroys every
 * registered indicator.
 */
using UnityEngine;
using Melvator.Farm;
using Melvator.Util;
using System.Collections.Generic;
using Melvator.Struct;

namespace Melvator.UI.Screen
{
    public class HappySecondsIndicator : FacilityIndicator
    {
        public UILabel farmLabel;
        public UILabel label;
        public UIButton btn;

		/// <summary>
		/// The badge shows the count up to 9 and "9+" above that, and is hidden at 1 or less. For
		/// example, 12 shows "9+", 5 shows "5" and 1 is hidden.
		/// </summary>
		public int Count
		{
			get { return this.count; }

			set
			{
				this.count = value;

                if ( this.count > 9)
				{
					this.label.text = "9+";
				}
				else
				{
					this.label.text = this.count.ToString();
				}

                this.label.gameObject.SetActive( this.count > 1 );
			}
		}

        public List<UISprite> pictures;
        public List<HappySecondsInfo> infoList;
        public TweenAlpha receiveEffectAlpha;
        public TweenScale receiveEffectScale;
        public GameObject receiveEffectObject;

        private int count;

        public bool Lock { get; set; }

        public static HappySecondsIndicator Create( Deco deco, List<HappySecondsInfo> infoList )
        {
            UIRoot parent = StaticObjects.UIRoot;
            if ( null == parent )
            {
                return null;
            }

            GameObject prefab = Assets.Load<GameObject>( "UI/Prefab/UI/HappySecondsIndicator.prefab" );
            if ( null == prefab )
            {
                return null;
            }

            GameObject go = NGUITools.AddChild( parent.gameObject, prefab );
            HappySecondsIndicator indicator = go.GetComponent<HappySecondsIndicator>();

            indicator.Target = deco.gameObject;
            // Raises the anchor by half of the decoration's data height.
            indicator.PositionOffset.y = deco.Data.Height / 2.0f;

			// Visitors cannot tap the indicator because its collider is turned off; on the
			// player's own farm a tap calls the decoration's ReceiveGiftCoin.
			if ( User.Instance.IsVisiting )
			{
                var collider = indicator.GetComponent<BoxCollider>();
                if (null != collider)
                {
                    collider.enabled = false;
                }
			}
            else
            {
                indicator.btn.onClick.Add( new EventDelegate( deco.ReceiveGiftCoin ) );
            }

            // Stores the caller's list itself, so Receive and Clear change that same list.
            indicator.infoList = infoList;

            UIHelper.ChangeFont( go );

            return indicator;
        }

        /// <summary>
        /// If the shared list is null, an empty one is created and nothing is destroyed. Otherwise
        /// each live indicator's queue is emptied, its object is destroyed, and the list is
        /// cleared.
        /// </summary>
        public static void Clear()
        {
            var allIndicators = StaticObjects.Instance.HappySecondsIndicatorList;
            if (allIndicators == null)
            {
                StaticObjects.Instance.HappySecondsIndicatorList = new System.Collections.Generic.List<HappySecondsIndicator>();
                return;
            }

            foreach (var indicator in allIndicators)
            {
                if (indicator != null)
                {
                    if (indicator.infoList != null)
                    {
                        indicator.infoList.Clear();
                    }

                    GameObject.Destroy(indicator.gameObject);
                }
            }

            allIndicators.Clear();
        }

        public void Start()
        {
            if ( null != receiveEffectObject )
            {
                receiveEffectObject.SetActive( false );
            }

            // Registration happens in Start, not in Create, so an indicator is in the shared list
            // only after its first frame.
            StaticObjects.Instance.HappySecondsIndicatorList.Add( this );
            Lock = false;
            Show();
        }

        /// <summary>
        /// Removes the UITexture under the first picture so the old profile image is not left
        /// behind. On an empty queue it returns null and plays no effect; otherwise it removes and
        /// returns the front entry.
        /// </summary>
        public HappySecondsInfo Receive( bool showEffect = false )
        {
            if ( null != pictures 
                && pictures.Count > 0 
                && null != pictures[0] )
            {
                UITexture texture = pictures[0].GetComponentInChildren<UITexture>();
                if ( null != texture )
                {
                    GameObject.DestroyImmediate( texture );
                }
            }

            if (infoList.Count == 0)
            {
                return null;
            }

            // The effect starts before the entry is removed, and its duration delays the destroy
            // so the effect can finish playing.
            float destroyDelay = ReceiveEffect( showEffect );

            HappySecondsInfo ret = infoList[0];
            infoList.RemoveAt(0);

            if (infoList.Count == 0)
            {
                GameObject.Destroy(this.gameObject, destroyDelay);
                StaticObjects.Instance.HappySecondsIndicatorList.Remove(this);

                if (StaticObjects.Instance.HappySecondsIndicatorList.Count == 0)
                {
                    // When the last registered indicator is gone, the receive-all button is
                    // removed too.
                    HappySecondsReceiveAllButton.Remove();
                }
            }

            // Show runs even after a destroy has been scheduled, redrawing whatever entries
            // remain.
            Show();

            return ret;
        }

        /// <summary>
        /// Returns 0 when the effect is not requested or any effect part is missing, so the destroy
        /// is not delayed.
        /// </summary>
        float ReceiveEffect( bool showEffect )
        {
            if ( null == receiveEffectObject ||
                null == receiveEffectAlpha || 
                null == receiveEffectScale || 
                !showEffect )
            {
                return 0.0f;
            }

            receiveEffectObject.SetActive( true );

            receiveEffectAlpha.ResetToBeginning();
            receiveEffectAlpha.PlayForward();

            receiveEffectScale.ResetToBeginning();
            receiveEffectScale.PlayForward();

            // Only the alpha tween's duration sets the destroy delay.
            return receiveEffectAlpha.duration;
        }

        /// <summary>
        /// Picture i shows entry i, and pictures beyond the queue length are hidden. Name and
        /// picture are looked up in the player's UserInfo, then in VisitingUserInfo, then against
        /// the player's own id; when none match, empty strings are used. farmLabel takes the first
        /// entry's name.
        /// </summary>
        public void Show()
        {
            for (int i = 0; i < pictures.Count; i++)
            {
                UISprite currentPicture = pictures[i];

                if (infoList.Count <= i)
                {
                    currentPicture.gameObject.SetActive(false);
                    continue;
                }

                HappySecondsInfo info = infoList[i];

                currentPicture.gameObject.SetActive(true);

                string friendUserId = info.FriendUserId;

                UserPartInfo userInfo;
                string profileUrl = string.Empty;
                string userName = string.Empty;
                bool isProvideUserInfo = false;
                if (User.Instance.UserInfo.TryGetValue(friendUserId, out userInfo))
                {
                    profileUrl = userInfo.ProfileUrl;
                    userName = userInfo.Name;
                    isProvideUserInfo = userInfo.IsProvideUserInfo;
                }
                else if (User.Instance.VisitingUserInfo != null && User.Instance.VisitingUserInfo.TryGetValue(friendUserId, out userInfo))
                {
                    profileUrl = userInfo.ProfileUrl;
                    userName = userInfo.Name;
                    isProvideUserInfo = userInfo.IsProvideUserInfo;
                }
                else if (friendUserId.Equals(Farm.User.Instance.UserId))
                {
                    profileUrl = (string)User.Instance.Info.ProfileUrl;
                    userName = (string)User.Instance.Info.Name;
                    isProvideUserInfo = true;
                }

                if (i == 0 && farmLabel != null)
                {
                    farmLabel.text = userName;
                }

                Profile.SetProfile(this, currentPicture.gameObject, profileUrl, friendUserId, isProvideUserInfo);

                // Count is set inside the loop, so with an empty queue or no pictures the badge
                // keeps its previous value.
                Count = infoList.Count;
            }
        }
    }
}

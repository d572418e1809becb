using Melvator.UI.Screen;
using UnityEngine;

namespace Melvator.Farm
{
    /// <summary>
    /// The rewarded ads of the farm (Unity Ads): the ad object on the farm that offers an ad while one is ready, and
    /// watching it for a cash reward (EarnCashByAdsAction). This build has no ad network, so no ad is ever ready: the
    /// object stays hidden and watching says that no ad is available and gives nothing.
    /// </summary>
    public class UnityAdsManager : MonoBehaviour
    {
        /// <summary>
        /// The object on the farm that the player taps to watch an ad.
        /// </summary>
        public GameObject AdsObject;

        /// <summary>
        /// Shows the ad object if an ad is ready; none is, so it is hidden.
        /// </summary>
        public void TryToShowObject()
        {
            if (this.AdsObject != null)
            {
                this.AdsObject.SetActive(false);
            }
        }

        /// <summary>
        /// Plays an ad for its reward; none is ready, so the player is told so and nothing is earned.
        /// </summary>
        public void WatchAds()
        {
            FloatingMessage.Create(L.Get("Ads.NotReady"));
            this.TryToShowObject();
        }
    }
}

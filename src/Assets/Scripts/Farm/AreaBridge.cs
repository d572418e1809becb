using Melvator.UnityUtils;
using UnityEngine;

namespace Melvator.Farm
{
    /// <summary>
    /// A bridge between the farm's areas (placed by AreaManager): whether it is repaired, and a camera move to it when it
    /// is the next bridge the player can repair.
    /// </summary>
    public class AreaBridge : MonoBehaviour
    {
        public string BridgeId { get; private set; }

        public bool IsRepaired { get; private set; }

        public void Init(string bridgeId, bool isRepaired)
        {
            this.BridgeId = bridgeId;
            this.IsRepaired = isRepaired;
        }

        /// <summary>
        /// Moves the camera to the bridge if it is the one to repair next.
        /// </summary>
        public void TryToFocus()
        {
            if (this.IsRepaired || string.IsNullOrEmpty(this.BridgeId) || Farm.Instance == null || Farm.Instance.user == null)
            {
                return;
            }

            if (!Farm.Instance.user.Area.IsExpandableBridge(this.BridgeId) || MainCamera.Instance == null)
            {
                return;
            }

            MainCamera.Instance.MoveTo(this.transform.position, 1.0f);
        }
    }
}

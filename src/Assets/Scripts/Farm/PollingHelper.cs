using UnityEngine;

namespace Melvator.Farm
{
    /// <summary>
    /// What the polling response tells that the farm's indicators show.
    /// </summary>
    public static class PollingHelper
    {
        /// <summary>
        /// The private board has a post newer than the last one the player saw in BoardUI.
        /// </summary>
        public static bool CheckPrivateBoard(long privateBoardLastId)
        {
            long seenLastId;
            string key = string.Format("{0}.{1}", User.Instance.UserId, "PollingPrivateBoardLastId");
            long.TryParse(PlayerPrefs.GetString(key, "0"), out seenLastId);
            return privateBoardLastId > seenLastId;
        }
    }
}

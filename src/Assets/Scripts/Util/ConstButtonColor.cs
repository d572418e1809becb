using UnityEngine;

namespace Melvator.Util
{
    /// <summary>
    /// The outline colors of the labels on the yellow and green buttons, enabled and disabled.
    /// </summary>
    public static class ConstButtonColor
    {
        public static readonly Color labelOutlineEnabledYellow = new Color(137f / 255f, 74f / 255f, 0f / 255f, 1f);
        public static readonly Color labelOutlineDisabledYellow = new Color(90f / 255f, 90f / 255f, 90f / 255f, 1f);
        public static readonly Color labelOutlineEnabledGreen = new Color(22f / 255f, 99f / 255f, 0f / 255f, 1f);
        public static readonly Color labelOutlineDisabledGreen = new Color(90f / 255f, 90f / 255f, 90f / 255f, 1f);
    }
}

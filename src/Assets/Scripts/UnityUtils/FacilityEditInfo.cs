using Melvator.Farm;
using UnityEngine;

namespace Melvator.UnityUtils
{
    /// <summary>
    /// A facility selected in edit mode (StaticObjects.FacilitySelected): where and how it stood when it was picked up,
    /// and the selection border shown around a field.
    /// </summary>
    public class FacilityEditInfo
    {
        public Facility Facility { get; set; }

        public int OriginalCol { get; set; }

        public int OriginalRow { get; set; }

        public bool IsRotate { get; set; }

        public GameObject Border { get; set; }
    }
}

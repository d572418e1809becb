// Stand-in for UnityEngine: small enums the game names (HideFlags, TextAnchor, DeviceOrientation).
using System;

namespace UnityEngine
{
    [Flags]
    public enum HideFlags
    {
        None = 0,
        HideInHierarchy = 1,
    }

    public enum TextAnchor
    {
        UpperLeft = 0,
    }

    public enum DeviceOrientation
    {
        Unknown = 0,
    }
}

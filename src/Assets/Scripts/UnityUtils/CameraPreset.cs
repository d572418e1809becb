using UnityEngine;

namespace Melvator.UnityUtils
{
    /// <summary>
    /// A position and a zoom (orthographic size) of the farm camera, as screenshots use them.
    /// </summary>
    public class CameraPreset
    {
        public Vector3 Pos;
        public float Zoom;

        public CameraPreset(Vector3 pos, float zoom)
        {
            this.Pos = pos;
            this.Zoom = zoom;
        }
    }
}

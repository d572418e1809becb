using UnityEngine;

namespace Melvator.Animation
{
    /// <summary>
    /// Holds the camera of an animation made in Maya (the gacha animation's "camera" object): _camera is the camera the
    /// animation drives, set on the prefab or else the one under this object.
    /// </summary>
    public class MayaCamera_Converter : MonoBehaviour
    {
        public Camera _camera;

        private void Awake()
        {
            if (this._camera == null)
            {
                this._camera = this.GetComponentInChildren<Camera>(true);
            }
        }
    }
}

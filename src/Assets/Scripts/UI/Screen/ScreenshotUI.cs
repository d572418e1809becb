using UnityEngine;
using Melvator.Farm;
using Melvator.UnityUtils;

namespace Melvator.UI.Screen
{
    /// <summary>
    /// Screenshot menu of the farm: saves a picture of the whole farm (PresetEntire, also the view the lazy-loading
    /// screenshot is taken and shown with) or of the current view, through ScreenshotManager.
    /// </summary>
    public class ScreenshotUI : UIBase
    {
        /// <summary>
        /// The camera placed over the middle of the farm, zoomed out so that the whole farm (its diagonal) fits.
        /// </summary>
        public static CameraPreset PresetEntire
        {
            get
            {
                Vector3 center = Coordinate.CalcStructPosition(0, 0, Define.FarmColSize, Define.FarmRowSize);
                float zoom = (float)System.Math.Sqrt(Define.FarmColSize * Define.FarmColSize + Define.FarmRowSize * Define.FarmRowSize) * Coordinate.tileSize * 0.5f;

                Transform camera = MainCamera.Instance.transform;
                Vector3 forward = camera.forward;
                Vector3 position = center;
                if (forward.y < -0.0001f)
                {
                    // Back along the view direction up to the camera's height, so that it looks at the middle.
                    float distance = -camera.position.y / forward.y;
                    position = center - forward * distance;
                }

                return new CameraPreset(position, zoom);
            }
        }

        public void OnEntire()
        {
            OnClose();
            ScreenshotManager.Instance.SaveScreenshot(PresetEntire);
        }

        public void OnCurrent()
        {
            OnClose();

            Camera camera = MainCamera.Instance.GetComponent<Camera>();
            ScreenshotManager.Instance.SaveScreenshot(new CameraPreset(camera.transform.position, camera.orthographicSize));
        }

        public override void OnBackBtn()
        {
            OnClose();
        }

        public void OnClose()
        {
            UIManager.Instance.Close(this);
        }
    }
}

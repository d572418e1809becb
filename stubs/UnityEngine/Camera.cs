// Stand-in for UnityEngine: Camera. Nothing is drawn; screen and world points map one to one
// (a screen point is a world point), and the viewport is the screen divided by Screen.width/height.
namespace UnityEngine
{
    public class Camera : Behaviour
    {
        public float orthographicSize { get; set; } = 5f;

        public int cullingMask { get; set; } = -1;

        public RenderTexture targetTexture { get; set; }

        // The first enabled, active camera tagged "MainCamera", else the first enabled, active camera.
        public static Camera main
        {
            get
            {
                Camera first = null;
                foreach (GameObject go in EngineLoop.LiveGameObjects())
                {
                    if (!go.activeInHierarchy)
                    {
                        continue;
                    }
                    Camera camera = go.GetComponent<Camera>();
                    if (ReferenceEquals(camera, null) || !camera.enabled)
                    {
                        continue;
                    }
                    if (go.tag == "MainCamera")
                    {
                        return camera;
                    }
                    if (ReferenceEquals(first, null))
                    {
                        first = camera;
                    }
                }
                return first;
            }
        }

        public void Render()
        {
        }

        public Vector3 ScreenToWorldPoint(Vector3 position)
        {
            return position;
        }

        public Vector3 WorldToScreenPoint(Vector3 position)
        {
            return position;
        }

        public Vector3 ScreenToViewportPoint(Vector3 position)
        {
            return new Vector3(position.x / Screen.width, position.y / Screen.height, position.z);
        }

        public Vector3 WorldToViewportPoint(Vector3 position)
        {
            return ScreenToViewportPoint(WorldToScreenPoint(position));
        }

        // A ray from the point, along the camera's forward.
        public Ray ScreenPointToRay(Vector3 pos)
        {
            return new Ray(ScreenToWorldPoint(pos), transform.forward);
        }
    }
}

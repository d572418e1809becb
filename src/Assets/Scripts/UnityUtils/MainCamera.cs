using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Melvator.Farm;
using Melvator.Types;
using Melvator.Util;

namespace Melvator.UnityUtils
{
    /// <summary>
    /// The farm camera: an orthographic camera looking down at the farm. Moves focus it on a point of the farm
    /// (at once, or over a duration while the zoom follows at movingzoomSensitive a frame); holding (while a
    /// facility is dragged), pausing (during an animation) or the farm's own flag stop the player's touches on it.
    /// It maps farm points to the UI camera's space for the floating UI.
    /// </summary>
    [RequireComponent(typeof(Camera))]
    public class MainCamera : MonoBehaviour
    {
        private const float MoveCameraDuration = 0.3f;

        private static MainCamera instance;

        public Camera uiCamera;
        public float zoomMaxOrthographicSize = 10f;
        public float movingzoomSensitive = 0.1f;

        /// <summary>
        /// The last tap gathered products (the tap must not open a menu).
        /// </summary>
        [System.NonSerialized]
        public bool IsGather;

        /// <summary>
        /// When the farm UI was last hidden for the camera (the farm's loading and first-entry effects set it).
        /// </summary>
        [System.NonSerialized]
        public float UIHiddenStartTime;

        private Camera mainCamera;
        private bool isTouchable = true;
        private bool isHeld;
        private bool isPaused;

        private Quaternion initialRotation;
        private float initialZoom;

        private bool isMoving;
        private Vector3 moveFrom;
        private Vector3 moveTo;
        private float moveStartTime;
        private float moveDuration;
        private float targetZoom;

        public static MainCamera Instance
        {
            get
            {
                if (instance == null)
                {
                    instance = FindObjectOfType<MainCamera>();
                    if (instance == null)
                    {
                        instance = new GameObject("MainCamera").AddComponent<MainCamera>();
                    }
                }
                return instance;
            }
        }

        /// <summary>
        /// The player can move the camera and touch the farm through it: the farm allows it and the camera is
        /// neither held nor paused.
        /// </summary>
        public bool IsTouchable
        {
            get { return this.isTouchable && !this.isHeld && !this.isPaused; }
            set { this.isTouchable = value; }
        }

        void Awake()
        {
            if (instance == null)
            {
                instance = this;
            }

            gameObject.tag = "MainCamera";
            this.mainCamera = GetComponent<Camera>();
            this.initialRotation = transform.rotation;
            this.initialZoom = this.mainCamera.orthographicSize;
            this.targetZoom = this.initialZoom;
        }

        void OnDestroy()
        {
            if (instance == this)
            {
                instance = null;
            }
        }

        void Update()
        {
            if (this.isPaused)
            {
                return;
            }

            if (this.isMoving)
            {
                float t = this.moveDuration <= 0f ? 1f : Mathf.Clamp01((Time.time - this.moveStartTime) / this.moveDuration);
                float eased = t * t * (3f - 2f * t);
                transform.position = this.moveFrom + (this.moveTo - this.moveFrom) * eased;
                if (t >= 1f)
                {
                    this.isMoving = false;
                }
            }

            float size = this.mainCamera.orthographicSize;
            if (Mathf.Abs(size - this.targetZoom) > 0f)
            {
                float next = size + (this.targetZoom - size) * Mathf.Clamp01(this.movingzoomSensitive);
                if (Mathf.Abs(this.targetZoom - next) < 0.001f)
                {
                    next = this.targetZoom;
                }
                this.mainCamera.orthographicSize = next;
            }
        }

        /// <summary>
        /// Focuses the camera on the farm point over the duration (0 or less: at once); a zoom above 0 is the
        /// orthographic size to reach (up to zoomMaxOrthographicSize).
        /// </summary>
        public void MoveTo(Vector3 position, float duration = 1f, float zoom = 0f)
        {
            StartMove(position + GetFocusOffset(), duration);

            if (zoom > 0f)
            {
                this.targetZoom = Mathf.Min(zoom, this.zoomMaxOrthographicSize);
            }
        }

        /// <summary>
        /// Moves the camera by the offset over the duration.
        /// </summary>
        public void MoveBy(Vector3 delta, float duration)
        {
            Vector3 from = this.isMoving ? this.moveTo : transform.position;
            StartMove(from + delta, duration);
        }

        /// <summary>
        /// Moves the camera just enough that the floating UI of the kind fits on screen around the farm point.
        /// </summary>
        public void MoveCamera(Vector3 position, FloatingType type)
        {
            Rect area = GetFloatingArea(type);
            Vector3 viewport = this.mainCamera.WorldToViewportPoint(position);
            Vector3 wanted = new Vector3(
                Mathf.Clamp(viewport.x, area.x, area.x + area.width),
                Mathf.Clamp(viewport.y, area.y, area.y + area.height),
                viewport.z);

            if (Mathf.Abs(wanted.x - viewport.x) < 0.0001f && Mathf.Abs(wanted.y - viewport.y) < 0.0001f)
            {
                return;
            }

            Vector3 current = this.mainCamera.ScreenToWorldPoint(new Vector3(viewport.x * Screen.width, viewport.y * Screen.height, viewport.z));
            Vector3 target = this.mainCamera.ScreenToWorldPoint(new Vector3(wanted.x * Screen.width, wanted.y * Screen.height, viewport.z));
            MoveBy(current - target, MoveCameraDuration);
        }

        /// <summary>
        /// A facility is dragged: the camera stays where it is.
        /// </summary>
        public void Hold()
        {
            this.isHeld = true;
        }

        public void Release()
        {
            this.isHeld = false;
        }

        /// <summary>
        /// An animation plays over the farm: the camera neither moves nor takes touches.
        /// </summary>
        public void PauseCamera()
        {
            this.isPaused = true;
        }

        public void ResumeCamera()
        {
            this.isPaused = false;
        }

        /// <summary>
        /// The point of the UI camera's space over the farm point.
        /// </summary>
        public Vector3 WorldToUIPoint(Vector3 position)
        {
            Vector3 screen = this.mainCamera.WorldToScreenPoint(position);
            Vector3 point = this.uiCamera != null ? this.uiCamera.ScreenToWorldPoint(screen) : screen;
            point.z = 0f;
            return point;
        }

        /// <summary>
        /// Puts the camera back to its angle and zoom of the scene once the farm is loaded, focused on the roadside
        /// shop when it is to be opened, else on the house on the first load.
        /// </summary>
        public IEnumerator InitAngle(bool isFirstLoad, bool isOpenRoadsideShop)
        {
            yield return null;

            this.isMoving = false;
            transform.rotation = this.initialRotation;
            this.targetZoom = this.initialZoom;
            this.mainCamera.orthographicSize = this.initialZoom;

            Farm.Farm farm = Farm.Farm.Instance;
            if (farm == null)
            {
                yield break;
            }

            if (isOpenRoadsideShop && farm.RoadsideShop != null)
            {
                MoveTo(farm.RoadsideShop.transform.position, 0f);
            }
            else if (isFirstLoad)
            {
                Facility house = FindHouse(farm);
                if (house != null)
                {
                    MoveTo(house.transform.position, 0f);
                }
            }
        }

        private static Facility FindHouse(Farm.Farm farm)
        {
            if (farm.Terrain == null)
            {
                return null;
            }

            foreach (KeyValuePair<string, Facility> pair in farm.Terrain.Facilities)
            {
                if (pair.Value != null && pair.Value.DataId == Define.HouseId)
                {
                    return pair.Value;
                }
            }
            return null;
        }

        private void StartMove(Vector3 target, float duration)
        {
            if (duration <= 0f)
            {
                this.isMoving = false;
                transform.position = target;
                return;
            }

            this.isMoving = true;
            this.moveFrom = transform.position;
            this.moveTo = target;
            this.moveStartTime = Time.time;
            this.moveDuration = duration;
        }

        // From the point the camera looks at on the ground (y = 0) to the camera; none when it looks level.
        private Vector3 GetFocusOffset()
        {
            Vector3 forward = transform.forward;
            if (forward.y >= -0.0001f)
            {
                return Vector3.zero;
            }

            float distance = -transform.position.y / forward.y;
            return -forward * distance;
        }

        // The part of the screen (viewport) where the object must stay for the floating UI to fit around it.
        private static Rect GetFloatingArea(FloatingType type)
        {
            switch (type)
            {
                case FloatingType.Menu:
                default:
                    return new Rect(0.2f, 0.2f, 0.6f, 0.5f);
            }
        }
    }
}

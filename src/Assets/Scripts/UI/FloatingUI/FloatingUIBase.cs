/*
 * Base for floating panels that follow a world object. Show records the owner and grid footprint,
 * notifies any previous interrupt listener and activates the panel. Update then repositions it
 * each frame and hides it once the owner is gone, and Hide deactivates it and fires the interrupt
 * callback once. _isActive gates repeated Show and Hide calls, and _posOffset is added after
 * projection so subclasses can shift the panel.
 */
using UnityEngine;
using Melvator.UI.low;
using Melvator.Farm;
using Melvator.GameAction.User;
using Melvator.Types;
using Melvator.Data;
using Melvator.Util;
using Melvator.Model;
using Melvator.UI.Screen;
using Melvator.UnityUtils;

namespace Melvator.UI.FloatingUI
{
  public class FloatingUIBase : MonoBehaviour
  {
    #region Field

    /// <summary>
    /// Starts true so the first Hide call, such as FloatingUI.HideAll during Awake, actually
    /// deactivates the panel.
    /// </summary>
    protected bool _isActive = true;
    protected Vector2 _posOffset = new Vector2(0.0f, 0.0f);
    protected UICallback _onInterrupt;

    protected GameObject _currentObject;
    protected Transform _currentObjTransform;

    private int minSize, maxSize;
    private bool isRotate;

    private bool isActivateUpdatePosition = true;

    #endregion

    #region Virtual - Unity

    protected virtual void Awake()
    {
      gameObject.SetActive(true);
    }

    protected void Update()
    {
      if (!gameObject.activeInHierarchy)
        return;

      // A destroyed owner compares equal to null in Unity, so the panel closes when its object
      // disappears.
      if (null == _currentObject)
      {
        Hide();
        return;
      }

      if (isActivateUpdatePosition)
        UpdatePosition();
    }

    #endregion

    #region Interface

    public void SetInterruptCallback(UICallback onInterrupt)
    {
      _onInterrupt = onInterrupt;
    }

    public bool IsActive()
    {
      return _isActive;
    }

    /// <summary>
    /// Fires the interrupt callback at most once and clears it. The owner reference is dropped only
    /// in that case, so without a callback GetOwner still returns the old object.
    /// </summary>
    public virtual void Hide()
    {
      if (!_isActive)
        return;

      _isActive = false;

      gameObject.SetActive(false);

      if (null != _onInterrupt)
      {
        _onInterrupt();
        _onInterrupt = null;
        _currentObject = null;
      }

      OnHide();
    }

    public virtual void OnHide()
    {

    }

    public virtual void OnShow()
    {

    }

    public GameObject GetOwner()
    {
      return _currentObject;
    }

    public void SetActivateUpdatePosition(bool value)
    {
      isActivateUpdatePosition = value;
    }

    #endregion

    #region Public - Methods

    public virtual void Show(GameObject obj)
    {
      // Sizes of -1 turn off the grid offset in UpdatePosition.
      Show(obj, -1, -1, false);
    }

    public virtual void ShowByTopGrid(GameObject obj, int colSize, int rowSize, bool isRotate)
    {
      Show(obj, colSize, rowSize, isRotate);
    }

    void Show(GameObject obj, int colSize, int rowSize, bool isRotate)
    {
      // Showing the same owner while already open does nothing, so the callback and OnShow are not
      // repeated.
      if (_currentObject == obj && _isActive)
        return;

      _currentObject = obj;
      _currentObjTransform = _currentObject.transform;
      minSize = Mathf.Min(colSize, rowSize);
      maxSize = Mathf.Max(colSize, rowSize);
      this.isRotate = isRotate;

      // A callback registered by the previous user is invoked before the panel is taken over.
      if (null != _onInterrupt)
      {
        _onInterrupt();
        _onInterrupt = null;
      }

      _isActive = true;

      gameObject.SetActive(true);

      FarmUI.Instance.IsCashUsageAlerted = false;

      UpdatePosition();

      OnShow();
    }

    public virtual void UpdatePosition()
    {
      if (null == _currentObject)
        return;

      Vector3 position = _currentObjTransform.position;
      float offset = 0f;

      if (minSize > 0 && maxSize > 0)
      {
        // The footprint offset applies to a rotated object whose short side is 1, or to a square
        // footprint larger than 1x1. Example: 3x3 moves 1 unit in x and z, and a rotated 1x2 moves
        // 0.5.
        if (isRotate && minSize == 1 || minSize > 1 && maxSize > 1 && minSize == maxSize)
        {
          if (maxSize == 2)
            offset = .5f;
          else if (maxSize >= 3)
            offset = 1f;
        }
        if (offset > 0)
          position = new Vector3(position.x + offset, position.y, position.z + offset);
      }

      // The world position goes to screen space through the main camera and back to world space
      // through the UI camera.
      Camera cam = MainCamera.Instance.uiCamera;
      Vector3 worldPosition = Camera.main.WorldToScreenPoint(position);
      worldPosition = cam.ScreenToWorldPoint(worldPosition);

      // UITextureManager를 안쓰기위해 z축을 0으로 맞춤
      worldPosition.z = 0f;

      worldPosition.x += _posOffset.x;
      worldPosition.y += _posOffset.y;

      transform.position = worldPosition;
    }

    #endregion
  }
}

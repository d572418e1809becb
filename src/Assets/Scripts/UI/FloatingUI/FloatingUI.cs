/*
 * Lazily creates the single floating UI root from a prefab and holds the individual floating
 * panels, closing all of them on start and whenever two or more touches are down.
 */
using UnityEngine;
using Melvator.Farm;
using Melvator.Util;
using Melvator.UI.Screen;

namespace Melvator.UI.FloatingUI
{
  public class FloatingUI : MonoBehaviour
  {
    #region Static

    static FloatingUI _instance;
    public static FloatingUI Instance
    {
      get
      {
        // When the prefab fails to load, the user is logged out and a bare component is returned
        // without being stored, so the next access tries loading again.
        if (null == _instance)
        {
          GameObject prefab = Assets.Load<GameObject>("UI/Prefab/UI/FloatingUI.prefab");
          if (null == prefab)
          {
            User.Instance.Logout();

            GameObject obj = new GameObject();
            return obj.AddComponent<FloatingUI>(); // fake singleton
          }

          GameObject go = GameObject.Instantiate(prefab) as GameObject;
          go.name = "FloatingUI";
          UIHelper.ChangeFont(go);

          // The new object is parented under the UI root with unit scale only when a root exists.
          UIRoot root = StaticObjects.UIRoot;
          if (null != root)
          {
            go.transform.parent = root.transform;
            go.transform.localScale = new Vector3(1.0f, 1.0f, 1.0f);
          }

          _instance = go.GetComponent<FloatingUI>();
        }

        return _instance;
      }
    }

    #endregion

    #region Field

    public FloatingArrow arrow;
    public FloatingMenu menu;
    public FloatingProgress progress;
    public FloatingSlot slot;
    public FloatingTooltip tooltip;
    public FloatingBuilding building;
    public FloatingDecoInfo DecoInfo;
    public FloatingEditMode EditMode;

    #endregion

    #region Unity

    void Awake()
    {
      HideAll();
    }

    void Update()
    {
      // 핀치를 해서 화면 Zoom 해도 UI Close
      if (Input.touchCount >= 2)
        HideAll();
    }

    #endregion

    #region Public - Methods

    /// <summary>
    /// Hides every direct child that has a FloatingUIBase, then the MelvatorUI singleton; deeper
    /// descendants are not searched.
    /// </summary>
    public void HideAll()
    {
      for (int i = 0, max = transform.childCount; i < max; ++i)
      {
        FloatingUIBase elem = transform.GetChild(i).GetComponent<FloatingUIBase>();
        if(null != elem)
          elem.Hide();
      }

      MelvatorUI.Instance.Hide();
    }

    #endregion
  }
}

// Stand-in for NGUI: UIPanel (a group of widgets with an alpha, a depth and a clip region), UIScrollView
// (a panel whose content moves) and SpringPanel. Nothing is drawn or dragged: the values are kept, and
// ResetPosition and SpringPanel move the content and the clip offset together, as NGUI does.
using UnityEngine;

public class UIPanel : UIRect
{
    [SerializeField] private float mAlpha = 1f;
    [SerializeField] private int mDepth = 0;
    [SerializeField] private Vector4 mClipRange = new Vector4(0f, 0f, 300f, 200f);
    [SerializeField] private Vector2 mClipSoftness = new Vector2(4f, 4f);
    [SerializeField] private Vector2 mClipOffset = Vector2.zero;

    public override float alpha
    {
        get { return mAlpha; }
        set { mAlpha = Mathf.Clamp01(value); }
    }

    public int depth
    {
        get { return mDepth; }
        set { mDepth = value; }
    }

    // Centre x, y and size z (width), w (height) of the clip region, before the clip offset.
    public Vector4 baseClipRegion
    {
        get { return mClipRange; }
        set { mClipRange = value; }
    }

    internal Vector4 finalClipRegion
    {
        get { return new Vector4(mClipRange.x + mClipOffset.x, mClipRange.y + mClipOffset.y, mClipRange.z, mClipRange.w); }
    }

    public Vector2 clipOffset
    {
        get { return mClipOffset; }
        set { mClipOffset = value; }
    }

    public Vector2 clipSoftness
    {
        get { return mClipSoftness; }
        set { mClipSoftness = value; }
    }

    // The size of the clip region (a panel here is taken as clipping to it when it has one), else the screen's.
    public Vector2 GetViewSize()
    {
        if (mClipRange.z > 0f && mClipRange.w > 0f)
        {
            return new Vector2(mClipRange.z, mClipRange.w);
        }
        return new Vector2(Screen.width, Screen.height);
    }
}

[RequireComponent(typeof(UIPanel))]
public class UIScrollView : MonoBehaviour
{
    public enum Movement
    {
        Horizontal,
        Vertical,
        Unrestricted,
        Custom,
    }

    public Movement movement = Movement.Horizontal;
    public Vector2 customMovement = new Vector2(1f, 0f);
    public UIWidget.Pivot contentPivot = UIWidget.Pivot.TopLeft;

    public UIPanel panel
    {
        get { return GetComponent<UIPanel>(); }
    }

    private bool canMoveHorizontally
    {
        get { return movement == Movement.Horizontal || movement == Movement.Unrestricted || (movement == Movement.Custom && customMovement.x != 0f); }
    }

    private bool canMoveVertically
    {
        get { return movement == Movement.Vertical || movement == Movement.Unrestricted || (movement == Movement.Custom && customMovement.y != 0f); }
    }

    // Moves the content so that its contentPivot corner meets the same corner of the clip region.
    public void ResetPosition()
    {
        if (!gameObject.activeInHierarchy)
        {
            return;
        }
        Vector2 pv = NGUIMath.GetPivotOffset(contentPivot);
        SetDragAmount(pv.x, 1f - pv.y);
    }

    // There are no scroll bars here, so the scroll bars have nothing to follow or to update.
    public void UpdatePosition()
    {
    }

    public void UpdateScrollbars(bool recalculateBounds)
    {
    }

    // x and y from 0 (left, top) to 1 (right, bottom) of the content's extent.
    private void SetDragAmount(float x, float y)
    {
        UIPanel p = panel;
        Vector3 min;
        Vector3 max;
        if (p == null || !NGUIMath.WidgetExtent(transform, transform, false, true, out min, out max) || min.x == max.x || min.y == max.y)
        {
            return;
        }
        Vector4 clip = p.finalClipRegion;
        float hx = clip.z * 0.5f;
        float hy = clip.w * 0.5f;
        float left = min.x + hx - p.clipSoftness.x;
        float right = max.x - hx + p.clipSoftness.x;
        float bottom = min.y + hy - p.clipSoftness.y;
        float top = max.y - hy + p.clipSoftness.y;
        float ox = NGUIMath.Lerp(left, right, x);
        float oy = NGUIMath.Lerp(top, bottom, y);
        Vector3 pos = transform.localPosition;
        if (canMoveHorizontally)
        {
            pos.x += clip.x - ox;
            clip.x = ox;
        }
        if (canMoveVertically)
        {
            pos.y += clip.y - oy;
            clip.y = oy;
        }
        transform.localPosition = pos;
        Vector4 cr = p.baseClipRegion;
        p.clipOffset = new Vector2(clip.x - cr.x, clip.y - cr.y);
    }
}

// Moves a panel's content to a position; NGUI springs it there, this moves it at once and calls
// onFinished on the next frame.
public class SpringPanel : MonoBehaviour
{
    public delegate void OnFinished();

    public static SpringPanel current;

    public Vector3 target = Vector3.zero;
    public float strength = 10f;
    public OnFinished onFinished;

    private void Update()
    {
        enabled = false;
        if (onFinished != null)
        {
            current = this;
            try
            {
                onFinished();
            }
            finally
            {
                current = null;
            }
        }
    }

    private void MoveNow()
    {
        Transform t = transform;
        Vector3 before = t.localPosition;
        t.localPosition = target;
        UIPanel p = GetComponent<UIPanel>();
        if (p != null)
        {
            Vector2 cr = p.clipOffset;
            p.clipOffset = new Vector2(cr.x - (target.x - before.x), cr.y - (target.y - before.y));
        }
    }

    public static SpringPanel Begin(GameObject go, Vector3 pos, float strength)
    {
        SpringPanel sp = go.GetComponent<SpringPanel>();
        if (sp == null)
        {
            sp = go.AddComponent<SpringPanel>();
        }
        sp.target = pos;
        sp.strength = strength;
        sp.onFinished = null;
        sp.enabled = true;
        sp.MoveNow();
        return sp;
    }
}

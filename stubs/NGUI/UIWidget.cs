// Stand-in for NGUI: UIRect (what has an alpha: widgets and panels) and UIWidget, the base of every
// drawn element. Nothing is drawn; size, depth, colour, pivot and aspect are kept and read back.
using System;
using UnityEngine;

public abstract class UIRect : MonoBehaviour
{
    public abstract float alpha { get; set; }
}

public class UIWidget : UIRect
{
    public enum Pivot
    {
        TopLeft,
        Top,
        TopRight,
        Left,
        Center,
        Right,
        BottomLeft,
        Bottom,
        BottomRight,
    }

    public enum AspectRatioSource
    {
        Free,
        BasedOnWidth,
        BasedOnHeight,
    }

    [SerializeField] protected Color mColor = Color.white;
    [SerializeField] protected Pivot mPivot = Pivot.Center;
    [SerializeField] protected int mWidth = 100;
    [SerializeField] protected int mHeight = 100;
    [SerializeField] protected int mDepth = 0;

    // With BasedOnWidth the height follows the width (and the reverse); with Free the ratio follows the size.
    public AspectRatioSource keepAspectRatio = AspectRatioSource.Free;
    public float aspectRatio = 1f;
    public bool autoResizeBoxCollider = false;

    public Color color
    {
        get { return mColor; }
        set { mColor = value; }
    }

    public override float alpha
    {
        get { return mColor.a; }
        set { mColor.a = value; }
    }

    public int depth
    {
        get { return mDepth; }
        set { mDepth = value; }
    }

    private const int MinSize = 2;

    public int width
    {
        get { return mWidth; }
        set
        {
            value = Math.Max(value, MinSize);
            if (mWidth != value && keepAspectRatio != AspectRatioSource.BasedOnHeight)
            {
                SetDimensions(value, mHeight);
            }
        }
    }

    public int height
    {
        get { return mHeight; }
        set
        {
            value = Math.Max(value, MinSize);
            if (mHeight != value && keepAspectRatio != AspectRatioSource.BasedOnWidth)
            {
                SetDimensions(mWidth, value);
            }
        }
    }

    // Changing the pivot keeps the widget where it is on screen: the transform moves instead.
    public Pivot pivot
    {
        get { return mPivot; }
        set
        {
            if (mPivot == value)
            {
                return;
            }
            Vector3 before = transform.TransformPoint(LocalCorner(mPivot));
            mPivot = value;
            Vector3 after = transform.TransformPoint(LocalCorner(mPivot));
            Vector3 pos = transform.position;
            transform.position = new Vector3(pos.x + before.x - after.x, pos.y + before.y - after.y, pos.z);
        }
    }

    public void SetDimensions(int w, int h)
    {
        if (mWidth == w && mHeight == h)
        {
            return;
        }
        mWidth = w;
        mHeight = h;
        if (keepAspectRatio == AspectRatioSource.BasedOnWidth)
        {
            mHeight = Mathf.RoundToInt(mWidth / aspectRatio);
        }
        else if (keepAspectRatio == AspectRatioSource.BasedOnHeight)
        {
            mWidth = Mathf.RoundToInt(mHeight * aspectRatio);
        }
        else
        {
            aspectRatio = mHeight == 0 ? 1f : mWidth / (float)mHeight;
        }
        if (autoResizeBoxCollider)
        {
            ResizeCollider();
        }
    }

    // The widget's rectangle in its own space: x, y of the bottom-left corner, then the top-right one.
    internal void GetLocalRect(out float x0, out float y0, out float x1, out float y1)
    {
        Vector2 po = NGUIMath.GetPivotOffset(mPivot);
        x0 = -po.x * mWidth;
        y0 = -po.y * mHeight;
        x1 = x0 + mWidth;
        y1 = y0 + mHeight;
    }

    private Vector3 LocalCorner(Pivot p)
    {
        Vector2 po = NGUIMath.GetPivotOffset(p);
        return new Vector3(-po.x * mWidth, -po.y * mHeight, 0f);
    }

    // Fits the BoxCollider (if there is one) to the widget's rectangle.
    public void ResizeCollider()
    {
        BoxCollider box = GetComponent<BoxCollider>();
        if (box == null)
        {
            return;
        }
        float x0, y0, x1, y1;
        GetLocalRect(out x0, out y0, out x1, out y1);
        box.center = new Vector3((x0 + x1) * 0.5f, (y0 + y1) * 0.5f, box.center.z);
        box.size = new Vector3(x1 - x0, y1 - y0, box.size.z);
    }

    // Sizes the widget to its art; a plain widget has none.
    public virtual void MakePixelPerfect()
    {
        Vector3 pos = transform.localPosition;
        transform.localPosition = new Vector3(Mathf.Round(pos.x), Mathf.Round(pos.y), pos.z);
    }
}

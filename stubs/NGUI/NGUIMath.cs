// Stand-in for NGUI: NGUIMath, the pivot offsets and the bounds of widgets measured from their sizes.
using UnityEngine;

public static class NGUIMath
{
    // Where the pivot lies in the widget's rectangle: (0, 0) bottom-left to (1, 1) top-right.
    public static Vector2 GetPivotOffset(UIWidget.Pivot pv)
    {
        float x = 0f;
        float y = 0f;
        if (pv == UIWidget.Pivot.Top || pv == UIWidget.Pivot.Center || pv == UIWidget.Pivot.Bottom)
        {
            x = 0.5f;
        }
        else if (pv == UIWidget.Pivot.TopRight || pv == UIWidget.Pivot.Right || pv == UIWidget.Pivot.BottomRight)
        {
            x = 1f;
        }
        if (pv == UIWidget.Pivot.Left || pv == UIWidget.Pivot.Center || pv == UIWidget.Pivot.Right)
        {
            y = 0.5f;
        }
        else if (pv == UIWidget.Pivot.TopLeft || pv == UIWidget.Pivot.Top || pv == UIWidget.Pivot.TopRight)
        {
            y = 1f;
        }
        return new Vector2(x, y);
    }

    public static Bounds CalculateRelativeWidgetBounds(Transform trans)
    {
        return CalculateRelativeWidgetBounds(trans, trans, false, true);
    }

    // The box around the widgets under content (or content's own, without children), in relativeTo's space.
    public static Bounds CalculateRelativeWidgetBounds(Transform relativeTo, Transform content, bool considerInactive, bool considerChildren = true)
    {
        Vector3 min;
        Vector3 max;
        if (content == null || relativeTo == null || !WidgetExtent(relativeTo, content, considerInactive, considerChildren, out min, out max))
        {
            return new Bounds(Vector3.zero, Vector3.zero);
        }
        return new Bounds((min + max) * 0.5f, max - min);
    }

    internal static bool WidgetExtent(Transform relativeTo, Transform content, bool considerInactive, bool considerChildren, out Vector3 min, out Vector3 max)
    {
        min = new Vector3(float.MaxValue, float.MaxValue, float.MaxValue);
        max = new Vector3(float.MinValue, float.MinValue, float.MinValue);
        bool any = false;
        UIWidget[] widgets = considerChildren ? content.GetComponentsInChildren<UIWidget>(considerInactive) : content.GetComponents<UIWidget>();
        foreach (UIWidget w in widgets)
        {
            if (!considerInactive && !w.enabled)
            {
                continue;
            }
            float x0, y0, x1, y1;
            w.GetLocalRect(out x0, out y0, out x1, out y1);
            Transform wt = w.transform;
            foreach (Vector3 corner in new[] { new Vector3(x0, y0, 0f), new Vector3(x0, y1, 0f), new Vector3(x1, y1, 0f), new Vector3(x1, y0, 0f) })
            {
                Vector3 v = relativeTo.InverseTransformPoint(wt.TransformPoint(corner));
                min = new Vector3(Mathf.Min(min.x, v.x), Mathf.Min(min.y, v.y), Mathf.Min(min.z, v.z));
                max = new Vector3(Mathf.Max(max.x, v.x), Mathf.Max(max.y, v.y), Mathf.Max(max.z, v.z));
            }
            any = true;
        }
        return any;
    }

    internal static float Lerp(float from, float to, float factor)
    {
        return from * (1f - factor) + to * factor;
    }
}

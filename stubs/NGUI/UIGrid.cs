// Stand-in for NGUI: UIGrid and UITable, which lay their active children out: the grid in cells of
// cellWidth x cellHeight (maxPerLine to a line), the table in rows and columns sized by the children's
// widgets. Both lay out on Start and when Reposition() is called.
using System;
using System.Collections.Generic;
using UnityEngine;

public class UIGrid : MonoBehaviour
{
    public enum Arrangement
    {
        Horizontal,
        Vertical,
    }

    public Arrangement arrangement = Arrangement.Horizontal;
    public UIWidget.Pivot pivot = UIWidget.Pivot.TopLeft;
    public int maxPerLine = 0;
    public float cellWidth = 200f;
    public float cellHeight = 200f;
    public bool hideInactive = true;

    // The children that take a cell, in their order.
    public List<Transform> GetChildList()
    {
        List<Transform> list = new List<Transform>();
        Transform myTrans = transform;
        for (int i = 0; i < myTrans.childCount; ++i)
        {
            Transform t = myTrans.GetChild(i);
            if (!hideInactive || t.gameObject.activeSelf)
            {
                list.Add(t);
            }
        }
        return list;
    }

    public void AddChild(Transform trans)
    {
        if (trans != null)
        {
            trans.parent = transform;
            Reposition();
        }
    }

    protected virtual void Start()
    {
        Reposition();
        enabled = false;
    }

    protected virtual void Update()
    {
        Reposition();
        enabled = false;
    }

    public virtual void Reposition()
    {
        List<Transform> list = GetChildList();
        int x = 0;
        int y = 0;
        int maxX = 0;
        int maxY = 0;
        foreach (Transform t in list)
        {
            float depth = t.localPosition.z;
            t.localPosition = arrangement == Arrangement.Horizontal
                ? new Vector3(cellWidth * x, -cellHeight * y, depth)
                : new Vector3(cellWidth * y, -cellHeight * x, depth);
            maxX = Math.Max(maxX, x);
            maxY = Math.Max(maxY, y);
            if (++x >= maxPerLine && maxPerLine > 0)
            {
                x = 0;
                ++y;
            }
        }
        if (pivot != UIWidget.Pivot.TopLeft)
        {
            Vector2 po = NGUIMath.GetPivotOffset(pivot);
            float fx;
            float fy;
            if (arrangement == Arrangement.Horizontal)
            {
                fx = NGUIMath.Lerp(0f, maxX * cellWidth, po.x);
                fy = NGUIMath.Lerp(-maxY * cellHeight, 0f, po.y);
            }
            else
            {
                fx = NGUIMath.Lerp(0f, maxY * cellWidth, po.x);
                fy = NGUIMath.Lerp(-maxX * cellHeight, 0f, po.y);
            }
            foreach (Transform t in list)
            {
                Vector3 pos = t.localPosition;
                t.localPosition = new Vector3(pos.x - fx, pos.y - fy, pos.z);
            }
        }
    }
}

public class UITable : MonoBehaviour
{
    public enum Direction
    {
        Down,
        Up,
    }

    public int columns = 0;
    public Direction direction = Direction.Down;
    public Vector2 padding = Vector2.zero;
    public bool hideInactive = true;

    private List<Transform> GetChildList()
    {
        List<Transform> list = new List<Transform>();
        Transform myTrans = transform;
        for (int i = 0; i < myTrans.childCount; ++i)
        {
            Transform t = myTrans.GetChild(i);
            if (!hideInactive || t.gameObject.activeSelf)
            {
                list.Add(t);
            }
        }
        return list;
    }

    protected virtual void Start()
    {
        Reposition();
        enabled = false;
    }

    protected virtual void LateUpdate()
    {
        Reposition();
        enabled = false;
    }

    // Each child's widgets give its box; a column is as wide as its widest box, a row as tall as its tallest
    // (both measured from the child's origin), and the boxes are placed top-left in their cells.
    public virtual void Reposition()
    {
        List<Transform> children = GetChildList();
        int count = children.Count;
        int rows = columns > 0 ? (count + columns - 1) / columns : (count > 0 ? 1 : 0);
        int cols = columns > 0 ? columns : count;
        Vector3[] mins = new Vector3[count];
        Vector3[] maxs = new Vector3[count];
        float[] colMin = new float[cols];
        float[] colMax = new float[cols];
        float[] rowMin = new float[rows];
        float[] rowMax = new float[rows];
        for (int i = 0; i < count; i++)
        {
            Transform t = children[i];
            Vector3 min;
            Vector3 max;
            if (!NGUIMath.WidgetExtent(t, t, !hideInactive, true, out min, out max))
            {
                min = Vector3.zero;
                max = Vector3.zero;
            }
            Vector3 scale = t.localScale;
            mins[i] = Vector3.Scale(min, scale);
            maxs[i] = Vector3.Scale(max, scale);
            int x = columns > 0 ? i % columns : i;
            int y = columns > 0 ? i / columns : 0;
            colMin[x] = Mathf.Min(colMin[x], mins[i].x);
            colMax[x] = Mathf.Max(colMax[x], maxs[i].x);
            rowMin[y] = Mathf.Min(rowMin[y], mins[i].y);
            rowMax[y] = Mathf.Max(rowMax[y], maxs[i].y);
        }
        float xOffset = 0f;
        float yOffset = 0f;
        for (int i = 0; i < count; i++)
        {
            Transform t = children[i];
            int x = columns > 0 ? i % columns : i;
            int y = columns > 0 ? i / columns : 0;
            float px = xOffset - mins[i].x + padding.x;
            float py = direction == Direction.Down
                ? -yOffset - maxs[i].y - padding.y
                : yOffset - mins[i].y + padding.y;
            t.localPosition = new Vector3(px, py, t.localPosition.z);
            xOffset += colMax[x] - colMin[x] + padding.x * 2f;
            if (columns > 0 && x == columns - 1)
            {
                xOffset = 0f;
                yOffset += rowMax[y] - rowMin[y] + padding.y * 2f;
            }
        }
    }
}

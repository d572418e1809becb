/*
 * Marks a pooled list item with the data index it currently shows; -1 until first assigned.
 */
using UnityEngine;

public class ScrollListItem : MonoBehaviour
{
    internal int Index;

    public ScrollListItem()
    {
        Index = -1;
    }

    public void SetIndex(int index)
    {
        if (Index != index)
        {
            Index = index;
        }
    }
}

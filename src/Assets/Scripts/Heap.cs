/// <summary>
/// The open set of TilePath's A* search: a binary heap of nodes that hands out the cheapest first and finds a node
/// in it at once through the node's HeapIndex.
/// </summary>
public class Heap<T> where T : Node
{
    private readonly T[] items;
    private int currentItemCount;

    public Heap(int maxHeapSize)
    {
        this.items = new T[maxHeapSize];
    }

    public int Count
    {
        get
        {
            return this.currentItemCount;
        }
    }

    public void Add(T item)
    {
        item.HeapIndex = this.currentItemCount;
        this.items[this.currentItemCount] = item;
        this.SortUp(item);
        this.currentItemCount++;
    }

    public T RemoveFirst()
    {
        T first = this.items[0];
        this.currentItemCount--;
        this.items[0] = this.items[this.currentItemCount];
        this.items[0].HeapIndex = 0;
        this.items[this.currentItemCount] = null;
        if (this.currentItemCount > 0)
        {
            this.SortDown(this.items[0]);
        }
        return first;
    }

    /// <summary>
    /// Moves a node up to its place after its cost has fallen.
    /// </summary>
    public void UpdateItem(T item)
    {
        this.SortUp(item);
    }

    public bool Contains(T item)
    {
        int index = item.HeapIndex;
        return index >= 0 && index < this.currentItemCount && object.ReferenceEquals(this.items[index], item);
    }

    private void SortDown(T item)
    {
        while (true)
        {
            int left = item.HeapIndex * 2 + 1;
            int right = item.HeapIndex * 2 + 2;
            if (left >= this.currentItemCount)
            {
                return;
            }

            int swapIndex = left;
            if (right < this.currentItemCount && this.items[right].CompareTo(this.items[left]) < 0)
            {
                swapIndex = right;
            }

            if (this.items[swapIndex].CompareTo(item) >= 0)
            {
                return;
            }
            this.Swap(item, this.items[swapIndex]);
        }
    }

    private void SortUp(T item)
    {
        while (item.HeapIndex > 0)
        {
            T parent = this.items[(item.HeapIndex - 1) / 2];
            if (item.CompareTo(parent) >= 0)
            {
                return;
            }
            this.Swap(item, parent);
        }
    }

    private void Swap(T a, T b)
    {
        this.items[a.HeapIndex] = b;
        this.items[b.HeapIndex] = a;
        int index = a.HeapIndex;
        a.HeapIndex = b.HeapIndex;
        b.HeapIndex = index;
    }
}

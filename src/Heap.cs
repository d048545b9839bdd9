using System;

public interface IHeapItem<T> : IComparable<T> {
    int HeapIndex { get; set; }
}

/// <summary>
/// A binary heap that hands out the item that compares highest first. Tile negates its comparison,
/// so the pathfinding open set gives the lowest fCost first.
/// </summary>
public class Heap<T> where T : IHeapItem<T> {
    T[] items;
    int currentItemCount;

    public Heap(int maxHeapSize) {
        items = new T[maxHeapSize];
    }

    public int Count {
        get { return currentItemCount; }
    }

    public void Add(T item) {
        item.HeapIndex = currentItemCount;
        items[currentItemCount] = item;
        SortUp(item);
        currentItemCount++;
    }

    public T RemoveFirst() {
        T firstItem = items[0];
        currentItemCount--;
        items[0] = items[currentItemCount];
        items[0].HeapIndex = 0;
        SortDown(items[0]);
        return firstItem;
    }

    /// <summary>
    /// Moves an item up after its cost was lowered.
    /// </summary>
    public void UpdateItem(T item) {
        SortUp(item);
    }

    /// <summary>
    /// Items keep their HeapIndex from earlier searches, so the slot must also hold this item.
    /// </summary>
    public bool Contains(T item) {
        return item.HeapIndex < currentItemCount && Equals(items[item.HeapIndex], item);
    }

    void SortUp(T item) {
        while (item.HeapIndex > 0) {
            T parentItem = items[(item.HeapIndex - 1) / 2];
            if (item.CompareTo(parentItem) <= 0) return;
            Swap(item, parentItem);
        }
    }

    void SortDown(T item) {
        while (true) {
            int childLeft = item.HeapIndex * 2 + 1;
            int childRight = childLeft + 1;
            if (childLeft >= currentItemCount) return;

            int swapIndex = childLeft;
            if (childRight < currentItemCount && items[childLeft].CompareTo(items[childRight]) < 0) swapIndex = childRight;
            if (item.CompareTo(items[swapIndex]) >= 0) return;
            Swap(item, items[swapIndex]);
        }
    }

    void Swap(T itemA, T itemB) {
        items[itemA.HeapIndex] = itemB;
        items[itemB.HeapIndex] = itemA;
        int itemAIndex = itemA.HeapIndex;
        itemA.HeapIndex = itemB.HeapIndex;
        itemB.HeapIndex = itemAIndex;
    }
}

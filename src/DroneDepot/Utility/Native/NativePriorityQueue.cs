using Unity.Collections;
using Unity.Collections.LowLevel.Unsafe;

namespace DroneDepot.Utility.Native
{
    /// <summary>
    /// A binary min-heap of items keyed by a float priority: Pop returns the item with the smallest
    /// priority, ties in any order. The storage grows past its initial capacity as items are pushed.
    /// </summary>
    [NativeContainer]
    public struct NativePriorityQueue<T> : System.IDisposable
                where T : unmanaged
    {
        struct Node
        {
            public T item;
            public float priority;
        }

        // heap[0] is the minimum; the children of slot i are slots 2i+1 and 2i+2.
        UnsafeList<Node> heap;

        public NativePriorityQueue(int initialCapacity, Allocator allocator)
        {
            heap = new UnsafeList<Node>(initialCapacity, allocator);
        }

        public int Length => heap.Length;

        /// <summary>
        /// The smallest priority. No check: the queue must not be empty.
        /// </summary>
        public unsafe float TopPriority()
        {
            return UnsafeUtility.ReadArrayElement<Node>(heap.Ptr, 0).priority;
        }

        public unsafe void Push(T item, float priority)
        {
            Node node = new Node() { item = item, priority = priority };
            heap.Add(node);

            // The new node rises from the end past every parent with a larger priority.
            int i = heap.Length - 1;
            while (i > 0)
            {
                int parent = (i - 1) / 2;
                Node above = UnsafeUtility.ReadArrayElement<Node>(heap.Ptr, parent);
                if (above.priority <= priority)
                    break;
                UnsafeUtility.WriteArrayElement(heap.Ptr, i, above);
                i = parent;
            }
            UnsafeUtility.WriteArrayElement(heap.Ptr, i, node);
        }

        /// <summary>
        /// Removes and returns the item with the smallest priority. No check: the queue must not be
        /// empty.
        /// </summary>
        public unsafe T Pop()
        {
            T top = UnsafeUtility.ReadArrayElement<Node>(heap.Ptr, 0).item;
            int last = heap.Length - 1;
            Node node = UnsafeUtility.ReadArrayElement<Node>(heap.Ptr, last);
            heap.RemoveAtSwapBack(last);

            // The former last node sinks from the root below every smaller child.
            int i = 0;
            while (2 * i + 1 < last)
            {
                int child = 2 * i + 1;
                if (child + 1 < last && UnsafeUtility.ReadArrayElement<Node>(heap.Ptr, child + 1).priority < UnsafeUtility.ReadArrayElement<Node>(heap.Ptr, child).priority)
                    child++;
                Node below = UnsafeUtility.ReadArrayElement<Node>(heap.Ptr, child);
                if (below.priority >= node.priority)
                    break;
                UnsafeUtility.WriteArrayElement(heap.Ptr, i, below);
                i = child;
            }
            if (last > 0)
                UnsafeUtility.WriteArrayElement(heap.Ptr, i, node);

            return top;
        }

        public void Dispose()
        {
            heap.Dispose();
        }
    }
}

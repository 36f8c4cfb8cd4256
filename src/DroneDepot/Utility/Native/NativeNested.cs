/*
 * Stores a fixed number of independently growing lists in native memory for use with Unity's job
 * system. An outer NativeArray holds one UnsafeList per slot, and all the lists share one
 * allocator. Slots start cleared, so a list must be created with Create before elements are added,
 * while GetListLength treats an uncreated slot as empty. Dispose frees each created list and then
 * the outer array.
 */
using System.Diagnostics;
using Unity.Burst;
using Unity.Mathematics;
using Unity.Collections;
using Unity.Collections.LowLevel.Unsafe;

namespace DroneDepot.Utility.Native
{
    [NativeContainer]
    [NativeContainerSupportsDeallocateOnJobCompletion]
    public struct NativeNested<T> : System.IDisposable
                where T : unmanaged
    {
        NativeArray<UnsafeList<T>> array;
        private Allocator allocator;

        public NativeNested(int capacity, Allocator allocator)
        {
            this.allocator = allocator;
            array = new NativeArray<UnsafeList<T>>(capacity, allocator, NativeArrayOptions.ClearMemory);
        }

        [Conditional("ENABLE_UNITY_COLLECTIONS_CHECKS")]
        void CheckRead()
        {

        }

        [Conditional("ENABLE_UNITY_COLLECTIONS_CHECKS")]
        void CheckWrite()
        {

        }

        public int Length => array.Length;

        public int GetListLength(int list)
        {
            if (!array[list].IsCreated)
            {
                return 0;
            }

            return array[list].Length;
        }

        /// <summary>
        /// Reads through the list's raw pointer, so index must be below that list's length.
        /// </summary>
        public unsafe T GetAt(int list, int index)
        {
            return UnsafeUtility.ReadArrayElement<T>(array[list].Ptr, index);
        }

        public void Create(int list, int initialCapacity)
        {
            array[list] = new UnsafeList<T>(initialCapacity, allocator);
        }

        public unsafe void Set(int list, int index, T value)
        {
            UnsafeUtility.WriteArrayElement(array[list].Ptr, index, value);
        }

        public void Append(int list, T value)
        {
            // UnsafeList is a struct, so it is copied out, changed and written back; without the
            // write-back the slot would keep the old length and pointer.
            UnsafeList<T> ulist = array[list];
            ulist.Add(value);
            array[list] = ulist;
        }

        public void ClearList(int list)
        {
            UnsafeList<T> ulist = array[list];
            ulist.Clear();
            array[list] = ulist;
        }

        /// <summary>
        /// Frees the list at toReplace, moves the list from toSwap into that slot and resets toSwap
        /// to default, so exactly one slot owns the moved memory.
        /// </summary>
        public void SwapAndDestroy(int toReplace, int toSwap)
        {
            var temp = array[toReplace];
            temp.Dispose();

            array[toReplace] = array[toSwap];
            array[toSwap] = default;
        }

        public void RemoveElement(int list, int index)
        {
            var ulist = array[list];
            // Moves the last element into the removed position, so element order is not kept.
            ulist.RemoveAtSwapBack(index);
            array[list] = ulist;
        }

        public void Dispose()
        {
            for (int i = 0; i < Length; i++)
            {
                if (array[i].IsCreated)
                {
                    array[i].Dispose();
                }
            }
            array.Dispose();
        }
    }
}

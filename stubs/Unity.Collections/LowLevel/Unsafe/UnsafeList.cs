// Stand-in for Unity.Collections.LowLevel.Unsafe (Unity Collections package): UnsafeList<T> (a value-type list
// whose Ptr points into unmanaged memory; copies share the elements but not Length), UnsafeUtility's element
// access, and the NativeContainer marker attributes.
using System;
using SysUnsafe = System.Runtime.CompilerServices.Unsafe;

namespace Unity.Collections.LowLevel.Unsafe
{
    public unsafe struct UnsafeList<T> : IDisposable where T : unmanaged
    {
        public T* Ptr;
        internal int m_length;
        internal int m_capacity;

        public UnsafeList(int initialCapacity, Allocator allocator, NativeArrayOptions options = NativeArrayOptions.UninitializedMemory)
        {
            // Never zero, so that a created list is told from default by its Ptr.
            m_capacity = Math.Max(initialCapacity, 4);
            Ptr = (T*)NativeAlloc.Alloc((long)m_capacity * sizeof(T), options);
            m_length = 0;
        }

        public bool IsCreated => Ptr != null;

        public int Length => m_length;

        public void Add(in T value)
        {
            if (m_length == m_capacity)
            {
                int capacity = m_capacity * 2;
                T* ptr = (T*)NativeAlloc.Alloc((long)capacity * sizeof(T), NativeArrayOptions.UninitializedMemory);
                Buffer.MemoryCopy(Ptr, ptr, (long)capacity * sizeof(T), (long)m_length * sizeof(T));
                NativeAlloc.Free(Ptr);
                Ptr = ptr;
                m_capacity = capacity;
            }
            Ptr[m_length++] = value;
        }

        public void Clear()
        {
            m_length = 0;
        }

        /// <summary>Removes the element at index by moving the last element into it.</summary>
        public void RemoveAtSwapBack(int index)
        {
            if ((uint)index >= (uint)m_length)
                throw new IndexOutOfRangeException($"Index {index} is out of range of '{m_length}' Length.");
            m_length--;
            Ptr[index] = Ptr[m_length];
        }

        public void Dispose()
        {
            NativeAlloc.Free(Ptr);
            Ptr = null;
            m_length = 0;
            m_capacity = 0;
        }
    }

    public static unsafe class UnsafeUtility
    {
        public static T ReadArrayElement<T>(void* source, int index) where T : struct
        {
            return SysUnsafe.Read<T>((byte*)source + (long)index * SysUnsafe.SizeOf<T>());
        }

        public static void WriteArrayElement<T>(void* destination, int index, T value) where T : struct
        {
            SysUnsafe.Write((byte*)destination + (long)index * SysUnsafe.SizeOf<T>(), value);
        }
    }

    [AttributeUsage(AttributeTargets.Struct)]
    public sealed class NativeContainerAttribute : Attribute
    {
    }

    [AttributeUsage(AttributeTargets.Struct)]
    public sealed class NativeContainerSupportsDeallocateOnJobCompletionAttribute : Attribute
    {
    }
}

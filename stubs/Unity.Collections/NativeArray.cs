// Stand-in for Unity.Collections' NativeArray<T> and NativeSlice<T> (Unity Collections package): handles over
// unmanaged memory. Copies of a handle share the memory; GetSubArray, Reinterpret and Slice alias it.
using System;
using System.Runtime.CompilerServices;

namespace Unity.Collections
{
    public unsafe struct NativeArray<T> : IDisposable where T : struct
    {
        internal byte* m_Buffer;
        internal int m_Length;
        internal Allocator m_AllocatorLabel;

        /// <summary>
        /// Unity throws ArgumentException when the allocator is None or Invalid. This stub only
        /// stores it, so an array made with Allocator.None is created, and Dispose never frees its
        /// memory.
        /// </summary>
        public NativeArray(int length, Allocator allocator, NativeArrayOptions options = NativeArrayOptions.ClearMemory)
        {
            if (length < 0)
                throw new ArgumentOutOfRangeException(nameof(length), "Length must be >= 0");
            m_Buffer = (byte*)NativeAlloc.Alloc((long)length * Unsafe.SizeOf<T>(), options);
            m_Length = length;
            m_AllocatorLabel = allocator;
        }

        public int Length => m_Length;

        public bool IsCreated => m_Buffer != null;

        public T this[int index]
        {
            get
            {
                CheckIndex(index);
                return Unsafe.Read<T>(m_Buffer + (long)index * Unsafe.SizeOf<T>());
            }
            set
            {
                CheckIndex(index);
                Unsafe.Write(m_Buffer + (long)index * Unsafe.SizeOf<T>(), value);
            }
        }

        void CheckIndex(int index)
        {
            if ((uint)index >= (uint)m_Length)
                throw new IndexOutOfRangeException($"Index {index} is out of range of '{m_Length}' Length.");
        }

        /// <summary>
        /// Frees the memory (a sub-array or reinterpreted view owns none). Other copies of this handle
        /// must not be used afterwards.
        /// </summary>
        public void Dispose()
        {
            if (m_Buffer == null)
                throw new ObjectDisposedException("The NativeArray is already disposed.");
            if (m_AllocatorLabel != Allocator.None)
                NativeAlloc.Free(m_Buffer);
            m_Buffer = null;
            m_Length = 0;
        }

        public NativeArray<T> GetSubArray(int start, int length)
        {
            if (start < 0 || length < 0 || start + length > m_Length)
                throw new ArgumentOutOfRangeException(nameof(start), $"Sub-array {start}..{start + length} is out of range of '{m_Length}' Length.");
            return new NativeArray<T>
            {
                m_Buffer = m_Buffer + (long)start * Unsafe.SizeOf<T>(),
                m_Length = length,
                m_AllocatorLabel = Allocator.None,
            };
        }

        public NativeArray<U> Reinterpret<U>() where U : struct
        {
            if (Unsafe.SizeOf<T>() != Unsafe.SizeOf<U>())
                throw new InvalidOperationException($"Types {typeof(T)} ({Unsafe.SizeOf<T>()}) and {typeof(U)} ({Unsafe.SizeOf<U>()}) must be the same size.");
            return new NativeArray<U> { m_Buffer = m_Buffer, m_Length = m_Length, m_AllocatorLabel = Allocator.None };
        }

        public static void Copy(NativeArray<T> src, T[] dst, int length)
        {
            if (length < 0 || length > src.m_Length || length > dst.Length)
                throw new ArgumentOutOfRangeException(nameof(length));
            for (int i = 0; i < length; i++)
                dst[i] = Unsafe.Read<T>(src.m_Buffer + (long)i * Unsafe.SizeOf<T>());
        }
    }

    /// <summary>
    /// Unity's NativeSlice keeps a stride, so it can view one field of larger elements. This stub
    /// has no stride, so its elements always lie one T apart.
    /// </summary>
    public unsafe struct NativeSlice<T> where T : struct
    {
        internal byte* m_Buffer;
        internal int m_Length;

        public NativeSlice(NativeArray<T> array, int start, int length)
        {
            var sub = array.GetSubArray(start, length);
            m_Buffer = sub.m_Buffer;
            m_Length = length;
        }

        public static implicit operator NativeSlice<T>(NativeArray<T> array)
        {
            return new NativeSlice<T> { m_Buffer = array.m_Buffer, m_Length = array.m_Length };
        }

        public int Length => m_Length;

        public T this[int index]
        {
            get
            {
                CheckIndex(index);
                return Unsafe.Read<T>(m_Buffer + (long)index * Unsafe.SizeOf<T>());
            }
            set
            {
                CheckIndex(index);
                Unsafe.Write(m_Buffer + (long)index * Unsafe.SizeOf<T>(), value);
            }
        }

        void CheckIndex(int index)
        {
            if ((uint)index >= (uint)m_Length)
                throw new IndexOutOfRangeException($"Index {index} is out of range of '{m_Length}' Length.");
        }
    }

    public static class NativeSliceExtensions
    {
        public static NativeSlice<T> Slice<T>(this NativeArray<T> thisArray, int start, int length) where T : struct
        {
            return new NativeSlice<T>(thisArray, start, length);
        }
    }
}

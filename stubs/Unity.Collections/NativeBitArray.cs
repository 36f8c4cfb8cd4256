// Stand-in for Unity.Collections' NativeBitArray (Unity Collections package): a handle over unmanaged
// 64-bit words; copies share the bits.
using System;

namespace Unity.Collections
{
    public unsafe struct NativeBitArray : IDisposable
    {
        ulong* m_Words;
        int m_Length;

        public NativeBitArray(int numBits, Allocator allocator, NativeArrayOptions options = NativeArrayOptions.ClearMemory)
        {
            m_Words = (ulong*)NativeAlloc.Alloc(((long)numBits + 63) / 64 * sizeof(ulong), options);
            m_Length = numBits;
        }

        public void Set(int pos, bool value)
        {
            CheckRange(pos, 1);
            ulong mask = 1UL << (pos & 63);
            if (value)
                m_Words[pos >> 6] |= mask;
            else
                m_Words[pos >> 6] &= ~mask;
        }

        /// <summary>True if every bit in pos..pos+numBits-1 is set.</summary>
        public bool TestAll(int pos, int numBits = 1)
        {
            CheckRange(pos, numBits);
            for (int i = pos; i < pos + numBits; i++)
            {
                if ((m_Words[i >> 6] & (1UL << (i & 63))) == 0)
                    return false;
            }
            return true;
        }

        void CheckRange(int pos, int numBits)
        {
            if (pos < 0 || numBits < 1 || pos + numBits > m_Length)
                throw new ArgumentException($"Bits {pos}..{pos + numBits - 1} are out of range of '{m_Length}' Length.");
        }

        public void Dispose()
        {
            NativeAlloc.Free(m_Words);
            m_Words = null;
            m_Length = 0;
        }
    }
}

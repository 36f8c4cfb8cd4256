// Stand-in for Unity.Collections' NativeHashMap<TKey,TValue> (Unity Collections package): an open-addressing
// hash table in unmanaged memory behind a handle; copies share it, and it grows when it fills.
using System;

namespace Unity.Collections
{
    public unsafe struct NativeHashMap<TKey, TValue> : IDisposable
        where TKey : unmanaged, IEquatable<TKey>
        where TValue : unmanaged
    {
        struct Table
        {
            public int count;
            public int size; // a power of two
            public bool* used;
            public TKey* keys;
            public TValue* values;
        }

        Table* m_Table;

        public NativeHashMap(int initialCapacity, Allocator allocator)
        {
            m_Table = (Table*)NativeAlloc.Alloc(sizeof(Table), NativeArrayOptions.ClearMemory);
            int size = 8;
            while (size < initialCapacity)
                size *= 2;
            Allocate(m_Table, size);
        }

        static void Allocate(Table* t, int size)
        {
            t->size = size;
            t->count = 0;
            t->used = (bool*)NativeAlloc.Alloc(size * sizeof(bool), NativeArrayOptions.ClearMemory);
            t->keys = (TKey*)NativeAlloc.Alloc((long)size * sizeof(TKey), NativeArrayOptions.UninitializedMemory);
            t->values = (TValue*)NativeAlloc.Alloc((long)size * sizeof(TValue), NativeArrayOptions.UninitializedMemory);
        }

        static void FreeArrays(Table* t)
        {
            NativeAlloc.Free(t->used);
            NativeAlloc.Free(t->keys);
            NativeAlloc.Free(t->values);
        }

        /// <summary>The slot holding key, or the empty slot where it would go.</summary>
        static int Find(Table* t, TKey key)
        {
            int mask = t->size - 1;
            int i = key.GetHashCode() & mask;
            while (t->used[i] && !t->keys[i].Equals(key))
                i = (i + 1) & mask;
            return i;
        }

        public bool TryAdd(TKey key, TValue item)
        {
            Table* t = m_Table;
            int i = Find(t, key);
            if (t->used[i])
                return false;
            if ((t->count + 1) * 4 > t->size * 3)
            {
                Grow(t);
                i = Find(t, key);
            }
            t->used[i] = true;
            t->keys[i] = key;
            t->values[i] = item;
            t->count++;
            return true;
        }

        static void Grow(Table* t)
        {
            Table old = *t;
            Allocate(t, old.size * 2);
            for (int j = 0; j < old.size; j++)
            {
                if (!old.used[j])
                    continue;
                int i = Find(t, old.keys[j]);
                t->used[i] = true;
                t->keys[i] = old.keys[j];
                t->values[i] = old.values[j];
                t->count++;
            }
            FreeArrays(&old);
        }

        public void Add(TKey key, TValue item)
        {
            if (!TryAdd(key, item))
                throw new ArgumentException($"An item with the same key has already been added: {key}");
        }

        public bool TryGetValue(TKey key, out TValue item)
        {
            int i = Find(m_Table, key);
            if (m_Table->used[i])
            {
                item = m_Table->values[i];
                return true;
            }
            item = default;
            return false;
        }

        /// <summary>
        /// Get only in this stub; Unity's indexer also has a setter that adds the key or replaces
        /// its value.
        /// </summary>
        public TValue this[TKey key]
        {
            get
            {
                if (TryGetValue(key, out TValue item))
                    return item;
                throw new ArgumentException($"Key: {key} is not present in the NativeHashMap.");
            }
        }

        public void Dispose()
        {
            FreeArrays(m_Table);
            NativeAlloc.Free(m_Table);
            m_Table = null;
        }
    }
}

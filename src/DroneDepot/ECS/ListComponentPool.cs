/*
 * Gives each entity a growable list of unmanaged values, kept in a nested native container whose
 * outer slots are packed densely like ComponentPool's components. The same sparse-to-dense
 * bookkeeping applies: indices maps entity ID to outer slot, entities maps slot back to owner, and
 * existence marks which IDs have a list. Creating a list appends an outer slot at Length, and
 * destroying one moves the last list into the vacated slot. ListComponentAccessor forwards element
 * operations to the nested container. It addresses a list by its ComponentIndex and an element by
 * its position within that list.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Unity.Burst;
using Unity.Collections;
using Unity.Collections.LowLevel.Unsafe;
using Unity.Jobs;

namespace DroneDepot.ECS
{
    /// <summary>
    /// Simple pool container for storing typed components. 
    /// Pool is full, not a ring buffer -- i.e. destroying all entities
    /// effectively resets the pool.
    /// </summary>
    public class ListComponentPool<T> : IComponentPool<T>, IEnumerable<ComponentIndex<T>>, IDisposablePool where T : unmanaged
    {
        public int Length { get; private set; }

        /// <summary>
        /// Outer slot i holds the list of the entity stored at entities[i]. It is created with
        /// capacity outer slots.
        /// </summary>
        private Utility.Native.NativeNested<T> components;
        private NativeArray<ComponentIndex<T>> indices;
        private NativeArray<Entity> entities;
        private NativeBitArray existence;

        public ListComponentPool(int capacity, World world)
        {
            components = new Utility.Native.NativeNested<T>(capacity, Allocator.Persistent);
            this.entities = new NativeArray<Entity>(capacity, Allocator.Persistent);
            indices = new NativeArray<ComponentIndex<T>>(world.maxID, Allocator.Persistent, NativeArrayOptions.ClearMemory);
            existence = new NativeBitArray(world.maxID, Allocator.Persistent, NativeArrayOptions.ClearMemory);

            Length = 0;

            world.registerPool(this);
        }

        // pool implementation

        public ComponentIndex<T> CreateListComponent(Entity entity, int initialCapacity = 0)
        {
            if (HasComponent(entity)) 
                throw new ArgumentException("Entity with ID " + entity.ID + " already has a component in this pool");
            // Capacity is checked against entities.Length, which was allocated with the same
            // capacity as the nested container.
            if (Length >= indices.Length || Length >= entities.Length) 
                throw new ArgumentException("Component pool capacity reached: " + Length);

            SetEntityIndex(entity, new ComponentIndex<T>(Length));
            // A list is created at the new dense slot with initialCapacity passed through. Its
            // contents are added later through the accessor.
            components.Create(Length, initialCapacity);
            
            Length++;
            existence.Set(entity.ID, true);

            // The returned index is valid only until the next DestroyListComponent, which may move
            // this list to another slot.
            return new ComponentIndex<T>(Length - 1);
        }

        public void DestroyListComponent(Entity entity)
        {
            if (!HasComponent(entity)) {
                throw new ArgumentException("Entity with ID " + entity.ID + " does not have a component in this pool");
            }

            // Swap-and-pop as in ComponentPool: with Length 3 and owners [A, B, C], destroying B
            // remaps C to slot 1, and Length becomes 2.
            Length--;

            var index = indices[entity.ID];
            var other = entities[Length];

            SetEntityIndex(other, index);
            // The nested container receives the freed slot and the former last slot, so the last
            // list can fill the gap.
            components.SwapAndDestroy(index.value, Length);
            existence.Set(entity.ID, false);
        }

        public void Dispose()
        {
            components.Dispose();
            indices.Dispose();
            entities.Dispose();
            existence.Dispose();
        }

        // readers

        public ListComponentAccessor<T> GetComponents()
        {
            // Unlike the other readers, no Length is captured here; the accessor's Length comes
            // from the nested container.
            return new ListComponentAccessor<T>(components);
        }

        public EntityReader<T> GetEntities()
        {
            return new EntityReader<T>(entities, Length);
        }

        public IndexReader<T> GetIndices()
        {
            // Spans every entity ID, since lookups are by ID rather than by dense slot.
            return new IndexReader<T>(indices, indices.Length, existence);
        }

        // helper methods

        void SetEntityIndex(Entity entity, ComponentIndex<T> index)
        {
            indices[entity.ID] = index;
            entities[index.value] = entity;
        }

        bool HasComponent(Entity entity)
        {
            // Single-bit test of this entity ID in existence.
            return existence.TestAll(entity.ID, 1);
        }

        public IEnumerator<ComponentIndex<T>> GetEnumerator() 
        {
            // Yields outer slot positions 0 to Length-1 for use with ListComponentAccessor.
            for (int i = 0; i < Length; i++) {
                yield return new ComponentIndex<T>(i);
            }
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }
    }

    [NativeContainer]
    public struct ListComponentAccessor<T> where T : unmanaged
    {
        /// <summary>
        /// Nested container passed in by GetComponents. Each call gives it the outer slot from
        /// ComponentIndex.value plus, where needed, an element position inside that list.
        /// </summary>
        Utility.Native.NativeNested<T> array;

        public ListComponentAccessor(Utility.Native.NativeNested<T> nested)
        {
            this.array = nested;
        }

        [System.Diagnostics.Conditional("ENABLE_UNITY_COLLECTIONS_CHECKS")]
        void CheckRead()
        {
            
        }

        [System.Diagnostics.Conditional("ENABLE_UNITY_COLLECTIONS_CHECKS")]
        void CheckWrite()
        {
            
        }

        public int Length { get { return array.Length; } }

        // list management

        public int GetListLength(ComponentIndex<T> list_index)
        {
            // Number of elements in the list at this outer slot.
            return array.GetListLength(list_index.value);
        }


        // inner list interactions

        public T Read(ComponentIndex<T> list_index, int element_index)
        { 
            return ReadByInt(list_index.value, element_index); 
        }

        public void Write(ComponentIndex<T> list_index, int element_index, T value) 
        { 
            WriteByInt(list_index.value, element_index, value);
        }

        public void Append(ComponentIndex<T> list_index, T value)
        {
            AppendByInt(list_index.value, value);
        }

        /// <summary>
        /// Only the list's elements are affected. Existence and Length are untouched, so the entity
        /// still owns its list component.
        /// </summary>
        public void ClearList(ComponentIndex<T> list_index) 
        {
            ClearListByInt(list_index.value);
        }

        public void RemoveElement(ComponentIndex<T> list_index, int element_index) 
        {
            RemoveByInt(list_index.value, element_index);
        }

        // container implementation

        T ReadByInt(int i, int element_index)
        {
            
            return array.GetAt(i, element_index);
        }

        void WriteByInt(int i, int element_index, T value)
        {
            
            array.Set(i, element_index, value);
        }

        void AppendByInt(int i, T value)
        {
            
            array.Append(i, value);
        }

        void RemoveByInt(int i, int element_index)
        {
            
            array.RemoveElement(i, element_index);
        }

        void ClearListByInt(int i)
        { 
            
            array.ClearList(i);
        }
    }
}

/*
 * Stores one unmanaged component per entity in densely packed native arrays, with sparse lookup
 * tables sized by the world's entity ID range. A ComponentIndex<T> names a dense slot. indices
 * maps entity ID to slot, entities maps slot back to entity, and a bit array records which entity
 * IDs currently own a component. Creation appends at the end, and destruction moves the last
 * component into the freed slot, so the first Length slots stay filled. The readers wrap slices
 * that capture Length when created, so fetch them again after components are added or removed.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Unity.Collections;
using Unity.Collections.LowLevel.Unsafe;

namespace DroneDepot.ECS
{
    /// <summary>
    /// Maps an int to a component stored by ComponentPool of the same type
    /// </summary>
    public readonly struct ComponentIndex<T> : IEquatable<ComponentIndex<T>> 
    {
        /// <summary>
        /// Dense slot position inside one pool. The type parameter makes an index for one component
        /// type a different type from an index for another.
        /// </summary>
        public readonly int value;

        public ComponentIndex(int value) 
        { 
            this.value = value;
        }

        public bool Equals(ComponentIndex<T> other) 
        {
            return value == other.value;
        }

        public override int GetHashCode()
        {
            // Equality depends only on value, and the hash is that value's hash plus a fixed
            // offset, so equal indexes hash alike.
            var hashCode = -1584136870;
            hashCode = hashCode + value.GetHashCode();
            return hashCode;
        }

        public static bool operator ==(ComponentIndex<T> x, ComponentIndex<T> y) 
        {
            return x.Equals(y);
        }

        public static bool operator !=(ComponentIndex<T> x, ComponentIndex<T> y)
        {
            return !x.Equals(y);
        }

        public override bool Equals(object o)
        {
            if (!(o is ComponentIndex<T>)) 
                return false;
            
            return this == (ComponentIndex<T>) o;
        }
    }

    /// <summary>
    /// Simple pool container for storing typed components. 
    /// Pool is full, not a ring buffer -- i.e. destroying all entities
    /// effectively resets the pool.
    /// </summary>
    public class ComponentPool<T> : IComponentPool<T>, IEnumerable<ComponentIndex<T>>, IDisposablePool where T: unmanaged
    {
        /// <summary>
        /// Count of live components, which always sit at slots 0 to Length-1.
        /// </summary>
        public int Length { get; private set; }

        private NativeArray<T> components;
        /// <summary>
        /// Sized by world.maxID rather than capacity, so any entity ID can index it directly.
        /// Entries for entities without a component are left stale and mean something only when the
        /// existence bit is set.
        /// </summary>
        private NativeArray<ComponentIndex<T>> indices;
        /// <summary>
        /// Reverse map from dense slot to owning entity. It is needed to find whose index must
        /// change when the last slot is moved.
        /// </summary>
        private NativeArray<Entity> entities;
        private NativeBitArray existence;

        public ComponentPool(int capacity, World world)
        {
            this.components = new NativeArray<T>(capacity, Allocator.Persistent);
            this.entities = new NativeArray<Entity>(capacity, Allocator.Persistent);
            // ClearMemory makes every existence bit start false, so no entity owns a component
            // until CreateComponent.
            indices = new NativeArray<ComponentIndex<T>>(world.maxID, Allocator.Persistent, NativeArrayOptions.ClearMemory);
            existence = new NativeBitArray(world.maxID, Allocator.Persistent, NativeArrayOptions.ClearMemory);

            // Registering lets World.Dispose free this pool's native memory along with its own.
            world.registerPool(this);
        }

        // pool implementation

        public ComponentIndex<T> CreateComponent(T component, Entity entity)
        {
            if (HasComponent(entity)) 
                throw new ArgumentException("Entity with ID " + entity.ID + " already has a component in this pool");
            // Two limits apply: the pool's own capacity and the world's ID range.
            if (Length >= indices.Length || Length >= components.Length) 
                throw new ArgumentException("Component pool capacity reached: " + Length);

            // The new component always goes to slot Length; with Length 2, the entity maps to slot
            // 2 and Length becomes 3.
            SetEntityIndex(entity, new ComponentIndex<T>(Length));
            components[Length] = component;
            Length++;
            existence.Set(entity.ID, true);

            return new ComponentIndex<T>(Length - 1);
        }

        public void DestroyComponent(Entity entity)
        {
            if (!HasComponent(entity)) {
                throw new ArgumentException("Entity with ID " + entity.ID + " does not have a component in this pool");
            }

            // Swap-and-pop: with Length 3 and entities [A, B, C], destroying A sets Length to 2,
            // points C at slot 0 and copies C's component there, leaving [C, B].
            Length--;

            var index = indices[entity.ID];
            var other = entities[Length];

            // The moved entity's slot changes, so a ComponentIndex held for it from before this
            // call now points at the wrong place. When the destroyed entity was last, it is
            // remapped to its own slot and nothing moves.
            SetEntityIndex(other, index);
            components[index.value] = components[Length];
            existence.Set(entity.ID, false);
        }

        // readers

        public ComponentAccessor<T> GetComponents()
        {
            // The slice covers only the live components and shares the pool's memory, so Write
            // changes the pool directly.
            return new ComponentAccessor<T>(components, Length);
        }

        public EntityReader<T> GetEntities()
        {
            return new EntityReader<T>(entities, Length);
        }

        public IndexReader<T> GetIndices()
        {
            // Spans the full ID range rather than Length, because lookups are by entity ID.
            return new IndexReader<T>(indices, indices.Length, existence);
        }

        public void Dispose()
        {
            components.Dispose();
            indices.Dispose();
            entities.Dispose();
            existence.Dispose();
        }

        // helper methods

        void SetEntityIndex(Entity entity, ComponentIndex<T> index)
        {
            indices[entity.ID] = index;
            entities[index.value] = entity;
        }

        bool HasComponent(Entity entity)
        {
            // TestAll with a count of 1 checks the single bit for this entity ID.
            return existence.TestAll(entity.ID, 1);
        }

        public IEnumerator<ComponentIndex<T>> GetEnumerator() 
        {
            // Yields dense slot positions, not entities. Pair them with GetEntities or
            // GetComponents to read what lives there.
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
    public struct ComponentAccessor<T> : IEnumerable<T> where T : unmanaged
    {
        [NativeDisableParallelForRestriction]
        NativeSlice<T> slice;

        public ComponentAccessor(NativeArray<T> array, int length)
        {
            // Length is fixed here; components added afterwards fall outside the slice.
            slice = array.Slice(0, length);
            
        }

        [System.Diagnostics.Conditional("ENABLE_UNITY_COLLECTIONS_CHECKS")]
        void CheckRead()
        {
            
        }

        [System.Diagnostics.Conditional("ENABLE_UNITY_COLLECTIONS_CHECKS")]
        void CheckWrite()
        {
            
        }
        
        public int Length { get { return slice.Length; } }

        public T Read(ComponentIndex<T> index)
        { 
            return ReadByInt(index.value); 
        }

        public T ReadByInt(int i)
        {
            
            // i is a dense slot position and must be below the captured Length.
            return slice[i];
        }

        public void Write(ComponentIndex<T> index, T value) 
        { 
            // Writes straight into the pool's storage.
            slice[index.value] = value;
        }

        // enumerable interface

        public IEnumerator<T> GetEnumerator()
        {
            for (int i = 0; i < Length; i++) {
                yield return slice[i];
            }
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }
    }

    [NativeContainer]
    public struct EntityReader<T> : IEnumerable<Entity>
    {
        NativeSlice<Entity> slice;

        public EntityReader(NativeArray<Entity> array, int length)
        {
            slice = array.Slice(0, length);
        }

        [System.Diagnostics.Conditional("ENABLE_UNITY_COLLECTIONS_CHECKS")]
        void CheckRead()
        {
            
        }

        public int Length { get { return slice.Length; } }

        public Entity Read(ComponentIndex<T> index)
        {
            return ReadByInt(index.value);
        }

        public Entity ReadByInt(int i) 
        {
            // Returns the entity that owns dense slot i.
            return slice[i];
        }

        // enumerable interface

        public IEnumerator<Entity> GetEnumerator()
        {
            for (int i = 0; i < Length; i++) {
                yield return slice[i];
            }
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }
    }

    [NativeContainer]
    public struct IndexReader<T> where T : unmanaged
    {
        NativeSlice<ComponentIndex<T>> slice;
        NativeBitArray existence;

        public IndexReader(NativeArray<ComponentIndex<T>> array, int length, NativeBitArray existence)
        {
            slice = array.Slice(0, length);
            this.existence = existence;
        }

        [System.Diagnostics.Conditional("ENABLE_UNITY_COLLECTIONS_CHECKS")]
        void CheckRead()
        {
            
        }

        public bool HasComponent(Entity entity) 
        {
            return existence.TestAll(entity.ID, 1);
        }

        public ComponentIndex<T> Read(Entity entity)
        {
            // Existence is not checked here. For an entity without a component, this returns
            // whatever slot was last stored for that ID, or slot 0 if none ever was, so test
            // HasComponent first.
            return slice[entity.ID];
        }
    }
}

/*
 * Hands out integer-identified entities up to a fixed maxID and tracks the component pools that
 * must be freed with it. New IDs are issued upward from 1, with 0 reserved for Entity.Null.
 * Destroyed IDs go onto a free list threaded through the entities array itself and are reused,
 * most recently destroyed first, before any new ID is issued. Each create, destroy and lookup
 * touches a constant number of slots.
 */
using System;
using System.Collections.Generic;
using Unity.Collections;

namespace DroneDepot.ECS
{
    public readonly struct Entity : IEquatable<Entity>
    {
        public readonly int ID;

        /// <summary>
        /// ID 0 is never issued by CreateEntity, so it marks the absence of an entity.
        /// </summary>
        public static Entity Null { get { return new Entity(0); }}

        public Entity(int ID)
        {
            this.ID = ID;
        }

        public bool Equals(Entity other)
        {
            return this.ID == other.ID;
        }

        public override int GetHashCode()
        {
            // Equality and hash depend only on ID; the hash is the ID's hash plus a fixed offset.
            return 1213502048 + ID.GetHashCode();
        }

        public static bool operator ==(Entity x, Entity y)
        {
            return x.Equals(y);
        }

        public static bool operator !=(Entity x, Entity y)
        {
            return !x.Equals(y);
        }

        public override bool Equals(object o)
        {
            if (!(o is Entity)) 
                return false;
            
            return this == (Entity) o;
        }
    }


    /// Manages all existing Entities with fake destruction for save stability -- O(1) for everything
    public class World
    {
        public readonly int maxID;

        private int nextFree = 1; // ignore 0 for the null entity
        /// <summary>
        /// Head of the free list of destroyed IDs. 0 means the list is empty, which works because
        /// ID 0 is never handed out.
        /// </summary>
        int recycleNext = 0;

        /// <summary>
        /// A live entity's slot holds that entity; a destroyed one's slot holds the next ID in the
        /// free list.
        /// </summary>
        private NativeArray<Entity> entities;
        List<IDisposablePool> pools = new List<IDisposablePool>();

        public World(int maxID)
        {
            this.maxID = maxID;
            entities = new NativeArray<Entity>(maxID, Allocator.Persistent);
        }

        public Entity CreateEntity()
        {
            Entity entity;
            
            if (recycleNext != 0) { // reclaim from the list
                entity = new Entity(recycleNext);
                // Pops the list head; the reclaimed slot stores the next destroyed ID.
                recycleNext = entities[recycleNext].ID;
            } else { // create a new one until we hit the cap
                if (nextFree >= maxID) {
                    throw new ArgumentException("Maximum number of entities reached: " + nextFree);
                }
                entity = new Entity(nextFree);
                nextFree++;
            }

            entities[entity.ID] = entity;
            
            return entity;
        }

        public void DestroyEntity(Entity entity)
        {
            // Pushes onto the free list: destroying 3 then 5 leaves slot 3 holding 0, slot 5
            // holding 3 and recycleNext at 5, so the next two creations return 5 then 3.
            entities[entity.ID] = new Entity(recycleNext);
            recycleNext = entity.ID;
                      
        }

        public bool HasEntity(Entity entity)
        {
            // IDs at or above nextFree were never issued.
            if (entity.ID == 0 || entity.ID >= nextFree) {
                return false;
            }

            // A destroyed slot holds a free-list link rather than the entity itself, which is how
            // live entities are told apart from destroyed ones.
            return entities[entity.ID].Equals(entity);
        }

        // disposal

        public void registerPool(IDisposablePool pool) {
            pools.Add(pool);
        }

        public void Dispose()
        {
            entities.Dispose();
            foreach (var pool in pools) {
                pool.Dispose();
            }
        }
    }
}

/*
 * Disposable, enumerable pool of unmanaged components that can be read by entity or by index.
 */
using System.Collections.Generic;

namespace DroneDepot.ECS
{
    public interface IComponentPool<T> : IEnumerable<ComponentIndex<T>>, IDisposablePool where T : unmanaged
    {
        public EntityReader<T> GetEntities();

        public IndexReader<T> GetIndices();
    }
}

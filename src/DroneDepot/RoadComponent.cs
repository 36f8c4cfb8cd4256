using Unity.Mathematics;
using System;
using DroneDepot.ECS;

namespace DroneDepot
{
    /// <summary>
    /// Stores data for a <see cref="Road"/> segment between two nodes
    /// </summary>
    [Serializable]
    public struct RoadComponent
    {
        /// <summary>
        /// Each end node has its own next-road link, so roads chain from either end.
        /// </summary>
        public Entity nodeA;
        public Entity nodeB;
        public Entity nextRoadA;
        public Entity nextRoadB;
    }
}

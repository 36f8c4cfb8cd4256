using Unity.Mathematics;
using System;
using DroneDepot.ECS;

namespace DroneDepot
{
    /// <summary>
    /// Stores data for a <see cref="RoadNode"/> entity, part of a <see cref="Road"/> road-net.
    /// </summary>
    [Serializable]
    public struct RoadNodeComponent
    {
        /// <summary>
        /// Marks which road a node belongs to and that road's head entity.
        /// </summary>
        public ushort roadNumber;
        public Entity roadHead;
    }
}

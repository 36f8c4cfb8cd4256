/*
 * Path progress: the destination entity, the current step and a range.
 */
using DroneDepot.ECS;
using System;
using Unity.Collections.LowLevel.Unsafe;

namespace DroneDepot
{
    [Serializable]
    public struct PathComponent
    {
        public Entity destination;
        public ushort step;
        public float range;
    }
}

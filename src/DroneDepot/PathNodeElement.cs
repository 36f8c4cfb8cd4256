/*
 * Holds a single path node entity.
 */
using Unity.Mathematics;
using System;
using DroneDepot.ECS;

namespace DroneDepot
{
    [Serializable]
    public struct PathNodeElement
    {
        public Entity node;
    }
}

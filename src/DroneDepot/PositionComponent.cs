using Unity.Mathematics;
using System;

namespace DroneDepot
{
    /// <summary>
    /// Stores spacial position for an object
    /// </summary>
    [Serializable]
    public struct PositionComponent
    {
        public float3 position;
    }
}

/*
 * Start and end of a trajectory, each stored as a float4.
 */
using Unity.Mathematics;
using System;

namespace DroneDepot
{
    [Serializable]
    public struct TrajectoryComponent
    {
        public float4 start;
        public float4 end;
    }
}

/*
 * The two endpoints of a rendered line segment.
 */
using Unity.Collections;
using System;
using Unity.Mathematics;

namespace DroneDepot
{
    [Serializable]
    public struct LineRendererComponent
    {
        public float3 positionA;
        public float3 positionB;
    }
}

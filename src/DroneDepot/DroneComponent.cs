/*
 * Drone state: its home entity and a landing byte.
 */
using DroneDepot.ECS;
using System;

namespace DroneDepot
{
    [Serializable]
    public struct DroneComponent
    {
        public Entity home;
        public byte landing;
    }
}

/*
 * Blimp state: the route entity it serves, a loaded delivery count and an outgoing byte.
 */
using DroneDepot.ECS;
using System;

namespace DroneDepot
{
    [Serializable]
    public struct BlimpComponent
    {
        public Entity route;
        public ushort loadedDeliveries;
        public byte outgoing;
    }
}

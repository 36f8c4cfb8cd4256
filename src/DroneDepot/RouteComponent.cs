using DroneDepot.ECS;
using System;

namespace DroneDepot
{
    /// <summary>
    /// A transport route between two depots
    /// </summary>
    [Serializable]
    public struct RouteComponent
    {
        /// <summary>
        /// Connects a home depot to a destination depot and tracks the blimp loading there.
        /// </summary>
        public Entity home;
        public Entity destination;
        public float distance;
        public Entity loadingBlimp;
    }
}

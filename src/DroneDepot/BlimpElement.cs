using DroneDepot.ECS;
using System;

namespace DroneDepot
{
    /// <summary>
    /// Used to hold Blimp Elements for Depots and Routes
    /// </summary>
    [Serializable]
    public struct BlimpElement
    {
        /// <summary>
        /// Wraps one entity handle so it can be stored as a list element.
        /// </summary>
        public Entity entity;
    }
}

using DroneDepot.CityProto;
using System;

namespace DroneDepot
{
    /// <summary>
    /// Represents tile some on some Depot
    /// </summary>
    [Serializable]
    public struct DepotSquareElement
    {
        /// <summary>
        /// The tile's type together with its level.
        /// </summary>
        public SquareType type;
        public ushort level;
    }
}

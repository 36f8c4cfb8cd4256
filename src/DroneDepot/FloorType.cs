namespace DroneDepot
{
    /// <summary>
    /// Type of floor tile - represent areas of a Depot
    /// </summary>
    public enum FloorType
    {
        /// <summary>
        /// A standard tile
        /// </summary>
        tile,
        /// <summary>
        /// Outside of shop - weather can cause damage
        /// </summary>
        outside,
        /// <summary>
        /// Walls of shop - can be damaged
        /// </summary>
        wall,
    }
}

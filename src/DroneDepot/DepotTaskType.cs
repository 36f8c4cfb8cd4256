namespace DroneDepot
{
    /// <summary>
    /// A type of DepotTask that a Worker or Machine is assigned to
    /// </summary>
    public enum DepotTaskType
    {
        /// <summary>
        /// Has no output or intention
        /// </summary>
        None,
        /// <summary>
        /// Transports pallets
        /// </summary>
        Transport,
        /// <summary>
        /// Operates a machine or a process for hours
        /// </summary>
        Operate
    }
}

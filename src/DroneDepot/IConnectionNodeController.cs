using UnityEngine;

namespace DroneDepot
{
    /// <summary>
    /// Allows an object to implement the [Route] system
    /// </summary>
    public interface IConnectionNodeController
    {
        /// <summary>
        /// Provides the connection node and a transport target for a worker on a given connection.
        /// </summary>
        ConnectionNode GetNode();
        TransportTarget GetTransportTarget(DepotConnection connection, Worker worker, TaskData taskData);
    }
}

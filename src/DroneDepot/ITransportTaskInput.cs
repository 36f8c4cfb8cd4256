namespace DroneDepot
{
    /// <summary>
    /// Used by <see cref="UnloadingDockInteractable"/>, <see cref="Station"/> and <see cref="Carrier"/> to accept pallets from <see cref="Worker"/>
    /// </summary>
    public interface ITransportTaskInput
    {
        /// <summary>
        /// Accepts pallets at its node, giving a target for each transport task.
        /// </summary>
        ConnectionNode node { get; }
        TransportTarget GetInputTarget(TransportTask task, TaskData taskData);
    }
}

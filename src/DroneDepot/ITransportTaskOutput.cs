namespace DroneDepot
{
    /// <summary>
    /// Used by <see cref="LoadingDockInteractable"/>, <see cref="Station"/> and <see cref="Carrier"/> to produce pallets for <see cref="Worker"/>
    /// </summary>
    public interface ITransportTaskOutput
    {
        /// <summary>
        /// Produces pallets at its node, giving a target for each transport task.
        /// </summary>
        ConnectionNode node { get; }
        TransportTarget GetOutputTarget(TransportTask task, TaskData taskData);
    }
}

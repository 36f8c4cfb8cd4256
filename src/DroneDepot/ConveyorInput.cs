/*
 * A conveyor end that registers itself as its supervisor's input while spawned. It offers itself
 * and its worker slot as the transport target for tasks and connections.
 */
using UnityEngine;
using Vodeo;

namespace DroneDepot
{
    public class ConveyorInput : ConveyorTerminus, ITransportTaskInput, IConnectionNodeController
    {
        public override void Spawn(IDepotSpawnEntity prefab, Cell cell, Vector3Int direction)
        {
            base.Spawn(prefab, cell, direction);
            // Runs after the base Spawn, which hands the supervisor its depot. Unspawn clears the
            // input before the base clears the depot, in the reverse order.
            supervisor.SetInput(this);
        }

        public override void Unspawn()
        {
            supervisor.ClearInput();
            base.Unspawn();
        }

        public TransportTarget GetInputTarget(TransportTask task, TaskData taskData)
        {
            TransportTarget transportTarget = new TransportTarget();
            transportTarget.container = this;
            transportTarget.slot = slot;
            return transportTarget;
        }

        public ConnectionNode GetNode() => node;

        /// <summary>
        /// The task passed on comes from the connection's input supervisor.
        /// </summary>
        public TransportTarget GetTransportTarget(DepotConnection connection, Worker worker, TaskData taskData) => GetInputTarget(connection.input.supervisor.transportTask, taskData);
    }
}

/*
 * A conveyor end that registers itself as its supervisor's output while spawned. It requests a
 * transport worker each time an object lands on it. It holds at most one object at a time, and
 * each request carries a condition that holds while anything remains on the belt.
 */
using UnityEngine;
using Vodeo;

namespace DroneDepot
{
    public class ConveyorOutput : ConveyorTerminus, ITransportTaskOutput, IConnectionNodeController
    {
        private DepotConnection pendingConnection;

        void OnEnable()
        {
            onObjectAdded += OnObjectAdded;
        }

        void OnDisable()
        {
            onObjectAdded -= OnObjectAdded;
        }

        public override void Spawn(IDepotSpawnEntity prefab, Cell cell, Vector3Int direction)
        {
            base.Spawn(prefab, cell, direction);
            // Registration follows the base Spawn so the supervisor already has its depot; Unspawn
            // undoes both in the reverse order.
            supervisor.SetOutput(this);
        }

        public override void Unspawn()
        {
            supervisor.ClearOutput();
            base.Unspawn();
        }

        protected override bool IsSpotAvailable(float min, float max)
        {
            if (!base.IsSpotAvailable(min, max)) return false;

            return depotObjects.Count == 0;
        }

        public TransportTarget GetOutputTarget(TransportTask task, TaskData taskData)
        {
            TransportTarget transportTarget = new TransportTarget();
            transportTarget.container = this;
            transportTarget.slot = slot;
            return transportTarget;
        }

        public ConnectionNode GetNode() => node;

        /// <summary>
        /// The task is taken from the connection's input side, not from this output's own
        /// supervisor.
        /// </summary>
        public TransportTarget GetTransportTarget(DepotConnection connection, Worker worker, TaskData taskData) => GetOutputTarget(connection.input.supervisor.transportTask, taskData);

        private void OnObjectAdded(DepotObject depotObject)
        {
           // The lambda reads depotObjects each time it is evaluated, so the condition turns false
           // once the object has left this conveyor.
           supervisor.RequestTransportWorker(
                new TaskData(() => depotObjects.Count > 0), depotObject);
        }
    }
}

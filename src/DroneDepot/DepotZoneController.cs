/*
 * Binds a DepotZone to its view and to a WorkerSupervisor and keeps them in step as cells change.
 * For storage zones it creates a child ConnectionNode, gives it to the zone, and registers itself
 * as the supervisor's transport input and output. Every cell change recenters the node on the
 * zone's average coordinates and rebuilds the supervisor's transport slots from the zone's
 * shelves. SetZone must come before ClearZone, since ClearZone unsubscribes from the zone that
 * SetZone stored.
 */
using System.Collections.Generic;
using UnityEngine;
using Vodeo;

namespace DroneDepot
{
    public class DepotZoneController : MonoBehaviour, ITransportTaskInput, ITransportTaskOutput
    {
        public DepotZoneView view;
        public WorkerSupervisor supervisor;

        public DepotZone zone { get; private set; }

        public DepotGrid grid { get; private set; }
        public ConnectionNode node { get; set; }

        List<WorkerSlot> slots = new List<WorkerSlot>();

        public void SetZone(DepotZone zone, DepotGrid grid)
        {
            this.zone = zone;
            this.grid = grid;

            // The view subscribes to the zone before this controller does, so on each cell change
            // the marker exists before UpdateZone runs.
            view.ShowZone(zone, grid);
            supervisor.SetDepot(zone.depot);

            if (zone.type == DepotZone.Type.Storage)
            {
                var nodeObject = new GameObject("Node");
                nodeObject.transform.SetParent(transform, false);
                node = nodeObject.AddComponent<ConnectionNode>();
                zone.node = node;

                supervisor.SetInput(this);
                supervisor.SetOutput(this);
            }

            zone.onAddCell += UpdateZone;
            zone.onRemoveCell += UpdateZone;
            zone.onTransportRequest += OnTransportRequest;

            // The argument is ignored; this call places the node and slots for cells the zone
            // already has.
            UpdateZone(Vector3Int.zero);
        }

        public void ClearZone()
        {
            view.ClearZone();

            zone.onAddCell -= UpdateZone;
            zone.onRemoveCell -= UpdateZone;
            zone.onTransportRequest -= OnTransportRequest;
            zone = null;
            grid = null;

            supervisor.ClearInput();
            supervisor.ClearOutput();
            supervisor.ClearDepot();

            if (node != null)
            {
                Destroy(node.gameObject);
            }
        }

        void UpdateZone(Vector3Int changedCoords)
        {
            // An empty zone is skipped, which keeps UpdateNode from dividing by a zero count; the
            // node and slots keep their last state.
            if (zone.cellCoords.Count == 0)
            {
                return;
            }

            UpdateNode();
            UpdateSlots();
        }

        void UpdateNode()
        {
            if (node == null)
            {
                return;
            }

            var avgCoords = Vector3.zero;

            foreach (var coord in zone.cellCoords)
            {
                avgCoords += coord;
            }

            // Example: cells (0,0,0), (2,0,0) and (1,0,3) average to (1,0,1).
            avgCoords /= zone.cellCoords.Count;

            node.transform.position = grid.CoordsToWorld(avgCoords);
        }

        void UpdateSlots()
        {
            // Slots are rebuilt in full on every change: all old slots are removed and every
            // current shelf's slot is re-added.
            foreach (var slot in slots)
            {
                supervisor.RemoveTransportSlot(slot);
            }

            slots.Clear();

            foreach (var shelf in zone.GetShelves())
            {
                supervisor.AddTransportSlot(shelf.slot);
                slots.Add(shelf.slot);
            }
        }

        public TransportTarget GetInputTarget(TransportTask task, TaskData taskData)
        {
            var target = new TransportTarget();

            target.zone = zone;

            return target;
        }

        public TransportTarget GetOutputTarget(TransportTask task, TaskData taskData)
        {
            // With no target product, the whole zone is the destination; otherwise the destination
            // is the first shelf holding that product, or null when no shelf holds it.
            if (string.IsNullOrEmpty(taskData.targetId))
            {
                var zoneTarget = new TransportTarget();

                zoneTarget.zone = zone;

                return zoneTarget;
            }

            var target = new TransportTarget();

            var shelf = zone.GetShelfWithProduct(taskData.targetId);

            if (shelf != null)
            {
                target.container = shelf;
                target.slot = shelf.slot;
                return target;
            }

            return null;
        }

        void OnTransportRequest(TaskData taskData, DepotObject depotObject)
        {
            supervisor.RequestTransportWorker(taskData, depotObject);
        }

        public Vector3 GetWorldPosition()
        {
            return node.transform.position;
        }
    }
}

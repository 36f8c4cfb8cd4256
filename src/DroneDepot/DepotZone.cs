/*
 * Holds a zone as a list of grid coordinates on a DepotState and announces each cell added or
 * removed through onAddCell and onRemoveCell. Views and controllers subscribe to those events.
 * Devour merges another zone into this one by re-adding its cells one at a time. When both zones
 * have connection nodes, Devour also moves the absorbed node's connections to this node, or drops
 * them where they would be duplicates. The shelf queries rebuild their results from the current
 * cell list on every call.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace DroneDepot
{
    public class DepotZone
    {
        public Action<Vector3Int> onAddCell;
        public Action<Vector3Int> onRemoveCell;
        public Action<TaskData, DepotObject> onTransportRequest;

        public DepotState depot { get; private set; }
        public List<Vector3Int> cellCoords { get; private set; }

        public Type type { get; private set; }

        /// <summary>
        /// Set by DepotZoneController only for storage zones; Devour reroutes connections only when
        /// both zones have one.
        /// </summary>
        public ConnectionNode node;

        public bool isPreview { get; set; }

        public enum Type
        {
            None,
            Storage,
        }

        public DepotGrid grid { get { return depot.grid; } }

        public DepotZone(DepotState depot, Type type)
        {
            this.depot = depot;
            this.type = type;

            cellCoords = new List<Vector3Int>();
        }

        public void AddCell(Vector3Int coords)
        {
            // Duplicates are not checked, so adding the same coordinates twice stores them twice
            // and raises the event twice.
            cellCoords.Add(coords);
            onAddCell?.Invoke(coords);
        }

        public void RemoveCell(Vector3Int coords)
        {
            // Only the first matching entry is removed, and onRemoveCell is raised even when
            // nothing matched.
            cellCoords.Remove(coords);
            onRemoveCell?.Invoke(coords);
        }

        public void Devour(DepotZone otherZone)
        {
            foreach (var cell in otherZone.cellCoords)
            {
                AddCell(cell);
            }

            if (node != null && otherZone.node != null)
            {
                // Name reassignments for clarity
                var outNode = node;
                var inNode = otherZone.node;

                var connections = depot.GetConnections(inNode);

                foreach (var connection in connections)
                {
                    // IN NODE HAS CONNECTION
                    if (inNode == connection.input)
                    {
                        // When the absorbed node feeds this connection, its supervisor's transport
                        // task is merged into this zone's.
                        outNode.supervisor.transportTask.Devour(inNode.supervisor.transportTask);
                    }

                    var otherNode = connection.GetOppositeNode(inNode);

                    var existing = depot.GetConnection(outNode, otherNode);

                    // IN CONNECTION DOESN'T EXIST, TRANSFER TO OUT NODE
                    if (existing == null)
                    {
                        connection.ReplaceNode(inNode, outNode);
                    }
                    // IN CONNECTION EXISTS, REMOVE CONNECTION
                    else
                    {
                        // onWasDevoured receives the surviving connection before the duplicate is
                        // removed.
                        connection.onWasDevoured?.Invoke(existing);
                        depot.RemoveConnection(connection);
                    }
                }
            }
        }

        public List<Cell> GetCells()
        {
            var cells = new List<Cell>();

            foreach (var coords in cellCoords)
            {
                cells.Add(grid.GetCell(coords));
            }

            return cells;
        }

        public List<Shelving> GetShelves()
        {
            var structs = new List<Shelving>();

            foreach (var cell in GetCells())
            {
                if (cell.hasStructure && cell.structure is Shelving)
                {
                    structs.Add(cell.structure as Shelving);
                }
            }

            return structs;
        }

        public Shelving GetClosestShelf(Vector3Int toCoords, DepotObject forObject)
        {
            var shortestDist = float.MaxValue;
            Shelving closest = null;

            foreach (var shelf in GetShelves())
            {
                // Only shelves that can take the object at their slot's forward offset are
                // considered.
                if (shelf.CanAddObject(forObject, shelf.slot.GetForward()))
                {
                    // Integer squared distance: a shelf at (3,0,4) measured from the origin gives
                    // 9+16=25.
                    var dist = (shelf.cell.coords - toCoords).sqrMagnitude;

                    // A strict comparison keeps the first shelf found on ties; the result is null
                    // when no shelf qualifies.
                    if (dist < shortestDist)
                    {
                        closest = shelf;
                        shortestDist = dist;
                    }
                }
            }

            return closest;
        }

        public Shelving GetShelfWithProduct(string productId)
        {
            // The first shelf that holds the product, or null when none does.
            return GetShelves().FirstOrDefault(s => s.HasProduct(productId));
        }
    }
}

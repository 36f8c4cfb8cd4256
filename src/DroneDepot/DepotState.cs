using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace DroneDepot
{
    /// <summary>
    /// Everything one depot holds: its grid, storage zones, logistics connections, incoming zones
    /// and the products in it by id.
    /// </summary>
    public class DepotState
    {
        public Action<DepotZone> onAddZone;
        public Action<DepotZone> onRemoveZone;

        public DepotGrid grid { get; private set; }
        public List<DepotZone> zones { get; } = new List<DepotZone>();
        public List<DepotConnection> connections { get; } = new List<DepotConnection>();
        public List<IncomingZone> incomingZones { get; } = new List<IncomingZone>();
        public Dictionary<string, Product> products { get; } = new Dictionary<string, Product>();

        public DepotState(int width, int depth, int floors)
        {
            grid = new DepotGrid(this, width, depth, floors);
        }

        public List<Structure> GetStructures()
        {
            return grid.cells.Where(cell => cell.hasStructure).Select(cell => cell.structure).ToList();
        }

        /// <summary>
        /// The cell joins the zone of that type it touches; zones it joins together merge into the
        /// first. Coords outside the grid or already in such a zone are ignored.
        /// </summary>
        public void AssignZone(Vector3Int coords, DepotZone.Type type)
        {
            if (grid.GetCell(coords) == null || GetZonesAtCoords(coords, type).Count > 0)
            {
                return;
            }

            var touching = zones.Where(zone => zone.type == type && zone.cellCoords.Any(c => IsAdjacent(c, coords))).ToList();

            if (touching.Count == 0)
            {
                var zone = new DepotZone(this, type);
                zone.AddCell(coords);
                zones.Add(zone);
                onAddZone?.Invoke(zone);
                return;
            }

            var keep = touching[0];
            keep.AddCell(coords);
            foreach (var other in touching.Skip(1))
            {
                keep.Devour(other);
                zones.Remove(other);
                onRemoveZone?.Invoke(other);
            }
        }

        public List<DepotZone> GetZonesAtCoords(Vector3Int coords, DepotZone.Type type)
        {
            return zones.Where(zone => zone.type == type && zone.cellCoords.Contains(coords)).ToList();
        }

        /// <summary>
        /// Goes to the first incoming zone with room; with none, the product is not received.
        /// </summary>
        public void ReceiveProduct(ProductState product)
        {
            var zone = incomingZones.FirstOrDefault(z => !z.isFull);
            if (zone == null)
            {
                Debug.LogWarning("No incoming zone has room for the product.");
                return;
            }
            zone.ReceiveProduct(product);
        }

        /// <summary>
        /// A new list, so callers may remove connections while going through it.
        /// </summary>
        public List<DepotConnection> GetConnections(ConnectionNode node)
        {
            return connections.Where(c => c.input == node || c.output == node).ToList();
        }

        public DepotConnection GetConnection(ConnectionNode a, ConnectionNode b)
        {
            return connections.FirstOrDefault(c => (c.input == a && c.output == b) || (c.input == b && c.output == a));
        }

        public void RemoveConnection(DepotConnection connection)
        {
            connections.Remove(connection);
        }

        public void RemoveConnectionNode(ConnectionNode node)
        {
            foreach (var connection in GetConnections(node))
            {
                RemoveConnection(connection);
            }
        }

        static bool IsAdjacent(Vector3Int a, Vector3Int b)
        {
            var d = a - b;
            return d.y == 0 && Mathf.Abs(d.x) + Mathf.Abs(d.z) == 1;
        }
    }
}

/*
 * Mirrors a zone's cells as pooled DepotZoneCellView markers, one per coordinate entry, added and
 * removed through the zone's cell events. ShowZone detaches from any earlier zone before
 * subscribing to the new one.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace DroneDepot
{
    public class DepotZoneView : MonoBehaviour
    {
        public PrefabPool cellViewPool;

        public DepotZone zone { get; private set; }
        public DepotGrid grid { get; private set; }
        public List<DepotZoneCellView> cellViews { get; private set; }

        public void ShowZone(DepotZone zone, DepotGrid grid)
        {
            if (this.zone != null)
            {
                ClearZone();
            }


            this.zone = zone;
            this.grid = grid;

            zone.onAddCell += AddCell;
            zone.onRemoveCell += RemoveCell;

            cellViews = new List<DepotZoneCellView>();

            foreach (var cell in zone.cellCoords)
            {
                AddCell(cell);
            }
        }

        public void ClearZone()
        {
            if (zone == null) { return; }

            // The whole pool is despawned at once rather than marker by marker.
            cellViewPool.DespawnAll();
            cellViews.Clear();

            zone.onAddCell -= AddCell;
            zone.onRemoveCell -= RemoveCell;

            zone = null;
            grid = null;
        }

        void AddCell(Vector3Int coords)
        {
            var cellView = cellViewPool.Spawn<DepotZoneCellView>();
            cellView.transform.localPosition = grid.CoordsToWorld(coords);
            cellView.ShowZoneCell(zone, coords);
            cellViews.Add(cellView);
        }

        void RemoveCell(Vector3Int coords)
        {
            // Single requires exactly one marker with these coordinates and throws when there are
            // none or several.
            var view = cellViews.Single(cv => cv.coords == coords);
            cellViews.Remove(view);
            cellViewPool.Despawn(view.gameObject);
        }
    }
}

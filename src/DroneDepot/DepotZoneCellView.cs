/*
 * Records the zone and grid coordinates that one pooled cell marker represents; DepotZoneView
 * fills these in and finds markers by their coords.
 */
using UnityEngine;

namespace DroneDepot
{
    public class DepotZoneCellView : MonoBehaviour
    {
        public DepotZone zone { get; private set; }
        public Vector3Int coords { get; private set; }

        public void ShowZoneCell(DepotZone zone, Vector3Int coords)
        {
            this.zone = zone;
            this.coords = coords;
        }
    }
}

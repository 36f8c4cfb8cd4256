using UnityEngine;

namespace DroneDepot
{
    /// <summary>
    /// Lays a floor tile under every cell of the grid. The last outsideRows rows (highest z) get
    /// the outside floor when one is set.
    /// </summary>
    public class DepotGridView : MonoBehaviour
    {
        public DepotFloor floorPrefab;
        public DepotFloor outsideFloorPrefab;
        public int outsideRows;

        public DepotGrid grid { get; private set; }

        public void ShowGrid(DepotGrid grid)
        {
            this.grid = grid;

            foreach (var cell in grid.cells)
            {
                var isOutside = outsideFloorPrefab != null && cell.coords.z >= grid.depth - outsideRows;
                var floor = Instantiate(isOutside ? outsideFloorPrefab : floorPrefab, transform);
                floor.name = $"Floor_{cell.coords.x}_{cell.coords.z}";
                floor.transform.position = grid.CoordsToWorld(cell.coords);
                floor.transform.rotation = Quaternion.identity;

                cell.floor = floor;
                cell.type = floor.floorType;
                floor.SetCell(cell);
            }
        }
    }
}

/*
 * Glides objects onto a floor tile. Once SetCell links the floor to a cell, each object added to
 * that cell is moved from where it is to the floor's position, eased by SmoothInHard.
 */
using System.Collections;
using UnityEngine;
using Vodeo;

namespace DroneDepot
{
    public class DepotFloor : MonoBehaviour
    {

        public FloorType floorType;

        public Cell cell { get; private set; }

        public void SetCell(Cell cell)
        {
            this.cell = cell;

            cell.onObjectAdded += OnObjectAdded;
        }

        private void OnDisable()
        {
            if(cell == null) return;

            cell.onObjectAdded -= OnObjectAdded;
        }

        private void OnObjectAdded(DepotObject depotObject)
        {
            StartCoroutine(SnapToFloorCo(depotObject));
        }

        IEnumerator SnapToFloorCo(DepotObject depotObject)
        {
            var startPos = depotObject.transform.position;
            var goalPos = transform.position;

            // Travel speed is 5 units a second: an object 2.5 units away takes 0.5 s, and one
            // already in place takes zero time and isn't moved.
            float snapTime = (depotObject.transform.position - transform.position).magnitude / 5f;
            float t = 0f;
            while (t < snapTime)
            {
                t += Time.deltaTime;
                float ratio = Mathf.Clamp01(t / snapTime);
                depotObject.transform.position = Vector3.Lerp(startPos, goalPos, ratio.SmoothInHard());
                yield return null;

                // Stops moving the object once the cell holds anything else, so an object taken
                // off the cell is no longer pulled toward it.
                if (cell.depotObject != depotObject) yield break;
            }
        }
    }
}

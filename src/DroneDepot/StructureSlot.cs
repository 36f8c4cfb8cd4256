/*
 * A point on a structure whose local position is turned into a grid cell that follows the
 * structure's cell and rotation; it also drives a "Selected" animator flag.
 */
using UnityEngine;

namespace DroneDepot {
    public class StructureSlot : MonoBehaviour {
        public Structure structure { get; private set; }
        public Animator animator { get; private set; }

        public Vector3Int coords {
            get {
                // Before Setup, or while the structure is not spawned, this gives Vector3Int.zero
                // rather than a real cell.
                if (structure == null || !structure.isSpawned)
                    return Vector3Int.zero;
                return structure.cell.coords + GetOffset(structure.rotation);
            }
        }

        private void Awake() {
            animator = GetComponent<Animator>();
        }

        public virtual void Setup(Structure structure) {
            this.structure = structure;
        }

        /// <summary>
        /// Local x steps along the grid's right and local z along its forward for the given
        /// rotation, each truncated; a local position of (1, 0, 2) gives right*1 + forward*2.
        /// </summary>
        public Vector3Int GetOffset(int rotation) {
            return
                DepotGrid.GetRight(rotation) * (int)transform.localPosition.x +
                DepotGrid.GetForward(rotation) * (int)transform.localPosition.z;
        }

        /// <summary>
        /// Unlike StructureCell.forward, y is rounded and kept rather than set to zero.
        /// </summary>
        public Vector3Int GetForward() {
            return new Vector3Int(
                Mathf.RoundToInt(transform.forward.x),
                Mathf.RoundToInt(transform.forward.y),
                Mathf.RoundToInt(transform.forward.z));
        }

        public void Select() {
            animator.SetBool("Selected", true);
        }

        public void Deselect() {
            animator.SetBool("Selected", false);
        }
    }
}

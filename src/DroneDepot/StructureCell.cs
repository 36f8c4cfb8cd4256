using UnityEngine;

namespace DroneDepot {
    /// <summary>
    /// Marks one grid cell of a structure; its coordinates come from the local position truncated
    /// to whole cells.
    /// </summary>
    public class StructureCell : MonoBehaviour {
        public Structure structure { get; private set; }

        public Vector3Int localCoords {
            get {
                return new Vector3Int((int) transform.localPosition.x, 0, (int) transform.localPosition.z);
            }
        }

        public Vector3Int forward {
            get {
                // Casting to int truncates, so only axis-aligned directions yield a unit vector; a
                // diagonal gives zero.
                return new Vector3Int((int) transform.forward.x, 0, (int) transform.forward.z);
            }
        }

        public Vector3Int right {
            get {
                return new Vector3Int((int) transform.right.x, 0, (int) transform.right.z);
            }
        }

        void Awake() {
            this.structure = GetComponentInParent<Structure>();
        }
    }
}

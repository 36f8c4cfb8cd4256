/*
 * Marks a cell-sized child of a structure: gives its grid offset and facing from its transform and
 * finds its owning Structure in Awake.
 */
using UnityEngine;

namespace DroneDepot {
    public class StructureCell : MonoBehaviour {
        public Structure structure { get; private set; }

        public Vector3Int localCoords {
            get {
                // Casting truncates toward zero, so a local position of (1.7, 0, -0.6) gives (1,
                // 0, 0); y is always dropped.
                return new Vector3Int((int) transform.localPosition.x, 0, (int) transform.localPosition.z);
            }
        }

        public Vector3Int forward {
            get {
                // Rounded, not truncated, so a turned structure whose forward reads 0.99999994
                // still gives a unit step.
                return new Vector3Int(Mathf.RoundToInt(transform.forward.x), 0, Mathf.RoundToInt(transform.forward.z));
            }
        }

        public Vector3Int right {
            get {
                return new Vector3Int(Mathf.RoundToInt(transform.right.x), 0, Mathf.RoundToInt(transform.right.z));
            }
        }

        void Awake() {
            this.structure = GetComponentInParent<Structure>();
        }
    }
}

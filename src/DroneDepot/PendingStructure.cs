/*
 * Describes a structure about to be placed, with its preview GameObject; a null prefab marks it
 * invalid, and transform and outline then return null.
 */
using UnityEngine;

namespace DroneDepot {
	public struct PendingStructure {
		public Structure prefab;
		public Cell cell;
		public int rotation;
		public GameObject gameObject;

		public bool isValid => prefab != null;
		public Transform transform => isValid ? gameObject.transform : null;
		public Outlines.Outline outline => isValid ? gameObject.GetComponent<Outlines.Outline>() : null;
	}
}

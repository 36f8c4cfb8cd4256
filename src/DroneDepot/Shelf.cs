/*
 * Lays objects along a curve of the given length and keeps depotObjects sorted by position.
 * GetAvailableSpot walks the sorted objects to find the first gap that fits objectSize and returns
 * its centre, or -1 if it would pass length. AddObject places an object at a position and
 * re-sorts.
 */
using System.Collections.Generic;
using UnityEngine;

namespace DroneDepot {
	public class Shelf  {
		public BezierCurve curve;
		public float length;
		public List<DepotObject> depotObjects;

		public float GetAvailableSpot(float objectSize) {
			var startingPoint = 0f;
			var pEnd = startingPoint + objectSize;
			foreach (var depotObject in depotObjects) {
				pEnd = startingPoint + objectSize;
				var atPosition = depotObject.conveyable.atPosition;
				var objectHalfSize = depotObject.conveyable.size * 0.5f;
				var objectMin = atPosition - objectHalfSize;
				var objectMax = atPosition + objectHalfSize;

				// Any overlap with the candidate range moves the start past the object. For
				// example, with length 4, one object of size 1 at 1 (spanning 0.5 to 1.5) and a
				// request of size 1, the start becomes 1.5, and 2.0 is returned.
				if (objectMin >= startingPoint && objectMin <= pEnd)
					startingPoint = objectMax;
				if (objectMax >= startingPoint && objectMax <= pEnd)
					startingPoint = objectMax;
				if (objectMin <= startingPoint && objectMax >= pEnd)
					startingPoint = objectMax;
			}

			pEnd = startingPoint + objectSize;

			if (pEnd > length)
				return -1;

			// Returns the centre of the gap, not its start.
			return startingPoint + objectSize*0.5f;
		}

		public void AddObject(DepotObject depotObject, float atPosition) {
			depotObject.conveyable.atPosition = atPosition;
			// The curve is sampled with the position normalised by length.
			depotObject.transform.position = curve.GetPoint(atPosition / length, true);
			depotObjects.Add(depotObject);
			depotObjects.Sort((o1, o2) => {
				return o1.conveyable.atPosition.CompareTo(o2.conveyable.atPosition);
			});
		}

		public void RemoveObject(DepotObject depotObject) {
			depotObjects.Remove(depotObject);
		}
	}
}

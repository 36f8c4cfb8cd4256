/*
 * One grid cell that holds at most one depot object and also acts as a container for it. Adding or
 * removing an object updates that object's containers list, then fires the typed added or removed
 * callback, then the parameterless change callback. GetTopContainer lets callers hand an object to
 * a container sitting in the cell, such as a conveyor, instead of to the bare cell.
 */
using System;
using UnityEngine;
using System.Collections.Generic;

namespace DroneDepot
{
	public class Cell : IDepotObjectContainer
	{
		public Action onObjectChanged;

		public Action<DepotObject> onObjectAdded { get; set; }
		public Action<DepotObject> onObjectRemoved { get; set; }

		public DepotGrid grid { get; set; }

		public Vector3Int coords { get; private set; }
		public List<Cell> neighbors { get; set; }

		public StructureSlot slot { get; set; }
		public DepotFloor floor { get; set; }
		public FloorType type { get; set; }

		/// Is there anything else here?
		public bool isOccupied
		{
			get
			{
				return depotObject != null;
			}
		}

		/// Is there a structure here?
		public bool hasStructure
		{
			get
			{
				return structure != null;
			}
		}

		/// <summary>
		/// Only structures block paths; any other kind of object in the cell does not.
		/// </summary>
		public bool doesBlockPath
		{
			get
			{
				return hasStructure;
			}
		}

		public Structure structure
		{
			get
			{
				if (!(depotObject is Structure))
				{
					return null;
				}

				return depotObject as Structure;
			}
		}

		public List<Worker> workers { get; set; }

		public DepotObject depotObject { get; private set; }

		public Cell(Vector3Int coords)
		{
			this.coords = coords;
			neighbors = new List<Cell>();
			workers = new List<Worker>();
		}

		public bool CanAddObject(DepotObject depotObject, Vector3Int addDirection)
		{
			// Capacity is the only test: the object and direction are ignored, so any object fits
			// an empty cell.
			return this.depotObject == null;
		}

		public void AddObject(DepotObject depotObject, Vector3Int addDirection)
		{
			if (!CanAddObject(depotObject, Vector3Int.zero))
			{
				Debug.LogError("Cannot add object! Cell is full.");
			}

			this.depotObject = depotObject;
			depotObject.containers.Add(this);
			onObjectAdded?.Invoke(depotObject);
			onObjectChanged?.Invoke();
        }

		public void RemoveObject(DepotObject depotObject)
		{
            if (this.depotObject != depotObject)
            {
                Debug.LogError("Trying to remove object that is not present!");
            }
            // The slot is cleared even when a different object was passed in, and the passed
            // object's containers list is updated either way.
            this.depotObject = null;
			depotObject.containers.Remove(this);
            onObjectRemoved?.Invoke(depotObject);
            onObjectChanged?.Invoke();
        }

        public DepotObject[] GetObjects()
        {
			if (depotObject == null) return new DepotObject[0];
			return new DepotObject[]{ depotObject };
        }

        /// <summary>
        /// Returns the occupant when it is itself a container, so objects placed here go onto it.
        /// Otherwise the cell itself is returned.
        /// </summary>
        public IDepotObjectContainer GetTopContainer()
        {
			if (depotObject != null &&  depotObject is IDepotObjectContainer)
			{
				return depotObject as IDepotObjectContainer;
            }

			return this;
        }
    }
}

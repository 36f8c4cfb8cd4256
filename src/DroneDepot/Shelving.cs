/*
 * Holds depot objects on curved shelves inside a storage structure and exposes them through
 * IDepotObjectContainer. Awake builds one Shelf per entry in storageCurves, caching each curve's
 * length and giving it an empty object list. Add, remove and lookup calls then scan that array in
 * index order. Adding is first fit: the first shelf with a free spot takes the object, this
 * structure joins the object's containers, listeners are told, and an ordered product asks for
 * pickup at once.
 */
using System;
using UnityEngine;
using System.Collections.Generic;

namespace DroneDepot {
    public class Shelving : Structure, IDepotObjectContainer {
        public BezierCurve[] storageCurves;

        public WorkerSlot slot; // Which slot is outside of this shelf.

        public Action<DepotObject> onObjectAdded { get; set; }
        public Action<DepotObject> onObjectRemoved { get; set; }

        public Shelf[] shelves { get; private set; }

        public int numShelves {
            get {
                return storageCurves.Length;
            }
        }

        public override DepotZone.Type zoneType => DepotZone.Type.Storage;

        /// <summary>
        /// Builds a new nine-entry array on every read: the eight entries of
        /// DepotGrid.surroundDirs, then Vector3Int.zero in the last slot.
        /// </summary>
        public override Vector3Int[] zoneCoords {
            get {
                Vector3Int[] coords = new Vector3Int[9];
                for (int i = 0; i < 8; i++) {
                    coords[i] = DepotGrid.surroundDirs[i];
                }
                coords[8] = Vector3Int.zero;
                return coords;
            }
        }

        protected override void Awake() {
            base.Awake();

            // Sized from storageCurves, so the curves must be assigned before Awake runs; every
            // other member reads shelves and expects it to be built.
            shelves = new Shelf[numShelves];
            for (int i = 0; i < numShelves; i++) {
                Shelf shelf = new Shelf();
                shelf.curve = storageCurves[i];
                shelf.length = shelf.curve.GetLength();
                shelf.depotObjects = new List<DepotObject>();
                shelves[i] = shelf;
            }
        }

        public override void Spawn(IDepotSpawnEntity prefab, Cell cell, Vector3Int direction) {
            base.Spawn(prefab, cell, direction);
        }

        public override void Unspawn() {
            base.Unspawn();
        }

        /// <summary>
        /// Scans every shelf; only Product entries are compared, by exact string match on state.id.
        /// </summary>
        public bool HasProduct(string productId) {
            foreach (Shelf shelf in shelves) {
                foreach (DepotObject obj in shelf.depotObjects) {
                    if (obj is Product && (obj as Product).state.id == productId)
                        return true;
                }
            }
            return false;
        }

        #region IDepotObjectContainer
        public DepotObject[] GetObjects() {
            List<DepotObject> objs = new List<DepotObject>();
            foreach (Shelf shelf in shelves) {
                objs.AddRange(shelf.depotObjects);
            }
            return objs.ToArray();
        }

        /// <summary>
        /// Ignores addDirection; one shelf with a spot for the conveyable size is enough, and a
        /// return of -1 from GetAvailableSpot means that shelf has no room.
        /// </summary>
        public bool CanAddObject(DepotObject depotObject, Vector3Int addDirection) {
            if (!depotObject.isConveyable)
                return false;
            foreach (Shelf shelf in shelves) {
                if (shelf.GetAvailableSpot(depotObject.conveyable.size) != -1f)
                    return true;
            }
            return false;
        }

        /// <summary>
        /// Puts the object on the first shelf, in array order, that has room, at the position
        /// GetAvailableSpot returned; if no shelf has room, an error is logged and the object is
        /// not added.
        /// </summary>
        public void AddObject(DepotObject depotObject, Vector3Int addDirection) {
            foreach (Shelf shelf in shelves) {
                float pos = shelf.GetAvailableSpot(depotObject.conveyable.size);
                if (pos != -1f) {
                    shelf.AddObject(depotObject, pos);
                    depotObject.containers.Add(this);
                    onObjectAdded?.Invoke(depotObject);

                    // Order fullfillment:
                    if (depotObject is Product) {
                        Product product = depotObject as Product;
                        // Runs after onObjectAdded, so listeners already see the product on the
                        // shelf when its pickup is requested.
                        if (product.state.isOrdered)
                            product.RequestPickup();
                    }

                    return;
                }
            }

            Debug.LogError($"{this.name}: There is no valid shelf to add {depotObject.name} to", this);
        }

        /// <summary>
        /// Takes the object from the first shelf whose list holds it, drops this structure from its
        /// containers and notifies listeners; an object on no shelf only logs an error.
        /// </summary>
        public void RemoveObject(DepotObject depotObject) {
            foreach (Shelf shelf in shelves) {
                if (shelf.depotObjects.Contains(depotObject)) {
                    shelf.RemoveObject(depotObject);
                    depotObject.containers.Remove(this);
                    onObjectRemoved?.Invoke(depotObject);
                    return;
                }
            }

            Debug.LogError($"{this.name}: Trying to remove {depotObject.name}, but it is not here!", this);
        }
        #endregion
    }
}

/*
 * A pad structure spawns its own delivery drone and holds it as its single contained object,
 * passing any other object on to that drone. Spawn creates the drone and a local flight curve.
 * CanAddObject, AddObject and RemoveObject route each object either to the pad or to the drone.
 * Unspawn takes the drone down before the pad itself.
 */
using System.Collections.Generic;
using UnityEngine;
using Vodeo;

namespace DroneDepot
{
    public class DronePad : Structure, IDepotObjectContainer
    {
        public DeliveryDrone dronePrefab;
        public Transform droneSpot;
        /// <summary>
        /// Set through AddObject rather than in Spawn; null while the pad holds no drone.
        /// </summary>
        public DeliveryDrone drone { get; private set; }
        public BezierCurve curve { get; private set; }

        public override void Spawn(IDepotSpawnEntity prefab, Cell cell, Vector3Int direction)
        {
            base.Spawn(prefab, cell, direction);

                // The new drone is placed on droneSpot, spawned on the pad's cell with no
                // direction, and linked back to this pad.
                DeliveryDrone newDrone = Instantiate(dronePrefab);
                newDrone.transform.position = droneSpot.position;
                newDrone.Spawn(dronePrefab, cell, Vector3Int.zero);
                newDrone.pad = this;
            
            // The curve points are in the pad's local space, converted from droneSpot's world
            // position, so the path moves with the pad. Starting at the spot, the path rises 3
            // units, moves 10 along local z, then rises to 10 units.
            Vector3 local = transform.InverseTransformPoint(droneSpot.transform.position);
            curve = gameObject.AddComponent<BezierCurve>();
            curve.points = new List<Vector3>();
            curve.points.Add(local);
            curve.points.Add(local + new Vector3(0, 3, 0));
            curve.points.Add(local + new Vector3(0, 3, 10));
            curve.points.Add(local + new Vector3(0, 10, 10));
        }

        public override void Unspawn()
        {
            if (drone != null)
            {
                Destroy(drone.gameObject);
                drone.Unspawn();
            }

            base.Unspawn();
        }
        
        public bool CanAddObject(DepotObject depotObject, Vector3Int addDirection)
        {
            // An empty pad accepts only a DeliveryDrone; once it holds one, the drone decides
            // whether a further object fits.
            return drone == null ? depotObject is DeliveryDrone : drone.CanAddObject(depotObject, addDirection);
        }
        public void AddObject(DepotObject depotObject, Vector3Int addDirection)
        {
            if (drone == null)
            {
                drone = depotObject as DeliveryDrone;
            }
            else
            {
                drone.AddObject(depotObject, addDirection);
            }

            // In both branches the pad is added to the object's containers, so an object carried
            // by the drone also lists the pad.
            depotObject.containers.Add(this);
            onObjectAdded?.Invoke(depotObject);
        }
        public void RemoveObject(DepotObject depotObject)
        {
            // Removing the drone empties the pad, removing the drone's carried object is passed on
            // to the drone, and any other object is only logged.
            if (depotObject == drone)
            {
                drone = null;
                depotObject.containers.Remove(this);
                onObjectRemoved?.Invoke(depotObject);
            }
            else if (depotObject == drone.depotObject)
            {
                drone.RemoveObject(depotObject);
                depotObject.containers.Remove(this);
                onObjectRemoved?.Invoke(depotObject);
            }
            else
            {
                Debug.LogError("Trying to remove object not present.");
            }
        }
        
        public System.Action<DepotObject> onObjectAdded { get; set; }
        public System.Action<DepotObject> onObjectRemoved { get; set; }

        public DepotObject[] GetObjects()
        {
            // Only the drone is reported, not what it carries.
            return drone == null ? new DepotObject[0] : new DepotObject[] { drone };
        }
    }
}
